/*
 * An enemy that starts a countdown when grasped and then explodes. Walls in range become smooth
 * walls, and players without foot protection are pushed away while game difficulty rises. Dying
 * before the countdown reaches its no-return point cancels the blast. When a big ice enemy splits,
 * big pieces can inherit a countdown that is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IceEnemy : Enemy {

    [Header("Ice")]
    public Animator iceAnim;
    const string iceExploseCountDown = "CountDown";
    const string iceExplose = "IceExplose";

    public Material smoothMat;
    public float exploseRange;      //爆炸范围
    public float exploseForce;      //击退玩家的力
    public float actualCountDownDuration;

    bool ready2Explose;     //是否准备爆炸
    bool cantStop;          //是否一旦启动就再也无法停止了
    bool haveExplosed;
    bool finishExplosed;

    public GameObject iceSign;

    protected override void InStart()
    {
        // The sign stays visible only when InitWhenBuild has armed the enemy.
        if (!ready2Explose) {
            iceSign.SetActive(false);
        }
    }

    protected override void InitWhenBuild()
    {
        ready2Explose = true;
        // Range and force scale with the x scale, so a scale of 2 doubles both.
        exploseRange *= transform.localScale.x;
        exploseForce *= transform.localScale.x;
    }

    public override void BeGrasped()
    {
        // Grasping again never restarts the countdown.
        if (haveExplosed)
            return;
        haveExplosed = true;
        iceAnim.SetTrigger(iceExploseCountDown);
        StartCoroutine(ExploseCountDown());
    }

    protected override void InEnemyDie()
    {
        // Once cantStop is set, death no longer disarms the enemy. The sign is unparented here so
        // it outlives the enemy for two seconds.
        if (!cantStop)
        {
            ready2Explose = false;
            iceAnim.SetBool(iceExplose, false);
            iceSign.transform.parent = null;
            Destroy(iceSign, 2f);
        }
        base.InEnemyDie();
    }
    IEnumerator ExploseCountDown() {
        // Real-time waits ignore Time.timeScale. After the countdown, death can no longer cancel,
        // and the blast fires 0.5 s later if the enemy is still armed.
        yield return new WaitForSecondsRealtime(actualCountDownDuration);
        cantStop = true;
        yield return new WaitForSecondsRealtime(0.5f);
        if (ready2Explose)
            ExploseIce();
    }

    void ExploseIce() {
        Collider[] effectedObj = Physics.OverlapSphere(transform.position, exploseRange);
        foreach (var obj in effectedObj)
        {
            if (obj.tag.Equals("Wall") | obj.tag.Equals("RedWall"))     //如果是墙则把墙体变光滑
            {
                obj.GetComponent<Renderer>().material = smoothMat;
                obj.gameObject.tag = "SmoothWall";
            }
            else if (obj.tag.Equals("Player"))    //如果是玩家则增加击退
            {
                // Protected players get neither the push nor the difficulty increase.
                if (!obj.GetComponent<PlayerControl>().footProtected)
                {
                        // The push points from the explosion centre towards the player.
                        obj.GetComponent<Rigidbody>().AddForce((obj.transform.position - transform.position).normalized * exploseForce);
                		GameManager.AddGameDifficulty(2);
                }
            }
        }
        finishExplosed = true;
    }

    public override void SmallEnemyDie()
    {
        // A small ice enemy becomes blue ash, sized by its health.
        gameObject.AddComponent<EnemyAsh>().SetAshInfo(Health, 1);
        gameObject.tag = "Ash";
        return;
    }

    /// <summary>
    /// A piece whose health ratio is at most splitTypeRatio.x becomes ash, and one at most
    /// splitTypeRatio.y becomes small. Anything above both stays big.
    /// </summary>
    protected override void ClassifyEnemy_Big(float hR, Enemy e) {
        if (hR <= splitTypeRatio.x) {
            e.gameObject.AddComponent<EnemyAsh>().SetAshInfo(e.Health, 1);
            e.gameObject.tag = "Ash";
        }
        else if (hR <= splitTypeRatio.y) {
            e.isBigEnemy = false;
            e.GetComponent<Renderer>().material = liveSmallMat;
            e.gameObject.tag = "SmallEnemy";
            Debug.Log("Become Small " + hR);
        }
        else { 
            e.isBigEnemy = true;
            // A big piece split off during a running countdown starts its own countdown and is
            // armed to explode.
            if (haveExplosed && !finishExplosed) {
                e.BeGrasped();
                e.GetComponent<IceEnemy>().ready2Explose = true;
            }
        }
    }
    
}
