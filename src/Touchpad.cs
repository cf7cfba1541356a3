/*
 * Reads swipes on a pad object and applies them to the bike frame. Update keeps a mouse latch.
 * FixedUpdate gathers the mouse point or the touches and records the first point over the pad as
 * the start and later ones as the end. Once no point is over the pad, it acts on the recorded
 * swipe.
 */
using UnityEngine;

public class Touchpad : MonoBehaviour
{
    public Camera uiCam;
    public Bike  bike;
    bool mouseDown = false;

    Vector2 startTouch = Vector2.zero;
    Vector2 endTouch = Vector2.zero;

	void Start()
    {
    }

    void Update()
    {
        mouseDown = mouseDown || (Input.mousePresent && Input.GetMouseButtonDown(0) && Input.touchCount == 0);

        if(mouseDown)
        {
            if(Input.GetMouseButtonUp(0))
                mouseDown = false;
        }
    }

	void FixedUpdate()
    {
        //Touch integration
        int count = this.mouseDown ? 1 : Input.touchCount;
        MouseAsTouch[] touches = new MouseAsTouch[count];
        for(int i = 0; i < count; i++)
        {
            if(this.mouseDown)
                touches[i] = new MouseAsTouch(new Vector2(Input.mousePosition.x, Input.mousePosition.y)); 
            else
                touches[i] = new MouseAsTouch(Input.touches[i]);
        }

        bool startTouchZone = false;
        for(int i = 0; i < count; i++)
        {
            if(Utils.PointIsOverObject(uiCam, touches[i].position, gameObject))
            {
                startTouchZone = true;
                if(startTouch == Vector2.zero)
                    startTouch = touches[i].position;
                else
                    endTouch = touches[i].position;
            }
        }

        if(!startTouchZone && startTouch != Vector2.zero && endTouch != Vector2.zero)
        {
            // Half the swipe in screen pixels: a 40-pixel swipe to the right gives diff (20, 0)
            // and torque -140, so only swipes shorter than 1 pixel reach the stopping branch.
            Vector2 diff = (endTouch - startTouch) * .5f;
            //0-.5 angular velocity work with the trackball simulatiuon nicely, above that it needs
            //to revert to a physical simulation to feel natural
            if(diff.magnitude < .5f)
            {
                gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                bike.frame.angularVelocity = 0;
            }
            else
            {
                bike.frame.AddTorque(-diff.x * 7);
                float up = diff.y * 7;
                if(up > 0)
                {
                    Vector2 up2 = new Vector2(0, up);
                    var frameCenter = bike.frame.transform.position;
                    bike.frame.AddForceAtPosition(up2, new Vector2(frameCenter.x, frameCenter.y));
                }
            }
            // Both are cleared so the next swipe starts fresh.
            startTouch = endTouch = Vector2.zero;

        }
        else if(!startTouchZone)
            startTouch = Vector2.zero;
    }

    public Vector2 TrackballVelocity
    {
        get
        {
            return gameObject.GetComponent<Rigidbody>().angularVelocity;
        }
    }
}
