/*
 * Shows a scrollable grid of downloadable tracks under a fixed banner, lets the user toggle which
 * ones to download, and saves the marked ones. Start loads the list and a scale that maps an
 * 800-unit-wide layout to the screen. Update turns mouse or touch drags into the static scroll
 * state that OnGUI reads when it positions the GUI matrix.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;


using UnityEngine;

public class TrackDownloadCam : MonoBehaviour
{
	private List<DownloadTrackAsset> trackAssets;

	public GUISkin trackSkin;
	public Texture unmarked;
	public Texture marked;
	public Texture inCollection;
	public Texture bannerTexture;
	public GUIStyle downloadBtnStyle;
	public GUIStyle backBtnStyle;

	private float scaleFactor;
	private int minY;

	private readonly int buttonWidth = 154;
	private readonly int buttonHeight = 102;
	private readonly int margin = 5;

	/// <summary>
	/// Static, so the scroll position outlives this component and scene reloads. mouseMove is the
	/// current drag and mouseMoveOffset holds the finished drags.
	/// </summary>
	private static Vector2 mouseMove = Vector2.zero;
	private static float mouseMoveOffset = 0;

	private bool mouseDown = false;
	private MouseAsTouch? lastTouchDown = null;

	// Use this for initialization
	void Start()
	{
		trackAssets = KiiManager.Instance.FindTracksForDownload();
		scaleFactor = Screen.width / 800f;
	}

	void OnGUI()
	{
		GUI.skin = trackSkin;
		// This is ceiling division: 7 tracks gives 1 + 1 = 2 rows.
		int rows = trackAssets.Count / 5 + (trackAssets.Count % 5 > 0 ? 1 : 0);
        float trackListHeight = rows * buttonHeight * scaleFactor + (rows + 1) * margin * scaleFactor;
		float bannerHeight = Screen.height*.2f / scaleFactor;
        // can only scroll so that last track thumbnail is just a bit above banner
        minY = Mathf.Min(0, -(int)(trackListHeight - Screen.height + bannerHeight));

        // The list's y offset is the margin minus the total scroll, kept between minY and margin.
        Vector3 position = new Vector3(margin, Mathf.Clamp(margin - (int)(mouseMove.y + mouseMoveOffset),
                                       minY, margin), 0);
		Quaternion rotation = Quaternion.Euler(0, 0, 0);
		Vector3 scale = new Vector3(scaleFactor, scaleFactor, 1);
		Matrix4x4 matrix = Matrix4x4.TRS(position, rotation, scale);
		GUI.matrix = matrix;


        // Subtracting position.y cancels the matrix offset, so the banner stays at 85% of screen
        // height while the list scrolls.
        float bannerTop = Screen.height * .85f /scaleFactor - position.y/scaleFactor;
		Rect bannerRect = new Rect(-margin*scaleFactor, bannerTop,
		                          Screen.width / scaleFactor, bannerHeight);
		Rect backBtnRect = new Rect(margin, bannerTop, bannerRect.height * 0.8f, bannerRect.height * 0.8f);

		DrawBanner(bannerRect, backBtnRect);
		int curX = 0;
		int curY = 0;
		
        for (int i = 0; i < trackAssets.Count; i++)
		{
			Rect buttonRect = new Rect(curX, curY, buttonWidth, buttonHeight);
			float iconSize = buttonWidth * 0.2f;
			Rect iconRect = new Rect(curX + buttonWidth - (iconSize + margin),
				                      curY + buttonHeight - (iconSize + margin), iconSize, iconSize);
			
			if(GUI.Button(buttonRect, trackAssets[i].DisplayName))
			{
				// A drag of more than 4 pixels counts as a scroll, not a tap, so the track's mark
				// is left alone.
				if(Mathf.Abs(mouseMove.y) <= 4.0f) trackAssets[i].MarkedForDownload = !trackAssets[i].MarkedForDownload;
			}

			// A marked track shows the marked icon even if it is already in the collection.
			GUI.DrawTexture(iconRect, trackAssets[i].MarkedForDownload ? marked : trackAssets[i].IsInCollection ? inCollection : unmarked);
			curX += margin + buttonWidth;
			// Screen.width / scaleFactor is always 800, so buttons land at x = 0, 159, 318, 477
			// and 636, and the sixth wraps. That gives five columns, matching the row count above.
			if(curX + buttonWidth > Screen.width / scaleFactor)
			{
				curX = 0;
				curY += margin + buttonHeight;
			}
		}

		// The banner is drawn again so it shows over buttons that scroll beneath it.
		DrawBanner(bannerRect, backBtnRect);
	}

	private void DrawBanner(Rect bannerRect, Rect backRect)
	{
		GUI.Box(bannerRect, bannerTexture);

		if(GUI.Button(backRect, string.Empty, backBtnStyle))
		{
			Application.LoadLevel("Intro");
		}
		float topBottomMargin = 4.0f;
		float y = bannerRect.y + topBottomMargin;
		float height = bannerRect.height * 0.7f;
		float width = 2.0f * height;

		// This keeps the download button right-aligned, 12 units from the banner's right edge.
		Rect dlButtonRect = new Rect(bannerRect.width - (topBottomMargin * 3 + width), y, width, height);

		if(GUI.Button(dlButtonRect, string.Empty, downloadBtnStyle))
		{
			StartCoroutine(DownloadFiles());
			// The custom world, which holds the downloaded tracks, is shown after download.
			TrackManager.currentWorld = TrackManager.CustomWorld; // original tracks
			ScreenLoader.LoadLevel("TrackSelect");
		}
	}

	IEnumerator DownloadFiles()
	{
		foreach(var asset in trackAssets)
		{
			// Save and the reload run before the first yield, so they finish before the scene
			// change is requested.
			if(asset.MarkedForDownload) asset.Save();
		}

		TrackManager.ReloadCustomTracks();
		yield return true;
	}

	void Update()
	{
		// The mouse press stays latched until the button is released.
		mouseDown = mouseDown || (Input.mousePresent && Input.GetMouseButtonDown(0) && Input.touchCount == 0);
		//to account for high framerate, mouse up will be processed on next frame even if there's no touches
		if(mouseDown && Input.GetMouseButtonUp(0)) mouseDown = false;
		int touchCount = mouseDown ? 1 : Input.touchCount;
		MouseAsTouch[] touches = new MouseAsTouch[touchCount];
		for(int i = 0; i < touchCount; i++)
		{
			if(mouseDown) touches[i] = new MouseAsTouch(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			else touches[i] = new MouseAsTouch(Input.touches[i]);
		}

		if(touchCount > 0)
		{
			if(lastTouchDown != null)
			{
				// The drag is measured from where the current touch began.
				mouseMove = touches[0].position - lastTouchDown.Value.position;
			}
			else
			{
				// When a new touch starts, the last drag is folded into the offset, clamped to
				// between -10 and -minY, and then cleared.
				mouseMoveOffset += mouseMove.y;
				mouseMoveOffset = Mathf.Clamp(mouseMoveOffset, -2*margin, -minY);
				mouseMove = Vector2.zero;
				lastTouchDown = touches[0];
			}
		}
		else
		{
			// mouseMove is kept after release, so the list holds its place until the next touch.
			lastTouchDown = null;
		}

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.LoadLevel("Intro");
        }
	}
}
