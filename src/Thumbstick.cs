/*
 * Turns a draggable on-screen nub into rider poses and bike frame physics. Start records the nub's
 * resting point and starts a loop that, every 0.033 s, snaps the nub to a nearby touch or mouse
 * point, updates the airborne timer and calls ApplyThumbstickControl. The nub's offset gives an
 * angle: its quadrant picks the rider pose and its change picks a spin direction. ApplyImpulses
 * then lifts, turns or applies torque to the frame. lastAngle, lastSpin, riderPosIndex and
 * LastThumbstickPosition carry over between ticks.
 */
using UnityEngine;
using System;
using System.Collections;

public class Thumbstick : MonoBehaviour
{
    public Camera uiCam;
    public Bike  bike;
    Vector2 thumbstickOrigin;
    bool mouseDown = false;
    Rigidbody2D frame;

    int riderPosIndex = -1;
    float gestureAirTime;
    float lastAngle;
    int lastSpin = SpinDirection_none;
    public static readonly int SpinDirection_backwards = -1;
    public static readonly int SpinDirection_none = 0;
    public static readonly int SpinDirection_forwards = 1;

	void Start()
    {
        thumbstickOrigin = gameObject.transform.position;
        frame = bike.GetComponent<Rigidbody2D>();
        StartCoroutine(DoUpdate());
	}

    IEnumerator DoUpdate()
    {
        while (true)
        {
            yield return new WaitForSeconds(.033f);
            _FixedUpdate();
        }
    }

    void Update()
    {
        // The mouse latch is set and cleared here on every frame, so a click is not missed between
        // the slower ticks; it only latches while no touches are present.
        mouseDown = mouseDown || (Input.mousePresent && Input.GetMouseButtonDown(0) && Input.touchCount == 0);

        if(mouseDown)
        {
            if(Input.GetMouseButtonUp(0))
                mouseDown = false;
        }
    }

    void _FixedUpdate()
    {
        LastThumbstickPosition = ThumbstickPosition;//We need to know this for computing position delta (i.e., angular velocity)

        //Touch integration with the Thumbstick
        int count = this.mouseDown ? 1 : Input.touchCount;
        // While the mouse latch is set, exactly one point is read and real touches are ignored.
        MouseAsTouch[] touches = new MouseAsTouch[count];
        for(int i = 0; i < count; i++)
        {
            if(this.mouseDown)
                touches[i] = new MouseAsTouch(new Vector2(Input.mousePosition.x, Input.mousePosition.y)); 
            else
                touches[i] = new MouseAsTouch(Input.touches[i]);
        }

        //Move position
        gameObject.transform.position = thumbstickOrigin;
        // Each point within 4.2 world units of the origin moves the nub there, and the last such
        // point wins. Points further out leave the nub at its origin, so the offset stays under
        // 4.2.
        for(int i = 0; i < count; i++)
        {
            Vector3 pointInWorld = uiCam.ScreenToWorldPoint(new Vector3(touches[i].position.x, touches[i].position.y, 0));
            pointInWorld.z = 0;

            Vector2 diff = thumbstickOrigin - new Vector2(pointInWorld.x, pointInWorld.y);
            if(diff.magnitude < 4.2f)
                gameObject.transform.position = pointInWorld;
        }

        // Each airborne tick adds 0.033, so GestureGrounded stays true for nine ticks after
        // leaving the ground (9 × 0.033 = 0.297 < 0.3).
        if(Utils.Bike.grounded)
            gestureAirTime = 0; 
        else
            gestureAirTime += .033f;

        ApplyThumbstickControl();
    }

    void ApplyThumbstickControl()
    {
        if(Utils.Rider.IsDead)
            return;

        if(OutsideOfDeadzone)
        {
            float indexAngle = 0f;
            int spinDirection = SpinDirection_none;
            float changeInAngle;

            ProcessRiderControl(ref indexAngle, ref spinDirection, out changeInAngle);

        //****Impulses****
            ApplyImpulses(spinDirection, changeInAngle);

            lastSpin = spinDirection;
        }
        else if(!bike.PlayingAnimation)
        {
            // Inside the dead zone, unless an animation is playing, heavy angular drag damps
            // rotation and the pose becomes -1, which SetPose receives below.
            frame.angularDrag = 20f;
            riderPosIndex = -1;
        }
        Utils.Rider.SetPose(riderPosIndex);
    }

    void ProcessRiderControl(ref float indexAngle, ref int currentSpin, out float changeInAngle)
    {
        //****Rider control****

        //***Calculate indexAngle (Rider positions)
        Vector2 anchor = Vector2.zero;
        Vector2 touchPos = ThumbstickPosition;
        Vector2 a = touchPos - anchor;

        a = new Vector2(a.x, -a.y);
        a.Normalize();
        indexAngle = MathHelper.ToDegrees(Mathf.Atan2(a.x, a.y)); 

        indexAngle = indexAngle - 45f;//want to get out in the northeast this time, not northwest, so adjust reference
        if(indexAngle < 0)
            indexAngle = indexAngle + 360;

        // Worked angles: nub right (1,0) gives 90°, then 45 after the shift, pose 0; nub up gives
        // 180, then 135, pose 1; left gives 225, pose 2; down gives 315, pose 3.
        int riderPosIndex = ((int)(indexAngle / 90));

        //***Calculate spinDirection (Wheelie control)
        // Wrapped into -180..180, so crossing the 0/360 angle gives the small change, not about 340.
        changeInAngle = (indexAngle - lastAngle + 540) % 360 - 180;
        // Moves of 0.05° or less keep spin at none and leave lastAngle alone, so slow drift builds
        // up until it passes the threshold.
        if(Math.Abs(changeInAngle) > .05f)
        {
            currentSpin = CalculateSpin(indexAngle, lastAngle, touchPos, LastThumbstickPosition, anchor);
            lastAngle = indexAngle;
        }

        //***Update rider position
        //Only update rider position if they aren't also in the process of changing spin dir. That would lead to really quick transitions.
        if(riderPosIndex != this.riderPosIndex)
        {
            // A pose change is accepted only when not spinning, or when moving to pose 0 while
            // spinning forwards, or to pose 2 while spinning backwards; otherwise the old pose is
            // kept.
            if(currentSpin == SpinDirection_none/*Currently flat out*/ 
            || (riderPosIndex == 0 && currentSpin == SpinDirection_forwards)        /*Evacuation*/
            || (riderPosIndex == 2 && currentSpin == SpinDirection_backwards)        /*Preparation*/)
                this.riderPosIndex = riderPosIndex;
        }
    }

    /// <summary>
    /// A decreasing angle means forwards, an increasing one backwards, and changes under 0.5° give
    /// none. Example: last 100, current 95 gives -5, forwards; last 350, current 10 wraps to +20,
    /// backwards.
    /// </summary>
    int CalculateSpin(float currentAngle, float lastAngle, Vector2 touchPos, Vector2 lastTouchPos, Vector2 anchor)
    {
        int currentSpin = SpinDirection_none;
        float change = currentAngle - lastAngle;

        //Edge case, changing through the 0 (northeast) angle
        if(currentAngle < 90 && lastAngle > 270)
            change = currentAngle + (360 - lastAngle);
        else if(lastAngle < 90 && currentAngle > 270)
            change = -(lastAngle + (360 - currentAngle));

        Utils.Log(string.Format("currentAngle: {0}, lastAngle:{1}, change: {2}", currentAngle, lastAngle, change));

        if(Mathf.Abs(change) >= 0.5f)
            currentSpin = change < 0 ? SpinDirection_forwards : SpinDirection_backwards;

        return currentSpin;
    }

    void ApplyImpulses(int currentSpin, float changeInAngle)
    {
        //****Impulses and Rotations****
        Vector2 deltaPosition = DeltaThumbstickPosition;

        //Dampen spinning
        frame.angularDrag = .5f;

        //Forward/evacuate
        if(bike.grounded || GestureGrounded)
        {
            // Only upward nub motion lifts the frame; the force is scaled by jumpFactor and
            // applied at the frame's own position.
            float up = deltaPosition.y * bike.jumpFactor;
            if(up > 0)
            {
                Vector2 up2 = new Vector2(0, up);
                var frameCenter = frame.transform.position;
                frame.AddForceAtPosition(up2, new Vector2(frameCenter.x, frameCenter.y));
            }
        }

        //Left and right orientation (if flat out)
        if(currentSpin == SpinDirection_none/*Completely settled position*/)
        {
            float sensativity = bike.grounded ? bike.groundedThumbstickLeftRight : bike.inAirThumbstickLeftRight;
            // With sensitivity 60 and the nub 1 unit to the right, angular velocity is set
            // directly to -60, replacing any existing spin.
            float rot = -ThumbstickPosition.x * sensativity; 
            frame.angularVelocity = rot; 
        }
        else if(deltaPosition.magnitude > 0)//Spin backwards/prep
        {
            //Don't allow a change of spin direction and application of torque at once, except over frames
            if(currentSpin == lastSpin || lastSpin == SpinDirection_none)
            {
                // Torque follows the wrapped angle change: 20° with a multiplier of 4 adds 80.
                frame.AddTorque(changeInAngle * (bike.grounded ? bike.groundedSpinTorqueMultiplier : bike.inAirSpinTorqueMultiplier));        
            }
        }
    }

    //Properties
    public bool OutsideOfDeadzone
    {
        get
        {
            return ThumbstickPosition.magnitude > 0.05f;
        }
    }

    //for position delta
    public Vector2 LastThumbstickPosition { get; private set; }

    public Vector2 DeltaThumbstickPosition
    {
        get
        {
            return ThumbstickPosition - LastThumbstickPosition;
        }
    }

    public Vector2 ThumbstickPosition
    {
        get
        {
            Vector2 nub = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
            return (nub - thumbstickOrigin);
        }
    }

    public bool GestureGrounded
    {
        get
        {
            return gestureAirTime < .3f;
        }
    }
}
