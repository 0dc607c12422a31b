/*
 * Ends the game when an object tagged Player enters this trigger.
 */
using UnityEngine;

public class PlayerKiller : MonoBehaviour
{

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Player"))
        {
            GameManager.GM.ShowGameOverPage();
            return;
        }
    }
}
