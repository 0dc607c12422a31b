/*
 * Checks single game rules, mostly by calling game methods directly: SplitObject.Split through
 * Cut, GameManager difficulty arithmetic, PlayerControl.CalculateVertical, the wall pool, the
 * rising hazard, rope states and the sword options. Enemies come from JobTests.SpawnEnemy, and
 * Spawn puts them at (0, 20, 0) unless a test moves them. The cutting tests switch Canvas_Game on
 * first and then read score texts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SplitMesh;
using Xunit;
using static World;

/// <summary>The rules that the jobs rest on, related cases grouped.</summary>
public class RuleTests
{
    /// <summary>
    /// The defaults give a size-2 enemy of prefab 0 centered at x = 0, so the cut positions below
    /// fall between -1 and 1.
    /// </summary>
    static Enemy Spawn(int type = 0, float size = 2) => JobTests.SpawnEnemy(type, size, new Vector3(0, 20, 0));

    /// <summary>Cuts by a vertical plane at x, so the left piece's share of the width is (x + size/2) / size.</summary>
    static (GameObject, GameObject, float, bool) Cut(Component target, float x)
    {
        // The plane has normal +x through (x, 0, 0). p0 is the piece on the negative side and p1
        // the other. length and kill are passed through as Split reports them.
        target.GetComponent<SplitObject>().Split(new Plane(Vector3.right, new Vector3(x, 0, 0)),
            out GameObject p0, out GameObject p1, out float length, out bool kill);
        return (p0, p1, length, kill);
    }

    [Fact]
    public void SplitObjectPiecesTakeSidesAndVolumeShares()
    {
        Load();
        Obj("Canvas_Game").SetActive(true);
        Frames(1);
        var enemy = Spawn();
        // The cut at -0.5 gives a left share of (-0.5 + 1) / 2 = 0.25, so the masses are 10 and 30
        // out of 40. The mesh bounds are half the world size, so the cut sits at local -0.25 and
        // the left piece's center at (-0.5 - 0.25) / 2 = -0.375. This cut is no kill, and the
        // original is destroyed the next frame.
        var (p0, p1, length, kill) = Cut(enemy, -0.5f);
        Assert.Equal(-0.5f, p0.GetComponent<MeshFilter>().mesh.bounds.max.x * 2, 2);
        Assert.Equal(-0.5f, p1.GetComponent<MeshFilter>().mesh.bounds.min.x * 2, 2);
        Assert.Equal(10f, p0.GetComponent<Rigidbody>().mass, 2);
        Assert.Equal(30f, p1.GetComponent<Rigidbody>().mass, 2);
        Assert.Equal(System.MathF.Sqrt(8), length, 2);
        Assert.Equal(-0.375f, p0.GetComponent<SplitObject>().MeshInfo.centerPos.x, 2);
        Assert.False(kill);
        Frames(1);
        Assert.True(enemy == null);
    }

    [Fact]
    public void BigEnemyPiecesBecomeAshSmallOrStayBig()
    {
        Load();
        Obj("Canvas_Game").SetActive(true);
        Frames(1);
        // At -0.8 the left share is 0.1, so that piece becomes Ash with an EnemyAsh and adds 1 to
        // the score, while the rest stays BigEnemy. Cutting the big piece again at -0.3 gives a
        // SmallEnemy that is no longer big, and a part that stays BigEnemy.
        var (ash, big, _, _) = Cut(Spawn(), -0.8f);
        Assert.Equal("Ash", ash.tag);
        Assert.NotNull(ash.GetComponent<EnemyAsh>());
        Assert.Equal("BigEnemy", big.tag);
        Assert.Equal(1, int.Parse(Get<Text>("AddScoreText").text));
        var (small, stays, _, _) = Cut(big.GetComponent<Enemy>(), -0.3f);
        Assert.Equal("SmallEnemy", small.tag);
        Assert.False(small.GetComponent<Enemy>().isBigEnemy);
        Assert.Equal("BigEnemy", stays.tag);
    }

    [Fact]
    public void SmallEnemyDiesOrSplitsIntoAsh()
    {
        Load();
        Obj("Canvas_Game").SetActive(true);
        Frames(1);
        // Cutting a small enemy in half gives two Ash pieces and no kill. The kill score reads 2
        // one frame later.
        var small = Spawn();
        small.isBigEnemy = false;
        small.tag = "SmallEnemy";
        var (a, b, _, kill) = Cut(small, 0);
        Assert.False(kill);
        Assert.Equal("Ash", a.tag);
        Assert.Equal("Ash", b.tag);
        Frames(1);
        Assert.Equal("2", Get<Text>("KillScoreText").text);
    }

    [Fact]
    public void DeadBodySplitsIntoBlueAshOrFalls()
    {
        Load();
        Obj("Canvas_Game").SetActive(true);
        Frames(1);
        // An even cut of a big enemy is a kill, and the returned body falls under gravity. Cutting
        // that body near an edge makes Ash and a falling DeadEnemy but no second kill. A blue ash
        // effect shows within 2 frames.
        var (body, _, _, kill) = Cut(Spawn(), 0);
        Assert.True(kill);
        Assert.True(body.GetComponent<Rigidbody>().useGravity);
        var (ash, falls, _, deadKill) = Cut(body.GetComponent<Enemy>(), -0.8f);
        Assert.False(deadKill);
        Assert.Equal("Ash", ash.tag);
        Assert.Equal("DeadEnemy", falls.tag);
        Assert.True(falls.GetComponent<Rigidbody>().useGravity);
        Frames(2);
        Assert.Contains(EngineHost.SceneObjects, g => g.name == "AshEffect_Blue(Clone)");
    }

    [Fact]
    public void AshHidesThenGoesAndLetsGoOfTheRope()
    {
        Load();
        StartClimb();
        var enemy = Spawn(0, 1);
        // The rope is hung on the enemy by hand before EnemyAsh starts. By 0.6 s the mesh is
        // hidden and the collider is a trigger. By 1.6 s the object is gone while the rope
        // survives and heads back.
        Player.rope.transform.parent = enemy.transform;
        enemy.gameObject.AddComponent<EnemyAsh>().SetAshInfo(10);
        Seconds(0.6f);
        Assert.False(enemy.GetComponent<MeshRenderer>().enabled);
        Assert.True(enemy.GetComponent<MeshCollider>().isTrigger);
        Seconds(1);
        Assert.True(enemy == null);
        Assert.True(Player.rope != null);
        Assert.Equal(RopeState.inBack, Rope.ropeState);
    }

    [Fact]
    public void DifficultyBandsAndAdditions()
    {
        Load();
        Frames(1);
        // At 20, a fractional amount is scaled: +0.1 gives 22 and -0.1 returns to 20. Large
        // additions stop at 100, and AddGameDifficulty() with no argument leaves 100 as it is.
        GameManager.GameDifficulty = 20;
        GameManager.AddGameDifficulty(0.1f);
        Assert.Equal(22, GameManager.GameDifficulty);
        GameManager.AddGameDifficulty(-0.1f);
        Assert.Equal(20, GameManager.GameDifficulty);
        GameManager.AddGameDifficulty(200);
        Assert.Equal(100, GameManager.GameDifficulty);
        GameManager.AddGameDifficulty();
        Assert.Equal(100, GameManager.GameDifficulty);
        GameManager.GameDifficulty = 50;
        // A decrease speed of 0.5 takes 50 down to 49 within 0.6 s. With the player at 200 it
        // holds at 49, and at 400 it climbs back to 50.
        GameManager.GM.GameDifficultyDecreaseSpeed = 0.5f;
        Seconds(0.6f);
        Assert.Equal(49, GameManager.GameDifficulty);
        Player.transform.position = new Vector3(0, 200, 0);
        Seconds(0.6f);
        Assert.Equal(49, GameManager.GameDifficulty);
        Player.transform.position = new Vector3(0, 400, 0);
        Seconds(0.6f);
        Assert.Equal(50, GameManager.GameDifficulty);
    }

    [Fact]
    public void CalculateVerticalIsPerpendicularInXY()
    {
        // Each result has unit length and lies in the XY plane. The z part of the input has no
        // effect, so (3, 0, 5) gives straight down.
        Assert.Equal(new Vector3(-1, 1, 0).normalized, PlayerControl.CalculateVertical(new Vector3(1, 1, 0)));
        Assert.Equal(Vector3.down, PlayerControl.CalculateVertical(new Vector3(3, 0, 5)));
        Assert.Equal(Vector3.right, PlayerControl.CalculateVertical(new Vector3(0, 2, 0)));
    }

    [Fact]
    public void WallTypesFollowDifficulty()
    {
        Load();
        Frames(1);
        // At full difficulty, building up to y 25 must make both smooth and red walls.
        GameManager.GameDifficulty = 100;
        Player.transform.position = new Vector3(0, 25, 0);
        Frames(1);
        Assert.True(Count("SmoothWall") > 0);
        Assert.True(Count("RedWall") > 0);
        foreach (string column in new[] { "LeftWalls", "RightWalls" })
        {
            // In child order, neighbouring blocks never overlap. Their centers are at least half
            // their summed heights apart, so blocks 2 and 4 tall need 3, with 0.001 of slack for
            // float error.
            var blocks = Obj(column).transform.Cast<Transform>().ToList();
            for (int i = 1; i < blocks.Count; i++)
                Assert.True(blocks[i].position.y - blocks[i - 1].position.y >= (blocks[i].localScale.y + blocks[i - 1].localScale.y) / 2 - 0.001f);
        }
    }

    [Fact]
    public void LockedRopeAndSwordAreNotEquippedAndPagesReopenAtOnce()
    {
        Load();
        Frames(1);
        // Without a high enough record, rope 1 shows a lock asking for 100, and hiding the page
        // keeps rope 0 (max length 9) and saves index 0. The page must reopen when shown again 0.1
        // s after hiding.
        Program.Click("RopePage", "ShowRopePage");
        Frames(1);
        Program.Click("RopePage", "TurnRight");
        Assert.True(Get<RopePage>("RopePage").Lock.activeSelf);
        Assert.Equal("100", Get<RopePage>("RopePage").LockText.text);
        Program.Click("RopePage", "HideRopePage");
        Seconds(0.1f);
        Program.Click("RopePage", "ShowRopePage");
        Seconds(0.5f);
        Assert.True(Obj("RopePage").activeSelf);
        Assert.Equal(9, Player.rope.maxLength);
        Assert.Contains("\"RopeIndex\":0", SaveFile);
        Program.Click("SwordPage", "ShowSwordPage");
        Frames(1);
        // The sword one turn left asks for 200, and Sword stays equipped with index 0 saved.
        Program.Click("SwordPage", "TurnLeft");
        Assert.Equal("200", Get<SwordPage>("SwordPage").LockText.text);
        Program.Click("SwordPage", "HideSwordPage");
        Seconds(0.1f);
        Program.Click("SwordPage", "ShowSwordPage");
        Seconds(0.5f);
        Assert.True(Obj("SwordPage").activeSelf);
        Assert.Equal(Get<Sword>("Sword"), Player.mySword);
        Assert.Contains("\"SwordIndex\":0", SaveFile);
    }

    [Fact]
    public void WallPoolKeepsAtMost25AndIsReused()
    {
        Load();
        Frames(1);
        var builder = One<WallBuilder>();
        // 27 walls go into the pool. It keeps 25 and destroys the extra, so walls[26] compares
        // equal to null. Building higher then takes walls back out of the pool.
        var walls = EngineHost.SceneObjects.Where(g => g.tag == "Wall").Select(g => g.transform).Take(27).ToList();
        foreach (var w in walls) builder.AddIntoPool(w, 0);
        Frames(1);
        Assert.Equal(25, Obj("WallPool").transform.childCount);
        Assert.True(walls[26] == null);
        Player.transform.position = new Vector3(0, 25, 0);
        Frames(1);
        Assert.True(Obj("WallPool").transform.childCount < 25);
    }

    [Fact]
    public void HazardPoolsWallsAndDestroysOthers()
    {
        Load();
        Frames(1);
        var wall = Obj("RightWalls").transform.GetChild(0);
        var enemy = Spawn(0, 1);
        // A wall block and an enemy are both put on GameKiller. The wall is moved under WallPool
        // and the enemy is destroyed.
        Obj("GameKiller").transform.position = wall.position;
        enemy.transform.position = wall.position;
        Frames(2);
        Assert.Equal(Obj("WallPool").transform, wall.parent);
        Assert.True(enemy == null);
    }

    [Fact]
    public void RopeMissesAndComesBack()
    {
        Load();
        StartClimb();
        // A kinematic body keeps the player still, so only the rope moves. An upward shot misses,
        // is coming back by 0.35 s, and is in the bag, parented to the player, by 0.85 s.
        Player.GetComponent<Rigidbody>().isKinematic = true;
        ClearSky();
        Swipe(0, 300);
        Seconds(0.35f);
        Assert.Equal(RopeState.inBack, Rope.ropeState);
        Seconds(0.5f);
        Assert.Equal(RopeState.inBag, Rope.ropeState);
        Assert.Equal(Player.transform, Player.rope.transform.parent);
    }

    [Fact]
    public void RopeBouncesOffSmoothWall()
    {
        Load();
        StartClimb();
        Player.GetComponent<Rigidbody>().isKinematic = true;
        // With every right block tagged smooth, a shot to the right does not hold and spawns a
        // ReleaseEffect.
        foreach (Transform t in Obj("RightWalls").transform) t.tag = "SmoothWall";
        ClearSky();
        Swipe(300, 0);
        Seconds(0.35f);
        Assert.NotEqual(RopeState.inHold, Rope.ropeState);
        Assert.Contains(EngineHost.SceneObjects, g => g.name == "ReleaseEffect(Clone)");
    }

    [Fact]
    public void RopeGripBreaksPastMaxHoldLength()
    {
        Load();
        StartClimb();
        Player.GetComponent<Rigidbody>().isKinematic = true;
        ClearSky();
        Swipe(300, 0);
        Seconds(0.35f);
        Assert.Equal(RopeState.inHold, Rope.ropeState);
        // A held rope lets go within 2 frames once the player is moved 20 down.
        Player.transform.position += new Vector3(0, -20, 0);
        Frames(2);
        Assert.Equal(RopeState.inBack, Rope.ropeState);
    }

    [Fact]
    public void GraspedEnemyIsPulledTowardThePlayer()
    {
        Load();
        StartClimb();
        Player.GetComponent<Rigidbody>().isKinematic = true;
        ClearSky();
        // The enemy is 3 to the right. After it is grasped, a 200-unit drag to the left gives it
        // leftward velocity.
        var enemy = JobTests.SpawnEnemy(0, 1, Player.transform.position + new Vector3(3, 0, 0));
        Frames(1);
        Swipe(300, 0);
        Seconds(0.3f);
        Assert.Equal(enemy.transform, Player.rope.transform.parent);
        Press(540, 960);
        Move(340, 960);
        Frames(5);
        Assert.True(enemy.enemyRigid.velocity.x < 0);
    }

    [Fact]
    public void IceEnemyKilledEarlyDoesNotExplode()
    {
        Load();
        Frames(1);
        var ice = (IceEnemy)Spawn(1, 2);
        ice.transform.position = new Vector3(3, 5, 0);
        // The ice enemy is grasped and then cut at its own x of 3. Within 3 s it adds no smooth
        // walls.
        ice.BeGrasped();
        Cut(ice, 3);
        int smooth = Count("SmoothWall");
        Seconds(3);
        Assert.Equal(smooth, Count("SmoothWall"));
    }

    [Fact]
    public void BumpingARedWallPushesAway()
    {
        Load();
        StartClimb();
        GameManager.GM.GameDifficultyDecreaseSpeed = 1000;
        int difficulty = GameManager.GameDifficulty;
        var wall = Obj("RightWalls").transform.GetChild(3);
        wall.tag = "RedWall";
        // The player is put half a unit left of a red block. The bump adds 1 to the difficulty and
        // pushes the player left within 4 frames.
        Player.transform.position = wall.position - new Vector3(0.5f, 0, 0);
        var body = Player.GetComponent<Rigidbody>();
        body.velocity = Vector3.zero;
        Frames(4);
        Assert.Equal(difficulty + 1, GameManager.GameDifficulty);
        Assert.True(body.velocity.x < 0);
    }

    [Fact]
    public void BlingSwordMovesThePlayerAlongTheCut()
    {
        Load(save: "{\"HaveTutorial\":true,\"SwordIndex\":1}");
        StartClimb();
        ClearSky();
        // A range of (4, 4) fixes the jump length, so flying through must lift the player more
        // than 3.5.
        Get<BlingSword>("BlingSword").blingDistanceRange = new Vector2(4, 4);
        float y = Player.transform.position.y;
        JobTests.FlyThrough(1.6f);
        Assert.True(Player.transform.position.y > y + 3.5f);
    }

    [Fact]
    public void CrossSwordCutsSideways()
    {
        Load(save: "{\"HaveTutorial\":true,\"SwordIndex\":2}", seed: 3);
        StartClimb();
        ClearSky();
        // A second enemy is placed 2.5 right and 3 up. With seed 3 and subCutPossible at 1, a
        // cross cut effect must appear within 0.4 s of flying through.
        Get<CrossSword>("CrossSword").subCutPossible = 1;
        var side = JobTests.SpawnEnemy(0, 1, Player.transform.position + new Vector3(2.5f, 3, 0));
        JobTests.FlyThrough(1.6f);
        Seconds(0.4f);
        Assert.Contains(EngineHost.SceneObjects, g => g.name == "CutEffect_Cross(Clone)");
    }

    [Fact]
    public void GameOverWithoutRecordKeepsTheOldOne()
    {
        Load(save: "{\"HaveTutorial\":true,\"HeightRecord\":90}");
        StartClimb();
        // Ending at once leaves the old record of 90 saved and shown, and the slider stays under
        // 1.
        GameManager.GM.ShowGameOverPage();
        Seconds(1.5f);
        Assert.Contains("\"HeightRecord\":90", SaveFile);
        Assert.Equal("90", Get<Text>("RecordText").text);
        Assert.True(Get<Slider>("HeightRecordSlider").value < 1);
    }

    [Fact]
    public void TutorialSwordPieceCaseCubeAndEndCube()
    {
        Load(1);
        Frames(1);
        var player = Obj("Player");
        // The player is unparented and put on the sword piece. This equips Sword, removes AirWall
        // and shows the sword page.
        player.transform.parent = null;
        player.transform.position = Obj("SwordPieceTutorial").transform.position;
        Frames(2);
        Assert.True(Obj("Sword").activeSelf);
        Assert.False(Obj("AirWall").activeSelf);
        Assert.True(Obj("SwordPage").activeSelf);
        // The rope is cleared before EquipRope with the tutorial's normalRope, then hung on
        // CaseCube. Rising at 6 opens AirWall2 and fades in the speed-up text. Destroying
        // EndCubeObj returns to scene 0 within 1.1 s.
        Player.rope = null;
        Player.EquipRope(Get<Tutorial>("Tutorial").normalRope);
        Frames(1);
        Player.rope.transform.parent = Obj("CaseCube").transform;
        Player.GetComponent<Rigidbody>().velocity = new Vector3(0, 6, 0);
        Frames(2);
        Assert.False(Obj("AirWall2").activeSelf);
        Seconds(0.4f);
        Assert.True(Get<Text>("SpeedUpText").color.a > 0.5f);
        Object.Destroy(Obj("EndCubeObj"));
        Seconds(1.1f);
        Assert.Equal(0, EngineHost.CurrentScene);
    }
}
