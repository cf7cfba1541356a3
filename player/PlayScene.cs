using System.Linq;
using UnityEngine;

/// <summary>
/// PlayTrack: the bike and rider, the on-screen controls, the score display, the cameras and
/// the background, and the Level that builds the chosen track from the element prefabs. The
/// controls stand under their own camera far to the right of any track, the background tiles
/// far to the left.
/// </summary>
public static partial class Scenes
{
    const float UiX = 10000f, BgX = -10000f;

    /// <summary>Seconds each trick (RiderPose 10 to 14) lasts before Rider.TrickComplete.</summary>
    static readonly float[] TrickTimes = { 0.8f, 1f, 1f, 1.2f, 1.2f };

    static partial void RegisterPlay()
    {
        Engine.AddScene("PlayTrack", BuildPlayTrack);
    }

    static void BuildPlayTrack()
    {
        Prefabs.AddResources();
        Camera bgCam = Cam("BackgroundCam", BgX, 0f);
        Camera main = Cam("MainCamera", 0f, 0f, tag: "MainCamera");
        Camera ui = Cam("UICamera", UiX, 0f);

        // The bike: its parts are children of the frame (place moves them with it) and carry the
        // tags Bike and Groundcheck look for. With the frame at y 1 the wheels sink 0.1 into
        // ground at y 0 and reach it for Groundcheck.
        int bike = Utils.BIKE;
        GameObject frame = Prefabs.Part("frame", null, 0f, 0f, "dirtbikeframe", 1.6f, 0.5f, bike);
        frame.tag = "frame";
        frame.AddComponent<AudioSource>().loop = true;
        GameObject swingarm = Prefabs.Part("swingarm", frame.transform, -0.4f, -0.35f, "dirtbikeswingarm", 0.8f, 0.15f, bike);
        GameObject backwheel = Prefabs.Part("wheel", frame.transform, -0.8f, -0.6f, "dirtbikewheel", 0.5f, 0f, bike);
        GameObject frontwheel = Prefabs.Part("wheel", frame.transform, 0.8f, -0.6f, "dirtbikewheel", 0.5f, 0f, bike);
        GameObject fork = Obj("frontfork", frame.transform, 0.6f, 0f, "frontfork", bike);
        fork.AddComponent<Rigidbody2D>();
        Sprite("forksprite", fork.transform, 0.7f, -0.3f, "dirtbikefrontfork").tag = "forksprite";
        Obj("handlebar", fork.transform, 0.55f, 0.6f, "handlebar", bike).AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
        swingarm.tag = "swingarm";
        backwheel.tag = "backwheel";
        frontwheel.tag = "frontwheel";
        Prefabs.Hinge(swingarm, frame);
        Prefabs.Hinge(backwheel, swingarm);
        Prefabs.Hinge(fork, frame);
        Prefabs.Hinge(fork, frontwheel);
        var ground = frame.AddComponent<Groundcheck>();
        ground.frame = frame.transform;
        ground.frontWheel = frontwheel.transform;
        ground.backWheel = backwheel.transform;
        var theBike = frame.AddComponent<Bike>();
        theBike.groundChecker = ground;
        theBike.exhaust = Obj("exhaust", frame.transform, -0.9f, -0.1f).transform;
        theBike.exhaust.gameObject.AddComponent<ParticleSystem>();

        // The rider sits on a point of the frame and follows it (Rider.Update). Its parts are
        // kinematic until death; the thighs are the hip (hinged to the torso) and the butt.
        GameObject riderGo = Obj("rider", null, 0f, 0f, "Rider");
        var rider = riderGo.AddComponent<Rider>();
        riderGo.AddComponent<AudioSource>();
        var anim = riderGo.AddComponent<Animator>();
        for (int trick = 10; trick <= 14; trick++)
            anim.AddEvent("RiderPose", trick, TrickTimes[trick - 10], "TrickComplete");
        rider.followObj = Obj("seat", frame.transform, -0.1f, 0.35f).transform;
        System.Func<string, float, float, float, float, tk2dSprite> part = (name, x, y, w, h) =>
        {
            GameObject p = Prefabs.Part(name, riderGo.transform, x, y, "", w, h, Utils.RIDER);
            p.GetComponent<Rigidbody2D>().isKinematic = true;
            return p.GetComponent<tk2dSprite>();
        };
        rider.head = part("head", 0.1f, 1.3f, 0.4f, 0.4f);
        rider.torso = part("torso", 0f, 0.6f, 0.35f, 0.8f);
        rider.thigh = part("thigh", 0.3f, 0.1f, 0.6f, 0.2f);
        rider.lthigh = part("thigh", 0.3f, 0.1f, 0.6f, 0.2f);
        rider.leg = part("leg", 0.6f, -0.35f, 0.2f, 0.5f);
        rider.lleg = part("leg", 0.6f, -0.35f, 0.2f, 0.5f);
        rider.arm = part("arm", 0.25f, 0.75f, 0.15f, 0.45f);
        rider.larm = part("arm", 0.25f, 0.75f, 0.15f, 0.45f);
        rider.forearm = part("forearm", 0.5f, 0.55f, 0.4f, 0.12f);
        rider.lforearm = part("forearm", 0.5f, 0.55f, 0.4f, 0.12f);
        rider.thigh.GetComponent<Collider2D>().isTrigger = rider.lthigh.GetComponent<Collider2D>().isTrigger = true;
        Prefabs.Hinge(rider.thigh.gameObject, rider.torso.gameObject);
        var death = rider.head.gameObject.AddComponent<DeathDetector>();
        death.riderParts = new[] { rider.head, rider.torso, rider.thigh, rider.lthigh, rider.leg, rider.lleg, rider.arm, rider.larm, rider.forearm, rider.lforearm }
            .Select(s => s.GetComponent<Rigidbody2D>()).ToArray();
        rider.riderFire = Obj("riderFire", riderGo.transform, 0f, 0.8f, "riderFire");
        rider.riderFire.AddComponent<ParticleSystem>().loop = false;

        // The on-screen controls and the toolbar, under the UI camera.
        GameObject ctl = Obj("controls", null, UiX, 0f, "GameController");
        var controls = ctl.AddComponent<Controls>();
        controls.uiCam = ui;
        controls.throttleSprite = Sprite("throttle", ctl.transform, UiX + 7f, -3.6f, "Throttle", 2f, 1.5f);
        controls.brakeSprite = Sprite("brake", ctl.transform, UiX + 4.7f, -3.6f, "Brake", 2f, 1.5f);
        controls.throttleObj = controls.throttleSprite.gameObject;
        controls.brakeObj = controls.brakeSprite.gameObject;
        GameObject[] tricks = new GameObject[3];
        tk2dSprite[] displays = new tk2dSprite[3];
        for (int i = 0; i < 3; i++)
        {
            string colour = new[] { "Red", "Green", "Blue" }[i];
            tricks[i] = Sprite("trick" + colour, ctl.transform, UiX + 4.5f + 1.5f * i, -1.2f, "trick" + colour, 1.2f, 1.2f).gameObject;
            Sprite("trickBack", tricks[i].transform, UiX + 4.5f + 1.5f * i, -1.2f, "trickBack");
            displays[i] = Sprite("trickDisplay", ctl.transform, UiX - 1.2f + 1.2f * i, -4.2f, "trickDot", 0.6f, 0.6f);
            displays[i].color = new Color(1f, 1f, 1f, 0f);
        }
        controls.trickRed = tricks[0];
        controls.trickGreen = tricks[1];
        controls.trickBlue = tricks[2];
        controls.trickDisplay1 = displays[0];
        controls.trickDisplay2 = displays[1];
        controls.trickDisplay3 = displays[2];

        // The toolbar slides between y 3.6 (closed: only the gripper shows) and 3 (open: the
        // buttons 1.7 above it come into view).
        GameObject bar = Obj("toolbar", null, UiX - 4f, 3.6f);
        var toolbar = controls.toolbar = bar.AddComponent<Toolbar>();
        toolbar.uiCam = ui;
        toolbar.gripperBtn = Sprite("gripper", bar.transform, UiX - 4f, 3.6f, "gripper", 1.2f, 0.6f).gameObject;
        string[] names = { "reset", "edit", "skinBike", "skinRider", "help", "sound", "music", "back" };
        var buttons = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
            buttons[i] = Sprite(names[i], bar.transform, UiX - 7.8f + 1.1f * i, 5.3f, names[i]).gameObject;
        toolbar.resetBtn = buttons[0];
        toolbar.editBtn = buttons[1];
        toolbar.skinBikeBtn = buttons[2];
        toolbar.skinRiderBtn = buttons[3];
        toolbar.helpBtn = buttons[4];
        toolbar.soundBtn = buttons[5];
        toolbar.musicBtn = buttons[6];
        toolbar.backBtn = buttons[7];

        GameObject stick = Sprite("thumbstick", null, UiX - 6f, -2.8f, "thumbstick", 1.2f, 1.2f).gameObject;
        var thumb = stick.AddComponent<Thumbstick>();
        thumb.uiCam = ui;
        thumb.bike = theBike;

        // The score display; made before the Level (Scorer.Start resets what Level.Start counts).
        GameObject hud = Obj("scorer", null, UiX, 0f, "scorer");
        var scorer = hud.AddComponent<Scorer>();
        scorer.scorePrefab = Prefabs.ScorePopup();
        scorer.bestTimeMesh = Text("bestTime", hud.transform, UiX - 0.5f, 4.4f, "");
        scorer.timeMesh = Text("time", hud.transform, UiX + 1f, 4.4f, "0.00");
        scorer.zombieIcon = Sprite("zombieIcon", hud.transform, UiX + 4f, 4.4f, "zombieIcon");
        scorer.zombieCountMesh = Text("zombies", hud.transform, UiX + 4.6f, 4.4f, "0");
        scorer.totalScoreMesh = Text("score", hud.transform, UiX + 7f, 4.4f, "0");

        // Transparent until the gascan fades it in (the printout cannot show alpha, so it stands
        // where no camera looks).
        tk2dSprite complete = Sprite("levelComplete", null, UiX, 100f, "levelComplete");
        complete.tag = "levelCompleteSprite";
        complete.color = new Color(1f, 1f, 1f, 0f);
        Loading(UiX, 0f);

        var cam = main.gameObject.AddComponent<SimpleCam>();
        main.gameObject.AddComponent<tk2dCamera>();
        cam.followObject = frame;
        cam.deadFollowObj = rider.torso.gameObject;
        cam.rider = rider;
        cam.groundCheck = ground;
        cam.minXAndY = new Vector2(-5000f, -5000f);
        cam.maxXAndY = new Vector2(5000f, 5000f);

        // The background: two rows of six tiles 20 units apart (one of each row in view), the
        // time of day behind them; its camera drifts with the bike within 100 units of its start.
        var bgc = bgCam.gameObject.AddComponent<BackgroundCam>();
        bgc.player = frame.transform;
        bgc.minXAndY = new Vector2(BgX - 100f, -100f);
        bgc.maxXAndY = new Vector2(BgX + 100f, 100f);

        var level = Obj("level", null, 0f, 0f).AddComponent<Level>();
        level.timeOfDaySprite = Obj("timeOfDay", null, BgX, 3f).AddComponent<tk2dTiledSprite>();
        level.backgroundParent = Background();
        level.backgroundSpriteCollections = Prefabs.BackgroundCollections();
        level.mainCameraScript = cam;
        level.defaultTrack = Track("Tracks/world1/01.txt");
        level.steelMaterials = Prefabs.SteelMaterials();
        level.glassMaterial = Prefabs.GlassMaterial();
        level.seeSawPrefab = Prefabs.SeeSaw();
        level.offsetSeeSawPrefab = Prefabs.OffsetSeeSaw();
        level.coasterCarPrefab = Prefabs.CoasterCar();
        level.rocketPrefab = Prefabs.Rocket();
        level.boxPrefab = Prefabs.Box();
        level.elevatorPrefab = Prefabs.Elevator();
        level.zombiePrefab = Prefabs.Zombie();
        level.bridgePrefab = Prefabs.Bridge();
        level.pipePrefab = Prefabs.Pipe();
        level.ropePrefab = Prefabs.Rope();
        level.shaftSwingPrefab = Prefabs.Swing();
        level.minePrefab = Prefabs.Mine();
        level.signPrefab = Prefabs.Sign();
        level.gascanPrefab = Prefabs.Gascan();
        level.originPrefab = Prefabs.Origin();
        level.fireEmitterPrefab = Prefabs.FireEmitter();
        level.iceEmitterPrefab = Prefabs.IceEmitter();
        level.terrainPrefab = Prefabs.Terrain();
        level.fireSoundPrefab = Prefabs.FireSound();
    }

    /// <summary>The background parent: two rows of six tiles 20 units apart, far to the left.</summary>
    static Transform Background()
    {
        GameObject background = Obj("background", null, BgX, 0f);
        for (int row = 0; row < 2; row++)
        {
            Transform tiles = Obj(row == 0 ? "back" : "fore", background.transform, BgX, 0f).transform;
            for (int i = 0; i < 6; i++)
                Sprite(tiles.name + "Tile", tiles, BgX + 20f * i, row == 0 ? 1f : -2.5f, "");
        }
        return background.transform;
    }
}
