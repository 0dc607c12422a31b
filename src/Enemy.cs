/*
 * Gives a physics body a health value that tracks its Rigidbody mass and decides what happens to
 * the two pieces when it is split. SetSize fixes the reference health (size squared times 10, also
 * used as mass). SplitPiece then resets each piece's health to its own mass and compares it with
 * that reference and the parent's current health. Depending on the result it kills the parent,
 * turns pieces into ash, shrinks them to small enemies, or lets them fall as dead bodies.
 * Subclasses hook in through the empty virtual methods and the virtual death handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public float Health;
    private float originHealth;

    [HideInInspector]
    public Rigidbody enemyRigid;
    public bool isBigEnemy;
    public bool isDeadBody;

    [Header("Big Enemy")]
    public Vector2 splitTypeRatio;
    public Vector2 deadSplitRatio_Big;
    public Material deadBodyMat;

    [Header("Small Enemy")]
    public float splitSmallRatio;
    public Vector2 deadSplitRatio_Small;
    public Material liveSmallMat;

    [Header("Dead Body")]
    public float splitDeadBodyRatio;

    private const float deadDrag = 30f;

    public GameObject KillAshPrefab;
    private void Awake()
    {
        enemyRigid = GetComponent<Rigidbody>();
        InitialHealth();
    }

    private void Start()
    {
        enemyRigid.isKinematic = false;
        InStart();
    }

    protected void InitialHealth()
    {
        Health = enemyRigid.mass;
    }

    /// <summary>
    /// Example: size 2 gives scale 2, Health 40, mass 40 and originHealth 40.
    /// </summary>
    public void SetSize(float size)
    {
        transform.localScale = Vector3.one * size;
        Health = size * size * 10f;

        enemyRigid.mass = Health;
        originHealth = Health;

        InitWhenBuild();
    }

    public bool SplitPiece(GameObject p0, GameObject p1)
    {
        var p0_E = p0.GetComponent<Enemy>();
        var p1_E = p1.GetComponent<Enemy>();

        // Pieces inherit the parent's reference health so their ratios stay measured against the
        // original build size across repeated splits.
        p0_E.originHealth = originHealth;
        p1_E.originHealth = originHealth;
        p0_E.InitialHealth();
        p1_E.InitialHealth();

        float HP_0 = p0_E.Health;
        float HP_1 = p1_E.Health;

        // Example: a parent built at 40 and still at 40, split into pieces of mass 30 and 10,
        // gives ratios 0.75 and 0.25 against both references, so both maxima are 0.75.
        float HP_0_ratio = HP_0 / originHealth;
        float HP_1_ratio = HP_1 / originHealth;

        float max_fRatio = Mathf.Max(HP_0_ratio, HP_1_ratio);
        float max_HP_R = Mathf.Max(HP_0 / Health, HP_1 / Health);

        if (isDeadBody)
        {
            InDeadBodySplit();
            ClassifyEnemy_Dead(HP_0_ratio, p0_E);
            ClassifyEnemy_Dead(HP_1_ratio, p1_E);
            return false;
        }

        if (isBigEnemy)
        {
            // The parent dies when either maximum falls strictly inside the deadSplitRatio_Big
            // range; e.g. with a range of (0.6, 0.9) the 0.75 split above kills it, and true is
            // returned only on this path.
            if ((max_fRatio > deadSplitRatio_Big.x & max_fRatio < deadSplitRatio_Big.y) | 
                (max_HP_R > deadSplitRatio_Big.x & max_HP_R < deadSplitRatio_Big.y))
            {
                InEnemyDie();
                p0_E.BigEnemyDie();
                p1_E.BigEnemyDie();
                return true;
            }
            Debug.Log("is big alive " + HP_0_ratio + " " + HP_0 + "  " + Health);
            ClassifyEnemy_Big(HP_0_ratio, p0_E);
            ClassifyEnemy_Big(HP_1_ratio, p1_E);
        }
        else
        {
            // Small enemies test only the ratio against the parent's current health.
            if (max_HP_R > deadSplitRatio_Small.x & max_HP_R < deadSplitRatio_Small.y)
            {
                Debug.Log("is Small Die " + max_HP_R + "  " + Health);
                p0_E.SmallEnemyDie();
                p1_E.SmallEnemyDie();
                return false;
            }
            ClassifyEnemy_Small(HP_0 / Health, p0_E);
            ClassifyEnemy_Small(HP_1 / Health, p1_E);
        }
        return false;
    }

    protected virtual void ClassifyEnemy_Big(float hR, Enemy e)
    {
        // Piece thresholds: at or below splitTypeRatio.x it becomes ash worth 1 point, at or below
        // .y it becomes a small enemy, and above that it stays big.
        if (hR <= splitTypeRatio.x)
        {
            e.gameObject.AddComponent<EnemyAsh>().SetAshInfo(e.Health, 0);
            e.gameObject.tag = "Ash";
            ScoreRecord.instance.AddScore(1);
            return;
        }
        if (hR <= splitTypeRatio.y)
        {
            e.isBigEnemy = false;
            e.GetComponent<Renderer>().material = liveSmallMat;
            e.gameObject.tag = "SmallEnemy";
            Debug.Log("Become Small " + hR);
            return;
        }
        e.isBigEnemy = true;
    }

    private void ClassifyEnemy_Small(float hR, Enemy e)
    {

        if (hR <= splitSmallRatio)
        {
            e.SmallEnemyDie();
            return;
        }
    }

    private void ClassifyEnemy_Dead(float hR, Enemy e)
    {
        if (hR <= splitDeadBodyRatio)
        {
            e.gameObject.AddComponent<EnemyAsh>().SetAshInfo(e.Health, 1);
            e.gameObject.tag = "Ash";
        }
        else
        {
            e.enemyRigid.useGravity = true;
            e.StartCoroutine(e.IncreaseMass());
        }
    }

    public virtual void BigEnemyDie()
    {
        isDeadBody = true;
        enemyRigid.useGravity = true;
        GetComponent<Renderer>().material = deadBodyMat;
        StartCoroutine(IncreaseMass());
        gameObject.tag = "DeadEnemy";

        GameObject eff = Instantiate(KillAshPrefab, transform.position, transform.rotation);
        eff.transform.localScale = transform.localScale;
        Destroy(eff, 1f);
    }

    /// <summary>
    /// Ramps mass and drag from 5% to 100% of their targets over 2 seconds, then settles at 1.2
    /// times the starting mass and full deadDrag; a body of mass 40 starts near 2 and ends at 48.
    /// </summary>
    private IEnumerator IncreaseMass()
    {
        float eMass = enemyRigid.mass;
        float M_ratio = 0.01f;
        float t = 0f;
        float duration = 2f;
        while (t < duration)
        {
            t += Time.deltaTime;
            yield return null;
            M_ratio = Mathf.Lerp(0.05f, 1f, t / duration);
            enemyRigid.mass = eMass * M_ratio;
            enemyRigid.drag = deadDrag * M_ratio;
        }
        enemyRigid.mass = eMass * 1.2f;
        enemyRigid.drag = deadDrag;
    }

    public virtual void SmallEnemyDie()
    {
        gameObject.AddComponent<EnemyAsh>().SetAshInfo(Health, 0);
        gameObject.tag = "Ash";
        ScoreRecord.instance.AddScore(1);
    }

    protected virtual void InStart()
    {

    }

    protected virtual void InitWhenBuild()
    {

    }

    public virtual void BeGrasped()
    {

    }

    /// <summary>
    /// One chance in five per dead-body split to raise difficulty by 1 through the int overload.
    /// </summary>
    protected virtual void InDeadBodySplit()
    {

        if (Random.Range(0f, 1f) < 0.2f)
        {
            GameManager.AddGameDifficulty(1);
        }
    }

    protected virtual void InEnemyDie()
    {
        ScoreRecord.instance.AddScore(5);
        GameManager.AddGameDifficulty(-0.1f);
    }
}
