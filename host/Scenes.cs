// Stand-in for the Unity player's scene files: builds scene 0 (the climb) and scene 1 (the tutorial)
// from code, with blank placeholder art: cube meshes, plain materials, empty sprites and silent clips.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SplitMesh;

public static class Scenes
{
    /// <summary>
    /// These numbers are used as go.layer values, in the IgnoreLayerCollision pairs and in masks,
    /// where 1 &lt;&lt; EnemyLayer is 2048.
    /// </summary>
    public const int PlayerLayer = 9, RopeLayer = 8, KillerLayer = 10, EnemyLayer = 11, EdgeLayer = 12, BuffLayer = 13, GroundLayer = 14;

    /// <summary>Registers both scenes, the two Resources and the project's layer settings.</summary>
    public static void Register()
    {
        // Rope ends pass through the player, the killer, buffs and ground, and edges pass through
        // the killer and the player; these pairs are set before any scene is built.
        Physics.IgnoreLayerCollision(RopeLayer, PlayerLayer);
        Physics.IgnoreLayerCollision(RopeLayer, KillerLayer);
        Physics.IgnoreLayerCollision(RopeLayer, BuffLayer);
        Physics.IgnoreLayerCollision(RopeLayer, GroundLayer);
        Physics.IgnoreLayerCollision(EdgeLayer, KillerLayer);
        Physics.IgnoreLayerCollision(EdgeLayer, PlayerLayer);
        // Both ash effects are built with endsItself false, so nothing here destroys them, and
        // each call of the factory builds a new prefab object.
        EngineHost.RegisterResource("Prefabs/Ash/AshEffect", () => Effect("AshEffect", false));
        EngineHost.RegisterResource("Prefabs/Ash/AshEffect_Blue", () => Effect("AshEffect_Blue", false));
        // Scenes are registered as builder delegates, so nothing is built until a scene is loaded.
        EngineHost.RegisterScene(0, BuildMain);
        EngineHost.RegisterScene(1, BuildTutorial);
    }

    // ---------- placeholder art ----------

    static Mesh cube;

    /// <summary>A closed unit cube, each face wound so that its normal points outward.</summary>
    public static Mesh CubeMesh()
    {
        // The mesh is built once and cached, so every cube renderer and mesh collider shares this
        // one Mesh instance.
        if (cube != null) return cube;
        var vertices = new List<Vector3>();
        var triangles = new List<int>();
        // Two passes per axis, with sign -1 and +1, give six faces of four vertices each: 24
        // vertices and 36 triangle indices.
        for (int axis = 0; axis < 3; axis++)
            for (int sign = -1; sign <= 1; sign += 2)
            {
                // n is the face's axis, u a tangent chosen per axis and v = n × u completes the
                // face plane; c is the face centre at ±0.5 along n.
                Vector3 n = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
                Vector3 u = axis == 0 ? Vector3.up : axis == 1 ? Vector3.forward : Vector3.right;
                Vector3 v = Vector3.Cross(n, u);
                Vector3 c = n * (0.5f * sign);
                int b = vertices.Count;
                vertices.Add(c - u * 0.5f - v * 0.5f);
                vertices.Add(c + u * 0.5f - v * 0.5f);
                vertices.Add(c + u * 0.5f + v * 0.5f);
                vertices.Add(c - u * 0.5f + v * 0.5f);
                // The winding is checked rather than assumed. On the x axis, u is up and v =
                // Cross(right, up) = forward, so the cross of the first two edges is Cross(up,
                // forward) = right. That is positive against +x, so the order is kept, and
                // negative against -x, so that face uses the reversed order.
                bool outward = Vector3.Dot(Vector3.Cross(vertices[b + 1] - vertices[b], vertices[b + 2] - vertices[b]), n * sign) > 0;
                triangles.AddRange(outward ? new[] { b, b + 1, b + 2, b, b + 2, b + 3 } : new[] { b, b + 2, b + 1, b, b + 3, b + 2 });
            }
        // The vertices are set before the triangles so the indices refer to existing vertices; the
        // uv array is all zeros but has the same length as the vertex array.
        cube = new Mesh { vertices = vertices.ToArray(), uv = new Vector2[vertices.Count] };
        cube.triangles = triangles.ToArray();
        // No vertex is shared between faces, so the recalculated normals are flat per face.
        cube.RecalculateNormals();
        return cube;
    }

    /// <summary>
    /// Each call makes a new Material, so objects never share a colour through it.
    /// </summary>
    static Material Mat(float r, float g, float b) => new Material { color = new Color(r, g, b) };

    /// <summary>
    /// The parent is set before localPosition, so position is relative to the parent, or to the
    /// world when parent is null.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, Vector3 position = default, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = position;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// If no material is given, a new grey one is used; pass collider false when the caller adds
    /// its own trigger or mesh collider.
    /// </summary>
    static GameObject Cube(string name, Transform parent, Vector3 position, Vector3 scale, Material material = null, bool collider = true)
    {
        var go = Obj(name, parent, position);
        go.transform.localScale = scale;
        go.AddComponent<MeshFilter>().mesh = CubeMesh();
        go.AddComponent<MeshRenderer>().material = material ?? Mat(0.5f, 0.5f, 0.5f);
        if (collider) go.AddComponent<BoxCollider>();
        return go;
    }

    /// <summary>A prefab with one child, as the particle effects have; unless src/ destroys it, it ends by itself.</summary>
    static GameObject Effect(string name, bool endsItself = true)
    {
        // The one child mirrors the particle effects' layout; with endsItself, ParticleEnd
        // destroys the object one second after it starts.
        var go = Obj(name);
        Obj("Particles", go.transform);
        if (endsItself) go.AddComponent<ParticleEnd>();
        return EngineHost.MarkAsset(go);
    }

    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        // The RectTransform is passed to the constructor, which is what lets Rect cast the
        // transform.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    static RectTransform Rect(string name, Transform parent, bool active = true) => (RectTransform)Ui(name, parent, active).transform;
    static Text Label(string name, Transform parent, string text = "", bool active = true)
    {
        var t = Ui(name, parent, active).AddComponent<Text>();
        t.text = text;
        return t;
    }
    static Image Img(string name, Transform parent, bool active = true) => Ui(name, parent, active).AddComponent<Image>();

    static Gradient Grad(Color from, Color to)
    {
        var g = new Gradient();
        // The colour goes from "from" at 0 to "to" at 1, and alpha stays 1 over the whole
        // gradient.
        g.SetKeys(new[] { new GradientColorKey(from, 0), new GradientColorKey(to, 1) },
                  new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
        return g;
    }

    /// <summary>
    /// The value is "from" at time 0 and "to" at time 1; for example, Curve(1, 0.5f) goes from 1 to
    /// 0.5.
    /// </summary>
    static AnimationCurve Curve(float from, float to) => new AnimationCurve(new Keyframe(0, from), new Keyframe(1, to));

    // ---------- shared parts ----------

    static void Save() => Obj("DataManager").AddComponent<DataManager>();

    /// <summary>
    /// The player is a kinematic 0.5 white cube with Unity gravity off and z frozen; PlayerControl
    /// gets its own gravity of 300, and its cutLayerMask hits only EnemyLayer.
    /// </summary>
    static PlayerControl Player(Transform parent, Vector3 position, GameObject soundBarrier)
    {
        var go = Cube("Player", parent, position, Vector3.one * 0.5f, Mat(1, 1, 1));
        go.tag = "Player";
        go.layer = PlayerLayer;
        var rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        rb.constraints = RigidbodyConstraints.FreezePositionZ;
        var pc = go.AddComponent<PlayerControl>();
        pc.gravity = 300;
        pc.gravityMinAngle = 60;
        pc.dragVarient = Curve(1, 0.5f);
        pc.velocityLossRecover = 10;
        pc.SoundBarrierPrefab = soundBarrier;
        pc.minSoundBarrierVelocity = 14;
        pc.cutLayerMask = 1 << EnemyLayer;
        pc.swordLength = 1;
        var arrow = Obj("DragArrow", go.transform);
        pc.dragArrow = arrow.AddComponent<DragArrow>();
        // The arrow sits one unit above its parent with no collider and starts hidden.
        pc.dragArrow.arrow = Cube("Arrow", arrow.transform, new Vector3(0, 1, 0), new Vector3(0.2f, 1, 0.2f), null, false);
        pc.dragArrow.arrow.SetActive(false);
        return pc;
    }

    /// <summary>
    /// Two marked assets are built: a line object holding LiveLine and the rope end that refers to
    /// it. The maximum hold-drag length is 1.5 times the reach, so 9 gives 13.5 and 12 gives 18.
    /// </summary>
    static GameObject RopePrefab(string name, Color near, Color far, float maxLength, float stretchSpeed, float force, float angle)
    {
        var line = Obj(name + "Line");
        var live = line.AddComponent<LiveLine>();
        live.lineMat = Mat(1, 1, 1);
        live.width = 0.05f;
        live.relativePosInterval = 50;
        EngineHost.MarkAsset(line);

        var go = Obj(name);
        go.tag = "LineEnd";
        // RopeLayer makes the ignored pairs from Register apply; the trigger sphere is scaled to
        // 0.3.
        go.layer = RopeLayer;
        go.transform.localScale = Vector3.one * 0.3f;
        go.AddComponent<SphereCollider>().isTrigger = true;
        go.AddComponent<AudioSource>();
        var rope = go.AddComponent<Rope>();
        rope.maxLength = maxLength;
        rope.stretchSpeed = stretchSpeed;
        rope.backSpeed = 40;
        rope.maxHoldDragLength = maxLength * 1.5f;
        rope.dragBackForce = 3000;
        rope.dragForce_Player = force;
        rope.dragMinAngle_Player = angle;
        rope.lineMeshPrefab = line;
        rope.ropeColor = Grad(near, far);
        // The release effect has endsItself false, while the cut effect ends itself after a
        // second; each rope gets its own copies.
        rope.ReleaseEffPrefab = Effect("ReleaseEffect", false);
        rope.cutEffectPrefab = Effect("RopeCutEffect");
        rope.shoot = new AudioClip();
        rope.smooth = new AudioClip();
        return EngineHost.MarkAsset(go);
    }

    /// <summary>
    /// Three swords are built in the order Sword, BlingSword, CrossSword, and the index steps the
    /// stats: cutMinSpeed 8, 9, 10; cutLossVelocity 3, 4, 5; cutExcludeDistance 0.15, 0.2, 0.25.
    /// </summary>
    static List<GameObject> Swords(Transform parent, Vector3 playerPos)
    {
        var list = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            string name = i == 0 ? "Sword" : i == 1 ? "BlingSword" : "CrossSword";
            // Every sword starts inactive, 0.4 to the right of playerPos.
            var go = Obj(name, parent, playerPos + new Vector3(0.4f, 0, 0), false);
            go.AddComponent<AudioSource>();
            var anim = go.AddComponent<Animator>();
            Sword s = i == 0 ? go.AddComponent<Sword>() : i == 1 ? go.AddComponent<BlingSword>() : go.AddComponent<CrossSword>();
            s.SwordAnim = anim;
            s.cutMinSpeed = 8 + i;
            s.cutLossVelocity = 3 + i;
            s.cutExcludeForce = 20;
            s.cutExcludeDistance = 0.15f + 0.05f * i;
            s.cutEffectPrefab = Effect("CutEffect");
            s.cutEffectPrefab_Kill = Effect("CutEffect_Kill");
            s.followSpeed = 10;
            // Fields only the subclasses have are set through type patterns after the shared Sword
            // fields.
            if (s is BlingSword bling)
            {
                bling.blingDistanceRange = new Vector2(1, 2);
                bling.blingSound = new AudioClip();
                bling.normalCut = new AudioClip();
            }
            if (s is CrossSword cross)
            {
                cross.subCutPossible = 0.5f;
                cross.noSubCutRecompense = true;
                cross.recompenseForce = 30;
                cross.recompenseSign = Effect("RecompenseSign");
                cross.cutLayerMask = 1 << EnemyLayer;
                cross.crossSound = new AudioClip();
                cross.speedUpSound = new AudioClip();
                cross.normalCut = new AudioClip();
                cross.cutEffectPrefab_Cross = Effect("CutEffect_Cross");
            }
            list.Add(go);
        }
        return list;
    }

    static RopePage MakeRopePage(Transform parent, PlayerControl pc, List<GameObject> ropes)
    {
        // The page starts inactive; ropePrefab keeps the order of the ropes list, which is the
        // index used by ropeName and unlockHeight.
        var page = Ui("RopePage", parent, false).AddComponent<RopePage>();
        Transform t = page.transform;
        page.PC = pc;
        var eff = Cube("RopeEff", t, Vector3.zero, Vector3.one, null, false);
        page.ropeEff = eff.AddComponent<GraspEff>();
        page.ropePrefab = ropes.ConvertAll(r => r.GetComponent<Rope>());
        page.RopeMain = Img("RopeMain", t);
        page.RopeShadow = Img("RopeShadow", t);
        page.ropeName = new[] { "Normal Rope", "Long Rope" };
        page.RopeName = Label("RopeName", t, page.ropeName[0]);
        page.RopeNameTrans = page.RopeName.transform;
        // The unlock heights run in rope order: the first rope at 0 and the second at 100.
        page.unlockHeight = new[] { 0, 100 };
        page.Lock = Ui("Lock", t, false);
        page.LockText = Label("LockText", page.Lock.transform);
        page.L0 = Img("L0", page.Lock.transform);
        page.L1 = Img("L1", page.Lock.transform);
        page.SimplePropertyTrans = Rect("SimpleProperty", t);
        Transform sp = page.SimplePropertyTrans;
        page.DecorationP = Rect("DecorationP", sp);
        page.LengthP = Rect("LengthP", sp);
        page.SpeedP = Rect("SpeedP", sp);
        page.ForceP = Rect("ForceP", sp);
        page.ControlP = Rect("ControlP", sp);
        // The scene 0 ropes fall inside these ranges: lengths 9 and 12, speeds 30 and 25, forces
        // 1500 and 1200, angles 30 and 40.
        page.lengthRange = new Vector2(5, 15);
        page.speedRange = new Vector2(20, 40);
        page.forceRange = new Vector2(1000, 2500);
        page.controlRange = new Vector2(20, 50);
        // The caption labels start inactive.
        page.LengthTextTrans = Label("LengthText", t, "Length", false).transform;
        page.SpeedTextTrans = Label("SpeedText", t, "Speed", false).transform;
        page.ForceTextTrans = Label("ForceText", t, "Force", false).transform;
        page.ControlTextTrans = Label("ControlText", t, "Control", false).transform;
        return page;
    }

    static SwordPage MakeSwordPage(Transform parent, PlayerControl pc, List<GameObject> swords)
    {
        var page = Ui("SwordPage", parent, false).AddComponent<SwordPage>();
        Transform t = page.transform;
        page.PC = pc;
        page.swordObject = swords;
        page.swordPrefab = swords.ConvertAll(s => s.GetComponent<Sword>());
        // The sprite, colour, name and addition lists are parallel to swords, three entries each
        // in the same order; the sprites are empty placeholders.
        page.swordSprite = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };
        page.swordSpriteColor = new List<Color> { Color.white, new Color(0.5f, 0.8f, 1), new Color(1, 0.6f, 0.3f) };
        page.swordName = new List<string> { "Sword", "Bling Sword", "Cross Sword" };
        page.swordAddition = new List<string> { "NULL", "Cuts move you along the cut", "Cuts cross left and right" };
        page.SwordMain = Img("SwordMain", t);
        page.SwordShadow = Img("SwordShadow", t);
        page.SwordHighlight = Img("SwordHighlight", t);
        page.SwordNameText = Label("SwordName", t, page.swordName[0]);
        page.SwordNameTrans = page.SwordNameText.transform;
        page.SwordAdditionText = Label("SwordAddition", t);
        page.SwordAdditionSign = Img("SwordAdditionSign", t);
        page.SwordAdditionSign_initColor = Color.white;
        // Unlock heights by sword index: 0, 100 and 200.
        page.unlockHeight = new[] { 0, 100, 200 };
        page.Lock = Ui("Lock", t, false);
        page.LockText = Label("LockText", page.Lock.transform);
        page.L0 = Img("L0", page.Lock.transform);
        page.L1 = Img("L1", page.Lock.transform);
        page.SimplePropertyTrans = Rect("SimpleProperty", t);
        Transform sp = page.SimplePropertyTrans;
        page.DecorationP = Rect("DecorationP", sp);
        page.CutExcludeP = Rect("CutExcludeP", sp);
        page.CutForceP = Rect("CutForceP", sp);
        page.CutLossP = Rect("CutLossP", sp);
        // The swords' cutExcludeDistance values, 0.15 to 0.25, lie inside cutExcludeRange.
        page.cutExcludeRange = new Vector2(0.1f, 0.3f);
        page.cutForceRange = new Vector2(6, 12);
        page.cutLossRange = new Vector2(2, 6);
        page.cutExcludeTextTrans = Label("CutExcludeText", t, "Spread", false).transform;
        page.cutForceTextTrans = Label("CutForceText", t, "Edge", false).transform;
        page.cutLossTextTrans = Label("CutLossText", t, "Ease", false).transform;
        return page;
    }

    /// <summary>A thin trigger at x spanning y from bottom to bottom + height, tagged Ash so the rope flies through.</summary>
    static ColliderEff Edge(string name, float x, float bottom, float height, PlayerControl pc)
    {
        // Centring at bottom + height / 2 makes the box span bottom to bottom + height. Edge(x, 0,
        // 10000) covers y 0 to 10000, and Edge(x, -10, 40) is centred at 10 and covers -10 to 30.
        var go = Obj(name, null, new Vector3(x, bottom + height / 2, 0));
        go.tag = "Ash";
        // On EdgeLayer the edge ignores the killer and the player, and the Ash tag marks it for
        // the rope.
        go.layer = EdgeLayer;
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.1f, height, 2);
        var eff = go.AddComponent<ColliderEff>();
        eff.effect = Effect("EdgeEffect");
        eff.posX = x;
        eff.PC = pc;
        return eff;
    }

    static GameObject EnemyPrefab(string name, bool ice, GameObject killAsh)
    {
        // No BoxCollider is added here; the MeshCollider on the shared cube mesh is the enemy's
        // collider instead.
        var go = Cube(name, null, Vector3.zero, Vector3.one, ice ? Mat(0.6f, 0.9f, 1) : Mat(0.8f, 0.2f, 0.2f), false);
        go.tag = "BigEnemy";
        go.layer = EnemyLayer;
        var rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        go.AddComponent<MeshCollider>().sharedMesh = CubeMesh();
        go.AddComponent<SplitObject>();
        // An ice enemy is an IceEnemy, assigned as Enemy, so the shared fields are set once and
        // the ice-only fields afterwards.
        Enemy e = ice ? go.AddComponent<IceEnemy>() : go.AddComponent<Enemy>();
        e.isBigEnemy = true;
        e.splitTypeRatio = new Vector2(0.15f, 0.4f);
        e.deadSplitRatio_Big = new Vector2(0.4f, 0.6f);
        e.deadBodyMat = Mat(0.3f, 0.3f, 0.3f);
        e.splitSmallRatio = 0.3f;
        e.deadSplitRatio_Small = new Vector2(0.4f, 0.6f);
        e.liveSmallMat = Mat(1, 0.5f, 0.5f);
        e.splitDeadBodyRatio = 0.3f;
        // Every enemy prefab is handed the same killAsh prefab.
        e.KillAshPrefab = killAsh;
        if (e is IceEnemy iceEnemy)
        {
            iceEnemy.iceAnim = go.AddComponent<Animator>();
            iceEnemy.smoothMat = Mat(0.8f, 0.9f, 1);
            iceEnemy.exploseRange = 3;
            iceEnemy.exploseForce = 300;
            iceEnemy.actualCountDownDuration = 2;
            iceEnemy.iceSign = Obj("IceSign", go.transform);
        }
        return EngineHost.MarkAsset(go);
    }

    static GameObject WallPrefab(string tag, Material material)
    {
        // The prefab's name and its tag are the same string.
        var go = Cube(tag, null, Vector3.zero, Vector3.one, material);
        go.tag = tag;
        return EngineHost.MarkAsset(go);
    }

    // ---------- scene 0: the title screen and the climb ----------

    static void BuildMain()
    {
        // Each scene creates its own DataManager object first.
        Save();
        // The camera starts at the title-screen position that cameraPosUW repeats, and its
        // CameraFollow starts disabled.
        var cameraGo = Obj("Main Camera", null, new Vector3(0, -1, -12));
        cameraGo.AddComponent<Camera>();
        cameraGo.AddComponent<CameraSetting>();
        var follow = cameraGo.AddComponent<CameraFollow>();
        follow.enabled = false;
        var light = Obj("Directional Light");

        var pc = Player(null, Vector3.zero, Effect("SoundBarrier"));
        var playerRigid = pc.GetComponent<Rigidbody>();
        follow.PlayerTrans = pc.transform;
        var ropes = new List<GameObject>
        {
            RopePrefab("NormalRope", new Color(1, 1, 1), new Color(1, 0.3f, 0.3f), 9, 30, 1500, 30),
            RopePrefab("LongRope", new Color(0.4f, 0.8f, 1), new Color(0.2f, 0.2f, 1), 12, 25, 1200, 40),
        };
        // The swords are placed relative to the player's start at the origin.
        var swords = Swords(null, Vector3.zero);

        // GameControl and Ground start inactive and are handed to UnderWorldPage, and GameControl
        // also to GameManager.
        var gameControl = Obj("GameControl", null, default, false);
        gameControl.AddComponent<MainInput>().PC = pc;
        var ground = Cube("Ground", null, new Vector3(0, -1, 0), new Vector3(12, 1, 4), Mat(0.3f, 0.25f, 0.2f));
        ground.layer = GroundLayer;
        ground.SetActive(false);

        // Walls, their pools, enemies and buffs.
        var builder = Obj("WallBuilder").AddComponent<WallBuilder>();
        builder.wallPrefab = new List<GameObject>
        {
            WallPrefab("Wall", Mat(0.5f, 0.5f, 0.5f)),
            WallPrefab("SmoothWall", Mat(0.8f, 0.9f, 1)),
            WallPrefab("RedWall", Mat(0.9f, 0.1f, 0.1f)),
        };
        // wallDifficultLinked and wallPoolTrans run parallel to wallPrefab, three entries each in
        // the order Wall, SmoothWall, RedWall.
        builder.wallDifficultLinked = new List<float> { 0, 0.3f, 0.6f };
        builder.leftWallsTrans = Obj("LeftWalls").transform;
        builder.rightWallsTrans = Obj("RightWalls").transform;
        builder.startHeight = -6;
        // Left start points span x -6 to -4 and right ones 4 to 6, all at y -6, the same as
        // startHeight.
        builder.startPointMin_Left = Obj("StartMin_Left", null, new Vector3(-6, -6, 0)).transform;
        builder.startPointMax_Left = Obj("StartMax_Left", null, new Vector3(-4, -6, 0)).transform;
        builder.startPointMin_Right = Obj("StartMin_Right", null, new Vector3(4, -6, 0)).transform;
        builder.startPointMax_Right = Obj("StartMax_Right", null, new Vector3(6, -6, 0)).transform;
        builder.buildHeightInterval = 30;
        builder.PlayerTrans = pc.transform;
        builder.wallPoolTrans = new[] { Obj("WallPool").transform, Obj("SmoothWallPool").transform, Obj("RedWallPool").transform };
        var decoration = Obj("Decoration");
        decoration.AddComponent<wallDecoration>();
        Cube("Leaf", decoration.transform, Vector3.zero, new Vector3(0.3f, 0.3f, 0.05f), Mat(0.2f, 0.7f, 0.2f), false);
        // The decoration is marked as an asset only after its Leaf child exists, so the prefab
        // includes the leaf.
        builder.wallDecorationPrefab = new List<GameObject> { EngineHost.MarkAsset(decoration) };
        builder.DecoM = Obj("DecorationManager").AddComponent<DecorationManager>();
        builder.decorationP = 0.3f;
        builder.decorationVpossible = 0.5f;
        builder.allowVindex = 1;
        builder.enemyTrans = Obj("Enemies").transform;
        builder.enemySizeRange = new Vector2(0.8f, 1.6f);
        builder.enemyPosRange = new Vector2(-2.5f, 2.5f);
        builder.enemyAddHeightRange = new Vector2(3, 6);
        var killAsh = Effect("KillAsh", false);
        // enemyDifficultLinked runs parallel to EnemyPrefab: 0 for Enemy and 2 for IceEnemy.
        builder.EnemyPrefab = new List<GameObject> { EnemyPrefab("Enemy", false, killAsh), EnemyPrefab("IceEnemy", true, killAsh) };
        builder.enemyDifficultLinked = new List<float> { 0, 2 };
        var buff = Cube("Buff", null, Vector3.zero, Vector3.one * 0.4f, Mat(1, 0.9f, 0.2f), false);
        buff.tag = "Buff";
        buff.layer = BuffLayer;
        // The buff is a trigger sphere on BuffLayer, which rope ends ignore.
        buff.AddComponent<SphereCollider>().isTrigger = true;
        builder.buffPrefab = new List<GameObject> { EngineHost.MarkAsset(buff) };
        builder.posXRange = new Vector2(-2.5f, 2.5f);
        builder.heightIntervalRange = new Vector2(10, 5);
        builder.buffTrans = Obj("Buffs").transform;

        // The rising hazard.
        var killer = Cube("GameKiller", null, new Vector3(0, -22, 0), new Vector3(20, 2, 6), Mat(0.2f, 0, 0.3f), false);
        killer.layer = KillerLayer;
        killer.AddComponent<BoxCollider>().isTrigger = true;
        var gameKiller = killer.AddComponent<GameKiller>();
        gameKiller.maxFollowHeight = 16;
        gameKiller.normalFollowSpeed = 0.6f;
        gameKiller.maxFollowSpeed = 3;
        gameKiller.PlayerTrans = pc.transform;
        // GameObjectKiller is given the wall builder.
        killer.AddComponent<GameObjectKiller>().WB = builder;
        killer.AddComponent<PlayerKiller>();

        // Play canvas: score, pause page, debug page.
        var canvasGame = Ui("Canvas_Game", null, false);
        var scoreText = Label("ScoreText", canvasGame.transform);
        scoreText.gameObject.AddComponent<Animator>();
        var score = scoreText.gameObject.AddComponent<ScoreRecord>();
        score.PlayerTrans = pc.transform;
        score.addScoreText = Label("AddScoreText", canvasGame.transform);
        score.killScoreText = Label("KillScoreText", canvasGame.transform);
        var debugPage = Ui("DebugPage", canvasGame.transform, false);
        var debugText = debugPage.AddComponent<DebugText>();
        debugText.PC = pc;
        debugText.dText = Label("DebugInfo", debugPage.transform);
        // The debug page is handed the player's MeshFilter.
        debugText.mf = pc.GetComponent<MeshFilter>();
        var stopPage = Ui("StopPage", canvasGame.transform, false).AddComponent<StopPage>();
        stopPage.debugPage = debugPage;
        Label("PauseText", stopPage.transform, "PAUSE");

        // Game over page.
        var overGo = Ui("GameOverPage", null, false);
        var over = overGo.AddComponent<GameOverPage>();
        over.Curtain = Img("OverCurtain", overGo.transform);
        over.HeightScoreText = Label("HeightScoreText", overGo.transform);
        over.HeightRecordSlider = Ui("HeightRecordSlider", overGo.transform).AddComponent<Slider>();
        over.HeightRecordSliderFill = Img("HeightRecordSliderFill", over.HeightRecordSlider.transform);
        over.normalColor = Color.white;
        over.recordColor = new Color(1, 0.8f, 0.2f);
        over.RecordTrans = Rect("RecordMarker", overGo.transform);
        over.RecordText = Label("RecordText", over.RecordTrans);
        over.CameraTrans = cameraGo.transform;

        var manager = Obj("GameManager").AddComponent<GameManager>();
        manager.PlayerTrans = pc.transform;
        manager.PlayerRigid = playerRigid;
        manager.GameDifficultyDecreaseSpeed = 2;
        manager.gameKiller = gameKiller;
        manager.GameControl = gameControl;
        manager.GameOverPage = overGo;
        // The curtain image starts inactive and fully clear inside an active canvas.
        manager.Curtain = Img("Curtain", Ui("CurtainCanvas", null).transform, false);
        manager.Curtain.color = Color.clear;

        // Title screen.
        var underWall = Ui("UnderWallCanvas", null);
        var page = Obj("UnderWorldPage").AddComponent<UnderWorldPage>();
        page.GameControl = gameControl;
        page.Ground = ground;
        page.SP = MakeSwordPage(underWall.transform, pc, swords);
        page.RP = MakeRopePage(underWall.transform, pc, ropes);
        page.StartBtnObj = Ui("StartBtn", underWall.transform, false);
        page.StartBtn = (RectTransform)page.StartBtnObj.transform;
        page.StartBtn.sizeDelta = new Vector2(400, 150);
        page.StartImg = page.StartBtnObj.AddComponent<Image>();
        page.UnderWallCanvas = underWall;
        page.LightTrans = light.transform;
        page.CameraTrans = cameraGo.transform;
        page.cameraPosUW = new Vector3(0, -1, -12);
        page.cameraAngleUW = new Vector3(-15, 0, 0);
        page.cameraAngleGP = new Vector3(5, 0, 0);
        page.lightAngleUW = new Vector3(20, 0, 0);
        page.lightAngleGP = new Vector3(50, -30, 0);
        page.PlayerTrans = pc.transform;
        page.playHeight = 3;
        page.PlayerRigid = playerRigid;
        var tutorialPage = Ui("TutorialPage", underWall.transform, false);
        tutorialPage.AddComponent<TutorialPage>();
        Label("TutorialQuestion", tutorialPage.transform, "Play the tutorial?");
        page.TutorialPage = tutorialPage;
        // TBtn is handed the inactive tutorial page.
        Ui("TBtn", underWall.transform).AddComponent<TBtn>().T = tutorialPage;
        var nameGo = Obj("Name", null, new Vector3(0, 1, 0));
        page.NameTrans = nameGo.transform;
        page.NameSprite = nameGo.AddComponent<SpriteRenderer>();
        page.NameSprite.sprite = new Sprite();
        page.downCurve = Curve(1, 0);
        page.FlyForce = 500;
        page.CF = follow;
        page.Canvas_Game = canvasGame;

        var maker = Ui("MakerPage", underWall.transform).AddComponent<MakerPage>();
        maker.MakerPageObj = Ui("MakerPageObj", maker.transform, false);
        maker.text1 = Label("MakerText1", maker.MakerPageObj.transform, "Made by the UnderWorld team").gameObject;
        maker.text2 = Label("MakerText2", maker.MakerPageObj.transform, "Thanks for playing", false).gameObject;

        // The two edges sit at x ±3.9 and span y 0 to 10000; each builds its own EdgeEffect
        // prefab.
        Edge("LeftEdge", -3.9f, 0, 10000, pc);
        Edge("RightEdge", 3.9f, 0, 10000, pc);
    }

    // ---------- scene 1: the tutorial ----------

    static void BuildTutorial()
    {
        Save();
        var oldCamera = Obj("Old Camera", null, new Vector3(0, -2, -12));
        oldCamera.AddComponent<Camera>();
        oldCamera.AddComponent<CameraSetting>();
        // The second camera starts inactive at the same spot as the first, with its follow
        // disabled.
        var newCamera = Obj("New Camera", null, new Vector3(0, -2, -12), false);
        newCamera.AddComponent<Camera>();
        var follow = newCamera.AddComponent<CameraFollow>();
        follow.enabled = false;

        // With localPosition zero under the holder, the player's world position is (0, -3, 0); its
        // underside at -3.25 sits above the floor's top at -3.5.
        var holder = Obj("PlayerHolder", null, new Vector3(0, -3, 0));
        var pc = Player(holder.transform, Vector3.zero, Effect("SoundBarrier"));
        follow.PlayerTrans = pc.transform;
        var rope = RopePrefab("NormalRope", new Color(1, 1, 1), new Color(1, 0.3f, 0.3f), 9, 30, 1500, 30);
        // The tutorial swords start at (0.4, 10, 0).
        var swords = Swords(null, new Vector3(0, 10, 0));

        var gameControl = Obj("GameControl", null, default, false);
        gameControl.AddComponent<MainInput>().PC = pc;
        // Both walls are 40 tall and centred at y 10, so they span -10 to 30, the same span as the
        // tutorial edge; their inner faces are at x ±4.
        var leftWall = Cube("LeftWall", null, new Vector3(-4.5f, 10, 0), new Vector3(1, 40, 2));
        leftWall.tag = "Wall";
        var rightWall = Cube("RightWall", null, new Vector3(4.5f, 10, 0), new Vector3(1, 40, 2));
        rightWall.tag = "Wall";
        Cube("Floor", null, new Vector3(0, -4, 0), new Vector3(8, 1, 2)).layer = GroundLayer;

        var canvas = Ui("Canvas", null);
        var ropePage = MakeRopePage(canvas.transform, pc, new List<GameObject> { rope });
        var swordPage = MakeSwordPage(canvas.transform, pc, swords);

        var tutorial = Obj("Tutorial").AddComponent<Tutorial>();
        tutorial.TutorialAnim = tutorial.gameObject.AddComponent<Animator>();
        tutorial.PlayerTrans = pc.transform;
        tutorial.PlayerRigid = pc.GetComponent<Rigidbody>();
        tutorial.PC = pc;
        tutorial.normalRope = rope;
        tutorial.GameControl = gameControl;
        tutorial.rightWall = rightWall.transform;
        tutorial.leftWall = leftWall.transform;
        tutorial.CF = follow;
        tutorial.oldCamera = oldCamera;
        tutorial.newCamera = newCamera;
        tutorial.RopePage = ropePage.gameObject;
        tutorial.ShootText = Label("ShootText", canvas.transform, "Swipe to shoot the rope");
        tutorial.DragText = Label("DragText", canvas.transform, "Hold and drag to pull");
        tutorial.CutText = Label("CutText", canvas.transform, "Fly fast through a block to cut it");
        tutorial.ClickText = Label("ClickText", canvas.transform, "Tap the screen", false).gameObject;
        // The three texts start fully transparent, so Show leaves them out.
        foreach (var t in new[] { tutorial.ShootText, tutorial.DragText, tutorial.CutText }) t.color = Color.clear;

        var caseCube = Obj("CaseCubeTutorial").AddComponent<CaseCubeTutorial>();
        // The case cube keeps the box collider from Cube and is tagged Wall like the side walls.
        caseCube.CaseCubeTrans = Cube("CaseCube", null, new Vector3(0.5f, 3, 0), Vector3.one).transform;
        caseCube.CaseCubeTrans.gameObject.tag = "Wall";
        // AirWall2 at y 11 and AirWall at y 15 are on GroundLayer, which rope ends ignore.
        caseCube.airWall2 = Cube("AirWall2", null, new Vector3(0, 11, 0), new Vector3(8, 0.2f, 2), null);
        caseCube.airWall2.layer = GroundLayer;
        caseCube.speedUpText = Label("SpeedUpText", canvas.transform, "Pull hard to speed up");
        caseCube.speedUpTrans = caseCube.speedUpText.transform;
        caseCube.releaseText = Label("ReleaseText", canvas.transform, "Release to fly");
        caseCube.releaseTrans = caseCube.releaseText.transform;
        caseCube.EndText = Label("EndText", canvas.transform, "Cut the cube at the top");
        foreach (var t in new[] { caseCube.speedUpText, caseCube.releaseText, caseCube.EndText }) t.color = Color.clear;
        caseCube.PC = pc;

        var piece = Cube("SwordPieceTutorial", null, new Vector3(1.25f, 12, 0), Vector3.one * 0.6f, Mat(1, 0.9f, 0.3f), false);
        piece.AddComponent<BoxCollider>().isTrigger = true;
        piece.AddComponent<Animator>();
        var swordPiece = piece.AddComponent<SwordPieceTutorial>();
        swordPiece.swordRelativePos = new Vector3(0.8f, 0, 0);
        // The piece is given the plain Sword, the first of the three swords, and shares CutText
        // with the tutorial.
        swordPiece.sword = swords[0];
        swordPiece.airWall = Cube("AirWall", null, new Vector3(0, 15, 0), new Vector3(8, 0.2f, 2), null);
        swordPiece.airWall.layer = GroundLayer;
        swordPiece.SwordPage = swordPage.gameObject;
        swordPiece.CutText = tutorial.CutText;

        // This edge sits at x 3.9 and covers y -10 to 30.
        Edge("ColliderEff", 3.9f, -10, 40, pc);

        var end = Obj("EndCube").AddComponent<EndCube>();
        var endCube = Cube("EndCubeObj", null, new Vector3(1.25f, 18, 0), Vector3.one, Mat(1, 1, 0.5f), false);
        // The end cube is on EnemyLayer, so the player's cutLayerMask includes it; unlike the
        // enemy prefabs, its Rigidbody is not set kinematic, and it has gravity off.
        endCube.layer = EnemyLayer;
        var endRigid = endCube.AddComponent<Rigidbody>();
        endRigid.useGravity = false;
        endCube.AddComponent<MeshCollider>().sharedMesh = CubeMesh();
        endCube.AddComponent<SplitObject>();
        end.endCubeObj = endCube;
        // The end curtain starts clear.
        end.Curtain = Img("Curtain", canvas.transform);
        end.Curtain.color = Color.clear;
    }
}
