using UnityEngine;

/// <summary>
/// While enabled, keeps the camera at the offset from the player that it had when first enabled.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public Transform PlayerTrans;
    private Vector3 offset;

    private void Start()
    {
        offset = transform.position - PlayerTrans.position;
    }

    private void LateUpdate()
    {
        transform.position = PlayerTrans.position + offset;
    }
}
