/*
 * Shows the object held in T by activating it.
 */
using UnityEngine;

public class TBtn : MonoBehaviour
{
    public GameObject T;

    public void ShowTPage()
    {
        T.SetActive(true);
    }
}
