/*
 * Drives the game end to end through the static World helpers. Each fact calls Load, steps the
 * scene with Frames or Seconds, and gives input with Swipe, Press, Move, Release or Program.Click.
 * It then asserts on scene objects found by name, on the rope's RopeState and on the JSON text in
 * SaveFile. The small helpers here wait on rope states, hold the right wall, and place enemies
 * from the WallBuilder's prefabs. FlyThrough and SpawnEnemy are internal so RuleTests can reuse
 * them. The facts also read and set static game state such as GameManager.GameDifficulty and
 * UnderWorldPage.GameStart.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static World;

/// <summary>One test for each thing the game does, through the scenes as the host builds them.</summary>
public class JobTests
{
    /// <summary>
    /// Read on every use rather than stored, so after EquipRope or a scene reload it names whatever
    /// Player.rope is then.
    /// </summary>
    static Rope Rope => Player.rope;

    /// <summary>
    /// Steps one frame at a time while the rope is still in the given state, and gives up after
    /// frames steps (90 by default). It never fails by itself, so callers assert the state they
    /// expect afterwards.
    /// </summary>
    static void WaitRope(RopeState leaving, int frames = 90)
    {
        for (int i = 0; i < frames && Rope.ropeState == leaving; i++) Frames(1);
    }

    /// <summary>
    /// Clears the sky, then shoots right and up with a (300, 150) swipe. It waits out the stretch
    /// and requires the rope to end in a hold on a wall.
    /// </summary>
    static void HoldRightWall()
    {
        GameManager.GM.GameDifficultyDecreaseSpeed = 1000;
        ClearSky();
        Swipe(300, 150);
        WaitRope(RopeState.inStretch);
        Assert.Equal(RopeState.inHold, Rope.ropeState);
    }

    [Fact]
    public void TitleScreen()
    {
        // The save picks rope 1 and sword 2, and the asserts expect both equipped at once: a max
        // length of 12, and the cross sword shown instead of the plain one. The screen changes
        // from 1080x2160 to 1080x1920 after Load, and the field of view of 67.5 is checked at the
        // later size.
        EngineHost.SetScreen(1080, 2160);
        Load(tutorialDone: false, save: "{\"RopeIndex\":1,\"SwordIndex\":2}");
        EngineHost.SetScreen(1080, 1920);
        Frames(1);
        Assert.False(Obj("GameControl").activeSelf);
        Assert.False(Obj("Ground").activeSelf);
        Assert.True(Obj("CrossSword").activeSelf);
        Assert.False(Obj("Sword").activeSelf);
        Assert.Equal(12, Rope.maxLength);
        Assert.Equal(Player.transform, Rope.transform.parent);
        Assert.Equal(Rope.transform, One<LiveLine>().point0);
        Assert.True(Obj("TutorialPage").activeSelf);
        Assert.Equal(67.5f, Get<Camera>("Main Camera").fieldOfView, 3);
        Assert.False(Obj("StartBtn").activeSelf);
        // The intro camera first moves down. At 0.5 s it is below 1, and a second later it is at
        // least 0.3 lower but not below -1. By 2.2 s it rests at (0, -1, -12) and the start button
        // shows.
        Transform camera = Obj("Main Camera").transform;
        Seconds(0.5f);
        float early = camera.position.y;
        Seconds(1);
        Assert.InRange(camera.position.y, -1f, early - 0.3f);
        Assert.True(early < 1);
        Seconds(0.7f);
        Assert.True(Obj("StartBtn").activeSelf);
        Assert.Equal(new Vector3(0, -1, -12), Obj("Main Camera").transform.position);
        // Another 1.2 s later the Name sprite has faded to full transparency.
        Seconds(1.2f);
        Assert.Equal(0f, Get<SpriteRenderer>("Name").color.a);
    }

    [Fact]
    public void TutorialPrompt()
    {
        // With the tutorial not done, the page shows at start. It can be closed and reopened
        // through TBtn. PlayTutorial saves HaveTutorial as true and switches to scene 1.
        Load(tutorialDone: false);
        Frames(1);
        Program.Click("TutorialPage", "ExitPage");
        Assert.False(Obj("TutorialPage").activeSelf);
        Program.Click("TBtn", "ShowTPage");
        Assert.True(Obj("TutorialPage").activeSelf);
        Program.Click("TutorialPage", "PlayTutorial");
        Frames(1);
        Assert.Equal(1, EngineHost.CurrentScene);
        Assert.Contains("\"HaveTutorial\":true", SaveFile);
        // Reloading scene 0 must not show the page again, now that the save records the tutorial.
        EngineHost.LoadScene(0);
        Frames(1);
        Assert.False(Obj("TutorialPage").activeSelf);
    }

    [Fact]
    public void StartTheClimb()
    {
        Load();
        // 3 s is past the 2.2 s after which TitleScreen sees the start button.
        Seconds(3);
        // Console output is captured to find the "GAME START" line. Restoring the old writer in
        // finally keeps later output out of this StringWriter even if StartClimb throws.
        var log = new System.IO.StringWriter();
        var stdout = System.Console.Out;
        System.Console.SetOut(log);
        try { StartClimb(); }
        finally { System.Console.SetOut(stdout); }
        Assert.Contains("GAME START", log.ToString());
        Assert.True(Obj("GameControl").activeSelf);
        Assert.True(Obj("Ground").activeSelf);
        Assert.True(Obj("Canvas_Game").activeSelf);
        Assert.True(Get<CameraFollow>("Main Camera").enabled);
        // Starting the climb frees the player from kinematic mode, lifts it to at least y = 3 and
        // tilts the camera to 5 degrees about x.
        Assert.False(Player.GetComponent<Rigidbody>().isKinematic);
        Assert.True(Player.transform.position.y >= 3);
        Assert.Equal(5f, Obj("Main Camera").transform.eulerAngles.x, 2);
        Assert.False(Obj("UnderWallCanvas").activeSelf);
    }

    [Fact]
    public void ShootTheRope()
    {
        Load();
        StartClimb();
        ClearSky();
        // A zero-length swipe leaves the rope in the bag. A straight-down swipe fires it, and with
        // nothing to grab it stretches, comes back and ends in the bag.
        Swipe(0, 0);
        Assert.Equal(RopeState.inBag, Rope.ropeState);
        Swipe(0, -300);
        WaitRope(RopeState.inStretch);
        WaitRope(RopeState.inBack);
        Assert.Equal(RopeState.inBag, Rope.ropeState);
        // Holding a wall is expected to add exactly 2 to the difficulty.
        int difficulty = GameManager.GameDifficulty;
        HoldRightWall();
        Assert.Equal("Wall", Rope.transform.parent.tag);
        Assert.Equal(difficulty + 2, GameManager.GameDifficulty);
        // A few frames later the LiveLine mesh's first vertex, offset by relativePos, is within
        // 0.1 of the rope end. Its green channel also differs from white's.
        Frames(3);
        var line = One<LiveLine>();
        Vector3[] quad = line.GetComponent<MeshFilter>().mesh.vertices;
        Assert.True(Vector3.Distance(quad[0] + line.relativePos, Rope.transform.position) < 0.1f);
        Assert.NotEqual(Color.white.g, line.GetComponent<MeshRenderer>().material.color.g);
    }

    [Fact]
    public void PullAlongTheRope()
    {
        Load();
        StartClimb();
        HoldRightWall();
        var body = Player.GetComponent<Rigidbody>();
        // d is the rope direction scaled to 200 screen units. The first move goes along (-d.y,
        // d.x), a quarter turn from d, and must leave the hold as it is. The second move goes
        // along d itself.
        Vector3 d = Rope.GetRopeDirection() * 200;
        Press(540, 960);
        Move(540 - d.y, 960 + d.x);
        Assert.Equal(RopeState.inHold, Rope.ropeState);
        Vector3 v0 = body.velocity;
        Move(540 + d.x, 960 + d.y);
        Frames(10);
        // Dragging along the rope shows the arrow and changes the player's velocity by more than 3
        // along the negative of GetRopeDirection. After 60 more frames the player must not be
        // inside a wall, and releasing sends the rope back and hides the arrow.
        Assert.Equal(RopeState.inDrag, Rope.ropeState);
        Assert.True(Player.dragArrow.arrow.activeSelf);
        Assert.True(Vector3.Dot(body.velocity - v0, -Rope.GetRopeDirection()) > 3);
        Frames(60);
        Assert.False(InsideAWall());
        Release(540 + d.x, 960 + d.y);
        Assert.Equal(RopeState.inBack, Rope.ropeState);
        Assert.False(Player.dragArrow.arrow.activeSelf);
    }

    static bool InsideAWall()
    {
        // Treats the player as a 0.45-unit cube, and any object whose tag ends in "Wall" (Wall,
        // SmoothWall, RedWall) as a box of its lossyScale at its position. Returns true if any of
        // those boxes overlaps the player.
        var player = new Bounds(Player.transform.position, Vector3.one * 0.45f);
        return EngineHost.SceneObjects.Any(g => g.tag.EndsWith("Wall") && new Bounds(g.transform.position, g.transform.lossyScale).Intersects(player));
    }

    [Fact]
    public void ClimbOnSolidWalls()
    {
        Load();
        StartClimb();
        // After 4 s on the ground the player rests at y = -0.25 with no vertical speed.
        Seconds(4);
        var body = Player.GetComponent<Rigidbody>();
        Assert.Equal(-0.25f, Player.transform.position.y, 2);
        Assert.Equal(0f, body.velocity.y);
        float best = 0;
        // Takes up to 8 shots and stops early if the game ends. best keeps the highest y seen
        // after each rise slows to 1 or less.
        for (int shot = 0; shot < 8 && UnderWorldPage.GameStart; shot++)
        {
            // Across the shaft to the other wall, pull along the rope, let go and wait for the top.
            float side = Player.transform.position.x > 0 ? -1 : 1;
            // side is -1 when the player is right of center, so the (side * 260, 180) swipe always
            // aims at the other wall.
            Swipe(side * 260, 180);
            WaitRope(RopeState.inStretch);
            // A miss waits up to 120 frames for the rope to return and still uses up one of the 8
            // shots.
            if (Rope.ropeState != RopeState.inHold)
            {
                WaitRope(RopeState.inBack, 120);
                continue;
            }
            Press(540, 960);
            // The pull goes 37 screen units opposite the swipe's side and 26 down. It is held for
            // up to 45 frames, or until the rope starts back.
            Move(540 - side * 37, 934);
            for (int i = 0; i < 45 && Rope.ropeState != RopeState.inBack; i++) Frames(1);
            Release(540 - side * 37, 934);
            for (int i = 0; i < 60 && body.velocity.y > 1; i++) Frames(1);
            best = Mathf.Max(best, Player.transform.position.y);
            Assert.False(InsideAWall());
        }
        // Getting above 30 within 8 shots is the pass mark. Moving onto GameKiller ends the game,
        // and 2 s later the saved HeightRecord must equal the height score, which must be over 10.
        Assert.True(best > 30);
        Player.transform.position = Obj("GameKiller").transform.position;
        Seconds(2);
        Assert.Contains("\"HeightRecord\":" + ScoreRecord.instance.GetHeightScore(), SaveFile);
        Assert.True(ScoreRecord.instance.GetHeightScore() > 10);
    }

    /// <summary>Puts a big enemy of the given size just above the player and flies up into it.</summary>
    internal static Enemy FlyThrough(float size, float speed = 12)
    {
        // Centers the enemy 0.9 + size/2 above the player, so a size of 1.6 puts it 1.7 higher.
        // Eight frames at the given upward speed (12 by default) carry the player into it.
        var enemy = SpawnEnemy(0, size, Player.transform.position + new Vector3(0, 0.9f + size / 2, 0));
        Player.GetComponent<Rigidbody>().velocity = new Vector3(0, speed, 0);
        Frames(8);
        return enemy;
    }

    /// <summary>Puts an enemy beside the player and shoots the rope at it until it holds.</summary>
    static Enemy GraspNewEnemy(int type, float size, Vector3 offset, float dx, float dy)
    {
        var enemy = SpawnEnemy(type, size, Player.transform.position + offset);
        Frames(1);
        Swipe(dx, dy);
        WaitRope(RopeState.inStretch);
        // A grasp shows as the rope being parented to the enemy, so the helper fails if any other
        // object holds the rope.
        Assert.Equal(enemy.transform, Rope.transform.parent);
        return enemy;
    }

    internal static Enemy SpawnEnemy(int type, float size, Vector3 position)
    {
        // Instantiates EnemyPrefab[type] under the builder's enemyTrans and sizes it before moving
        // it. The tests use type 0 as a big enemy and type 1 as the ice enemy.
        var builder = One<WallBuilder>();
        var enemy = Object.Instantiate(builder.EnemyPrefab[type], builder.enemyTrans).GetComponent<Enemy>();
        enemy.SetSize(size);
        enemy.transform.position = position;
        return enemy;
    }

    [Fact]
    public void SwordCut()
    {
        Load();
        StartClimb();
        ClearSky();
        // The enemy is grasped 1.7 above, then the player flies up at 15. The enemy must be cut
        // into two Enemy(Clone) pieces, with the rope staying on one of them and a single LineEnd.
        var enemy = GraspNewEnemy(0, 1.6f, new Vector3(0, 1.7f, 0), 0, 300);
        Player.GetComponent<Rigidbody>().velocity = new Vector3(0, 15, 0);
        Frames(8);
        Assert.True(enemy == null);
        Assert.Equal(2, EngineHost.SceneObjects.Count(g => g.name == "Enemy(Clone)"));
        Assert.Equal(1, Count("LineEnd"));
        Assert.Equal("Enemy(Clone)", Rope.transform.parent.name);
        // The cut also spawns a cut effect and exactly one sound barrier. It gives the player
        // positive drag and keeps the sword within 1.5 of the player.
        Assert.Contains(EngineHost.SceneObjects, g => g.name.StartsWith("CutEffect"));
        Assert.Single(EngineHost.SceneObjects, g => g.name == "SoundBarrier(Clone)");
        Assert.True(Player.GetComponent<Rigidbody>().drag > 0);
        Assert.True(Vector3.Distance(Obj("Sword").transform.position, Player.transform.position) < 1.5f);
        // One second later the barrier and cut effects are gone. A speed of 25 then spawns a new
        // barrier within one frame.
        Seconds(1);
        Assert.DoesNotContain(EngineHost.SceneObjects, g => g.name == "SoundBarrier(Clone)" || g.name.StartsWith("CutEffect"));
        Player.GetComponent<Rigidbody>().velocity = new Vector3(0, 25, 0);
        Frames(1);
        Assert.Single(EngineHost.SceneObjects, g => g.name == "SoundBarrier(Clone)");
    }

    [Fact]
    public void CutEnemyDiesIntoTwoBodies()
    {
        Load();
        StartClimb();
        ClearSky();
        // Flying through without a grasp kills the size-1.6 enemy. This leaves two DeadEnemy
        // bodies, a kill score of 5 and a KillAsh effect.
        FlyThrough(1.6f);
        Assert.Equal(2, Count("DeadEnemy"));
        Assert.Equal("5", Get<Text>("KillScoreText").text);
        Assert.Contains(EngineHost.SceneObjects, g => g.name == "KillAsh(Clone)");
    }

    [Fact]
    public void RopeCutsSmallEnemy()
    {
        Load();
        StartClimb();
        ClearSky();
        // The enemy is made small through both its tag and isBigEnemy. A swipe toward it (2 right,
        // 1 up) must destroy it and spawn a RopeCutEffect, and 12 frames later the rope is not yet
        // back in the bag.
        var enemy = SpawnEnemy(0, 1, Player.transform.position + new Vector3(2, 1, 0));
        enemy.tag = "SmallEnemy";
        enemy.isBigEnemy = false;
        Frames(1);
        Swipe(300, 150);
        Frames(12);
        Assert.True(enemy == null);
        Assert.NotEqual(RopeState.inBag, Rope.ropeState);
        Assert.Contains(EngineHost.SceneObjects, g => g.name == "RopeCutEffect(Clone)");
    }

    [Fact]
    public void IceEnemyExplodes()
    {
        Load();
        StartClimb();
        ClearSky();
        // Grasping an ice enemy and waiting 2.6 s must raise the number of SmoothWall blocks.
        GraspNewEnemy(1, 1, new Vector3(2.2f, 1.1f, 0), 300, 150);
        int smooth = Count("SmoothWall");
        Seconds(2.6f);
        Assert.True(Count("SmoothWall") > smooth);
    }

    [Fact]
    public void BumpingIntoABigEnemy()
    {
        Load();
        StartClimb();
        ClearSky();
        GameManager.GM.GameDifficultyDecreaseSpeed = 1000;
        int difficulty = GameManager.GameDifficulty;
        var body = Player.GetComponent<Rigidbody>();
        body.velocity = Vector3.zero;
        // A big enemy 0.6 to the right of a still player adds 1 to the difficulty and pushes the
        // player left within 3 frames.
        SpawnEnemy(0, 1, Player.transform.position + new Vector3(0.6f, 0, 0));
        Frames(3);
        Assert.Equal(difficulty + 1, GameManager.GameDifficulty);
        Assert.True(body.velocity.x < 0);

        // The fourth right block is turned red and put 1 above and 0.3 behind the player. Rising
        // into it at 5 adds another 1, and the player must stay at z = 0.
        var wall = Obj("RightWalls").transform.GetChild(3);
        wall.tag = "RedWall";
        wall.position = Player.transform.position + new Vector3(0, 1, 0.3f);
        body.velocity = Vector3.up * 5;
        Frames(10);
        Assert.Equal(difficulty + 2, GameManager.GameDifficulty);
        Assert.Equal(0, Player.transform.position.z);
    }

    [Fact]
    public void EndlessWalls()
    {
        Load();
        Frames(1);
        // Right after load, the highest wall is already above 20 and some enemies exist.
        float top = EngineHost.SceneObjects.Where(g => g.tag == "Wall").Max(g => g.transform.position.y);
        Assert.True(top > 20);
        Assert.True(EngineHost.SceneObjects.Count(g => g.GetComponent<Enemy>() != null) > 0);
        // A box collider covering x -3 to 0 and y 30 to 80 is placed in the way. After a jump to y
        // 70, more than 3 new enemies must appear, none overlapping the box, and the top wall must
        // rise by over 5.
        var block = new GameObject("Block").AddComponent<BoxCollider>();
        block.transform.position = new Vector3(-1.5f, 55, 0);
        block.transform.localScale = new Vector3(3, 50, 1);
        var enemies = EngineHost.SceneObjects.Where(g => g.GetComponent<Enemy>() != null).ToList();
        Player.transform.position = new Vector3(0, 70, 0);
        Frames(6);
        var added = EngineHost.SceneObjects.Where(g => g.GetComponent<Enemy>() != null).Except(enemies).ToList();
        Assert.True(added.Count > 3);
        var blocked = new Bounds(block.transform.position, block.transform.localScale);
        Assert.DoesNotContain(added, g => blocked.Intersects(new Bounds(g.transform.position, g.transform.localScale)));
        float newTop = EngineHost.SceneObjects.Where(g => g.tag == "Wall").Max(g => g.transform.position.y);
        Assert.True(newTop > top + 5);
        // The first left block must then be above -5.
        Assert.True(Obj("LeftWalls").transform.GetChild(0).position.y > -5);
    }

    [Fact]
    public void RisingHazard()
    {
        Load();
        StartClimb();
        Transform hazard = Obj("GameKiller").transform;
        // A kinematic player 5 above GameKiller keeps physics out of it. The hazard must rise
        // between 0.5 and 3 in one second.
        Player.GetComponent<Rigidbody>().isKinematic = true;
        Player.transform.position = hazard.position + new Vector3(0, 5, 0);
        Frames(1);
        float y = hazard.position.y;
        Seconds(1);
        Assert.InRange(hazard.position.y - y, 0.5f, 3f);
        // With the player at 200, the hazard moves to 184, 16 below, within one frame.
        Player.transform.position = new Vector3(0, 200, 0);
        Frames(1);
        Assert.Equal(200 - 16, hazard.position.y, 1);
    }

    [Fact]
    public void GameOver()
    {
        Load(save: "{\"HaveTutorial\":true,\"HeightRecord\":3}");
        StartClimb();
        // Reaching 40 and then touching GameKiller ends the game. The game-over page shows, the
        // controls hide, the player turns kinematic and the camera stops following.
        Player.transform.position = new Vector3(0, 40, 0);
        Frames(2);
        Player.transform.position = Obj("GameKiller").transform.position;
        Frames(2);
        Assert.True(Obj("GameOverPage").activeSelf);
        Assert.False(Obj("GameControl").activeSelf);
        Assert.False(UnderWorldPage.GameStart);
        Assert.True(Player.GetComponent<Rigidbody>().isKinematic);
        Assert.False(Get<CameraFollow>("Main Camera").enabled);
        // By 1.8 s the height of 40 shows as 20, replaces the saved record of 3, and the record
        // slider passes 1.
        Seconds(1.8f);
        Assert.Equal("20", Get<Text>("HeightScoreText").text);
        Assert.Contains("\"HeightRecord\":20", SaveFile);
        Assert.True(Get<Slider>("HeightRecordSlider").value > 1);
    }

    [Fact]
    public void Score()
    {
        Load();
        StartClimb();
        // The height is first taken at 31.7 and a kill score of 3 is added. After dropping to 25,
        // the height text shows 11 and both the kill and added-score texts show 3.
        Player.transform.position = new Vector3(0, 31.7f, 0);
        Frames(1);
        ScoreRecord.instance.AddScore(3);
        Player.transform.position = new Vector3(0, 25, 0);
        Frames(1);
        Assert.Equal("11", Get<Text>("ScoreText").text);
        Assert.Equal("3", Get<Text>("KillScoreText").text);
        Assert.Equal("3", Get<Text>("AddScoreText").text);
    }

    [Fact]
    public void PauseDebugAndExit()
    {
        Load();
        StartClimb();
        Program.Click("StopPage", "ShowStopPage");
        // Pausing sets timeScale to 0, and the player does not move over 5 frames. Continuing
        // restores 1 and hides the page.
        Assert.Equal(0f, Time.timeScale);
        Vector3 p = Player.transform.position;
        Frames(5);
        Assert.Equal(p, Player.transform.position);
        Program.Click("StopPage", "ContinueBtn");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Obj("StopPage").activeSelf);
        Program.Click("StopPage", "ShowDebug");
        Frames(1);
        // The debug text lists the rope state and the difficulty.
        Assert.Contains("ropeState inBag", Get<Text>("DebugInfo").text);
        Assert.Contains("Game Difficult", Get<Text>("DebugInfo").text);
        // Difficulty is raised and the wall held, so the exit must reset both. Exiting restores
        // timeScale, the curtain starts clear and black, and the controls stay up at 0.9 s but are
        // gone by 1.1 s.
        GameManager.AddGameDifficulty(20);
        HoldRightWall();
        Program.Click("StopPage", "ShowStopPage");
        Program.Click("StopPage", "ExitBtn");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, Get<Image>("Curtain").color.a);
        Assert.Equal(0f, Get<Image>("Curtain").color.r);
        Seconds(0.9f);
        Assert.True(Obj("GameControl").activeSelf);
        Seconds(0.2f);
        Assert.False(Obj("GameControl").activeSelf);
        // After the exit the difficulty is back at 5 and the rope is in the bag.
        Assert.Equal(5, GameManager.GameDifficulty);
        Assert.False(UnderWorldPage.GameStart);
        Assert.Equal(RopeState.inBag, Rope.ropeState);
    }

    [Fact]
    public void RopePageEquipsAndSaves()
    {
        // A record of 100 is enough for "Long Rope". The page opens on "Normal Rope", and its
        // preview is colored like the rope gradient's start.
        Load(save: "{\"HaveTutorial\":true,\"HeightRecord\":100}");
        Frames(1);
        GameObject line = One<LiveLine>().gameObject;
        Program.Click("RopePage", "ShowRopePage");
        Seconds(0.5f);
        Assert.Equal("Normal Rope", Get<Text>("RopeName").text);
        Assert.Equal(Rope.ropeColor.Evaluate(0).b, Get<MeshRenderer>("RopeEff").material.color.b, 3);
        // One turn right shows "Long Rope" and a second comes back to "Normal Rope". One left then
        // picks "Long Rope" again.
        Program.Click("RopePage", "TurnRight");
        Seconds(0.4f);
        Assert.Equal("Long Rope", Get<Text>("RopeName").text);
        Program.Click("RopePage", "TurnRight");
        Seconds(0.4f);
        Assert.Equal("Normal Rope", Get<Text>("RopeName").text);
        Program.Click("RopePage", "TurnLeft");
        Program.Click("RopePage", "ShowPropertyText");
        Assert.True(Obj("LengthText").activeSelf);
        Program.Click("RopePage", "HideRopePage");
        Seconds(0.5f);
        Assert.False(Obj("RopePage").activeSelf);
        // Hiding the page equips it: max length 12, the one LiveLine still bound to the rope, and
        // RopeIndex 1 saved.
        Assert.Equal(12, Rope.maxLength);
        Assert.Equal(Rope.transform, line.GetComponent<LiveLine>().point0);
        Assert.Single(EngineHost.SceneObjects, g => g.GetComponent<LiveLine>() != null);
        Assert.Contains("\"RopeIndex\":1", SaveFile);
        // Reopening with the property text shown grows LengthText to full scale within 0.5 s.
        Program.Click("RopePage", "ShowRopePage");
        Program.Click("RopePage", "ShowPropertyText");
        Seconds(0.5f);
        Assert.Equal(1f, Obj("LengthText").transform.localScale.x, 2);
    }

    [Fact]
    public void SwordPageEquipsAndSaves()
    {
        // A record of 200 is enough for the cross sword, one turn left of "Sword". Showing it
        // fills the main image, shows CrossSword and hides Sword.
        Load(save: "{\"HaveTutorial\":true,\"HeightRecord\":200}");
        Frames(1);
        Program.Click("SwordPage", "ShowSwordPage");
        Seconds(0.7f);
        Assert.Equal("Sword", Get<Text>("SwordName").text);
        Program.Click("SwordPage", "TurnLeft");
        Seconds(0.7f);
        Assert.Equal("Cross Sword", Get<Text>("SwordName").text);
        Assert.Equal("Cuts cross left and right", Get<Text>("SwordAddition").text);
        Assert.True(Get<Image>("SwordMain").fillAmount > 0.9f);
        Assert.True(Obj("CrossSword").activeSelf);
        Assert.False(Obj("Sword").activeSelf);
        Program.Click("SwordPage", "ShowPropertyText");
        Program.Click("SwordPage", "HideSwordPage");
        Seconds(0.5f);
        Assert.False(Obj("SwordPage").activeSelf);
        // Hiding equips the cross sword and saves index 2. Turning right and hiding again
        // re-equips Sword, whose minCutVelocity is 8.
        Assert.Equal(Get<CrossSword>("CrossSword"), Player.mySword);
        Assert.Contains("\"SwordIndex\":2", SaveFile);
        Program.Click("SwordPage", "ShowSwordPage");
        Seconds(0.7f);
        Program.Click("SwordPage", "ShowPropertyText");
        Seconds(0.5f);
        Assert.Equal(1f, Obj("CutForceText").transform.localScale.x, 2);
        Program.Click("SwordPage", "TurnRight");
        Seconds(0.7f);
        Program.Click("SwordPage", "HideSwordPage");
        Seconds(0.5f);
        Assert.Equal(Get<Sword>("Sword"), Player.mySword);
        Assert.Equal(8f, Player.minCutVelocity);
    }

    [Fact]
    public void MakerPage()
    {
        Load();
        Frames(1);
        // Closing the page shows MakerText2 at once. By 1.1 s the page is hidden and MakerText1 is
        // back in place of MakerText2.
        Program.Click("MakerPage", "ShowMakerPage");
        Assert.True(Obj("MakerPageObj").activeSelf);
        Program.Click("MakerPage", "CloseMakerPage");
        Frames(1);
        Assert.True(Obj("MakerText2").activeSelf);
        Seconds(1.1f);
        Assert.False(Obj("MakerPageObj").activeSelf);
        Assert.True(Obj("MakerText1").activeSelf);
        Assert.False(Obj("MakerText2").activeSelf);
    }

    [Fact]
    public void SavedProgress()
    {
        Load();
        Frames(1);
        // SavaPlayerData stores the changed PlayerData. After reloading scene 0, the record reads
        // 42 and sword index 1 shows BlingSword.
        DataManager.DM.PD.SwordIndex = 1;
        DataManager.DM.PD.HeightRecord = 42;
        DataManager.DM.SavaPlayerData();
        EngineHost.LoadScene(0);
        Frames(1);
        Assert.Equal(42, DataManager.DM.PD.HeightRecord);
        Assert.True(Obj("BlingSword").activeSelf);
    }

    [Fact]
    public void Tutorial()
    {
        // Scene 1 runs the tutorial. At 5.5 s a click prompt shows, and a press hides it. 8.1 s
        // after the second tap the player is free, holds a rope, and the rope page shows "Normal
        // Rope".
        Load(1);
        Seconds(5.5f);
        Assert.True(Obj("ClickText").activeSelf);
        Press(540, 960);
        Assert.False(Obj("ClickText").activeSelf);
        Seconds(1.2f);
        Release(540, 960);
        Press(540, 960);
        Release(540, 960);
        Seconds(8.1f);
        Assert.Null(Player.transform.parent);
        Assert.False(Player.GetComponent<Rigidbody>().isKinematic);
        Assert.NotNull(Rope);
        Assert.True(Obj("GameControl").activeSelf);
        Assert.True(Obj("RopePage").activeSelf);
        Assert.Equal("Normal Rope", Get<Text>("RopeName").text);
        Seconds(2);
        Assert.True(Get<Text>("ShootText").color.a > 0);
        // The player rests at -3.25 before the first shot. The swipe up and right must attach to
        // RightWall within 60 frames and spawn an edge effect.
        Assert.Equal(-3.25f, Player.transform.position.y, 2);
        Swipe(300, 500);
        for (int i = 0; i < 60 && Obj("RightWall").transform.childCount == 0; i++) Frames(1);
        Assert.Contains(EngineHost.SceneObjects, g => g.name == "EdgeEffect(Clone)");
        Press(540, 960);
        // Pulling along that rope switches from the old camera to the new one.
        Move(500, 893);
        Seconds(1);
        Release(500, 893);
        Assert.True(Obj("New Camera").activeSelf);
        Assert.False(Obj("Old Camera").activeSelf);
        // Back on the floor: hold the case cube's side, speed up past it, through the sword piece and the end cube.
        Seconds(3);
        // The swipe left and up must end with CaseCube holding the rope.
        Swipe(-275, 625);
        for (int i = 0; i < 60 && Obj("CaseCube").transform.childCount == 0; i++) Frames(1);
        Assert.Equal(1, Obj("CaseCube").transform.childCount);
        Press(540, 960);
        Move(580, 870);
        Seconds(1);
        Release(580, 870);
        // The pull opens AirWall2. The sword piece then equips Sword and removes AirWall, and 1.5
        // s later the game is back in scene 0.
        Assert.False(Obj("AirWall2").activeSelf);
        Seconds(0.5f);
        Assert.True(Obj("Sword").activeSelf);
        Assert.Equal("Sword", Get<Text>("SwordName").text);
        Assert.False(Obj("AirWall").activeSelf);
        Seconds(1.5f);
        Assert.Equal(0, EngineHost.CurrentScene);
    }
}
