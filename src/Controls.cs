/*
 * Turns touches, mouse and the A and D keys into throttle and brake flags read by the bike, and
 * presses on three colored buttons into tricks. Update latches mouse and key state. FixedUpdate
 * lets the toolbar take the touches first, then tests each touch against the trick, throttle and
 * brake buttons and updates the trick sequence and its display. A three-press airborne sequence
 * that matches the table and is unlocked performs and scores the trick. Matched tricks spin their
 * icons; other sequences shrink them away.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using System;
using System.Collections.Generic;

public class Controls : MonoBehaviour
{
    public GameObject trickRed;
    public GameObject trickGreen;
    public GameObject trickBlue;
    public tk2dSprite trickDisplay1;
    public tk2dSprite trickDisplay2;
    public tk2dSprite trickDisplay3;

    public GameObject throttleObj;
    public GameObject brakeObj;

    public tk2dSprite throttleSprite;
    public tk2dSprite brakeSprite;

    public Camera uiCam;

    public Toolbar toolbar;

    /// <summary>
    /// Keys are three-color sequences. The outer Key is the trick id passed to the rider (id − 10
    /// is the index used for lock checks), and the inner pair holds the points and the message.
    /// </summary>
    static Dictionary<string, KeyValuePair<int, KeyValuePair<int, string>>> Tricks = new Dictionary<string, KeyValuePair<int, KeyValuePair<int, string>>> {
        {"bgr", new KeyValuePair<int, KeyValuePair<int, string>>(10, new KeyValuePair<int, string>(300, "Lazy Boy!"))},
        {"rgb", new KeyValuePair<int, KeyValuePair<int, string>>(11, new KeyValuePair<int, string>(500, "Hart Attack!"))},
        {"bgb", new KeyValuePair<int, KeyValuePair<int, string>>(12, new KeyValuePair<int, string>(600, "Double Grab!"))},
        {"rgr", new KeyValuePair<int, KeyValuePair<int, string>>(13, new KeyValuePair<int, string>(700, "Price is Right!"))},
        {"grg", new KeyValuePair<int, KeyValuePair<int, string>>(14, new KeyValuePair<int, string>(700, "Cordova!"))},
    };

    string trickSequence = string.Empty;
    bool mouseDown = false;

    float trickTime = 0;

    GameObject trickRedBack = null;
    GameObject trickGreenBack = null;
    GameObject trickBlueBack = null;

    /// <summary>
    /// Null while idle and taking input; true plays the success spin and false the failure shrink.
    /// It returns to null when the animation ends.
    /// </summary>
    bool? clearTrickDisplay = null;

    bool throttlePressed = false;
    bool brakePressed = false;

    void Start()
    {
        trickRedBack = trickRed.transform.GetChild(0).gameObject;
        trickGreenBack = trickGreen.transform.GetChild(0).gameObject;
        trickBlueBack = trickBlue.transform.GetChild(0).gameObject;
        
        EnableTrickButtons(Settings.Instance.TricksPerformed > 0);
    }

    // Need to use Update to catch each frame, input is questionably delayed dependent upon frame rate
    void Update()
    {
        mouseDown = mouseDown || (Input.mousePresent && Input.GetMouseButtonDown(0)
            && Input.touchCount == 0);
        if (mouseDown && Input.GetMouseButtonUp(0))
            mouseDown = false;

        // Key state is read per frame here, because FixedUpdate may run zero or several times per
        // frame.
        throttlePressed = Input.GetKey(KeyCode.D);
        brakePressed = Input.GetKey(KeyCode.A);
    }

    void FixedUpdate()
    {
        int touchCount = mouseDown ? 1 : Input.touchCount;
        MouseAsTouch[] touches = new MouseAsTouch[touchCount];

        for (int i = 0; i < touchCount; i++)
        {
            if (mouseDown)
            {
                touches[i] = new MouseAsTouch(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            }
            else
            {
                touches[i] = new MouseAsTouch(Input.touches[i]);
            }
        }

        // When the toolbar takes the touches, this step returns early: the flags keep their last
        // values and trick processing is skipped.
        if (toolbar.ProcessTouch(touchCount, touches))
            return;
        
        // Both flags are cleared and rebuilt every step.
        IsThrottleOn = IsBrakeOn = false;

        for (int i = 0; i < touchCount; i++)
        {
            // A touch on a trick button is not also tested against throttle or brake.
            if (ProcessTrickTouch(uiCam, touches[i].position))
                continue;

            if (Utils.PointIsOverObject(uiCam, touches[i].position, throttleObj) || Input.GetKeyDown(KeyCode.D))
            {
                // Throttle needs a live rider and a bike that isn't Stopped; the brake below needs
                // only a live rider.
                if (!Utils.Rider.IsDead && !Utils.Bike.Stopped)
                {
                    throttlePressed = true;
                    continue;
                }
            }

            if (Utils.PointIsOverObject(uiCam, touches[i].position, brakeObj) || Input.GetKeyDown(KeyCode.A))
            {
                if (!Utils.Rider.IsDead)
                    brakePressed = true;
            }
        }

        if (throttlePressed && !Utils.Rider.IsDead && !Utils.Bike.Stopped)
        {
            IsThrottleOn = true;
            // Throttle, or a brake that reverses, starts the score timer.
            Scorer.startTimer = true;
        }

        if (brakePressed && !Utils.Rider.IsDead)
        {
            IsBrakeOn = true;
            if (BrakeIsReverse)
                Scorer.startTimer = true;
        }

        ProcessTrick();

        throttleSprite.color = IsThrottleOn ? Color.green : Color.white;
        brakeSprite.color = IsBrakeOn ? Color.red : Color.white;
    }

    bool _brakeIsReverse;

    public bool BrakeIsReverse
    {
        get { return _brakeIsReverse; }
        set
        {
            _brakeIsReverse = value;
            brakeSprite.SetSprite(_brakeIsReverse ? "Reverse" : "Brake");
        }
    }

    void ProcessTrick()
    {
        // The timer runs only while a sequence is in progress; after 1.8 s the sequence is dropped
        // as a failure.
        if (trickSequence.Length > 0)
            trickTime += Time.deltaTime;

        if (trickTime > 1.8f)
            ClearTrickDisplay(false);

        else if (clearTrickDisplay == null)
        {
            // 'z' stands for an empty slot and maps to transparent white.
            trickDisplay1.color = GetTrickDisplayColor(trickSequence.Length < 1 ? 'z' : trickSequence[0]);
            trickDisplay2.color = GetTrickDisplayColor(trickSequence.Length < 2 ? 'z' : trickSequence[1]);
            trickDisplay3.color = GetTrickDisplayColor(trickSequence.Length < 3 ? 'z' : trickSequence[2]);

            if (trickSequence.Length == 3)
            {
                bool success = false;
                if (Tricks.ContainsKey(trickSequence))
                {
                    //set the trickjustunlocked value
                    if (!Settings.Instance.IsTrickLocked(Tricks[trickSequence].Key - 10))
                    {
                        if ((Tricks[trickSequence].Key - 10) == (Settings.Instance.TricksPerformed - 1))
                        {
                            if ((Tricks[trickSequence].Key - 10) < Settings.numTricks - 1)
                            {
                                Settings.Instance.TrickJustUnlocked = true;
                            }
                        }
                        Utils.Rider.DoTrick(Tricks[trickSequence].Key);
                        Utils.Scorer.AddScore(Tricks[trickSequence].Value.Value, Tricks[trickSequence].Value.Key, ScoreType.trick);
                        success = true;
                    }
                }
                // Every three-letter sequence ends here, whether or not it worked.
                ClearTrickDisplay(success);
            }
        }

        else
        {
            var trickDisplay = trickDisplay1.transform;
            Vector3 v;

            // Success turns all three icons by 360 degrees per second; failure takes 5 × deltaTime
            // of their current scale away each step.
            if (clearTrickDisplay.Value)
            {
                // successful trick, spinny icons
                v = trickDisplay.eulerAngles;
                v.z += 360 * Time.deltaTime;
                v = trickDisplay1.transform.eulerAngles = v;
                trickDisplay2.transform.eulerAngles = v;
                trickDisplay3.transform.eulerAngles = v;
            }
            else
            {
                // failed trick, disappearing icons
                trickDisplay.localScale -= (trickDisplay.localScale * (Time.deltaTime * 5));
                v = trickDisplay.localScale;
                v = trickDisplay1.transform.localScale = v;
                trickDisplay2.transform.localScale = v;
                trickDisplay3.transform.localScale = v;
            }

            v = trickDisplay.localScale;
            // The animation ends when the scale drops under 0.1 or the rotation reaches 180
            // degrees, about half a second of spin. Scale, color and rotation are then reset and
            // input is taken again.
            if (v.x < 0.1f || trickDisplay.eulerAngles.z >= 180)
            {
                clearTrickDisplay = null;
                v = trickDisplay1.transform.localScale = new Vector3(1, 1, 1);
                trickDisplay2.transform.localScale = v;
                trickDisplay3.transform.localScale = v;

                var color = GetTrickDisplayColor('z');
                trickDisplay1.color = trickDisplay2.color = trickDisplay3.color = color;

                var zeroVector = Vector3.zero;
                v = trickDisplay1.transform.eulerAngles = zeroVector;
                trickDisplay2.transform.eulerAngles = zeroVector;
                trickDisplay3.transform.eulerAngles = zeroVector;
            }
        }
    }

    public void EnableTrickButtons(bool enable)
    {
        // Shows or hides both the buttons and their back children; Start shows them only once a
        // trick has been performed.
        trickRed.GetComponent<Renderer>().enabled = trickBlue.GetComponent<Renderer>().enabled = trickGreen.GetComponent<Renderer>().enabled = enable;
        trickRedBack.GetComponent<Renderer>().enabled = trickBlueBack.GetComponent<Renderer>().enabled = trickGreenBack.GetComponent<Renderer>().enabled = enable;
    }

    Color GetTrickDisplayColor(char c)
    {
        switch (c)
        {
            case 'r':
                return new Color(1, 0, 0, 1);
            case 'g':
                return new Color(0, 1, 0, 1);
            case 'b':
                return new Color(0, 0, 1, 1);
            default:
                return new Color(1, 1, 1, 0);
        }
    }

    void ClearTrickDisplay(bool success)
    {
        trickSequence = string.Empty;
        trickTime = 0;
        clearTrickDisplay = success;
    }

    /// <summary>
    /// Returns true for any touch on a button, even when nothing is added. Repeating the last color
    /// is skipped, so a held button adds one letter. A press detaches the rope and hook. Letters
    /// are only added while idle, with fewer than three, and while the bike is in the air.
    /// </summary>
    public bool ProcessTrickTouch(Camera uiCam, Vector2 pos)
    {
        bool hit = false;
        string adjseq = string.Empty;

        if (Utils.PointIsOverObject(uiCam, pos, trickRedBack))
        {
            // make sure we're not holding down the same trick
            if (trickSequence.Length == 0 || trickSequence[trickSequence.Length - 1] != 'r')
                adjseq += "r";
            hit = true;
        }
        else if (Utils.PointIsOverObject(uiCam, pos, trickGreenBack))
        {
            if (trickSequence.Length == 0 || trickSequence[trickSequence.Length - 1] != 'g')
                adjseq += "g";
            hit = true;
        }
        else if (Utils.PointIsOverObject(uiCam, pos, trickBlueBack))
        {
            if (trickSequence.Length == 0 || trickSequence[trickSequence.Length - 1] != 'b')
                adjseq += "b";
            hit = true;
        }

        if (hit)
        {
            RopeSegment.ConnectedToRope = false;
            ShaftSwing.ConnectedToHook = false;
        }

        if (clearTrickDisplay == null && trickSequence.Length < 3 && !Utils.Bike.grounded)
        {
            trickSequence += adjseq;
        }

        return hit;
    }

    public bool IsThrottleOn { get; private set; }

    public bool IsBrakeOn { get; private set; }
    
    public Vector2 AsWorldPoint(Vector2 pt)
    {
        return uiCam.ScreenToWorldPoint(pt);
    }
}
