using UnityEngine;

/// <summary>
/// The arrow shown while pulling on the rope. It points along the pull and grows with its size.
/// </summary>
public class DragArrow : MonoBehaviour
{
    public GameObject arrow;

    public void SetDirectionSize(Vector3 dir, float size)
    {
        arrow.SetActive(true);
        // Turns the arrow's up axis onto dir in the XY plane.
        transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(-dir.x, dir.y) * Mathf.Rad2Deg);
        transform.localScale = Vector3.one * size;
    }

    public void CloseDirection()
    {
        arrow.SetActive(false);
    }
}
