using UnityEngine;

/// <summary>
/// Editor: the LevelEditor with the element prefabs and a handle prefab, the editor camera on
/// the track, the element toolbar under its own camera far to the right, the background far to
/// the left, and a Scorer for the "Track Saved" popup.
/// </summary>
public static partial class Scenes
{
    /// <summary>The element buttons: the EditorButton values that add something to a track.</summary>
    const int ElementButtons = (int)EditorButton.gascan + 1;

    static partial void RegisterEditor()
    {
        Engine.AddScene("Editor", BuildEditor);
    }

    static void BuildEditor()
    {
        Prefabs.AddResources();
        // The editor camera sees 16 units from bottom to top (30 px a unit), so the new track
        // (-10..10) is all in view.
        Camera main = Cam("EditorCam", 0f, 0f, 8f, "MainCamera");
        Camera bgCam = Cam("BackgroundCam", BgX, 0f);
        Cam("UICam", UiX, 0f, tag: "UICam");

        // The toolbar before the editor: its Start picks Buttons[10], which the editor's Start
        // then swaps for terrain. Elements in a row along the bottom, the actions top right.
        var toolbar = Obj("editorToolbar", null, UiX, 0f).AddComponent<EditorToolbar>();
        toolbar.Buttons = new tk2dSprite[ElementButtons];
        for (int i = 0; i < ElementButtons; i++)
            toolbar.Buttons[i] = Sprite(((EditorButton)i).ToString(), toolbar.transform, UiX - 7.87f + 0.926f * i, -4.5f, "editorSheet/" + i, 0.85f, 0.85f);
        GameObject[] actions = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            EditorButton b = EditorButton.reset + i;
            actions[i] = Sprite(b.ToString(), toolbar.transform, UiX + 4.3f + 1.2f * i, 4.3f, "editorSheet/" + (int)b).gameObject;
        }
        toolbar.reset = actions[0];
        toolbar.save = actions[1];
        toolbar.share = actions[2];
        toolbar.trash = actions[3];

        // Before the editor too: Scorer.Start resets the zombie count that LoadTrack adds up.
        Obj("scorer", null, 0f, 0f, "scorer").AddComponent<Scorer>().scorePrefab = Prefabs.ScorePopup();

        GameObject handle = Sprite("editHandle", null, 0f, 0f, "editHandle", 0.8f, 0.8f).gameObject;
        handle.AddComponent<EditHandle>();

        var editor = Obj("levelEditor", null, 0f, 0f).AddComponent<LevelEditor>();
        editor.toolbar = toolbar;
        editor.cam = main.gameObject.AddComponent<tk2dCamera>();
        editor.backgroundCam = bgCam.gameObject.AddComponent<tk2dCamera>();
        editor.timeOfDaySprite = Obj("timeOfDay", null, BgX, 3f).AddComponent<tk2dTiledSprite>();
        editor.backgroundParent = Background();
        editor.backgroundSpriteCollections = Prefabs.BackgroundCollections();
        editor.saveSkin = new GUISkin { name = "saveSkin" };
        editor.icePhysicsMaterial = new PhysicsMaterial2D("ice");
        editor.steelMaterial = Prefabs.SteelMaterials()[TrackManager.CustomWorld];
        editor.iceMaterial = Prefabs.GlassMaterial();
        editor.editHandlePrefab = Engine.MakePrefab(handle);
        editor.seeSawPrefab = Prefabs.SeeSaw();
        editor.offsetSeeSawPrefab = Prefabs.OffsetSeeSaw();
        editor.coasterCarPrefab = Prefabs.CoasterCar();
        editor.boxPrefab = Prefabs.Box();
        editor.rocketPrefab = Prefabs.Rocket();
        editor.elevatorPrefab = Prefabs.Elevator();
        editor.zombiePrefab = Prefabs.Zombie();
        editor.bridgePrefab = Prefabs.Bridge();
        editor.pipePrefab = Prefabs.Pipe();
        editor.ropePrefab = Prefabs.Rope();
        editor.swingPrefab = Prefabs.Swing();
        editor.minePrefab = Prefabs.Mine();
        editor.signPrefab = Prefabs.Sign();
        editor.gascanPrefab = Prefabs.Gascan();
        editor.originPrefab = Prefabs.Origin();
        editor.fireEmitterPrefab = Prefabs.FireEmitter();
        editor.iceEmitterPrefab = Prefabs.IceEmitter();
        editor.terrainPrefab = Prefabs.Terrain();
    }
}
