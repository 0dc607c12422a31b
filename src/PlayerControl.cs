/*
 * Drives a player rigidbody that swings on a rope and slices objects it flies through. FixedUpdate
 * applies the current gravity, samples speed into playerVelocity and lowers any extra drag. Update
 * runs the cut check and sets the falling flag. Input arrives through ShootRope, DragRope and
 * MouseEnd, which pass on to the attached Rope and change the drag force and gravity used in the
 * physics step. A cut splits the hit object along a plane, pushes the pieces apart, spawns an
 * effect and raises drag, which DecreaseDrag then lowers step by step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerControl : MonoBehaviour
{
    public Rope rope;
    [HideInInspector]
    public Rigidbody playerRigid;

    public float gravity;
    /// <summary>
    /// Working gravity used by DynamicGravity; DragRope lowers it while pulling and MouseEnd
    /// restores it to gravity.
    /// </summary>
    private float _gravity;
    public float gravityMinAngle;

    /// <summary>
    /// Filled in by Rope.Start from the rope's own settings, as is dragMinAngle.
    /// </summary>
    [HideInInspector]
    public float dragForce;
    private float _dragForce;
    [HideInInspector]
    public float dragMinAngle;
    /// <summary>
    /// Scales the horizontal input before normalizing, so it only bends the direction and never
    /// changes the length.
    /// </summary>
    public float dragHorizonAdjust = 1f;
    /// <summary>
    /// Sampled with alpha / dragMinAngle, which stays in 0..1 for any input that is not rejected.
    /// </summary>
    public AnimationCurve dragVarient;
    public DragArrow dragArrow;




    /// <summary>
    /// Speed sampled each physics step and read by CutAction in the next Update.
    /// </summary>
    public float playerVelocity;

    [HideInInspector]
    public float minCutVelocity;
    [HideInInspector]
    public float velocityLoss;
    public float velocityLossRecover;
    public static bool cutActive;
    public static bool downActive;

    public Sword mySword;

    private Vector3 ropeDirection;
    private float alpha;



    public GameObject SoundBarrierPrefab;
    /// <summary>
    /// Keeps a single sound barrier at a time; a new one spawns only once the previous instance is
    /// destroyed.
    /// </summary>
    private GameObject buildSB;
    public float minSoundBarrierVelocity;





    private RaycastHit hit;
    public LayerMask cutLayerMask;
    public float swordLength = 1f;
    /// <summary>
    /// The objects cut during the current swing, plus their pieces. MouseEnd clears it, so each
    /// object is cut at most once per swing.
    /// </summary>
    private List<GameObject> splits = new List<GameObject>();
    private Vector3 cutDirection;
    private Vector3 horizonDirection;

    private Plane plane;
    private GameObject piece0;
    private GameObject piece1;

    [HideInInspector]
    public float cutExcludeForce = 20f;
    [HideInInspector]
    public float cutExcludeDistance = 0.15f;
    private float cutLength;
    private bool perfectKill;//是否绝杀

    [HideInInspector]
    public GameObject cutEffectPrefab;
    [HideInInspector]
    public GameObject cutEffectPrefab_Kill;
    /// <summary>
    /// Scales both the push distance and the push force of cut pieces.
    /// </summary>
    [HideInInspector]
    public float cutExcludeFactor = 1f;




    private void Awake()
    {
        playerRigid = GetComponent<Rigidbody>();

        // Keeps the inspector values as the base that the working copies are reset to.
        _gravity = gravity;
        _dragForce = dragForce;
    }

    private void Update()
    {
        // After a BigEnemy knocks the player off mid-drag, cutting pauses until the next ShootRope
        // clears the flag.
        if (!haveHitWall)
        {
            CutAction();
        }
        SetDownTail();
    }

    private bool haveHitWall = false;
    /// <summary>
    /// When set, collisions neither push the player nor raise difficulty.
    /// </summary>
    public bool footProtected;

    private void FixedUpdate()
    {
        DynamicGravity();
        playerVelocity = playerRigid.velocity.magnitude;
        DecreaseDrag();
    }

    /// <summary>
    /// Fires the rope in dir. The first call after a BigEnemy knock-off only clears haveHitWall and
    /// fires nothing.
    /// </summary>
    public void ShootRope(Vector3 dir)
    {
        if (haveHitWall)
        {//飞出去的第一帧脱离墙面成功   
            haveHitWall = false;
            return;
        }
        rope.StretchRope(dir);
    }

    public void DragRope(Vector3 dir)
    {
        if ((Rope.ropeState == RopeState.inHold) | (Rope.ropeState == RopeState.inDrag))
        {
            //根据横竖屏拉伸水平方向输入
            dir.x *= dragHorizonAdjust;
            dir = dir.normalized;

            ropeDirection = rope.GetRopeDirection();
            // alpha is in degrees. With dragMinAngle 60, an input 30° off the rope gives ratio
            // 0.5; one 90° off gives 1.5 and is ignored. The force then goes along -dir, and
            // rope.DragRope switches the rope to inDrag.
            alpha = Vector3.Angle(dir, ropeDirection);

            if (alpha / dragMinAngle > 1)
            {
                return;
            }

            _dragForce = dragForce * dragVarient.Evaluate(alpha / dragMinAngle);
            // Lerp clamps its t, so gravity is zero when pulling straight along the rope and full
            // from gravityMinAngle up; with 40° and alpha 10° it is a quarter.
            _gravity = Mathf.Lerp(0, gravity, alpha / gravityMinAngle);

            //设置拖拽指示器
            dragArrow.SetDirectionSize(-dir, alpha / dragMinAngle);

            //施加力
            playerRigid.AddForce(-dir.normalized * _dragForce * Time.deltaTime);

            // Editor-only line showing the push direction, opposite to the input.
            Debug.DrawLine(transform.position, transform.position - dir.normalized * 10, Color.red);

            //施加力后需要绳子对player的拉力
            rope.DragRope();
        }
    }

    /// <summary>
    /// Ends a drag gesture: restores gravity, retracts the rope if it was holding or dragging,
    /// allows re-cutting of pieces and hides the arrow. Rope also calls it when overstretched.
    /// </summary>
    public void MouseEnd()
    {
        alpha = 0;
        _gravity = gravity;
        rope.BackRope();

        splits.Clear();

        dragArrow.CloseDirection();
    }

    private void CutAction()
    {
        // Cleared every frame, so the flag is true only on frames that pass the checks below.
        cutActive = false;
        // Falling never cuts; only rising or level flight does.
        if (playerRigid.velocity.y < 0)
        {
            return;
        }

        if (Rope.ropeState == RopeState.inDrag)
        {
            // While dragging, the flag turns on at 95% of minCutVelocity but no cut happens; with
            // minCutVelocity 20 that is above 19.
            if (playerVelocity > 0.95f * minCutVelocity)
            {
                cutActive = true;
            }
            return;
        }

        if (playerVelocity < minCutVelocity)
        {
            return;
        }

        cutActive = true;

        if ((playerVelocity > minSoundBarrierVelocity) && (buildSB == null))
        {
            buildSB = Instantiate(SoundBarrierPrefab, transform.position,
                                  Quaternion.LookRotation(playerRigid.velocity));
        }

        // Casts swordLength ahead along the velocity; the hit must carry a SplitObject and must
        // not already be in splits.
        if (Physics.Raycast(new Ray(transform.position, playerRigid.velocity),
            out hit, swordLength, cutLayerMask) &&
            hit.transform.GetComponent<SplitMesh.SplitObject>() &&
            !splits.Contains(hit.transform.gameObject))
        {
            cutDirection = playerRigid.velocity.normalized;
            // The plane normal is perpendicular to the flight in the XY plane, so the plane holds
            // the flight path and splits the object along it.
            horizonDirection = CalculateVertical(cutDirection);
            plane = new Plane(horizonDirection, hit.point);

            hit.transform.GetComponent<SplitMesh.SplitObject>().Split(
                plane,
                out piece0,
                out piece1,
                out cutLength,
                out perfectKill);

            // The pieces sit on the cut line, so listing them keeps the next frame's raycast from
            // cutting them at once.
            splits.Add(hit.transform.gameObject);
            splits.Add(piece0);
            splits.Add(piece1);

            AddCutForce(piece0, piece1, horizonDirection);
            AddCutEffect(cutDirection, cutLength);

            // Each cut sets drag outright, slowing the player until DecreaseDrag wears it down.
            playerRigid.drag = velocityLoss;
            mySword.SwordCut(cutDirection);
        }
    }

    private void AddCutForce(GameObject piece0, GameObject piece1, Vector3 horizonDir)
    {
        // With -1, piece0 moves against horizonDir and piece1 along it.
        int adjust = -1;

        //位置
        piece0.transform.position += horizonDir * adjust * cutExcludeDistance * cutExcludeFactor;
        piece1.transform.position += -horizonDir * adjust * cutExcludeDistance * cutExcludeFactor;

        //获取碎片刚体
        Rigidbody piece0Rig = piece0.GetComponent<Rigidbody>();
        Rigidbody piece1Rig = piece1.GetComponent<Rigidbody>();

        //根据玩家飞行方向与被劈物体垂线的夹角适当折减爆炸力
        float angle = Vector3.Angle(horizonDir, Vector3.right);
        if (angle > 90)
        {
            angle = 180 - angle;
        }
        // This factor runs from 1 to 2. Vertical flight gives horizonDir = right, 0°, factor 1.
        // Horizontal flight gives (0,-1,0), 90°, factor 2.
        angle = 1 + angle / 90;

        //赋予力 外爆力 
        float eForce = cutExcludeForce * cutExcludeFactor;
        eForce = eForce * angle;

        // Multiplying by mass gives both pieces the same acceleration whatever their size.
        piece0Rig.AddForce(horizonDir * adjust * piece0Rig.mass * eForce);
        piece1Rig.AddForce(-horizonDir * adjust * piece1Rig.mass * eForce);
    }
    //切割特效
    private void AddCutEffect(Vector3 cutDir, float cutLength)
    {
        Transform cutEffect;
        if (perfectKill)//绝杀特效
        {
            cutEffect = Instantiate(cutEffectPrefab_Kill).transform;
        }
        else
        {
            cutEffect = Instantiate(cutEffectPrefab).transform;
        }

        // A NaN length would make the position and scale NaN, so it falls back to 1.
        if (float.IsNaN(cutLength))
        {
            cutLength = 1;
        }

        // Centres the effect half the cut beyond the sword tip. With swordLength 1 and cutLength 2
        // it sits 2 units ahead, stretched 2 along z.
        cutEffect.position = transform.position + cutDir * (cutLength / 2 + swordLength);
        cutEffect.rotation = Quaternion.LookRotation(cutDir);

        Vector3 size = cutEffect.localScale;
        size.z = cutLength;
        cutEffect.localScale = size;
    }

    private void DecreaseDrag()
    {
        // Clamped to 0..100. With recover 5 and a 0.02 s step, drag drops 0.1 per step.
        playerRigid.drag = Mathf.Clamp(
            playerRigid.drag - Time.fixedDeltaTime *
            (velocityLossRecover), 0f, 100f
        );
    }

    //碰撞箱
    private void OnCollisionEnter(Collision collision)
    {
        if (footProtected)
        {
            return;
        }
        // A BigEnemy ends any drag, blocks cutting until the next shot and pushes the player away
        // from the enemy's mesh centre (position plus centerPos). It raises difficulty by 1 on
        // contact.
        if (collision.transform.tag.Equals("BigEnemy"))
        {
            if (Rope.ropeState == RopeState.inDrag)
            {
                MouseEnd();
                haveHitWall = true;
            }
            Vector3 offset = collision.transform.GetComponent<SplitMesh.SplitObject>().MeshInfo.centerPos;
            playerRigid.AddForce((transform.position -
                                  (collision.transform.position + offset)).normalized * 300
                                 * Time.deltaTime);
            GameManager.AddGameDifficulty(1);
        }
        if (collision.transform.tag.Equals("RedWall"))
        {

            // Red walls push twice as hard, away from the wall's pivot rather than a mesh centre.
            playerRigid.AddForce((transform.position - (collision.transform.position)).normalized
                                 * 600 * Time.deltaTime);
            GameManager.AddGameDifficulty(1);
        }
    }

    /// <summary>
    /// Keeps the same pushes going while contact lasts, without ending the drag or adding
    /// difficulty again.
    /// </summary>
    private void OnCollisionStay(Collision collision)
    {
        if (footProtected)
        {
            return;
        }
        if (collision.transform.tag.Equals("BigEnemy"))
        {
            Vector3 offset = collision.transform.GetComponent<SplitMesh.SplitObject>().MeshInfo.centerPos;
            playerRigid.AddForce((transform.position -
                                  (collision.transform.position + offset)).normalized * 300
                                 * Time.deltaTime);
        }

        if (collision.transform.tag.Equals("RedWall"))
        {
            playerRigid.AddForce((transform.position - (collision.transform.position)).normalized
                                 * 600 * Time.deltaTime);
        }
    }

    private void DynamicGravity()
    {
        playerRigid.AddForce(Vector3.down * Time.fixedDeltaTime * _gravity);
    }

    private void SetDownTail()
    {
        if (Rope.ropeState != RopeState.inDrag)
        {
            // True only when falling and not dragging.
            downActive = (this.playerRigid.velocity.y < 0);
        }
        else
        {
            downActive = false;
        }
    }


    /// <summary>
    /// Spawns the rope as a child of the player. The first rope builds its line; a later one takes
    /// over the old rope's line and start point, so InheritData must run before the old one is
    /// destroyed.
    /// </summary>
    public void EquipRope(GameObject RopePerfab)
    {
        var newRop = GameObject.Instantiate(RopePerfab, transform).GetComponent<Rope>();
        newRop.PC = this;
        if (rope == null)
        {
            newRop.InitRope();
        }
        else
        {
            newRop.InheritData(rope);
            GameObject.Destroy(rope.gameObject);
        }
        rope = newRop;
    }

    /// <summary>
    /// Returns a unit vector in the XY plane perpendicular to v's XY part; z is ignored. For v =
    /// (2,1,0) the result is (-0.5,1,0) normalized, about (-0.447,0.894,0). A zero vector takes the
    /// first branch and yields (0,-1,0).
    /// </summary>
    public static Vector3 CalculateVertical(Vector3 v)
    {
        if (v.y == 0)
        {
            v = new Vector3(0, -1, 0);
        }
        else if (v.x == 0)
        {
            v = Vector3.right;
        }
        else
        {
            v = new Vector3(-v.y / v.x, 1, 0).normalized;
        }
        return v;
    }
}
