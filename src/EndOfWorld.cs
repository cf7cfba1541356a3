/*
 * Shows the end-of-world comic for TrackManager.currentWorld and, in the park world for a player
 * who has not rated the app, a rate offer. Update turns the mouse into a single touch so
 * ProcessTouch handles mouse and touch alike, acting on the frame a tap ends. A tap either rates
 * the app and loads PlayTrack, shrinks the offer, or leaves the comic.
 */
using UnityEngine;

public class EndOfWorld : MonoBehaviour {
	
	public GameObject rateOffer = null;
	public GameObject rateYesBtn = null;
	public GameObject rateNoBtn = null;
	
	public Camera uiCam;
	
	public Animator anim;
	
	private bool rateEnabled = false;
	private bool isRateSmall = false;
	
	// Use this for initialization
	void Start () {
		tk2dSprite sprite = GetComponent<tk2dSprite>();
        string spriteName = string.Format("EndOfWorld{0}", TrackManager.currentWorld);
		sprite.SetSprite(spriteName);
		
		// The offer is shown by moving it to the origin and hidden by moving it 20 units down,
		// where DisableRate also destroys its animator.
		if (TrackManager.currentWorld == (int)World.park && !Settings.Instance.UserRated)
		{
			rateOffer.transform.position = Vector3.zero;
			rateEnabled = true;
			
			isRateSmall = false;
		}
		else
		{
			DisableRate();
		}
	}
	
	void DisableRate()
	{
		Destroy(anim);
		rateOffer.transform.position = new Vector3(0f, -20f, 0f);
		rateEnabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	    // mouseDown stays true from button press to release and is set only when no finger touches
	    // the screen; on the release frame it is cleared, count drops to 0 and ProcessTouch acts.
	    mouseDown = mouseDown || (Input.mousePresent && Input.GetMouseButtonDown(0) && Input.touchCount == 0);
        if(mouseDown && Input.GetMouseButtonUp(0)) {
            mouseDown = false;
        }
        int count = (mouseDown ? 1 : Input.touchCount);
        MouseAsTouch[] touches = new MouseAsTouch[count];
        for(int i = 0; i < count; i++) {
            if(mouseDown) {
                touches[i] = new MouseAsTouch(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            } else {
                touches[i] = new MouseAsTouch(Input.touches[i]);
            }
        }

        ProcessTouch(count, touches);
	}
	
    bool mouseDown = false;
    private Vector2 lastTouch = Vector2.zero;
    public bool ProcessTouch(int count, MouseAsTouch[] touches) {
        bool didTouch = false;
        if(count == 1) {
                lastTouch = touches[0].position;
        } else if(count == 0 && lastTouch != Vector2.zero) {
			// While the full offer shows, only its two buttons react and a tap elsewhere does
			// nothing. After "No" the small offer keeps the Yes button live and any other tap ends
			// the comic.
			if(rateEnabled)
			{
				if (Utils.PointIsOverObject(uiCam, lastTouch, rateNoBtn))
				{
					isRateSmall = true;
					rateEnabled = false;
					anim.SetBool("offerRefused", true);
				}
				else if(Utils.PointIsOverObject(uiCam, lastTouch, rateYesBtn))
				{
					RateAndUnlockTrackPack();					
				}
			}
			else if(isRateSmall && Utils.PointIsOverObject(uiCam, lastTouch, rateYesBtn))
			{
				isRateSmall = false;
				RateAndUnlockTrackPack();
			}
			else
			{
				EndComic();
			}
			
            lastTouch = Vector2.zero;
        }
		
        return didTouch;
    }
	
	private static void RateAndUnlockTrackPack()
	{
		WPIntegration.Instance.RateAppTouched(true);
		Origin.showOriginAnimation = true;
		ScreenLoader.LoadLevel("PlayTrack");
	}
	
	private void EndComic()
	{
		if (TrackManager.currentWorld == 3) // I'M USING THIS AS AN END, IT ACTUALLY IS WORLD 2!!!
		{
			TrackManager.currentWorld--; // DON'T WANT TO SAVE THAT THE USER PLAYED THIS, SO DOWNSTEP
			ScreenLoader.LoadLevel("TrackSelect");
		}
		else if (TrackManager.WorldIsWithheld(TrackManager.currentWorld))
		{
			ScreenLoader.LoadLevel("TrackSelect");
		}
		else
		{
			ScreenLoader.LoadLevel("PlayTrack");
		}
	}
}
