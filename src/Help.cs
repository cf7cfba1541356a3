/*
 * Steps through help pages, one per tap, showing each page's instructions and setting the
 * animator's helpPage to the page number. Settings.Instance.PlayFirstTime picks the range of
 * pages, and passing the last one loads the scene named in nextScene. Update feeds mouse or touch
 * into ProcessTouch, which acts when a touch ends.
 */
using UnityEngine;

public class Help : MonoBehaviour {
		
	// this is used to safely communicate the next scene to Help
	public static string nextScene = "Intro";
	
	public Animator anim;

	public Camera uiCam;
	
	public GameObject[] instructions;
	public GameObject thumb;
	
	public Renderer[] trickPageDisable;
	public Renderer[] trickPageEnable;
	
	private int currentPage;
	private int minPage;
	private int maxPage = 7;

	void Start () {
		// maxPage is exclusive: value 1 shows pages 0 to 2, value 2 pages 3 to 5, value 3 only
		// page 6, and any other value pages 0 to 6.
		switch (Settings.Instance.PlayFirstTime)
		{
			case 1:
				minPage = 0;
				maxPage = 3;
				break;
			case 2:
				minPage = 3;
				maxPage = 6;
				break;
			case 3:
				minPage = 6;
				maxPage = 7;
				Settings.Instance.PlayFirstTime++; // last level, bump this up
				break;
			default:
				minPage = 0;
				maxPage = 7;
				break;
		}
		
		currentPage = minPage;
		
		// Page 0 is hidden first; the second call then shows the start page, which may be page 0
		// itself.
		EnableInstructions(0, false);
		EnableInstructions(currentPage, true);
		anim.SetInteger("helpPage", currentPage);
	}
	
	
	void Update () {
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
			// advance the page
            currentPage++;
			
			if (currentPage < maxPage)
			{
				UpdatePage();
			}
			else
			{
				EndHelp();
			}			
				
			lastTouch = Vector2.zero;
        }
		
        return didTouch;
    }
	
	private void UpdatePage()
	{		
		// The animator's helpPage still holds the page on screen, since currentPage has already
		// been increased.
		int oldPage = anim.GetInteger("helpPage");
		
		// Hiding must come before showing because each call also sets the thumb and trick-page
		// renderers, and the last call has to be the shown page's.
		EnableInstructions(oldPage, false);
		EnableInstructions(currentPage, true);
		
		anim.SetInteger("helpPage", currentPage);
	}
	
	private void EnableInstructions(int page, bool enable)
	{
		MeshRenderer thisRend = instructions[page].GetComponent<MeshRenderer>();		
		thisRend.enabled = enable;
		
		MeshRenderer childRend = instructions[page].transform.GetChild(0).GetComponent<MeshRenderer>();		
		childRend.enabled = enable;
		
		// The thumb shows on every shown page except page 0, and page 6 swaps trickPageDisable for
		// trickPageEnable.
		thumb.GetComponent<Renderer>().enabled = (page != 0 && enable);
		
		bool trick = (enable && page == 6);
		
		foreach (Renderer rend in trickPageDisable)
		{
			rend.enabled = !trick;	
		}		
		
		foreach (Renderer rend in trickPageEnable)
		{
			rend.enabled = trick;	
		}		
	}

	
	private void EndHelp()
	{
		ScreenLoader.LoadLevel(nextScene, true);
	}
}
