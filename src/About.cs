/*
 * Turns mouse and touch input into taps: each frame it wraps the active contacts as MouseAsTouch
 * values, keeps the last single-contact position, and once no contacts remain, hit-tests that
 * position against the donate and back buttons. A hit on either button, or Escape, loads "Intro".
 */
using UnityEngine;

public class About : MonoBehaviour
{

    public GameObject backBtn;
    public GameObject donateBtn;

    private Camera uiCam;

    private bool mouseDown = false;

    /// <summary>
    /// Vector2.zero means no contact has been recorded yet, and it blocks the release check.
    /// </summary>
    private Vector2 lastTouch = Vector2.zero;



    // Use this for initialization

    void Start()
    {
        uiCam = GetComponent<Camera>();

    }



    // Update is called once per frame

    void Update()
    {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ScreenLoader.LoadLevel("Intro");
        }

        

        // The mouse is latched only when no touches are active, and it stays latched until
        // button-up.
        mouseDown = mouseDown || 

                    (Input.mousePresent && Input.GetMouseButtonDown(0) && Input.touchCount == 0 );



        if(mouseDown && Input.GetMouseButtonUp(0))

        {

            mouseDown = false;

        }



        // While the mouse is latched, a single contact at the cursor replaces any real touches.
        int count = mouseDown ? 1 : Input.touchCount;
        var finalTouches = new MouseAsTouch[count];
        for (int i = 0; i < count; ++i)
        {
            if (mouseDown)
            {
                finalTouches[i] = new MouseAsTouch(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            } else
            {
                finalTouches[i] = new MouseAsTouch(Input.touches[i]);
            }
        }

        ProcessTouch(count, finalTouches);

    }

    void ProcessTouch(int count, MouseAsTouch[] touches)

    {

        // One contact records its position, and a later frame with zero contacts counts as the
        // release. Two or more contacts do neither.
        if (count == 1)
        {
            lastTouch = touches[0].position;
        } else if( count == 0 && lastTouch != Vector2.zero)

        {
            if(Utils.PointIsOverObject(uiCam, lastTouch, donateBtn))
            {
                Utils.Log("Calling PurchasePro");
                WPIntegration.Instance.PurchasePro();
                WPIntegration.Instance.IsProUser = true;
                ScreenLoader.LoadLevel("Intro");
            } else if(Utils.PointIsOverObject(uiCam, lastTouch, backBtn) || Input.GetKeyDown(KeyCode.Escape))
            {
                ScreenLoader.LoadLevel("Intro");
            }


        }


    }


}
