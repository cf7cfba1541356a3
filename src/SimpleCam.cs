/*
 * Moves the camera each frame to follow a target, using x and y offsets and a z depth that acts as
 * zoom. UpdateX leads ahead of the bike and switches to a smaller backward lead after a second of
 * reversing. UpdateYZ pulls back and lowers the view after a second in the air or on death. Both
 * ease toward their targets, and a portal animation freezes the camera.
 */
using UnityEngine;

public class SimpleCam : MonoBehaviour
{
    public GameObject followObject;
    public GameObject deadFollowObj;
    public Vector2 maxXAndY;
    public Vector2 minXAndY;

    public float offsetX = 6f;
    private float offsetY = -6f;
    public float defaultZoom = -10f;
    public float inAirZoom = -16f;
    public float deadZoom = -20f;
    public bool portalAnimating = false;
    public Groundcheck groundCheck;

    public Rider rider; //workaround for resurrection bug
    private Vector3 velocity = Vector3.zero;

    private float xChange = 0;
    private float yChange = 0;
    private float timeOffGround = 0;
    private float timeGoingBackwards = 0f;
    /// <summary>
    /// The value -1 marks backX and forwardX as unset.
    /// </summary>
    private float backX = -1;
    private float forwardX = -1;
    private float lastX = 0;
    public bool goingBackwards;

    void Start()
    {
        xChange = offsetX;
    }

    void Update()
    {
        if(portalAnimating) {
            return;
        }
        if(rider.IsDead) {
            followObject = deadFollowObj;
        }
        xChange = UpdateX();

        float z;
        yChange = UpdateYZ(out z);

        float x = Mathf.Clamp(followObject.transform.position.x + xChange, minXAndY.x, maxXAndY.x);
        float y = Mathf.Clamp(followObject.transform.position.y + yChange, minXAndY.y, maxXAndY.y);

        if(rider.IsDead) { //smoothdamp caused positional lag when advancing to next track - only care about this during death
            transform.position = Vector3.SmoothDamp(transform.position, new Vector3(x, y, z), ref velocity, 0.3f);
        } else {
            transform.position = new Vector3(x, y, z);
        }
    }


    private float UpdateYZ(out float z)
    {
        float depth = defaultZoom;

        if (!rider.IsDead)
        {
            if (groundCheck.grounded)
            {
                timeOffGround = 0;
            }
            else
            {
                timeOffGround += Time.deltaTime;
            }
            if (timeOffGround >= 1f)
            {
                depth = inAirZoom;
            }
        }
        else
        {
            depth = deadZoom;
            timeOffGround = 0;
        }

        // Easing by deltaTime/2 closes about 1% of the gap per frame at 50 frames per second, so
        // zoom changes drift in over seconds.
        z = Mathf.Lerp(transform.position.z, depth, Time.deltaTime / 2f);

        // The lower offset starts only after more than a second off the ground, and death resets
        // that time so the offset returns to 0.
        float yChange = timeOffGround > 1f ? offsetY : 0f;
        return Mathf.Lerp(this.yChange, yChange, Time.deltaTime / 2f);
    }

    private float UpdateX()
    {
        float x = followObject.transform.position.x;

        if(x < lastX) {
            forwardX = -1;
            if(backX == -1) {
                // backX holds the x where reversing began, and goingBackwards turns true once the
                // target is more than 4 units behind it.
                backX = lastX;
            } else {
                goingBackwards = (backX - x) > 4f;
            }
        } else {
            backX = -1;
            if(goingBackwards) {
                
                if(forwardX == -1) {
                    // While reversing is marked, the first forward frame records forwardX, and the
                    // next frame recomputes goingBackwards from the distance past it.
                    forwardX = lastX;
                } else {
                    goingBackwards = (x - forwardX) > 4f;
                }
            }
        }

        lastX = x;

        if (goingBackwards)
        {
            timeGoingBackwards += Time.deltaTime;
        }
        else
        {
            timeGoingBackwards = 0;
        }
        // With offsetX at 6, the lead is 6 ahead, or -3 after more than a second of reversing.
        float xChange = timeGoingBackwards > 1f ? -offsetX / 2f : offsetX;

        return Mathf.Lerp(this.xChange, xChange, Time.deltaTime / 2f);
    }
}
