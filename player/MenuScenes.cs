/*
 * Registers six menu scenes and builds each one around a camera tagged MainCamera that sits at its
 * own x: 1000 for Intro, then 2000 to 6000 in steps of 1000. Each builder places that scene's
 * buttons, sprites and texts around its x. It then hands them to the scene's component through
 * public fields. Intro also adds the music, track, server and log objects and the loading graphic.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The menu scenes: Intro (the main menu and the objects that live across scenes), Comic, Help,
/// Options, About and TrackSelect. Each UI camera is the scene's MainCamera, at its own far-off x.
/// </summary>
public static partial class Scenes
{
    // Where no camera looks: the Log's text and the loading graphic.
    const float Hidden = -100000f;

    /// <summary>
    /// Each name is bound to the method that builds that scene; Engine.Boot("Intro") and later
    /// scene changes find the builder by this string.
    /// </summary>
    static partial void RegisterMenus()
    {
        Engine.AddScene("Intro", Intro);
        Engine.AddScene("Comic", Comic);
        Engine.AddScene("Help", Help);
        Engine.AddScene("Options", Options);
        Engine.AddScene("About", About);
        Engine.AddScene("TrackSelect", TrackSelect);
    }

    /// <summary>A button the user taps: a sprite named name + "Btn" showing the sprite name.</summary>
    static GameObject Btn(string name, float x, float y, float w = 3f, float h = 1.5f)
    {
        return Sprite(name + "Btn", null, x, y, name, w, h).gameObject;
    }

    static void Intro()
    {
        var music = Obj("MusicManager", null, 0f, 0f).AddComponent<MusicManager>();
        music.gameObject.AddComponent<AudioSource>().loop = true;
        // Clip turns each name into a clip, keeping the order: the four ambiences first (city,
        // park, night, custom), then the four music tracks.
        music.audioTracks = new[] { "cityAmbience", "parkAmbience", "nightAmbience", "customAmbience",
            "music1", "music2", "music3", "music4" }.Select(Clip).ToArray();
        Obj("WPIntegration", null, 0f, 0f).AddComponent<WPIntegration>();
        var tracks = Obj("TrackManager", null, 0f, 0f).AddComponent<TrackManager>();
        tracks.world1 = Tracks("world1");
        tracks.world2 = Tracks("world2");
        tracks.world3 = Tracks("world3");
        tracks.ratePack = Tracks("ratePack");
        Obj("KiiManager", null, 0f, 0f).AddComponent<KiiManager>();
        // The Log text starts empty and, at Hidden on both axes, lies outside every menu camera's
        // view.
        Text("Log", null, Hidden, Hidden, "").gameObject.AddComponent<Log>();
        Loading(Hidden, Hidden);

        const float X = 1000f;
        var menu = Obj("Menu", null, X, 0f).AddComponent<Menu>();
        menu.IsMainMenu = true;
        menu.uiCam = Cam("introCam", X, 0f, 5f, "MainCamera");
        // The buttons form a grid around X: play wide on top at y 2.5, then three columns (X-5.5,
        // X, X+5.5) on rows y 0 and -2, with rate thinner at y -4.
        menu.playBtn = Btn("play", X, 2.5f, 5f, 2f);
        menu.optionsBtn = Btn("options", X - 5.5f, 0f);
        menu.storyBtn = Btn("story", X, 0f);
        menu.learnBtn = Btn("learn", X + 5.5f, 0f);
        menu.createBtn = Btn("create", X - 5.5f, -2f);
        menu.searchBtn = Btn("search", X, -2f);
        menu.aboutBtn = Btn("about", X + 5.5f, -2f);
        menu.rateBtn = Btn("rate", X, -4f, 3f, 1f);
        menu.expiredMesh = Text("expired", null, X, 4.3f, "TRIAL EXPIRED");
        menu.isProRenderer = Sprite("proMark", null, X + 6f, 3.5f, "proMark").GetComponent<Renderer>();
    }

    /// <summary>Stands in for the comic's animation clips: shows the page the Animator is on.</summary>
    class ComicPage : MonoBehaviour
    {
        public Animator anim;

        void LateUpdate()
        {
            // Reading the integer in LateUpdate picks up a page change made by any Update in the
            // same frame; for example, currentPage 3 shows sprite "comic/3".
            GetComponent<tk2dSprite>().SetSprite("comic/" + anim.GetInteger("currentPage"));
        }
    }

    static void Comic()
    {
        const float X = 2000f;
        var comic = Obj("comic", null, X, 0f).AddComponent<Comic>();
        // The one Animator is added to the comic object and also handed to ComicPage, so the page
        // sprite follows whatever page number is set on the comic's Animator.
        Sprite("page", null, X, 0.5f, "comic/0", 16f, 8f).gameObject.AddComponent<ComicPage>().anim = comic.gameObject.AddComponent<Animator>();
        comic.uiCam = Cam("comicCam", X, 0f, 5f, "MainCamera");
        comic.backBtn = Btn("back", X - 7f, -4f, 2f);
        comic.nextBtn = Btn("next", X + 7f, -4f, 2f);
        comic.skipBtn = Btn("skip", X + 7f, 4f, 2f);
    }

    static void Help()
    {
        const float X = 3000f;
        var help = Obj("help", null, X, 0f).AddComponent<Help>();
        help.anim = help.gameObject.AddComponent<Animator>();
        help.uiCam = Cam("helpCam", X, 0f, 5f, "MainCamera");
        // Each page is hidden until Help shows it, its text with it.
        help.instructions = Enumerable.Range(0, 7).Select(i =>
        {
            tk2dSprite page = Sprite("page" + i, null, X, 0.5f, "help/" + i, 14f, 7f);
            // The text is a child of its page and sits below it at y -3.6.
            Text("text" + i, page.transform, X, -3.6f, "instructions page " + i).GetComponent<Renderer>().enabled = false;
            page.GetComponent<Renderer>().enabled = false;
            return page.gameObject;
        }).ToArray();
        help.thumb = Sprite("thumb", null, X + 5f, -1.5f, "thumb").gameObject;
        // Both renderers stand at the same point (X-5, -1.5), so the one that is enabled fills
        // that spot.
        help.trickPageDisable = new[] { Sprite("controls", null, X - 5f, -1.5f, "controls").GetComponent<Renderer>() };
        help.trickPageEnable = new[] { Sprite("trickButtons", null, X - 5f, -1.5f, "trickButtons").GetComponent<Renderer>() };
    }

    static void Options()
    {
        const float X = 4000f;
        var o = Obj("options", null, X, 0f).AddComponent<Options>();
        o.uiCam = Cam("optionsCam", X, 0f, 5f, "MainCamera");
        // Three pickers on rows y 3, 1 and -1 share one layout: back at X-3.5, the display at X,
        // next at X+3.5, and the lock 1.5 right of and 0.8 above the display.
        o.riderBackBtn = Btn("riderBack", X - 3.5f, 3f, 1.5f);
        o.riderDisplay = Sprite("riderDisplay", null, X, 3f, "rider1");
        o.riderLock = Sprite("riderLock", null, X + 1.5f, 3.8f, "lock");
        o.riderNextBtn = Btn("riderNext", X + 3.5f, 3f, 1.5f);
        o.bikeBackBtn = Btn("bikeBack", X - 3.5f, 1f, 1.5f);
        o.bikeDisplay = Sprite("bikeDisplay", null, X, 1f, "bike1");
        o.bikeLock = Sprite("bikeLock", null, X + 1.5f, 1.8f, "lock");
        o.bikeNextBtn = Btn("bikeNext", X + 3.5f, 1f, 1.5f);
        o.trickBackBtn = Btn("trickBack", X - 3.5f, -1f, 1.5f);
        o.trickDisplay = Sprite("trickDisplay", null, X, -1f, "tricks/0");
        o.trickLock = Sprite("trickLock", null, X + 1.5f, -0.2f, "lock");
        o.trickNextBtn = Btn("trickNext", X + 3.5f, -1f, 1.5f);
        o.soundBtn = Btn("sound", X + 6.5f, 1f, 2f);
        o.musicBtn = Btn("music", X + 6.5f, -1f, 2f);
        o.backBtn = Btn("back", X - 6.5f, -3.5f, 2f);
    }

    static void About()
    {
        const float X = 5000f;
        // About, like TrackSelect below, puts its component on the camera object itself instead of
        // on a separate object.
        var about = Cam("aboutCam", X, 0f, 5f, "MainCamera").gameObject.AddComponent<About>();
        about.donateBtn = Btn("donate", X, -1f, 4f, 2f);
        about.backBtn = Btn("back", X - 6.5f, -3.5f, 2f);
    }

    static void TrackSelect()
    {
        const float X = 6000f;
        var ts = Cam("trackSelectCam", X, 0f, 5f, "MainCamera").gameObject.AddComponent<TrackSelectCam>();
        ts.stars1 = Tex("stars1");
        ts.stars2 = Tex("stars2");
        ts.stars3 = Tex("stars3");
        ts.locked = Tex("locked");
        ts.bannerTexture = Tex("banner");
        // The world images follow the same city, park, night, custom order as the ambience clips
        // in Intro.
        ts.sourceToolbarImages = new[] { "cityWorld", "parkWorld", "nightWorld", "customWorld" }.Select(Tex).ToArray();
        ts.trackSkin = new GUISkin { name = "trackSkin" };
        ts.toolbarSkin = new GUISkin { name = "toolbarSkin" };
        ts.backBtnStyle = new GUIStyle { name = "backBtn" };
        ts.nextBtnStyle = new GUIStyle { name = "nextBtn" };
        ts.background = Sprite("background", null, X, 0f, "cityWorldBackground", 16.7f, 10f);
        ts.emptyTrackMsg = Text("emptyTrackMsg", null, X, 1f, "");
        // The message starts with no text and a disabled renderer, so it shows only once something
        // enables it.
        ts.emptyTrackMsg.GetComponent<Renderer>().enabled = false;
    }
}
