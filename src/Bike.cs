/*
 * Drives a 2D physics bike. Start finds the wheel and fork bodies by tag, sets their inertia and
 * sorts the fork's two hinge joints into front axle and suspension. It then applies the skin
 * chosen in Settings, which sets sprites, the engine sound, handling values and joint motors.
 * Started releases the fork and swingarm rotation and begins play. Each FixedUpdate switches the
 * axle motors from the shared Controls state, eases engine pitch and exhaust, counts flips in the
 * air and scores them on landing. Once the rider is dead, a coroutine strips the colliders so the
 * wreck stops colliding.
 */
using System;
using System.Collections;
using VELDELIA;
using UnityEngine;
using Object = UnityEngine.Object;
using Resources = UnityEngine.Resources;

public class Bike : MonoBehaviour
{
    public int jumpFactor;
    public Transform exhaust;
    public Groundcheck groundChecker;

    /// <summary>
    /// ApplySkin gives this joint its motor speed and torque; FixedUpdate only switches useMotor on
    /// while the throttle is held.
    /// </summary>
    private HingeJoint2D backwheelAxleJoint;
    private HingeJoint2D frontwheelAxleJoint;
    private HingeJoint2D frontwheelSuspensionJoint;

    public Rigidbody2D frame;

    public bool grounded { get; set; }

    private bool playingAnimation;
    /// <summary>
    /// Is 0 before Started, 1 after Started and 2 after the first grounded flip check. Flips are
    /// only counted at 2, so the landing right after starting never scores.
    /// </summary>
    private int _started;

    /// <summary>
    /// Null means no airborne angle has been sampled yet; every grounded frame resets it to null.
    /// </summary>
    private float? lastFlipAngle;
    /// <summary>
    /// Signed rotation gathered since takeoff, in degrees. It grows when the frame's z angle falls;
    /// a negative total is reported as a backflip.
    /// </summary>
    private float totalFlipAngle;

    public float groundedThumbstickLeftRight = 40f * 1f;
    public float groundedSpinTorqueMultiplier = 2f;

    public float inAirThumbstickLeftRight = 40f * 1f;
    public float inAirSpinTorqueMultiplier = 4f;

    void Start()
    {
        // The frame is always this object's own body, so any inspector value is replaced here.
        frame = GetComponent<Rigidbody2D>();
        GetComponent<Rigidbody2D>().inertia = 0.5f;

        var backwheel = GameObject.FindGameObjectWithTag("backwheel");
        backwheel.GetComponent<Rigidbody2D>().inertia = 0.01f;
        backwheelAxleJoint = backwheel.GetComponent<HingeJoint2D>();
        
        var frontwheel = GameObject.FindGameObjectWithTag("frontwheel");
        frontwheel.GetComponent<Rigidbody2D>().inertia = 0.01f;
        
        var forkGO = GameObject.FindGameObjectWithTag("frontfork");
        var hingeJoints = forkGO.GetComponents<HingeJoint2D>();
        // The fork carries two hinge joints, so it needs at least two. The one whose connected
        // body is tagged frontwheel is the axle and the other is the suspension, so their
        // component order doesn't matter.
        if (hingeJoints[0].connectedBody.tag == "frontwheel")
        {
            frontwheelAxleJoint = hingeJoints[0];
            frontwheelSuspensionJoint = hingeJoints[1];
        }
        else
        {
            frontwheelSuspensionJoint = hingeJoints[0];
            frontwheelAxleJoint = hingeJoints[1];
        }

        SetSelectedSkin();

        // Keeps the motors off and flip counting skipped until Started is called.
        Stopped = true;
    }

    private void SetSelectedSkin()
    {
        IBikeSkin skin;

        // Values 1 to 7 pick a specific skin; 0 or any other value falls back to the dirt bike.
        switch (Settings.Instance.SelectedBikeSkin)
        {
            case 7:
                skin = new FutureBikeSkin();
                break;
            case 6:
                skin = new HoverBikeSkin();
                break;
            case 5:
                skin = new ATVSkin();
                break;
            case 4:
                skin = new SteampunkBikeSkin();
                break;
            case 3:
                skin = new MopedSkin();
                break;
            case 2:
                skin = new StreetBikeSkin();
                break;
            case 1:
                skin = new TrialBikeSkin();
                break;
            default:
                skin = new DirtBikeSkin();
                break;
        }

        ApplySkin(skin);
    }

    /// <summary>
    /// Only id 0 has an animation. The flag is set before the coroutine starts, so a landing in the
    /// same frame already sees it.
    /// </summary>
    public void PlayAnimation(int animId)
    {
        playingAnimation = true;
        switch (animId)
        {
            case 0:
                StartCoroutine(Rotate360());
                break;
        }
    }

    public bool PlayingAnimation
    {
        get { return playingAnimation; }
    }

    /// <summary>
    /// Applies one torque burst, then waits 0.3 s so the frame has turned away from its start
    /// angle. Without that wait the loop would end at once, because the difference starts at zero.
    /// It then polls every 0.01 s until the z angle is back within 5 degrees of the start, which
    /// marks a full turn, and reports completion.
    /// </summary>
    IEnumerator Rotate360()
    {
        float startAngle = frame.transform.eulerAngles.z;
        frame.AddTorque(5000);
        yield return new WaitForSeconds(0.3f);
        float angleDiff = frame.transform.eulerAngles.z - startAngle;
        while (Mathf.Abs(angleDiff) > 5.0f)
        {
            yield return new WaitForSeconds(0.01f);
            angleDiff = frame.transform.eulerAngles.z - startAngle;
        }
        Utils.Rider.AnimationComplete(0);
        playingAnimation = false;
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void Started()
    {
        GameObject.FindGameObjectWithTag("frontfork").GetComponent<Rigidbody2D>().fixedAngle = false;
        GameObject.FindGameObjectWithTag("swingarm").GetComponent<Rigidbody2D>().fixedAngle = false;

        GetComponent<AudioSource>().PlayEx();
        _started = 1;
        Stopped = false;
    }

    public bool Stopped { get; set; }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        // Copied once per frame; UpdateFlipCounter and Controls read this value rather than the
        // ground checker.
        grounded = groundChecker.grounded;

        // Touching ground while an animation is still playing ends the animation and kills the
        // rider.
        if (grounded && playingAnimation)
        {
            Utils.Rider.AnimationComplete(0);
            Utils.Rider.Die();
        }

        // The sound follows the mute setting every frame: it stops when muted and restarts when
        // unmuted and silent.
        if (Settings.Instance.SoundMuted && GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().Stop();
        }
        else if (!Settings.Instance.SoundMuted && !GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// After 0.5 s removes the front wheel's collider, and 0.2 s later disables every collider
    /// under the frame. Only then does it set the flag that FixedUpdate checks.
    /// </summary>
    IEnumerator RollOff()
    {
        yield return new WaitForSeconds(0.5f);
        Destroy(GameObject.FindGameObjectWithTag("frontwheel").GetComponent<Collider2D>());
        yield return new WaitForSeconds(0.2f);
        Utils.EnableCollidersRecursive(frame.transform, false);
        
        hasRolledOff = true;
        
        yield return true;
    }
    
    bool hasRolledOff = false;
    
    void FixedUpdate()
    {
        // While dead, controls and flip counting are skipped, and pitch and exhaust ease back
        // toward idle.
        if (Utils.Rider.IsDead)
        {
            if (!hasRolledOff)
                StartCoroutine(RollOff());
            UpdateAudioPitch(false);
            return;
        }

        UpdateFlipCounter();

        // Stopped overrides both motors. The front axle motor is either reverse drive or a
        // zero-speed hold, depending on the skin (see ApplySkin).
        backwheelAxleJoint.useMotor = !Stopped && Utils.Controls.IsThrottleOn;
        frontwheelAxleJoint.useMotor = !Stopped && Utils.Controls.IsBrakeOn;
        // && binds tighter than ||, so this reads throttle || (brake && reverse): a plain brake
        // does not raise the pitch.
        UpdateAudioPitch(Utils.Controls.IsThrottleOn || Utils.Controls.IsBrakeOn && Utils.Controls.BrakeIsReverse);

        Zombie hitZombie;
        // During a trick, a zombie found straight below the frame has its head exploded.
        if (Utils.Rider.performingTrick && IsOverZombie(out hitZombie))
        {
            hitZombie.ExplodeHead();
        }
    }
    
    /// <summary>
    /// Each call moves pitch, exhaust scale and exhaust x 5% of the way to the throttle or idle
    /// target, so repeated physics steps approach it smoothly. For example, pitch 0.9 rising
    /// becomes 0.9 + 0.05 × (2.3 − 0.9) = 0.97.
    /// </summary>
    void UpdateAudioPitch(bool rising)
    {
        float target = rising ? 2.3f : 0.9f;
        GetComponent<AudioSource>().pitch = Mathf.Lerp(GetComponent<AudioSource>().pitch, target, 0.05f);
        var exhaustTarget = rising ? 0.07f : 0.035f;
        var newScale = Mathf.Lerp(exhaust.localScale.x, exhaustTarget, 0.05f);
        exhaust.localScale = new Vector3(newScale, newScale, newScale);
        var exhaustX = rising ? -0.18f : -0.06f;
        var newX = Mathf.Lerp(exhaust.localPosition.x, exhaustX, 0.05f);
        exhaust.localPosition = new Vector3(newX, exhaust.localPosition.y, exhaust.localPosition.z);
    }

    void UpdateFlipCounter()
    {
        if (Stopped)
            return;

        if (grounded)
        {
            // A turn past 180 degrees counts as a flip; for example, 190 degrees gives 0 full
            // turns plus 1.
            if (_started > 1 && Mathf.Abs(totalFlipAngle) > 180)
            {
                // Full turns, plus one if the remainder passes 180. For a total of −560: 560/360 =
                // 1, and 560 % 360 = 200 > 180, so 2 flips, 300 points, "2x Backflip!".
                int numFlips = (int)(Mathf.Abs(totalFlipAngle) / 360);
                numFlips += ((Mathf.Abs(totalFlipAngle) % 360) > 180) ? 1 : 0;
                int points = 150 * numFlips;
                string message = string.Format("{0}x {1}!", numFlips, (totalFlipAngle < 0 ? "Backflip" : "Frontflip"));
                Utils.Scorer.AddScore(message, points, ScoreType.trick);
            }
            else if (_started == 1)
            {
                _started = 2;
            }
            // Reset on every grounded frame, so only rotation since the last takeoff counts.
            lastFlipAngle = null;
            totalFlipAngle = 0;
        }
        else if (!grounded)
        {
            if (_started == 2)
            {
                if (lastFlipAngle != null)
                {
                    float relativeRotation = 0f;
                    // These branches handle the angle wrapping through 0/360 between samples. Last
                    // 350, now 10 gives 350 − 370 = −20; last 10, now 350 gives 360 + 10 − 350 =
                    // 20; otherwise 100 → 90 gives +10.
                    if (lastFlipAngle.Value > 300 && frame.transform.eulerAngles.z < 60)
                    {
                        relativeRotation = lastFlipAngle.Value - (360 + frame.transform.eulerAngles.z);
                    }
                    else if (frame.transform.eulerAngles.z > 300 && lastFlipAngle.Value < 60)
                    {
                        relativeRotation = 360 + lastFlipAngle.Value - (frame.transform.eulerAngles.z);
                    }
                    else
                    {
                        relativeRotation = lastFlipAngle.Value - (frame.transform.eulerAngles.z);
                    }
                    totalFlipAngle += relativeRotation;
                    lastFlipAngle = frame.transform.eulerAngles.z;
                }
                else
                {
                    // The first airborne sample only records the angle.
                    lastFlipAngle = frame.transform.eulerAngles.z;
                    totalFlipAngle = 0;
                }
            }
        }
    }

    /// <summary>
    /// Casts a ray straight down from the frame with unlimited length, hitting only the enemies
    /// layer. The Zombie is taken from the parent of the collider that was hit.
    /// </summary>
    bool IsOverZombie(out Zombie hitZombie)
    {
        bool hitSomething = false;
        hitZombie = null;
        RaycastHit2D hit = Physics2D.Raycast(frame.transform.position, -Vector2.up, float.MaxValue, 1 << Utils.ENEMIES);
        if (hit.collider != null)
        {
            hitSomething = true;
            hitZombie = hit.collider.gameObject.transform.parent.gameObject.GetComponent<Zombie>();
        }
        return hitSomething;
    }

    /// <summary>
    /// An empty name hides the part's renderer and leaves its sprite as it was; otherwise the part
    /// is shown with the named sprite.
    /// </summary>
    void SetSprite(string partTag, string name)
    {
        var sprite = GameObject.FindGameObjectWithTag(partTag).GetComponent<tk2dSprite>();
        sprite.GetComponent<Renderer>().enabled = name.Length > 0;
        if (name.Length > 0)
        {
            sprite.SetSprite(name);
        }
    }

    /// <summary>
    /// Needs the joints found in Start, which calls it after those lookups. The idle clip is loaded
    /// from Resources by the skin's path.
    /// </summary>
    public void ApplySkin(IBikeSkin skin)
    {
        SetSprite("forksprite", skin.Frontfork);
        SetSprite("swingarm", skin.Swingarm);
        SetSprite("frontwheel", skin.Frontwheel);
        SetSprite("backwheel", skin.Backwheel);
        GetComponent<tk2dSprite>().SetSprite(skin.Frame);
        GetComponent<AudioSource>().clip = Resources.Load<AudioClip>(skin.idle);
        jumpFactor = skin.JumpFactor;
        groundedThumbstickLeftRight = skin.GroundedThumbstick;
        groundedSpinTorqueMultiplier = skin.GroundedSpintorque;
        inAirThumbstickLeftRight = skin.AirThumbstickLeftRight;
        inAirSpinTorqueMultiplier = skin.AirSpinTorqueMultiplier;

        var backwheelMotor = new JointMotor2D();
        backwheelMotor.maxMotorTorque = skin.Acceleration;
        backwheelMotor.motorSpeed = skin.Speed;
        backwheelAxleJoint.motor = backwheelMotor;

        var suspensionMotor = new JointMotor2D();
        suspensionMotor.maxMotorTorque = skin.RearSuspension;
        // The skin sets only the maximum torque here; the swingarm and fork motor speeds are
        // fixed, with opposite signs.
        suspensionMotor.motorSpeed = -250;
        GameObject.FindGameObjectWithTag("swingarm").GetComponent<HingeJoint2D>().motor = suspensionMotor;

        var forkMotor = new JointMotor2D();
        forkMotor.maxMotorTorque = skin.FrontSuspension;
        forkMotor.motorSpeed = 200;
        frontwheelSuspensionJoint.motor = forkMotor;

        GetComponent<Rigidbody2D>().mass = skin.Weight;
        // The setter also swaps the brake button's sprite.
        Utils.Controls.BrakeIsReverse = skin.HasReverse;

        // With reverse, the front axle runs at the skin speed with the same torque. Without it,
        // the speed is 0 at 1.5× torque, so switching it on holds the front wheel; for example,
        // Acceleration 100 gives 150.
        var frontAxleMotor = new JointMotor2D();
        frontAxleMotor.motorSpeed = skin.HasReverse ? skin.Speed : 0;
        frontAxleMotor.maxMotorTorque = skin.Acceleration * (skin.HasReverse ? 1.0f : 1.5f);
        frontwheelAxleJoint.motor = frontAxleMotor;
    }
}
