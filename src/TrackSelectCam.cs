/*
 * Draws the track select screen with Unity's immediate-mode GUI, laid out for an 800-unit-wide
 * screen and scaled to the real width. Update turns mouse or touch drags into the scroll values
 * mouseMove and mouseMoveOffset. OnGUI turns those values into a clamped vertical origin, then
 * draws the grid of track buttons and a banner that stays fixed, holding the back button and the
 * world toolbar. Picking a world goes through LoadWorld, which sets TrackManager.currentWorld and
 * swaps the background sprite. Users who are not pro get an ad control, and the handlers stored
 * for it are removed again in OnDestroy.
 */
using UnityEngine;
using Prime31.WinPhoneAdProxy;

public class TrackSelectCam : MonoBehaviour
{
	public Texture stars3;
	public Texture stars2;
	public Texture stars1;
	public Texture locked;
	public Texture bannerTexture;
	public GUISkin trackSkin;
	public GUISkin toolbarSkin;
	public GUIStyle backBtnStyle;
	public GUIStyle nextBtnStyle;
	public Texture[] sourceToolbarImages;
	private Texture[] toolbarImages; 

	readonly int buttonWidth = 154;
	readonly int buttonHeight = 102;
	readonly int margin = 5;

	/// <summary>
	/// Seeded once when the type initialises. After that, the TrackManager.currentWorld setter and
	/// the toolbar keep it in step.
	/// </summary>
	public static int toolbarInt = TrackManager.currentWorld;
	private static Vector2 mouseMove = Vector2.zero;
	private static float mouseMoveOffset = 0f;
	private float scaleFactor;
	private int minY;
	private bool mouseDown;
	private MouseAsTouch? lastTouchDown;
	// The ad handlers added, so that OnDestroy takes them off the static ad events again.
	private System.Action<string, bool> adEngaged;
	private System.Action<string, System.Exception, string> adError;
	private System.Action<string> adRefreshed;
	private System.Action<string> adLoaded;

	public tk2dSprite background;
	public tk2dTextMesh emptyTrackMsg;

	void Start()
	{
		// GUI rectangles are expressed in units of an 800-pixel-wide screen. For example, on a
		// 1600-pixel-wide screen scaleFactor is 2 and each unit covers two pixels.
		scaleFactor = Screen.width/800f;
		LoadWorld(TrackManager.currentWorld);
		MusicManager.Instance.PlayAmbience();
		toolbarImages = new Texture[TrackManager.NumWorlds];
		if(! WPIntegration.Instance.IsProUser)
			AdSetup();
	}

	void AdSetup()
	{
		// Listen to all impression-related events
		WinPhoneAd.adIsEngagedChangedEvent += adEngaged = ( adUnitId, isEngaged ) =>
		{
			Debug.Log( adUnitId + " isEngaged: " + isEngaged );
		};
		WinPhoneAd.adErrorOccurredEvent += adError = ( adUnitId, exc, code ) =>
		{
			Debug.Log( adUnitId + " adErrorOccurredEvent: " + exc.Message + ", code: " + code );
		};
		WinPhoneAd.adRefreshedEvent += adRefreshed = ( adUnitId ) =>
		{
			Debug.Log( adUnitId + " adRefreshed" );
		};
		WinPhoneAd.adLoadedEvent += adLoaded = ( adUnitId ) =>
		{
			Debug.Log( adUnitId + " adLoadedEvent" );
		};
		var bannerSize = Screen.height*.22f/scaleFactor;
		// The ad's left margin is 2 * margin plus 80% of the banner height, which equals the back
		// button's width as OnGUI computes it. The ad therefore starts to the right of the back
		// button.
		var margins = (int)(margin*2 + bannerSize*0.8f);
		var config = new WinPhoneAdConfig
		{
			adUnitId = "YOUR_AD_UNIT_ID",
			applicationId = "YOUR_AD_APPLICATION_ID",
			horizontalAlignment = WinPhoneAdHorizontalAlignment.Center,
			verticalAlignment = WinPhoneAdVerticalAlignment.Bottom,
			width = 480,
			height = 80,
			margins = new RectOffset(margins, 0, 0, 0 )
		};
		WinPhoneAd.createAdControl( config );
	}

	void OnDestroy()
	{
		WinPhoneAd.adIsEngagedChangedEvent -= adEngaged;
		WinPhoneAd.adErrorOccurredEvent -= adError;
		WinPhoneAd.adRefreshedEvent -= adRefreshed;
		WinPhoneAd.adLoadedEvent -= adLoaded;
	}

	void OnGUI()
	{
		GUI.skin = trackSkin;
		// The vertical origin is margin minus the drag in progress plus earlier drags, clamped
		// between minY, which is zero or below, and margin. Dragging upward therefore moves the
		// content up, but never lets its top drop below margin or scroll past the last row.
		var origin = new Vector3(margin, Mathf.Clamp(margin - (int)(mouseMove.y + mouseMoveOffset), minY, margin), 0);

		Quaternion q = Quaternion.Euler(0, 0, 0);
		Vector3 s = new Vector3(scaleFactor, scaleFactor, 1);
		var mtx = Matrix4x4.TRS(origin, q, s);		
		GUI.matrix = mtx;


		/* Track Banner */
		var bannerSize = Screen.height*.22f/scaleFactor;
		// Subtracting origin.y / scaleFactor cancels the scroll translation in GUI.matrix, so the
		// banner stays pinned at 85% of the screen height. The x value of -margin / scaleFactor
		// cancels origin.x in the same way, putting the banner at the left edge.
		var bannerRect = new Rect(-margin/scaleFactor, Screen.height*.85f/scaleFactor - origin.y/scaleFactor, Screen.width/scaleFactor, bannerSize);
		var bannerMid = bannerRect.height*.8f;
		var backRect = new Rect(margin, Screen.height*.85f/scaleFactor - origin.y/scaleFactor, bannerMid, bannerMid);

		var toolbarHeight = bannerMid * 0.8f;
		var toolbarWidth = toolbarHeight * 4;
		var toolbarRect = new Rect(bannerRect.width - margin - toolbarWidth, Screen.height * 0.85f/scaleFactor - origin.y/scaleFactor, toolbarWidth, toolbarHeight);

		var currentWorld = TrackManager.currentWorld; 
		var trackAssets = TrackManager.GetTrackAssetsForWorld(currentWorld);
		if(trackAssets == null || TrackManager.WorldIsWithheld(currentWorld))
		{
			emptyTrackMsg.GetComponent<Renderer>().enabled = true;
			if(TrackManager.WorldIsWithheld(currentWorld))
				emptyTrackMsg.text = "COMING SOON!";
			else
				emptyTrackMsg.text = "TRACKS YOU CREATE OR DOWNLOAD WILL BE AVAILABLE HERE";
		}
		else 
		{
			emptyTrackMsg.GetComponent<Renderer>().enabled = false;
			// The row count rounds up on five buttons per row. For example, 12 tracks give 2 + 1 =
			// 3 rows.
			var rows = trackAssets.Length / 5 + (trackAssets.Length % 5 > 0 ? 1 : 0);
			var scrollHeight = rows * buttonHeight * scaleFactor + (rows + 1) * margin * scaleFactor;
			// minY is the negative overflow of the track grid above the space left over by the
			// banner. When the grid fits on screen, the result is 0 and no scrolling is possible.
			minY = Mathf.Min(0, -(int)(scrollHeight - Screen.height + bannerSize*scaleFactor));
			
			/* Toolbar and Back button*/
			DrawToolbar(bannerRect, backRect, toolbarRect, currentWorld);
			/* Track buttons */
			DrawTrackButtons(trackAssets, currentWorld);
		}

		/* Toolbar and Back button above tracks */
		DrawToolbar(bannerRect, backRect, toolbarRect, currentWorld);
	}

	private void DrawTrackButtons(TrackAsset[] trackAssets, int currentWorld)
	{
		int margin = 0;
		int y = 0;
		for(int i = 0; i < trackAssets.Length; i++)
		{
			var buttonRect = new Rect(margin, y, buttonWidth, buttonHeight);
			var innerWidth = buttonWidth * 0.8f;
			var scoreRect = new Rect(margin + buttonWidth * 0.09f, y + buttonHeight * 0.3f, buttonWidth * 0.8f, buttonHeight * 0.3f);
			var starsRect = new Rect(margin + buttonWidth * 0.09f, y + buttonHeight * 0.6f, innerWidth, innerWidth * 0.3f);
			
			// A click counts only if the current drag has moved at most 4 pixels, so a scroll that
			// ends over a button does not start that track.
			if(GUI.Button(buttonRect, trackAssets[i].DisplayName) && Mathf.Abs(mouseMove.y) <= 4)
			{
				// The first track passes an empty previous name, which TrackIsUnlocked always
				// treats as unlocked.
				if(TrackManager.TrackIsUnlocked(currentWorld, trackAssets[i].DisplayName, i==0 ? "" : trackAssets[i-1].DisplayName))
				{
					Level.CurrentLevel = trackAssets[i];
					Origin.showOriginAnimation = true;
					MusicManager.Instance.FadeOut();
					ScreenLoader.LoadLevel(ScreenLoader.Level.PlayTrack);
				}
			}

			if(TrackManager.TrackIsUnlocked(currentWorld, trackAssets[i].DisplayName, i==0 ? "" : trackAssets[i-1].DisplayName))
			{
					int score,stars;
					float time;
					Settings.Instance.GetScore(trackAssets[i].DisplayName, out score, out stars, out time);

				if(stars>0)
				{
					GUI.DrawTexture(starsRect, stars == 1 ? stars1 : (stars == 2 ? stars2 : stars3));
					GUI.Label(scoreRect, string.Format("{0}", score));
				}
			}else
			{
				GUI.DrawTexture(buttonRect, locked);
			}

			// The local margin shadows the field and acts as the x cursor. It wraps to a new row
			// once the next button would cross the scaled screen width.
			margin += (this.margin + buttonWidth);
			if(margin + buttonWidth > Screen.width / scaleFactor)
			{
				margin = 0;
				y += this.margin + buttonHeight;
			}
		}
	}

	void DrawToolbar(Rect bannerRect,Rect backRect, Rect toolbarRect, int currentWorld)
	{

		for(int i =0;i< TrackManager.NumWorlds;i++)
		{
			// The toolbar images are rebuilt on every call, so a world that becomes unlocked shows
			// its own image straight away.
			toolbarImages[i] = TrackManager.WorldIsLocked(i) ? locked : sourceToolbarImages[i];
		}

		GUI.Box(bannerRect, bannerTexture);
		if(GUI.Button(backRect, string.Empty, backBtnStyle))
			ScreenLoader.LoadLevel(ScreenLoader.Level.Intro);

		GUI.skin = toolbarSkin;
		toolbarInt = GUI.Toolbar(toolbarRect, toolbarInt, toolbarImages);
		GUI.skin = trackSkin;
		// Selecting a locked world only changes toolbarInt. The world is loaded only when it
		// differs from the current one and is not locked.
		if(toolbarInt != currentWorld && ! TrackManager.WorldIsLocked(toolbarInt))
		{
			LoadWorld(toolbarInt);
		}
	}

	private void LoadWorld(int world)
	{
		TrackManager.currentWorld = world;
		// Resets scrolling so that a newly chosen world starts at the top.
		mouseMoveOffset = 0;
		mouseMove = Vector2.zero;
		switch(world)
		{
		case 0:
			background.SetSprite("cityWorldBackground");
			break;
		case 1:
			background.SetSprite("parkWorldBackground");
			break;
		case 2:
			background.SetSprite("nightWorldBackground");
			break;
		case 3:
			background.SetSprite("customTracksBackground");
			break;
		}
	}

	void Update()
	{
		// The mouse button latches while held and only when there are no real touches. The latched
		// mouse is then treated below as a single touch.
		mouseDown = mouseDown || (Input.mousePresent && Input.GetMouseButtonDown(0) && Input.touchCount == 0);
		if(mouseDown && Input.GetMouseButtonUp(0))
		{
			mouseDown = false;
		}
		var touchCount = mouseDown ? 1 : Input.touchCount;
		var touches = new MouseAsTouch[touchCount];
		for(int i = 0; i < touchCount;i++)
		{
			if(mouseDown)
				touches[i] = new MouseAsTouch(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			else touches[i] = new MouseAsTouch(Input.touches[i]);
		}
		
		if(touchCount > 0)
		{
			// While a touch lasts, mouseMove is its offset from the point where it went down. When
			// a new touch begins, the previous drag is folded into mouseMoveOffset and clamped to
			// the range from -2 * margin to -minY. For example, an offset of 0 plus a finished
			// 30-pixel drag becomes 30.
			if(lastTouchDown.HasValue)
			{
				mouseMove = touches[0].position - lastTouchDown.Value.position;
			}
			else
			{
				mouseMoveOffset += mouseMove.y;
				mouseMoveOffset = Mathf.Clamp(mouseMoveOffset, -2*margin, -minY);
				mouseMove = Vector2.zero;
				lastTouchDown = touches[0];
			}
		}else lastTouchDown = null;

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ScreenLoader.LoadLevel(ScreenLoader.Level.Intro);
		}
	}
}
