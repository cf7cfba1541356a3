/*
 * Steps through comic pages by setting the Animator's "currentPage" integer when a tap is
 * released. Back goes one page back, or to the Intro scene from page 0. Skip, or moving past page
 * 10, ends the comic; any other tap goes forward. Mouse input is fed in as a single touch.
 */
using UnityEngine;

public class Comic : MonoBehaviour {
    
    Animator anim;
		
	public GameObject backBtn;
	public GameObject nextBtn;
	public GameObject skipBtn;
	public Camera uiCam;

	int currentPage = 0;
	
	bool mouseDown = false;
	Vector2 lastTouch = Vector2.zero;
	
	// Use this for initialization
	void Start () {

        MusicManager.Instance.PlayAmbience();
        
        anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {

		// Latches on a mouse press only when there are no real touches, and clears on release.
		mouseDown = mouseDown || (Input.mousePresent && Input.GetMouseButtonDown(0)
			&& Input.touchCount == 0);
		if (mouseDown && Input.GetMouseButtonUp(0))
			mouseDown = false;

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

		ProcessTouch(touchCount, touches);
	}

    /// <summary>
    /// Acts on release: while one touch is down its position is stored, and the first frame with no
    /// touches acts on it and clears it. Vector2.zero marks "no pending tap", so a release exactly
    /// at the screen origin does nothing. Two or more touches neither store nor act.
    /// </summary>
    public bool ProcessTouch(int count, MouseAsTouch[] touches)
    {
        bool hit = false;

		if (count == 1)
        {
            lastTouch = touches[0].position;            
		}
		else if (count == 0 && lastTouch != Vector2.zero)
        {            
			if(Utils.PointIsOverObject(uiCam, lastTouch, backBtn))
            {
				currentPage--;
				if (currentPage >= 0)
                {
					anim.SetInteger("currentPage",currentPage);
				}
                else
                {
					ScreenLoader.LoadLevel("Intro");
				}
			}
			else if(Utils.PointIsOverObject(uiCam, lastTouch, skipBtn))
            {
                EndComic();
            }
			else
            {
				currentPage++;
				if (currentPage <= 10)
					anim.SetInteger("currentPage",currentPage);
				else
                {
                    EndComic();
                }
			}

			lastTouch = Vector2.zero;
		}
        return hit;
    }

    private void EndComic()
    {
        // On the first play, goes to the Help scene with PlayTrack next, and saves the raised
        // counter so later endings go to Intro.
        if (Settings.Instance.PlayFirstTime == 0)
        {
            Level.CurrentLevel = null;
            Origin.showOriginAnimation = true;
            Help.nextScene = "PlayTrack";
            Settings.Instance.PlayFirstTime += 1;
            Settings.Instance.Write();
            ScreenLoader.LoadLevel("Help");
        }
        else
        {
            ScreenLoader.LoadLevel("Intro");
        }
    }
}
