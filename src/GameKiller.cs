/*
 * Moves this object steadily upward after the game starts, never letting it lag more than
 * maxFollowHeight below the player, at a speed kept between normalFollowSpeed and maxFollowSpeed.
 */
using UnityEngine;

public class GameKiller : MonoBehaviour
{
    public float maxFollowHeight;
    public float normalFollowSpeed;
    public float maxFollowSpeed;
    float followSpeed;

    public Transform PlayerTrans;
    Vector3 pos;

    private void Start()
    {
        followSpeed = normalFollowSpeed;
        // pos keeps the start x and z and mirrors the last written position, so only y ever
        // changes.
        pos = transform.position;
    }

    private void Update()
    {
        if (!UnderWorldPage.GameStart)
        {
            return;
        }

        if (PlayerTrans.position.y - transform.position.y > maxFollowHeight)
        {
            pos.y = PlayerTrans.position.y - maxFollowHeight;
        }
        else
        {
            pos.y += followSpeed * Time.deltaTime;
        }
        transform.position = pos;
    }

    public void AddSpeedACC(float addSpeedACC)
    {
        followSpeed += addSpeedACC;
        followSpeed = Mathf.Clamp(followSpeed, normalFollowSpeed, maxFollowSpeed);
    }

    public void AddSpeedRatio(float r)
    {
        // Mathf.Lerp clamps r to 0..1; e.g. r 0.05 sets the speed 5% of the way from normal to
        // max.
        followSpeed = Mathf.Lerp(normalFollowSpeed, maxFollowSpeed, r);
    }
}
