/*
 * Runs a sliding toolbar whose buttons reset the track, cycle bike and rider skins, open help,
 * toggle sound and music, open the editor or go back. Start sets button visibility and sprites and
 * places the bar open or closed. ProcessTouch receives each step's touch count. With one touch it
 * remembers the point and reports whether it is over a button. On a step with no touches it acts
 * on the button under the remembered point. It then advances any open or close slide and returns
 * whether the input was consumed.
 */
using UnityEngine;

public class Toolbar : MonoBehaviour
{
    public GameObject resetBtn;
    public GameObject editBtn; 
    public GameObject skinBikeBtn;
    public GameObject skinRiderBtn;
    public GameObject helpBtn;
    public GameObject backBtn;
    public GameObject musicBtn;
    public GameObject soundBtn;
    public GameObject gripperBtn;

    public Camera uiCam;

    bool isOpen = false;
    int opening = 0;
    float openStart = 0.0f;

    public float OpenY = 3f;
    public float CloseY = 3.6f;

    Vector2 lastTouch = Vector2.zero;

    /// <summary>
    /// Static, so it survives the scene reload that follows a skin change and the bar comes back
    /// open; Start clears it after reading it.
    /// </summary>
    static bool startOpen = false;

    // Use this for initialization
    void Start()
    {
        // The edit button is shown only when the current level is custom, and hidden when there is
        // no current level.
        editBtn.GetComponent<Renderer>().enabled = Level.CurrentLevel == null 
                                                   ? false 
                                                   : Level.CurrentLevel.IsCustom;
        isOpen = startOpen;
        transform.position = new Vector2(transform.position.x, 
                                         (startOpen ? OpenY : CloseY));
        startOpen = false;

        //Sound mute
        soundBtn.GetComponent<tk2dSprite>().SetSprite( 
            (Settings.Instance.SoundMuted ? "soundOff" : "soundOn") );

        //Music mute
        musicBtn.GetComponent<tk2dSprite>().SetSprite( 
            (Settings.Instance.MusicMuted ? "musicOff" : "musicOn") );

        // A skin button appears only when there is more than one skin to cycle through.
        skinBikeBtn.GetComponent<Renderer>().enabled = Settings.Instance.NumUnlockedBikes > 1;
        skinRiderBtn.GetComponent<Renderer>().enabled = Settings.Instance.NumUnlockedRiders > 1;
    }

    // Update is called once per frame
    void Update()
    {
    }
    
    void OnEnable()
    {
    }
    
    void OnDisable()
    {
    }

    public bool ProcessTouch(int count, MouseAsTouch[] touches)
    {
        bool wasHandled = false;
        bool wasSkinUpdate = false;

        // Two or more touches neither update lastTouch nor count as handled.
        if(count == 1)
        {
            lastTouch = touches[0].position;

            // Hidden buttons take no part: PointIsOverObject skips a disabled renderer.
            wasHandled = Utils.PointIsOverObject(uiCam, lastTouch, resetBtn) ||
                         Utils.PointIsOverObject(uiCam, lastTouch, skinBikeBtn) ||
                         Utils.PointIsOverObject(uiCam, lastTouch, skinRiderBtn) ||
                         Utils.PointIsOverObject(uiCam, lastTouch, helpBtn) ||
                         Utils.PointIsOverObject(uiCam, lastTouch, soundBtn) ||
                         Utils.PointIsOverObject(uiCam, lastTouch, musicBtn) ||
                         Utils.PointIsOverObject(uiCam, lastTouch, editBtn) ||
                         Utils.PointIsOverObject(uiCam, lastTouch, gripperBtn) ||
                         Utils.PointIsOverObject(uiCam, lastTouch, backBtn);
        }
        else if(count == 0 && lastTouch != Vector2.zero)//We know the number of up end points, because lastTouch was set in the previous iteration, but not nulled. If it is non-null, then we know they just tapped one of the regions.
        {
            // Reset changes no setting; it only requests the scene reload below.
            if(Utils.PointIsOverObject(uiCam, lastTouch, resetBtn))
            {
                wasSkinUpdate = true;
                wasHandled = true;
            }
            else if(Utils.PointIsOverObject(uiCam, lastTouch, skinBikeBtn))
            {
                // Cycles and wraps: with 3 unlocked bikes, index 2 becomes 3, which is not below
                // 3, so it returns to 0.
                Settings.Instance.SelectedBikeSkin = (Settings.Instance.SelectedBikeSkin + 1 >= Settings.Instance.NumUnlockedBikes)
                                                     ? 0 
                                                     : Settings.Instance.SelectedBikeSkin + 1;
                Settings.Instance.Write();
                startOpen = true;

                wasSkinUpdate = true;
                wasHandled = true;
            }
            else if(Utils.PointIsOverObject(uiCam, lastTouch, skinRiderBtn))
            {
                Settings.Instance.SelectedRiderSkin = (Settings.Instance.SelectedRiderSkin + 1 >= Settings.Instance.NumUnlockedRiders)
                                                       ? 0 
                                                       : Settings.Instance.SelectedRiderSkin + 1;
                Settings.Instance.Write();
                startOpen = true;

                wasSkinUpdate = true;
                wasHandled = true;
            }
            else if(Utils.PointIsOverObject(uiCam, lastTouch, helpBtn))
            {
                // Help and back leave wasHandled false even though they load another scene.
                Help.nextScene = "PlayTrack";
                ScreenLoader.LoadLevel("Help");
            }
            else if(Utils.PointIsOverObject(uiCam, lastTouch, soundBtn))
            {
                wasHandled = true;

                //Sound enable/disable
                Settings.Instance.SoundMuted = !Settings.Instance.SoundMuted;
                Settings.Instance.Write();
                soundBtn.GetComponent<tk2dSprite>().SetSprite( 
                    (Settings.Instance.SoundMuted ? "soundOff" : "soundOn") );
            }
            else if(Utils.PointIsOverObject(uiCam, lastTouch, musicBtn))
            {
                wasHandled = true;

                //Music mute
                Settings.Instance.MusicMuted = !Settings.Instance.MusicMuted;
                Settings.Instance.Write();
                musicBtn.GetComponent<tk2dSprite>().SetSprite( 
                    (Settings.Instance.MusicMuted ? "musicOff" : "musicOn") );
            }
            else if(Utils.PointIsOverObject(uiCam, lastTouch, editBtn))
            {
                wasHandled = true;

                //Have to pass Level from here, so that the Editor knows which level 
                //to edit, and which file on the disk should be overwritten.
                LevelEditor.EditLevelAsset = Level.CurrentLevel;
                ScreenLoader.LoadLevel("Editor");
            }
            else if(Utils.PointIsOverObject(uiCam, lastTouch, gripperBtn))
            {
                // The gripper reverses the current state: an open bar closes, a closed bar opens,
                // and the slide timer restarts.
                opening = isOpen ? -1 : 1;
                openStart = Time.timeSinceLevelLoad;
                wasHandled = true;
            }
            else if(Utils.PointIsOverObject(uiCam, lastTouch, backBtn))
            {
                ScreenLoader.LoadLevel("TrackSelect");
            }
            else if(isOpen)
            {
                wasHandled = true;
                opening = -1;
                openStart = Time.timeSinceLevelLoad;
            }

            // Cleared so the release acts only once.
            lastTouch = Vector2.zero;
        }

        // A skin change or reset reloads the scene before any slide step.
        if(wasSkinUpdate)
            OnReset();
        else if(opening != 0)
        {
            // The slide advances only while ProcessTouch keeps being called. Each call lerps from
            // the current y toward the target by t / 0.5, so at t = 0.25 it covers half the
            // remaining distance. From t = 0.5 it snaps to the target and records the new state.
            float t = Time.timeSinceLevelLoad - openStart;
            float targetY = (opening > 0) ? OpenY : CloseY;
            if(t >= 0.5f)
            {
                isOpen = (opening > 0);
                transform.position = new Vector2(transform.position.x, 
                                                 targetY);
                opening = 0;
            }
            else
            {
                transform.position = new Vector2(transform.position.x,
                                                 Mathf.Lerp(transform.position.y, targetY, t / 0.5f));
            }
        }

        return wasHandled;
    }

    void OnReset()
    {
        ScreenLoader.LoadLevel("PlayTrack", true);
    }
}
