/*
 * Cleans up whatever enters this trigger except the player: walls tagged Wall, SmoothWall or
 * RedWall go back to WallBuilder's pool under indices 0, 1 and 2, and any other object is
 * destroyed.
 */
using UnityEngine;

public class GameObjectKiller : MonoBehaviour
{
    public WallBuilder WB;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Player"))
        {
            return;
        }
        switch (other.tag)
        {
            case "Wall":
                WB.AddIntoPool(other.transform, 0);
                break;
            case "SmoothWall":
                WB.AddIntoPool(other.transform, 1);
                break;
            case "RedWall":
                WB.AddIntoPool(other.transform, 2);
                break;
            default:
                Destroy(other.gameObject);
                break;
        }
    }
}
