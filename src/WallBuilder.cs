/*
 * Fills a climbing shaft procedurally: left and right columns of randomly sized blocks, plus
 * enemies and buffs at random x. Each kind has its own height cursor, and BuildWall advances every
 * cursor up to buildHeightTarget. Update raises that target by a third of buildHeightInterval
 * whenever the player climbs within a third of the interval below it; RefreshTargetHeight then
 * builds to the new target and deletes blocks lying more than one interval beneath it. Blocks can
 * be reused from per-type pools that AddIntoPool fills, and higher types grow likelier with
 * GameManager.GameDifficulty.
 */
using UnityEngine;
using System.Collections.Generic;

public class WallBuilder : MonoBehaviour
{
    [Header("Wall")]
    public List<GameObject> wallPrefab;
    /// <summary>
    /// The first type i whose entry times GameDifficulty exceeds a 0..99 roll is picked; entry 0 is
    /// never read.
    /// </summary>
    public List<float> wallDifficultLinked;
    public Transform leftWallsTrans;
    public Transform rightWallsTrans;

    public Transform startPointMin_Left;
    public Transform startPointMax_Left;
    public Transform startPointMin_Right;
    public Transform startPointMax_Right;

    private Vector3 wallPos_Left;
    private Vector3 wallPos_Right;

    /// <summary>
    /// x and y hold the x positions of the column's min and max markers, the band the column is
    /// kept inside.
    /// </summary>
    private Vector2 edgeRange_Left;
    private Vector2 edgeRange_Right;

    public float startHeight;
    private float buildHeightTarget;
    public float buildHeightInterval;
    public Transform PlayerTrans;

    private float clearDistance;
    private float targetClearHeight;

    public Transform[] wallPoolTrans;
    /// <summary>
    /// Counts the blocks parked under each pool parent; AddIntoPool destroys returned blocks once a
    /// type holds 25.
    /// </summary>
    private int[] wallPoolCapcity;
    private const int _MaxWallPoolCapcity = 25;

    [Header("Decoration")]
    public List<GameObject> wallDecorationPrefab;
    public DecorationManager DecoM;
    public float decorationP;
    public float decorationVpossible;
    public int allowVindex;

    [Header("Enemy")]
    public Transform enemyTrans;
    public Vector2 enemySizeRange;
    public Vector2 enemyPosRange;
    public Vector2 enemyAddHeightRange;
    public List<GameObject> EnemyPrefab;
    public List<float> enemyDifficultLinked;

    private Vector3 enemyPos;
    private float enemyHeight = -1.5f;

    [Header("Buff")]
    public List<GameObject> buffPrefab;
    public Vector2 posXRange;
    public Vector2 heightIntervalRange;
    public Transform buffTrans;
    private Vector3 buffPos;
    private float buffHeightInterval;
    private float buffHeight;


    void Start()
    {
        // Blocks more than one build interval below the target are deleted.
        clearDistance = buildHeightInterval;

        edgeRange_Left = new Vector2(startPointMin_Left.position.x, startPointMax_Left.position.x);
        wallPos_Left = (startPointMin_Left.position + startPointMax_Left.position) / 2;

        edgeRange_Right = new Vector2(startPointMin_Right.position.x, startPointMax_Right.position.x);
        wallPos_Right = (startPointMin_Right.position + startPointMax_Right.position) / 2;

        // The first build runs from the markers' midpoints up to one interval above startHeight.
        buildHeightTarget = startHeight + buildHeightInterval;

        // ENEMY
        enemyHeight = startHeight + 4;
        buffHeight = startHeight;
        wallPoolCapcity = new int[wallPoolTrans.Length];
        BuildWall();
    }

    void Update()
    {
        // E.g. interval 30 and target 60: past y 50 the target becomes 70, keeping the build ahead
        // of the player.
        if (PlayerTrans.position.y > buildHeightTarget - buildHeightInterval / 3)
        {
            RefreshTargetHeight(buildHeightTarget + buildHeightInterval / 3);
        }
    }

    Transform GetWallTrans_fromPool(int wallType)
    {
        // The stored count, not the child count, decides; the block handed out is child 0 and
        // stays there until the caller reparents it.
        if (wallPoolCapcity[wallType] > 0)
        {
            wallPoolCapcity[wallType]--;
            return wallPoolTrans[wallType].GetChild(0);
        }
        return null;
    }

    public void AddIntoPool(Transform wall, int wallType)
    {
        if (wallPoolCapcity[wallType] >= _MaxWallPoolCapcity)
        {
            Destroy(wall.gameObject);
            return;
        }
        else
        {
            wallPoolCapcity[wallType]++;
            // Setting parent keeps the block's world position until BuildWall places it again.
            wall.parent = wallPoolTrans[wallType];
        }
        
    }

    void BuildWall()
    {
        // Caps enemy placement attempts per call at 500 so overlapping spots cannot loop forever.
        int spawnCnt = 500;
        while (wallPos_Left.y < buildHeightTarget)
        {
            bool isPoolUsed = true;
            // Uniform scale from 1 to 3; the same value is the height the block takes in the
            // column.
            float wallWidth = Random.Range(1f, 3f);
            int wallType = RandomType_wall();
            Transform wallLeftTrans = GetWallTrans_fromPool(wallType);
            if (wallLeftTrans == null)
            {
                isPoolUsed = false;
                wallLeftTrans = Instantiate(wallPrefab[wallType]).transform;
            }
            wallLeftTrans.parent = leftWallsTrans;
            wallLeftTrans.localScale = Vector3.one * wallWidth;
            // From here wallWidth is the half extent. The cursor rises by one half before placing,
            // so the block is centred on it, and by the other half after it.
            wallWidth /= 2;
            // Keeps the block inside the band with a random inset up to 0.5, e.g. band 2..6, half
            // width 1, x 0.5: x becomes 3 plus 0..0.5.
            if (wallPos_Left.x + wallWidth < edgeRange_Left.x)
            {
                wallPos_Left.x = edgeRange_Left.x + wallWidth;
                wallPos_Left.x += Random.Range(0f, 0.5f);
            }
            if (wallPos_Left.x + wallWidth > edgeRange_Left.y)
            {
                wallPos_Left.x = edgeRange_Left.y - wallWidth;
                wallPos_Left.x -= Random.Range(0f, 0.5f);
            }
            wallPos_Left.y += wallWidth;
            // Depth jitter grows with size: half width 0.5 allows none, 1.5 allows up to 1 either
            // way.
            float unflatten = wallWidth - 0.5f;
            wallLeftTrans.position = wallPos_Left + new Vector3(0, 0f, Random.Range(-unflatten, unflatten));
            // Integer Range excludes the maximum, so yaw is -8..11 degrees here and -12..7 on the
            // right.
            wallLeftTrans.rotation = Quaternion.Euler(0f, Random.Range(-8, 12), 0f);
            // Only newly instantiated type-0 blocks get extras; a pooled block is placed as is.
            if (wallType == 0)
            {
                if (!isPoolUsed)
                {
                    if (Random.Range(0f, 1f) < 0.4f)
                    {
                        // With 40% chance a smaller copy, scale 0.5 to 1, is scattered within the
                        // block's extent and up to 0.5 toward negative z.
                        Transform radish = Instantiate(wallPrefab[0]).transform;
                        radish.parent = wallLeftTrans;
                        radish.position = wallPos_Left + new Vector3(
                            Random.Range(-wallWidth, wallWidth),
                            Random.Range(-wallWidth, wallWidth),
                            Random.Range(-0.5f, 0f));
                        radish.localScale = Random.Range(0.5f, 1f) * Vector3.one;
                    }

                    // ADD WALL DECORATION
                    if (Random.Range(0f, 1f) < decorationP)
                    {
                        int deco_Type = Random.Range(0, wallDecorationPrefab.Count);
                        Transform decoObj = Instantiate(wallDecorationPrefab[deco_Type]).transform;
                        decoObj.parent = wallLeftTrans;
                        // Scales by 0.5 to 1.2 times the full block width, since wallWidth is
                        // already halved.
                        decoObj.localScale *= Random.Range(0.5f, 1.2f) * wallWidth * 2;
                        // BACK ON WALL?
                        if (Random.Range(0f, 1f) < decorationVpossible & deco_Type < allowVindex)
                        {
                            decoObj.rotation = Quaternion.Euler(0f, -90, 0f);
                            decoObj.localPosition = new Vector3(0.51f,
                                0f, Random.Range(0.3f, -0.3f));
                        }
                        else
                        {
                            decoObj.localPosition = new Vector3(Random.Range(0.2f, 0f), 0f, -0.51f);
                        }
                        DecoM.wallDecorations.Add(decoObj.GetComponent<wallDecoration>());
                    }
                }
            }
            wallPos_Left.y += wallWidth;
        }
        while (wallPos_Right.y < buildHeightTarget)
        {
            bool isPoolUsed = true;
            float wallWidth = Random.Range(1f, 3f);
            int wallType = RandomType_wall();
            Transform wallRightTrans = GetWallTrans_fromPool(wallType);
            if (wallRightTrans == null)
            {
                isPoolUsed = false;
                wallRightTrans = Instantiate(wallPrefab[wallType]).transform;
            }
            wallRightTrans.parent = rightWallsTrans;
            wallRightTrans.localScale = Vector3.one * wallWidth;
            wallWidth /= 2;
            // The right column tests x minus the half width against both ends of its band, and its
            // random nudges point the other way.
            if (wallPos_Right.x - wallWidth > edgeRange_Right.y)
            {
                wallPos_Right.x = edgeRange_Right.y - wallWidth;
                wallPos_Right.x += Random.Range(0f, 0.5f);
            }
            if (wallPos_Right.x - wallWidth < edgeRange_Right.x)
            {
                wallPos_Right.x = edgeRange_Right.x + wallWidth;
                wallPos_Right.x -= Random.Range(0f, 0.5f);
            }
            wallPos_Right.y += wallWidth;

            float unflatten = wallWidth - 0.5f;
            wallRightTrans.position = wallPos_Right + new Vector3(0, 0f, Random.Range(-unflatten, unflatten));
            wallRightTrans.rotation = Quaternion.Euler(0f, Random.Range(-12, 8), 0f);
            // SPECIAL WALLS
            if (wallType == 0)
            {
                if (!isPoolUsed)
                {
                    if (Random.Range(0f, 1f) < 0.4f)
                    {
                        Transform radish = Instantiate(wallPrefab[0]).transform;
                        radish.parent = wallRightTrans;
                        radish.position = wallPos_Right + new Vector3(
                            Random.Range(-wallWidth, wallWidth),
                            Random.Range(-wallWidth, wallWidth),
                            Random.Range(-0.5f, 0f));
                        radish.localScale = Random.Range(0.5f, 1f) * Vector3.one;
                    }

                    // ADD WALL DECORATION
                    if (Random.Range(0f, 1f) < decorationP)
                    {
                        int deco_Type = Random.Range(0, wallDecorationPrefab.Count);
                        Transform decoObj = Instantiate(wallDecorationPrefab[deco_Type]).transform;
                        decoObj.parent = wallRightTrans;
                        decoObj.localScale *= Random.Range(0.5f, 1.2f) * wallWidth * 2;
                        // BACK ON WALL?
                        if (Random.Range(0f, 1f) < decorationVpossible & deco_Type < allowVindex)
                        {
                            decoObj.rotation = Quaternion.Euler(0f, -90, 0f);
                            // Mirrored to local x -0.51 for the right column; front decorations
                            // here are also turned 180 degrees.
                            decoObj.localPosition = new Vector3(-0.51f, 0f,
                                Random.Range(0.3f, -0.3f));
                        }
                        else
                        {
                            decoObj.localPosition = new Vector3(Random.Range(-0.2f, 0f), 0f, -0.51f);
                            decoObj.rotation = Quaternion.Euler(0f, 180, 0f);
                        }
                        DecoM.wallDecorations.Add(decoObj.GetComponent<wallDecoration>());
                    }
                }
            }
            wallPos_Right.y += wallWidth;
        }

        // Each attempt picks an x and a rise above the cursor; a free spot places an enemy and
        // moves the cursor by the rise plus half the size, e.g. cursor 10, rise 3, size 2: enemy
        // at 13, cursor 14. A blocked spot retries from the same cursor.
        while (enemyHeight < buildHeightTarget)
        {
            float heightChange = Random.Range(enemyAddHeightRange.x, enemyAddHeightRange.y);
            enemyPos = new Vector3(
                Random.Range(enemyPosRange.x, enemyPosRange.y),
                enemyHeight + heightChange,
                0f);
            float enemySize = Random.Range(enemySizeRange.x, enemySizeRange.y);
            if (spawnCnt <= 0)
            {
                Debug.LogError("LOOP Endless");
                break;
            }
            spawnCnt--;
            // CheckBox takes half extents, so the tested box matches the enemy's full size.
            if (!Physics.CheckBox(enemyPos, Vector3.one * enemySize / 2))
            {
                Transform newEnemy = Instantiate(EnemyPrefab[RandomType_enemy()], enemyTrans).transform;
                newEnemy.GetComponent<Enemy>().SetSize(enemySize);
                enemyHeight += heightChange;
                newEnemy.position = new Vector3(
                    enemyPos.x,
                    enemyHeight,
                    0f);
                enemyHeight += enemySize / 2;
            }
        }
        while (buffHeight < buildHeightTarget)
        {
            // Lerps from heightIntervalRange.x at difficulty 0 to y at 100, clamped beyond, e.g.
            // 5..15 at 50 gives 10.
            buffHeightInterval = Mathf.Lerp(
                heightIntervalRange.x, heightIntervalRange.y, GameManager.GameDifficulty / 100f);
            int buffType = Random.Range(0, buffPrefab.Count);

            buffPos = new Vector3(Random.Range(posXRange.x, posXRange.y), buffHeight + buffHeightInterval, 0f);
            Instantiate(buffPrefab[buffType], buffPos, Quaternion.identity).transform.parent = buffTrans;
            buffHeight = buffPos.y;
        }
    }

    /// <summary>
    /// Returns the first type from 1 up whose threshold exceeds a 0..99 roll, else 0; e.g.
    /// difficulty 50 with entries 0.4 and 0.8 for types 1 and 2: roll 15 gives 1, 30 gives 2, 60
    /// gives 0.
    /// </summary>
    int RandomType_wall()
    {
        int randnum = Random.Range(0, 100);
        for (int i=1; i<wallPrefab.Count; i++)
        {
            if (randnum < GameManager.GameDifficulty * wallDifficultLinked[i])
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Same scheme for enemy types, using enemyDifficultLinked.
    /// </summary>
    int RandomType_enemy()
    {
        int randnum = Random.Range(0, 100);
        for (int i = 1; i < EnemyPrefab.Count; i++)
        {
            if (randnum < GameManager.GameDifficulty * enemyDifficultLinked[i])
            {
                return i;
            }
        }
        return 0;
    }

    public void RefreshTargetHeight(float newHeight)
    {
        buildHeightTarget = newHeight;
        BuildWall();
        // CLEAR
        targetClearHeight = buildHeightTarget - clearDistance;
        // LEFT
        while (true)
        {
            // Removes from child 0 and stops at the first block high enough, since blocks join
            // each column bottom to top; DestroyImmediate lets the next GetChild(0) see the
            // following block.
            Transform t = leftWallsTrans.GetChild(0);
            // Compares local y plus the full scale, e.g. target 70 and distance 30 remove blocks
            // with y + scale below 40.
            if (t.localPosition.y + t.localScale.y < targetClearHeight)
            {
                DestroyImmediate(t.gameObject);
            }
            else break;
        }
        while (true)
        {
            Transform t = rightWallsTrans.GetChild(0);
            if (t.localPosition.y + t.localScale.y < targetClearHeight)
            {
                DestroyImmediate(t.gameObject);
            }
            else break;
        }
    }
}
