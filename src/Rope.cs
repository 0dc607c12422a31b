/*
 * Runs a grappling rope as a state machine whose state is the static ropeState, which
 * PlayerControl also reads. StretchRope launches the end from the bag, and Update moves it out
 * until a trigger stops it or it reaches maxLength, then reels it back until it docks under its
 * parent. Small enemies are split and the rope flies on; smooth walls send it back; other triggers
 * anchor it in hold, and drag input moves it to drag. In hold and drag, the line colour follows
 * the stretch ratio, and overstretching calls PlayerControl.MouseEnd, which retracts it.
 */
using System.Collections.Generic;
using UnityEngine;

public enum RopeState
{
    /// <summary>
    /// inBag means docked. The usual cycle is inBag, inStretch, inHold, inDrag, inBack, then inBag
    /// again; a miss or a smooth wall goes from inStretch straight to inBack.
    /// </summary>
    inStretch, inBag, inHold, inDrag, inBack
}

public class Rope : MonoBehaviour
{
    /// <summary>
    /// Assigned by PlayerControl.EquipRope before Start reads it.
    /// </summary>
    public PlayerControl PC;

    /// <summary>
    /// The end is this rope's own transform. It is detached while flying and reattached under
    /// ropeParent on docking; the start stays under the parent.
    /// </summary>
    private Transform ropeEndTrans;
    private Transform ropeStartTrans;

    [Header("Rope Factor")]
    public float maxLength;
    public float stretchSpeed;
    public float backSpeed;
    /// <summary>
    /// Docking distance, also used as the release effect's offset.
    /// </summary>
    private const float minBagLength = 0.1f;
    /// <summary>
    /// Stretch limit while holding or dragging, checked instead of maxLength.
    /// </summary>
    public float maxHoldDragLength;



    [Header("Force Factor")]
    public float dragBackForce;
    public float dragForce_Player;
    /// <summary>
    /// Both values are copied onto the player in Start.
    /// </summary>
    public float dragMinAngle_Player;

    [Header("")]
    public GameObject lineMeshPrefab;
    private Renderer lineRenderer;
    public Gradient ropeColor;

    private Transform ropeParent;

    private Vector3 ropeOriginSize;

    private Enemy graspEnemy;
    /// <summary>
    /// Static, so a rope swapped in by EquipRope carries on from the old rope's state.
    /// </summary>
    public static RopeState ropeState = RopeState.inBag;

    public GameObject ReleaseEffPrefab;

    //声效
    private AudioSource sound;
    public AudioClip shoot;
    public AudioClip smooth;


    /// <summary>
    /// Builds the line and a new start point under ropeParent at the rope's local position. It
    /// needs ropeParent from Awake, which Instantiate runs before EquipRope calls this.
    /// </summary>
    public void InitRope()
    {
        GameObject line = GameObject.Instantiate(lineMeshPrefab, Vector3.one, Quaternion.identity);
        lineRenderer = line.GetComponent<Renderer>();
        LiveLine liveLine = line.GetComponent<LiveLine>();

        ropeEndTrans = transform;
        liveLine.point0 = ropeEndTrans;

        ropeStartTrans = new GameObject("RopeStart").transform;

        ropeStartTrans.parent = ropeParent;
        ropeStartTrans.localPosition = (transform.localPosition);

        liveLine.point1 = ropeStartTrans;
    }

    /// <summary>
    /// Reuses the old rope's line and start point and points the line's end at this transform.
    /// </summary>
    public void InheritData(Rope oldRope)
    {
        lineRenderer = oldRope.lineRenderer;
        ropeEndTrans = transform;
        lineRenderer.GetComponent<LiveLine>().point0 = ropeEndTrans;
        ropeStartTrans = oldRope.ropeStartTrans;
    }


    private void Awake()
    {
        ropeParent = transform.parent;
        ropeOriginSize = transform.localScale;
        sound = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Pushes this rope's drag settings into the player, so equipping a rope changes how dragging
    /// feels.
    /// </summary>
    private void Start()
    {
        PC.dragForce = dragForce_Player;
        PC.dragMinAngle = dragMinAngle_Player;
    }

    void Update()
    {
        switch (ropeState)
        {
            case RopeState.inStretch:
                OnRopeStretch();
                break;
            case RopeState.inHold:
                OnRopeHold();
                break;
            case RopeState.inBack:
                OnRopeBack();
                break;
            case RopeState.inBag:
                break;
            case RopeState.inDrag:
                OnRopeDrag();
                break;
        }
    }

    Vector3 stretchDirection;

    public Vector3 GetDir()
    {
        return stretchDirection;
    }

    float ropeRation;
    bool missTarget = false;
    /// <summary>
    /// Ignored unless the rope is docked and dir is non-zero.
    /// </summary>
    public void StretchRope(Vector3 dir)
    {
        if (ropeState != RopeState.inBag)
        {
            return;
        }

        if (dir == Vector3.zero)
        {
            return;
        }

        // Detaching lets the end travel in world space while the player moves.
        ropeEndTrans.parent = null;

        ropeState = RopeState.inStretch;
        stretchDirection = dir.normalized;

        sound.clip = shoot;
        sound.Play();


    }

    void OnRopeStretch()
    {
        // With maxLength 10 and the end 5 away, the ratio is 0.5, the gradient's middle. At 1 or
        // more the throw counts as a miss.
        ropeRation = Vector3.Distance(ropeEndTrans.position, ropeStartTrans.position) / maxLength;
        if (ropeRation >= 1)
        {
            missTarget = true;
            SetRopeBack();
            return;
        }

        ropeEndTrans.position += stretchDirection * Time.deltaTime * stretchSpeed;

        lineRenderer.material.color = ropeColor.Evaluate(ropeRation);
    }


    public void OnRopeHold()
    {
        // The end is parented to the anchored object, so player or target movement alone can
        // exceed the limit and end the gesture.
        ropeRation = Vector3.Distance(ropeEndTrans.position, ropeStartTrans.position) / maxHoldDragLength;
        if (ropeRation >= 1)
        {
            PC.MouseEnd();
        }

        lineRenderer.material.color = ropeColor.Evaluate(ropeRation);
    }

    /// <summary>
    /// Pulls a grasped enemy toward the player along the rope, applied at the rope end.
    /// </summary>
    public void DragRope()
    {
        ropeState = RopeState.inDrag;
        if (graspEnemy != null)
        {
            graspEnemy.enemyRigid.AddForceAtPosition(Time.deltaTime * dragBackForce * GetRopeDirection(), transform.position);
        }
    }

    void OnRopeDrag()
    {
        ropeRation = Vector3.Distance(ropeEndTrans.position, ropeStartTrans.position) / maxHoldDragLength;
        if (ropeRation >= 1)
        {
            PC.MouseEnd();
        }

        lineRenderer.material.color = ropeColor.Evaluate(ropeRation);
    }




    /// <summary>
    /// Clears the cut list so small enemies can be cut again on the next throw.
    /// </summary>
    void SetRopeBack()
    {

        splits.Clear();
        ropeEndTrans.parent = null;
        ropeState = RopeState.inBack;
    }

    public void BackRope()
    {
        // Only holding or dragging ropes retract; the grasped enemy is dropped either way.
        if ((ropeState == RopeState.inDrag) | (ropeState == RopeState.inHold))
        {
            SetRopeBack();
        }
        graspEnemy = null;
    }


    float distanceRecord;
    /// <summary>
    /// 100 serves as a start value larger than any real distance, and it is reset on docking and on
    /// latching.
    /// </summary>
    float distanceRecord_last = 100;
    void OnRopeBack()
    {
        distanceRecord = Vector3.Distance(ropeEndTrans.position, ropeStartTrans.position);
        // Docks within minBagLength or as soon as the distance grows, which means the end has
        // overshot; 0.3 followed by 0.4 docks.
        if ((distanceRecord < minBagLength) | (distanceRecord_last < distanceRecord))
        {
            ropeEndTrans.parent = ropeParent;
            ropeEndTrans.localPosition = Vector3.zero;
            ropeEndTrans.localScale = ropeOriginSize;
            ropeState = RopeState.inBag;
            missTarget = false;
            distanceRecord_last = 100;
            return;
        }
        distanceRecord_last = distanceRecord;
        ropeEndTrans.position += GetRopeDirection() * backSpeed * Time.deltaTime;
    }

    List<GameObject> splits = new List<GameObject>();

    private void OnTriggerEnter(Collider other)
    {
        // Reacts only while stretching, or while returning after a miss, so a returning rope can
        // still cut or latch.
        if (ropeState != RopeState.inStretch && !missTarget)
        {
            return;
        }

        if (other.tag.Equals("Ash"))//另一种飞行模式不触碰其他物体
        {
            return;
        }

        if (other.tag.Equals("SmallEnemy"))
        {
            CutSmallEnemy(other.transform);
            return;
        }

        if (other.tag.Equals("SmoothWall"))
        {
            SetRopeBack();

            var pos = this.transform.position;
            // Puts the effect minBagLength closer to x = 0, turned 90° about y; it is destroyed
            // after one second.
            pos.x += -Mathf.Sign(pos.x) * minBagLength;
            Destroy(
               Instantiate(
                    ReleaseEffPrefab, pos, Quaternion.Euler(0, 90, 0)
                ), 1f);

            sound.clip = smooth;
            sound.Play();
            return;
        }

        // Any other tag anchors the rope.
        missTarget = false;
        // A rope that latches on during a return starts its next return afresh.
        distanceRecord_last = 100;

        ropeState = RopeState.inHold;

        // Parenting makes the end follow the anchored object.
        ropeEndTrans.parent = other.transform;

        // Walls anchor without grasping anything and add 2 difficulty.
        if (other.tag.Equals("Wall") | other.tag.Equals("RedWall"))
        {
            GameManager.AddGameDifficulty(2);
            return;
        }
        // A failure in BeGrasped, a missing Enemy included, is logged with the object's name; the
        // rope stays in hold.
        graspEnemy = other.GetComponent<Enemy>();
        try
        {
            graspEnemy.BeGrasped();
        }
        catch
        {
            Debug.LogError("grasp error  " + other.gameObject.name);
        }
    }


    private Vector3 cutDirection;
    private GameObject piece0;
    private GameObject piece1;
    private float cutLength;
    [Header("Rope Cut")]
    public float cutExcludeForce = 200f;
    public float cutExcludeDistance = 0.1f;

    /// <summary>
    /// Cuts along the rope's path: the plane passes through the rope end, its normal perpendicular
    /// to the rope in XY. The rope keeps stretching afterwards.
    /// </summary>
    void CutSmallEnemy(Transform hit)
    {
        if (hit.transform.GetComponent<SplitMesh.SplitObject>() && !splits.Contains(hit.transform.gameObject))
        {
            cutDirection = -GetRopeDirection();
            cutDirection = PlayerControl.CalculateVertical(cutDirection);
            Plane plane = new Plane(cutDirection, this.transform.position);

            bool perfectKill;
            hit.transform.GetComponent<SplitMesh.SplitObject>()
                .Split(plane, out piece0, out piece1, out cutLength, out perfectKill);

            splits.Add(hit.transform.gameObject);
            splits.Add(piece0);
            splits.Add(piece1);

            AddCutForce(piece0, piece1, cutDirection);
            AddCutEffect(-GetRopeDirection(), cutLength);
        }
    }

    /// <summary>
    /// Unlike the player's version, these forces are fixed and do not scale with mass or flight
    /// angle.
    /// </summary>
    private void AddCutForce(GameObject piece0, GameObject piece1, Vector3 horizonDir)
    {
        int adjust = -1;

        //位置
        piece0.transform.position += horizonDir * adjust * cutExcludeDistance;
        piece1.transform.position += -horizonDir * adjust * cutExcludeDistance;

        Rigidbody piece0Rig = piece0.GetComponent<Rigidbody>();
        Rigidbody piece1Rig = piece1.GetComponent<Rigidbody>();

        //赋予力
        piece0Rig.AddForce(horizonDir * adjust * cutExcludeForce);
        piece1Rig.AddForce(-horizonDir * adjust * cutExcludeForce);
    }

    public GameObject cutEffectPrefab;
    //切割特效
    private void AddCutEffect(Vector3 cutDir, float cutLength)
    {
        var cutEffect = GameObject.Instantiate(cutEffectPrefab).transform;
        // Centres the effect half the cut length ahead of the rope end, along its travel.
        cutEffect.position = transform.position + cutDir * (cutLength / 2);
        cutEffect.rotation = Quaternion.LookRotation(cutDir);

        var size = cutEffect.localScale;
        size.z = cutLength;
        cutEffect.localScale = size;
    }

    public Vector3 GetRopeDirection()
    {
        // Unit vector from the end toward the start, used for reeling in and pulling enemies.
        return (ropeStartTrans.position - ropeEndTrans.position).normalized;
    }

    public Vector3 GetRopeDirection_simple()
    {
        // Same direction, unnormalized, so its length is the current rope length.
        return (ropeStartTrans.position - ropeEndTrans.position);
    }
}
