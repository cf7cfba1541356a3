/*
 * Runs the main menu and a second menu screen, switched by IsMainMenu. Each frame it reads mouse
 * or touch input into MouseAsTouch entries. It acts on a tap only after every touch is released:
 * the last single-touch position is stored, then tested against each button to choose a scene. On
 * the main menu it also starts ambience, updates the pro badge and sends a first run to the comic.
 * On the other screen only the play and reset buttons respond.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Menu : MonoBehaviour
{
	public GameObject playBtn;
	public GameObject optionsBtn;
	public GameObject resetBtn;
	public GameObject createBtn;
	public GameObject searchBtn;
	public GameObject storyBtn;
	public GameObject learnBtn;
	public GameObject rateBtn;
	public GameObject aboutBtn;
	public Camera uiCam;
	public tk2dTextMesh expiredMesh;
	public Renderer isProRenderer;
	public bool IsMainMenu = true;
	static DateTime expiredDT = new DateTime(2014, 6, 7);
	bool expired;
	Vector2 lastTouch = Vector2.zero;
	bool mouseDown;

	void Start()
	{
		if (IsMainMenu)
		{
			MusicManager.Instance.PlayAmbience();
			expiredMesh.GetComponent<Renderer>().enabled = expired;
			isProRenderer.enabled = WPIntegration.Instance.IsProUser;
		}
	}

	/// <summary>
	/// Awake runs before Start, so on a first run the comic is requested before the menu starts its
	/// ambience.
	/// </summary>
	void Awake()
	{
		if (IsMainMenu && Settings.Instance.PlayFirstTime == 0)
		{
			Application.LoadLevel("Comic");
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && IsMainMenu)
		{
			Application.Quit();
		}
		if (!expired)
		{
			// A mouse press is only counted when there are no real touches, and mouseDown then
			// stays true until the button is released.
			mouseDown = mouseDown || (Input.mousePresent && Input.GetMouseButtonDown(0) && Input.touchCount == 0);
			if (mouseDown && Input.GetMouseButtonUp(0))
				mouseDown = false;

			// While the mouse is held this is exactly one synthetic touch at the cursor; otherwise
			// it is the real touch count.
			int count = mouseDown ? 1 : Input.touchCount;

			MouseAsTouch[] touches = new MouseAsTouch[count];
			for (int t = 0; t < count; t++)
			{
				if (mouseDown)
					touches[t] = new MouseAsTouch(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
				else
					touches[t] = new MouseAsTouch(Input.touches[t]);
			}
			ProcessTouch(count, touches);
			if (IsMainMenu)
			{
				isProRenderer.enabled = WPIntegration.Instance.IsProUser;
			}
		}
	}

	/// <summary>
	/// A single touch only records its position; the action fires on the first frame with zero
	/// touches. Vector2.zero means no pending tap, so a tap exactly at the screen origin is
	/// ignored.
	/// </summary>
	public bool ProcessTouch(int count, MouseAsTouch[] touches)
	{
		bool didTouch = false;
		if (count == 1)
		{
			lastTouch = touches[0].position;
		}
		else if ((count == 0) && (lastTouch != Vector2.zero))
		{
			if (Utils.PointIsOverObject(uiCam, lastTouch, playBtn))
			{
				if (IsMainMenu)
				{
					ScreenLoader.LoadLevel("TrackSelect");
				}
				else if (((SpriteRenderer)playBtn.GetComponent<Renderer>()).color.a <= 0.5f)
				{
					int nextWorld;
					Level.CurrentLevel = TrackManager.NextTrack(out nextWorld);
					Origin.showOriginAnimation = true;
					// The world value returned by NextTrack picks the scene: 1 loads EndOfWorld, 2
					// loads BuyPro, and any other value loads PlayTrack.
					ScreenLoader.LoadLevel(nextWorld == 1 ? "EndOfWorld" : (nextWorld == 2 ? "BuyPro" : "PlayTrack"));
				}
			}
			else if (IsMainMenu && Utils.PointIsOverObject(uiCam, lastTouch, optionsBtn))
			{
				Application.LoadLevel("Options");
			}
			else if (IsMainMenu && Utils.PointIsOverObject(uiCam, lastTouch, createBtn))
			{
				LevelEditor.EditLevelAsset = null;
				ScreenLoader.LoadLevel("Editor");
			}
			else if (IsMainMenu && Utils.PointIsOverObject(uiCam, lastTouch, searchBtn))
			{
				LevelEditor.EditLevelAsset = null;
				ScreenLoader.LoadLevel("TrackDownload");
			}
			else if (IsMainMenu && Utils.PointIsOverObject(uiCam, lastTouch, storyBtn))
				{
					ScreenLoader.LoadLevel("Comic");
				}
			else if (IsMainMenu && Utils.PointIsOverObject(uiCam, lastTouch, learnBtn))
			{
				Help.nextScene = "Intro";
				ScreenLoader.LoadLevel("Help");
			}
			else if (IsMainMenu && Utils.PointIsOverObject(uiCam, lastTouch, rateBtn))
			{
				WPIntegration.Instance.RateAppTouched(false);
			}
			else if (IsMainMenu && Utils.PointIsOverObject(uiCam, lastTouch, aboutBtn))
			{
				ScreenLoader.LoadLevel("About");
			}
			else if (!IsMainMenu)
			{
				// Escape counts here only if it is pressed in the same frame that a tap is
				// released.
				if (Utils.PointIsOverObject(uiCam, lastTouch, resetBtn) || Input.GetKeyDown(KeyCode.Escape))
				{
					ScreenLoader.LoadLevel("PlayTrack");
				}
			}
			// Clearing the stored position makes each tap fire at most once.
			lastTouch = Vector2.zero;
		}
		return didTouch;
	}
}
