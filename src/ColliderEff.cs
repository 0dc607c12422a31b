/*
 * When a collider tagged LineEnd enters this trigger, spawns a copy of effect rotated to
 * eularAngle, placed at the rope's current height and depth but at the fixed x posX.
 */
using UnityEngine;

public class ColliderEff : MonoBehaviour
{
    public GameObject effect;

    public Vector3 eularAngle = new Vector3(0, -90f, 0);

    public float posX;

    public PlayerControl PC;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("LineEnd"))
        {
            Transform eff = Instantiate(effect).transform;
            eff.localEulerAngles = eularAngle;
            Vector3 pos = PC.rope.transform.position;
            pos.x = posX;
            eff.position = pos;
        }
    }
}
