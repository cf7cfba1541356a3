/*
 * Turns taps on the level editor's toolbar into an EditorButton choice. ProcessTouch records the
 * single touch point each frame and acts once, on the frame the touch ends: the reset, save, share
 * and trash buttons are tested first, then the tool buttons, where the chosen one is tinted blue
 * and the one before it white. A tool's value is read from the number at the end of its sprite
 * name.
 */
using UnityEngine;

public class EditorToolbar : MonoBehaviour 
{
	public GameObject 		reset;
	public GameObject		save;
	public GameObject		share;
	public GameObject 		trash;
	public tk2dSprite[] 	Buttons;
	
	private Camera			cam;
	private tk2dSprite 		selectedButton;
	private Vector2			lastTouch = Vector2.zero;

	void Start () 
	{
		cam = GameObject.FindGameObjectWithTag("UICam").GetComponent<Camera>();
		selectedButton = Buttons[10];
	}
	
	void Update () 
	{
	
	}
	
	/// <summary>
	/// Returns true when the released point was over any button; selectedBtn is written only for
	/// the four action buttons or for a tool other than the current one.
	/// </summary>
	public bool ProcessTouch(int count, MouseAsTouch[] touches, ref EditorButton selectedBtn) {
        bool didTouch = false;
        if(count == 1) {
                lastTouch = touches[0].position;
        } else if(count == 0 && lastTouch != Vector2.zero) {
			if(Utils.PointIsOverObject(cam, lastTouch, reset))	{
				didTouch = true;
				selectedBtn = EditorButton.reset;
			}
			else if(Utils.PointIsOverObject(cam, lastTouch, save)) {
				didTouch = true;
				selectedBtn = EditorButton.save;
			}
			else if(Utils.PointIsOverObject(cam, lastTouch, share)) {
				didTouch = true;
				selectedBtn = EditorButton.share;
			}
			else if(Utils.PointIsOverObject(cam, lastTouch, trash)) {
				didTouch = true;
				selectedBtn = EditorButton.trash;
			}
			else
			{
				foreach(tk2dSprite btn in Buttons)
				{
					if(Utils.PointIsOverObject(cam, lastTouch, btn.gameObject))
					{
						didTouch = true;
						if(btn != selectedButton)
						{
							if(selectedButton != null)
							{
								selectedButton.color = Color.white;
							}
							
							selectedButton = btn;
							selectedButton.color = Color.blue;
							selectedBtn = SelectedButton;
						}
					}
				}
			}
            lastTouch = Vector2.zero;
        }
		
		return didTouch;
	}
	
	/// <summary>
	/// The type of level editor button currently selected.
	/// </summary>
	public EditorButton 	SelectedButton 						{	
																get
																{
																	string sprite = selectedButton.GetCurrentSpriteDef().name;
																	// The text after the first '/' is parsed as the enum
																	// value, e.g. "editorSheet/4" gives (EditorButton)4;
																	// a name with no '/' gives IndexOf -1, so the whole
																	// name is parsed.
																	return (EditorButton) int.Parse(sprite.Substring(sprite.IndexOf('/') + 1));
																}
																set
																{
																	// Only a button whose sprite is named "editorSheet/"
																	// plus the value is selected; if none matches, the
																	// selection stays as it was.
																	SelectButton("editorSheet/" + (int)value);
																}
															}
		
	void SelectButton(string sprite)
	{
		foreach(tk2dSprite btn in Buttons)
		{
			if(btn.GetCurrentSpriteDef().name == sprite)
			{
				selectedButton.color = Color.white;
				
				selectedButton = btn;
				selectedButton.color = Color.blue;
				break;
			}
		}
	}
}
