/*
 * Runs a touch-and-mouse track editor scene. Start turns the track text (a '|'-separated preamble
 * line, then one "type:field|field" line per element) into live objects, each with a draggable
 * edit handle, or one handle per point for terrain. Update turns the mouse or touches into
 * MouseAsTouch arrays and lets the toolbar claim them first. It then routes presses, drags,
 * releases, double taps, pinches and the scroll wheel to handlers that select, move, add, delete
 * or resize elements, or that pan and zoom the camera. Terrain lives as point lists in `terrains`,
 * and every terrain edit rebuilds its mesh, collider and handles from that list. Saving writes the
 * preamble, terrain lines and one line per handle back to a file, after an OnGUI name dialog when
 * the track is not yet named.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LevelEditor : MonoBehaviour
{
	public GameObject seeSawPrefab;
	public GameObject offsetSeeSawPrefab;
	public GameObject coasterCarPrefab;
	public GameObject boxPrefab;
	public GameObject rocketPrefab;
	public GameObject elevatorPrefab;
	public GameObject zombiePrefab;
	public GameObject bridgePrefab;
	public GameObject pipePrefab;
	public GameObject ropePrefab;
	public GameObject swingPrefab;
	public GameObject minePrefab;
	public GameObject signPrefab;
	public GameObject gascanPrefab;
	
	public GameObject originPrefab;
	
	public GameObject fireEmitterPrefab;
	public GameObject iceEmitterPrefab;
	public GameObject terrainPrefab;
	public PhysicsMaterial2D icePhysicsMaterial;
	public Material steelMaterial;
	public Material iceMaterial;
	
	public GameObject editHandlePrefab;
	
	public tk2dTiledSprite timeOfDaySprite;
	public Transform backgroundParent;
	public tk2dSpriteCollectionData[] backgroundSpriteCollections;
	public EditorToolbar toolbar;
	
	private tk2dSprite nightSprite;
	private Origin origin;
	
	public tk2dCamera cam;
	public tk2dCamera backgroundCam;
	
	/// <summary>
	/// Static, so it carries the track chosen before this scene loads. Null means a new track;
	/// Start then creates one, and WriteToFile replaces it on every save.
	/// </summary>
	public static TrackAsset EditLevelAsset = null;
	/// <summary>
	/// Contents of the name text box shown by OnGUI; SaveLevel pre-fills it with the current track
	/// name.
	/// </summary>
	private string fileName = string.Empty;
	/// <summary>
	/// When true, SaveLevel writes at once; when false, it opens the name dialog first.
	/// </summary>
	private bool userNamed;
	
	public GUISkin saveSkin;
	
	/// <summary>
	/// Tool that AddToLevel places on a tap in empty space; the toolbar writes it through a ref
	/// parameter, and ProcessTouchUp sets it when a terrain point is selected.
	/// </summary>
	private EditorButton selectedToolbarBtn = EditorButton.terrain;
	private bool continueWithSave = true;
	
	/// <summary>
	/// True while a press that began away from any handle is in progress; ProcessMove then pans the
	/// camera instead of dragging the selection.
	/// </summary>
	private bool moveCam;
	/// <summary>
	/// World and screen points of that press: the screen point tells a tap from a drag at release,
	/// and the world point is where a tap adds an element.
	/// </summary>
	private Vector2 touchOriginWorld = Vector2.zero;
	private Vector2 touchOriginScreen = Vector2.zero;
	
	private Transform _activeHandle;
	/// <summary>
	/// Always assign through this property: the setter tints the old handle blue and the new one
	/// green, so the tint shows which handle is selected.
	/// </summary>
	private Transform ActiveHandle 
	{ 
		get { return _activeHandle; }
		set
		{
			if (_activeHandle != null) { _activeHandle.gameObject.GetComponent<tk2dSprite>().color = Color.blue; }
			_activeHandle = value;
			if (_activeHandle != null) { _activeHandle.gameObject.GetComponent<tk2dSprite>().color = Color.green; }
		}
	}
	
	/// <summary>
	/// Keyed by the terrain mesh object, with its points in path order. Each terrain handle's Id is
	/// the ToParsableString of the point it was created on, which is how edits find the point
	/// again.
	/// </summary>
	private Dictionary<GameObject, List<Vector2>> terrains = new Dictionary<GameObject, List<Vector2>>();
	/// <summary>
	/// Every live handle object. Hit tests take the first match in this order, and WriteToFile
	/// saves elements in this order.
	/// </summary>
	private List<GameObject> editHandles = new List<GameObject>();
	private bool showFileField;
	private Transform touchedHandle;
	/// <summary>
	/// Touch count from the previous frame; Update compares it with the current count to detect
	/// press, hold and release.
	/// </summary>
	private int lastCount = 0;
	/// <summary>
	/// Latched from the left button press until its release, so a held mouse acts as one continuous
	/// touch.
	/// </summary>
	private bool mouseDown;
	
	/// <summary>
	/// First touch position from the last frame that had a touch; used as the release point, the
	/// previous drag point and the double-tap reference.
	/// </summary>
	private Vector2? lastTouchPos = null;
	/// <summary>
	/// Time of the last press, for the 0.4 second double-tap window.
	/// </summary>
	private float lastTouchDown = 0f;
	/// <summary>
	/// Finger distance in world units at the last applied pinch step.
	/// </summary>
	private float pinchLength = 0f;
	/// <summary>
	/// Decided on press, acted on at release, so a double tap deletes instead of running the normal
	/// press/release handling.
	/// </summary>
	private bool wasDoubletap;
	
	/// <summary>
	/// True when the save came from Escape, so a second Escape in the name dialog leaves the editor
	/// without writing.
	/// </summary>
	private bool hitEsc = false;
	private bool showDeleteConf = false;
	private bool shareOnSave = false;
	
	/// <summary>
	/// Screen point where an already-selected handle was pressed; at release it tells a tap
	/// (deselect) from a drag.
	/// </summary>
	private Vector2? terrainTouch = null;
	
	/// <summary>
	/// Set when the press landed on the handle that was already selected; a release without
	/// movement then clears the selection.
	/// </summary>
	private bool deselectOnUp = false;
	/// <summary>
	/// True only between a press on a handle and its release, so a drag that starts in empty space
	/// never moves the selection.
	/// </summary>
	private bool canMoveSelected = false;
	
	/// <summary>
	/// Scene to load once the name dialog's Save has written the file.
	/// </summary>
	private string _nextScene = string.Empty;
	
	void Start()
	{
		// An existing asset is treated as already named, so saves skip the name dialog.
		if (EditLevelAsset != null) { userNamed = true; }
		else
		{
			userNamed = false;
			
			// A new track gets a random name and seeded lines: a default preamble with the origin
			// at 0,-1, and one flat steel terrain from -10,0 to 10,0.
			string name = Utils.GenerateRandomTrackName();
			EditLevelAsset = new TrackAsset(
				string.Format("{0}/{1}.txt", Settings.Instance.CustomTracksSaveDir, name)
				, name);
			EditLevelAsset.Lines = new string[] { string.Format("{0}|0|3/15/2013 7:47:45 PM|0,-1|1.0", name), "terrain:-10,0|10,0|" };
		}
		// Every handle added while loading auto-selects itself, so the selection is cleared right
		// afterwards.
		LoadTrack(EditLevelAsset.Lines);
		
		ActiveHandle = null;
		toolbar.SelectedButton = EditorButton.terrain;
		
		MusicManager.Instance.FadeOut();
	}

	void OnGUI()
	{
		// Two modal panels share this method; the name field takes priority over the delete
		// confirmation.
		GUI.skin = saveSkin;
		
		if (showFileField)
		{
			// Sizes are screen fractions; the label sits just left of the box and the Save button
			// just right of it.
			Rect txtName = new Rect(Screen.width * 0.3f, Screen.height * 0.15f, Screen.width * 0.3f, Screen.height * 0.15f);
			GUI.SetNextControlName("filename");
			// The name is capped at 25 characters.
			fileName = GUI.TextField(txtName, fileName, 25);
			// Focus is set every frame so typing always goes into the name box.
			GUI.FocusControl("filename");
			
			bool cancel = false;
			
			Rect lblFileName = new Rect(txtName.xMin - Screen.width * 0.3f, txtName.yMin, Screen.width * 0.3f, Screen.height * 0.15f);
			GUI.Label(lblFileName, "Track Name:");
			
			Rect saveBtn = new Rect(txtName.x + txtName.width, txtName.y, Screen.width * 0.2f,  txtName.height);
			
			if (GUI.Button(saveBtn, "Save"))
			{
				// Closing the panel first and marking the track named means later saves in this
				// session skip the dialog.
				showFileField = false;
				userNamed = true;
				WriteToFile(_nextScene, fileName);
			}
		}
		else if (showDeleteConf)
		{
			// The Yes and No buttons sit in the bottom corners of the box, 2 pixels in from its
			// edges, each 2.5 times as wide as tall; on an 800-pixel-high screen each is 120 by
			// 300.
			float margin = 2f;
			Rect bg = new Rect(Screen.width * 0.2f, Screen.height * 0.15f, Screen.width * 0.5f, Screen.height * 0.3f);
			GUI.Box(bg, "Delete track?");
					
			float btnHeight = Screen.height * 0.15f;
			float btnWidth = btnHeight * 2.5f;
			
			Rect yesBtn = new Rect(bg.x + margin, bg.yMax - (btnHeight + margin), btnWidth, btnHeight);
			Rect noBtn = new Rect(bg.xMax - (btnWidth + margin), yesBtn.y, btnWidth, btnHeight);
			
			if (GUI.Button(yesBtn, "Yes")) { showDeleteConf = false; DeleteLevel(); }
			if (GUI.Button(noBtn, "No")) { showDeleteConf = false; }
		}
	}
	
	void Update()
	{
		// Escape is handled alone; no touch processing runs that frame.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			HandleEsc();
			return;
		}
		
		// The mouse latch starts only when a mouse is present, the left button went down this
		// frame and there are no real touches.
		mouseDown = mouseDown || (Input.mousePresent
			&& Input.GetMouseButtonDown(0)
			&& Input.touchCount == 0);
		
		if (mouseDown && Input.GetMouseButtonUp(0)) { mouseDown = false; }

		// While the mouse is latched it counts as exactly one touch, and real touches are ignored.
		int touchCount = mouseDown ? 1 : Input.touchCount;
		MouseAsTouch[] touches = new MouseAsTouch[touchCount];
		for (int i = 0; i < touchCount; i++)
		{
			if (mouseDown)
				touches[i] = new MouseAsTouch(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			else
				touches[i] = new MouseAsTouch(Input.touches[i]);
		}
		
		// The toolbar gets the first claim on the input; when it takes it, lastCount is reset and
		// the selection cleared, so the next press starts fresh.
		if (toolbar.ProcessTouch(touchCount, touches, ref selectedToolbarBtn))
		{
			lastCount = 0;
			ActiveHandle = null;
			if (selectedToolbarBtn == EditorButton.save) 
			{ 
				// The save button always asks for a name, even for a named track, and stays in the
				// editor afterwards.
				hitEsc = false;
				userNamed = false;
				SaveLevel(string.Empty); 
			}
			else if (selectedToolbarBtn == EditorButton.reset)
			{
				// Saves, then loads the PlayTrack scene once the file is written.
				SaveLevel("PlayTrack");
			}
			else if (selectedToolbarBtn == EditorButton.share)
			{
				Utils.Log("Share");
				ShareLevel();
			}
			else if (selectedToolbarBtn == EditorButton.trash)
			{
				Utils.Log("Delete");
				// Only opens the confirmation; DeleteLevel runs from OnGUI's Yes button.
				showDeleteConf = true;
			}
		}
		else if (!showFileField)
		{
			// All touches released: a pending double tap is applied at the last touch position,
			// otherwise the release is handled normally.
			if (touchCount == 0 && lastCount > 0)
			{
				if (wasDoubletap)
				{
					ProcessDoubleTap(lastTouchPos.Value);
					wasDoubletap = false;
				}
				else
				{
					ProcessTouchUp();
				}
			}
			else if (touchCount == 1 && lastCount == 1 && (moveCam || ActiveHandle != null))
			{
				ProcessMove(touches[0].position);
			}
			else if (touchCount == 1 && lastCount == 0)
			{
				Utils.Log("count is 1 and lastcount is 0");
				// A new press counts as a double tap when it comes soon after, and close to, the
				// previous press; the press handler is then skipped.
				wasDoubletap = lastTouchPos != null && IsDoubleTap(lastTouchPos, touches[0].position);
				if (!wasDoubletap) { ProcessTouchDown(touches[0].position); }
				lastTouchDown = Time.realtimeSinceStartup;
			}
			else if (Input.touchCount == 2)
			{
				moveCam = false;
				if (Input.GetTouch(1).phase == TouchPhase.Began)
				{
					// When the second finger lands, the current finger distance becomes the
					// baseline.
					pinchLength = Vector2.Distance(
						cam.GetComponent<Camera>().ScreenToWorldPoint(Input.GetTouch(0).position),
						cam.GetComponent<Camera>().ScreenToWorldPoint(Input.GetTouch(1).position));
				}
				else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
				{
					float length = Vector2.Distance(
						cam.GetComponent<Camera>().ScreenToWorldPoint(Input.GetTouch(0).position),
						cam.GetComponent<Camera>().ScreenToWorldPoint(Input.GetTouch(1).position));
					// Positive when the fingers move closer. Only changes over 1 world unit are
					// applied, and the baseline then moves to the new distance, so zooming or
					// resizing happens in steps.
					float deltaLength = pinchLength - length;
					
					if (Mathf.Abs(deltaLength) > 1f)
					{
						ProcessPinch(deltaLength);
						
						pinchLength = length;
					}
				}
			}
			else if (Input.GetAxis("Mouse ScrollWheel") < 0) // forward
			{
				ProcessPinch(-1);
			}
			else if ( Input.GetAxis("Mouse ScrollWheel") > 0 ) // back
			{
				ProcessPinch(1);
			}
			
			// Recorded after handling, so during the next frame this still holds the previous
			// position.
			if (touchCount > 0) { lastTouchPos = touches[0].position; }
			lastCount = touchCount;
		}
	}
	
	private void HandleEsc()
	{
		// Escape closes the delete confirmation first, if it is showing.
		if (showDeleteConf) { showDeleteConf = false; }
		else if (!showFileField) 
		{ 
			// Leaving by Escape saves and then goes to TrackSelect; for an unnamed track this
			// opens the name dialog instead.
			TrackManager.currentWorld = (int)World.edit;
			hitEsc = true;
			SaveLevel("TrackSelect"); 
		}
		else if (showFileField) 
		{ 
			// A second Escape in a dialog that Escape opened leaves without saving; in a dialog
			// opened by the save button it just closes the dialog and cancels any pending share.
			if (hitEsc) { ScreenLoader.LoadLevel("TrackSelect"); }
			else 
			{ 
				hitEsc = false;
				showFileField = false; 
				shareOnSave = false;
			} 
		}
	}
	
	private void DeleteLevel()
	{
		// Only a track marked as named has its file deleted and the custom track list reloaded;
		// either way the editor returns to TrackSelect.
		if (userNamed)
		{
			File.Delete(EditLevelAsset.Path);
			TrackManager.ReloadCustomTracks();
		}
		ScreenLoader.LoadLevel("TrackSelect");
	}
	
	/// <summary>
	/// Saves first, as the save button does, and WriteToFile uploads the saved text.
	/// </summary>
	private void ShareLevel()
	{
		// WriteToFile reads and clears this flag; Escape from the name dialog clears it too.
		shareOnSave = true;
		SaveLevel(string.Empty);
	}
	
	private void ProcessPinch(float deltaLength)
	{
		Utils.Log(EditLevelAsset.DisplayName);
		bool zoomCam = true;
		// With a selection, a pinch resizes or changes that element instead of zooming. Each case
		// destroys the element, rebuilds it through AddComposite at the same position with the
		// same fields a saved line uses, and removes the old handle. The new handle auto-selects,
		// so the next pinch acts on it.
		if (ActiveHandle != null)
		{
			zoomCam = false;
			EditHandle handle = ActiveHandle.gameObject.GetComponent<EditHandle>();
			
			switch (handle.CompositeType)
			{
			case EditorButton.box:
				// Box size is half the scale, the inverse of AddComposite. Example: scale 2 gives
				// size 1.0; a pinch in gives 0.8, rebuilt at scale 1.6. Size stays within 0.5 to
				// 6.
				float scale = handle.Composite.transform.localScale.x * 0.5f;
				scale += deltaLength > 0 ? -0.2f : 0.2f;
				scale = Mathf.Clamp(scale, 0.5f, 6f);
				
				Vector3 bpos = handle.Composite.transform.position;
				Destroy(handle.Composite);
				AddComposite("box", new string[] { scale.ToString(Utils.EN_US), "ignored", Utils.ToParsableString(bpos) });
				RemoveEditHandle(handle);
				
				break;
				
			case EditorButton.pipe:
				// Pipe size is the scale times 2.375. Example: scale 1 gives 2.375; a spread gives
				// 2.575, rebuilt at scale of about 1.084.
				float pScale = handle.Composite.transform.localScale.x * 2.375f;	// orig uniform scale is 2.375
				pScale += deltaLength > 0 ? -0.2f : 0.2f;
				pScale = Mathf.Clamp(pScale, 0.5f, 6f);
				
				Vector3 ppos = handle.Composite.transform.position;
				Destroy(handle.Composite);
				AddComposite("pipe", new string[] { pScale.ToString(Utils.EN_US), "ignored", Utils.ToParsableString(ppos) });
				RemoveEditHandle(handle);
				
				break;
				
			case EditorButton.bridge:
				// Pinching in removes a segment and spreading adds one, kept within 5 to 40.
				int numSegments = handle.Composite.GetComponent<Bridge>().numSegments;
				numSegments += deltaLength > 0 ? -1 : 1;
				int clampedseg = Mathf.Clamp(numSegments, 5, 40);
				
				Vector3 brpos = handle.Composite.transform.position;
				Destroy(handle.Composite);
				AddComposite("bridge", new string[] { clampedseg.ToString(), Utils.ToParsableString(brpos)});
				RemoveEditHandle(handle);
				
				break;
				
			case EditorButton.rope:
				// Rope segments follow the same rule, kept within 8 to 40.
				int ropeSegs = handle.Composite.GetComponent<Rope>().numSegments;
				ropeSegs += deltaLength > 0 ? -1 : 1;
				int clampedRopeSegs = Mathf.Clamp(ropeSegs, 8, 40);
				
				Vector3 rpos = handle.Composite.transform.position;
				Destroy(handle.Composite);
				AddComposite("rope", new string[] { clampedRopeSegs.ToString(), Utils.ToParsableString(rpos)});
				RemoveEditHandle(handle);
				
				break;
				
			case EditorButton.swing:
				// The swing length is the seat's Y scale, changed by 1 per step and kept within 8
				// to 40.
				Transform seat = handle.Composite.transform.GetChild(0);
				float len = seat.localScale.y;
				len += deltaLength > 0 ? -1 : 1;
				int clampedLen = (int)Mathf.Clamp(len, 8, 40);
				
				Vector3 spos = handle.Composite.transform.position;
				Destroy(handle.Composite);
				AddComposite("swing", new string[] { clampedLen.ToString(), Utils.ToParsableString(spos)});
				RemoveEditHandle(handle);
				
				break;
			
			case EditorButton.zombie:
				// Any pinch on a zombie moves it to the next type, whichever way the fingers
				// moved.
				int ztype = handle.Composite.GetComponent<Zombie>().ZombieType;
				// The zombie type cycles 0..8 here, as EditHandleToString saves it.
				ztype = (ztype + 1) % 9;
				Vector3 zpos = handle.Composite.transform.position;
				Destroy(handle.Composite);
				AddComposite("zombie", new string[] { Utils.ToParsableString(zpos), ztype.ToString()});
				RemoveEditHandle(handle);
				break;
				
			// Elements with no resize rule fall through to a camera zoom.
			default:
				zoomCam = true;
				break;
			}
		}
		
		if (zoomCam)
		{
			Utils.Log("deltaLength: " + deltaLength.ToString());
			// Frame-rate scaled. Example: a delta of 1.5 at 60 frames per second lowers ZoomFactor
			// by 0.05, and a wheel notch of -1 raises it by 2 times the frame time. The result is
			// kept within 0.6 to 4.
			float curZoom = cam.ZoomFactor - (deltaLength * Time.deltaTime) * 2f;
			cam.ZoomFactor = Mathf.Clamp(curZoom, 0.6f, 4f);
		}
	}
	
	/// <summary>
	/// Removes and destroys only the handle; its element object is left to the caller.
	/// </summary>
	private void RemoveEditHandle(EditHandle eh)
	{
		editHandles.Remove(eh.gameObject);
		Destroy(eh.gameObject);
	} 
	
	private bool IsDoubleTap(Vector2? lastTouch, Vector2 currentTouch)
	{
		// Example: on a 1080-pixel-wide screen the second press must land within 54 pixels and 0.4
		// seconds of the first.
		float pixDistance = Vector2.Distance(lastTouch.Value, currentTouch);
		float timeDelta = Time.realtimeSinceStartup - lastTouchDown;
		return timeDelta < 0.4f && pixDistance < Screen.width * 0.05f;
	}
	
	private void ProcessTouchDown(Vector2 pos)
	{
		Utils.Log("ProcessTouchDown");
		touchedHandle = null;
		
		// The first handle in editHandles that reports a hit wins.
		foreach (GameObject eHandle in editHandles)
		{
			EditHandle eh = eHandle.GetComponent<EditHandle>();
			if (eh.IsTouched(pos)) { touchedHandle = eHandle.transform; break; }
		}
		
		// If we didn't hit an editHandle, we want to move cam
		if (touchedHandle == null)
		{
			Vector3 screenWrld = cam.GetComponent<Camera>().ScreenToWorldPoint(pos);
			touchedHandle = ActiveHandle;

			moveCam = true;
			touchOriginWorld = screenWrld;
			touchOriginScreen = pos;
		}
		else
		{
			canMoveSelected = true;
			deselectOnUp = false;
			
			// Pressing the already-selected handle defers the decision: the release tells a tap,
			// which deselects, from a drag, which keeps it.
			if (ActiveHandle != null && ActiveHandle == touchedHandle)
			{
				// if previously selected, determine after touch up if tapped or moved
				terrainTouch = pos;
				lastTouchPos = null;
				deselectOnUp = true;
			}
			else
			{
				lastTouchPos = null;
				ActiveHandle = touchedHandle;
			}
		}
	}
	
	private void ProcessTouchUp()
	{
		Utils.Log("ProcessTouchUp");
		canMoveSelected = false;
		if (!moveCam && ActiveHandle != null)
		{
			EditHandle eh = ActiveHandle.GetComponent<EditHandle>();
			
			// A drag is 5 or more screen pixels between the press and the last touch position.
			bool moved = terrainTouch != null
				&& lastTouchPos != null
				&& Vector2.Distance(lastTouchPos.Value, terrainTouch.Value) >= 5f;
			
			bool deselect = !moved && deselectOnUp;
			
			if (deselect)
			{
				ActiveHandle = null;
			}
			else if (IsTerrain(eh.CompositeType))
			{
				toolbar.SelectedButton = eh.CompositeType;
				selectedToolbarBtn = eh.CompositeType;
			}
		}
		else if (moveCam && lastTouchPos != null)
		{
			// The selection cleared on press is restored. If the finger barely moved, the tap adds
			// an element at the press point, which AddToLevel may append to the selected terrain.
			ActiveHandle = touchedHandle;

			// if we didn't move just add new
			bool moved = Vector2.Distance(touchOriginScreen, lastTouchPos.Value) >= 5f;
			if (!moved) { AddToLevel(touchOriginWorld); }
			
			// This also makes a later drag that starts on the selected handle move it rather than
			// pan.
			if (ActiveHandle != null) { moveCam = false; }	// don't move camera until we deselect
		}
	}
	
	private bool IsTerrain(EditorButton btn)
	{
		return btn == EditorButton.terrain || btn == EditorButton.fire || btn == EditorButton.ice;
	}
	
	private void ProcessMove(Vector2 pos)
	{
		Utils.Log("ProcessMove");
		Vector3 wrld = cam.GetComponent<Camera>().ScreenToWorldPoint(pos);
		// Keeps the camera's or the handle's own depth, since the screen-to-world point carries
		// the camera's depth.
		wrld.z = moveCam ? cam.transform.position.z : ActiveHandle.position.z;
		
		if (moveCam && lastTouchPos != null)
		{
			Vector3 prevWorldPos = cam.GetComponent<Camera>().ScreenToWorldPoint(lastTouchPos.Value);
			
			// The camera moves by the previous minus the current world point, so the scene follows
			// the finger; the background camera moves a tenth as far.
			float xDelta = prevWorldPos.x - wrld.x;
			float yDelta = prevWorldPos.y - wrld.y;
			cam.transform.position += new Vector3(xDelta, yDelta, 0f);
			backgroundCam.transform.position += new Vector3(xDelta, yDelta, 0f) * 0.1f;	// magic
		}
		else if (canMoveSelected)
		{
			// Only the handle is placed directly; MoveComposite brings its element along.
			ActiveHandle.position = wrld;
			MoveComposite();
		}
	}
	
	private void MoveComposite()
	{
		EditHandle eh = ActiveHandle.GetComponent<EditHandle>();
		
		switch (eh.CompositeType)
		{
		case EditorButton.terrain:
		case EditorButton.fire:
		case EditorButton.ice:
			// A terrain point drag rebuilds the whole terrain each frame.
			EditTerrainPoint(eh, true);
			break;
			
		case EditorButton.offsetseesaw:
		case EditorButton.offsetseesawauto:
			// Keeps the 4-unit gap that CreateOffsetSeeSaw sets between the element and its
			// handle.
			eh.Composite.transform.position = ActiveHandle.position + new Vector3(0f, 4f, 0f);
			break;
			
		default:
			eh.Composite.transform.position = ActiveHandle.position;
			break;				
		}
	}
	
	private void EditTerrainPoint(EditHandle eh, bool move)
	{
		// The handle's Id is still the point it was created on, so comparing it with each point's
		// string finds the point even after the handle has moved.
		List<Vector2> del = terrains[eh.Composite];
		
		// move or remove, remove all edit handles and recreate composite object.
		// will re-add edit handles in CreateTerrain func
		
		Vector2? oldPt = null;
		int idx = -1;
		for (int i = 0; i < del.Count; i++)
		{
			Vector2 v = del[i];
			if (Utils.ToParsableString(v) == eh.Id) 
			{ 
				// When moving, the point is replaced by the handle's current position; either way,
				// oldPt records what was matched.
				oldPt = (move) ? del[i] = eh.transform.position : del[i];
				idx = i;
			}
			// Every handle of this terrain is removed; CreateTerrain adds fresh ones whose Ids
			// match the updated points.
			RemoveEditHandle(Utils.ToParsableString(v));
		}
		// A delete drops the matched point from the list.
		if (!move) { del.RemoveAt(idx); }
		
		// remove old terrain from dictionary and scene
		terrains.Remove(eh.Composite);
		Destroy(eh.Composite);
		
		// create new object
		if (del.Count > 1)
		{
			TerrainType type = (eh.CompositeType == EditorButton.terrain) ? TerrainType.steel
				: eh.CompositeType == EditorButton.fire ? TerrainType.fire
				: TerrainType.ice;
			
			CreateTerrain(del.ToArray(), type, (move) ? oldPt : null);
		}
		else
		{
			ActiveHandle = null;
			moveCam = true;
		}
	}
	
	private void AddToTerrain(EditHandle eh, Vector2 pt)
	{
		// Same rebuild as EditTerrainPoint, except the new point is appended to the end of the
		// path.
		List<Vector2> del = terrains[eh.Composite];
		
		// remove all edit handles and recreate composite object.
		// will re-add edit handles in CreateTerrain func
		
		for (int i = 0; i < del.Count; i++)
		{
			Vector2 v = del[i];
			RemoveEditHandle(Utils.ToParsableString(v));
		}
		
		// Passing the new point as selected makes its handle the active one after the rebuild.
		Vector2? newPt = pt;
		del.Add(pt);
		
		// remove old terrain from dictionary and scene
		terrains.Remove(eh.Composite);
		Destroy(eh.Composite);
		
		// create new object
		TerrainType type = (eh.CompositeType == EditorButton.terrain) ? TerrainType.steel
				: eh.CompositeType == EditorButton.fire ? TerrainType.fire
				: TerrainType.ice;
		
		CreateTerrain(del.ToArray(), type, newPt);
	}
	
	private void RemoveEditHandle(string id)
	{
		EditHandle eh = null;
		// Matches on Id alone, so it removes the first handle at that spot, whatever element it
		// belongs to.
		foreach (GameObject g in editHandles)
		{
			EditHandle e = g.GetComponent<EditHandle>();
			if (e.Id == id) { eh = e; break;}
		}

		if (eh != null) { RemoveEditHandle(eh); }
	}
	
	private void ProcessDoubleTap(Vector2 pos)
	{
		EditHandle eh = null;
		foreach (GameObject eHandle in editHandles)
		{
			EditHandle e = eHandle.GetComponent<EditHandle>();
			if (e.IsTouched(pos)) { eh = e; break; }
		}

		if (eh != null)
		{
			// A double tap on a terrain point deletes just that point. The origin handle cannot be
			// deleted, and any other element is removed with its handle.
			if (IsTerrain(eh.CompositeType)) { EditTerrainPoint(eh, false); }
			else if (eh.CompositeType != EditorButton.origin)
			{
				editHandles.Remove(eh.gameObject);
				Destroy(eh.Composite);
				Destroy(eh.gameObject);
			}
		}
		// Selection and pan mode are reset whether or not a handle was hit.
		ActiveHandle = null;
		moveCam = true;
	}
	
	private void AddToLevel(Vector2 pt)
	{
		// Each case builds the same fields a saved line would carry, with defaults: box size 0.5
		// (scale 1), bridge 15 segments, rope 30 segments, swing length 30, pipe size 1.
		// Background and sign place nothing.
		switch (selectedToolbarBtn)
		{
		case EditorButton.background:
			break;
			
		case EditorButton.box:
			AddComposite("box", new string[] {  "0.5", "ignored", Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.bridge:
			AddComposite("bridge", new string[] { "15", Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.rope:
			AddComposite("rope", new string[] { "30", Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.swing:
			AddComposite("swing", new string[] { "30", Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.elevator:
			AddComposite("elevator", new string[] { Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.fire:
			// With no terrain point selected, a tap starts a new two-point segment running 4 units
			// to the right; with one selected, the tap appends to that terrain.
			if (ActiveHandle == null || !IsTerrain(ActiveHandle.GetComponent<EditHandle>().CompositeType))
			{
				Vector2 pt2 = new Vector2(pt.x + 4f, pt.y);
				AddComposite("terrainFire", new string[] { Utils.ToParsableString(pt), Utils.ToParsableString(pt2), string.Empty });
			}
			else
			{
				AddToTerrain(ActiveHandle.gameObject.GetComponent<EditHandle>(), pt);
			}
			
			break;
			
		case EditorButton.gascan:
			AddComposite("gascan", new string[] { Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.ice:
			if (ActiveHandle == null || !IsTerrain(ActiveHandle.GetComponent<EditHandle>().CompositeType))
			{
				Vector2 pt2 = new Vector2(pt.x + 4f, pt.y);
				AddComposite("terrainIce", new string[] { Utils.ToParsableString(pt), Utils.ToParsableString(pt2), string.Empty });
			}
			else
			{
				AddToTerrain(ActiveHandle.gameObject.GetComponent<EditHandle>(), pt);
			}
			break;
			
		case EditorButton.mine:
			AddComposite("mine", new string[] { Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.pipe:
			AddComposite("pipe", new string[] { "1", "ignored", Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.seesaw:
			AddComposite("seesaw", new string[] { Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.windmill:
			AddComposite("windmill", new string[] { Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.offsetseesaw:
			AddComposite("offsetseesaw", new string[] { Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.offsetseesawauto:
			AddComposite("offsetseesawauto", new string[] { Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.coastercar:
			AddComposite("coastercar", new string[] { Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.rocket:
			AddComposite("rocket", new string[] { Utils.ToParsableString(pt) });
			break;
			
		case EditorButton.sign:
			break;
			
		case EditorButton.terrain:
			if (ActiveHandle == null || !IsTerrain(ActiveHandle.GetComponent<EditHandle>().CompositeType))
			{
				Vector2 pt2 = new Vector2(pt.x + 4f, pt.y);
				AddComposite("terrain", new string[] { Utils.ToParsableString(pt), Utils.ToParsableString(pt2), string.Empty });
			}
			else
			{
				AddToTerrain(ActiveHandle.gameObject.GetComponent<EditHandle>(), pt);
			}
			break;
			
		case EditorButton.zombie:
			AddComposite("zombie", new string[] { Utils.ToParsableString(pt) });
			break;
		}
	}
	
	/// <summary>
	/// Dispatches on the element name written before the colon in a track line. Each case parses
	/// its fields with the same layout EditHandleToString writes, creates the object and gives it a
	/// handle, which auto-selects. Unknown names only log an error.
	/// </summary>
	private void AddComposite(string elementType, string[] data)
	{
		switch (elementType)
		{
		case "terrain":
			CreateTerrain(data, TerrainType.steel);
			break;
			
		case "terrainFire":
			CreateTerrain(data, TerrainType.fire);
			break;
			
		case "terrainIce":
			CreateTerrain(data, TerrainType.ice);
			break;
			
		case "bridge":
			// Bridge fields: segment count, then position.
			int segments = int.Parse(data[0], Utils.EN_US);
			Vector2 pt = Utils.ToVector2(data[1]);
			GameObject bridge = (GameObject)Instantiate(bridgePrefab, new Vector3(pt.x, pt.y, 0f), Quaternion.identity);
			Bridge brgScript = bridge.GetComponent<Bridge>();
			brgScript.numSegments = segments;
			brgScript.isEditor = true;
			AddEditHandle(bridge, pt, EditorButton.bridge);
			break;
			
		case "rope":
			int ropeSegs = int.Parse(data[0], Utils.EN_US);
			Vector2 pt2 = Utils.ToVector2(data[1]);
			GameObject rope = (GameObject)Instantiate(ropePrefab, new Vector3(pt2.x, pt2.y, 0f), Quaternion.identity);
			Rope ropeScript = rope.GetComponent<Rope>();
			ropeScript.numSegments = ropeSegs;
			ropeScript.isEditor = true;
			AddEditHandle(rope, pt2, EditorButton.rope);
			break;
			
		case "swing":
			// Swing fields: length, then position. The length becomes the seat's Y scale, and the
			// very high angular drag keeps the seat from swinging in the editor.
			int vineLen = int.Parse(data[0], Utils.EN_US);
			Vector2 pt3 = Utils.ToVector2(data[1]);
			GameObject vine = (GameObject)Instantiate(swingPrefab, new Vector3(pt3.x, pt3.y, 0f), Quaternion.identity);
			Transform seat = vine.transform.GetChild(0);
			seat.localScale = new Vector3(1f, vineLen, 1f);
			seat.GetComponent<Rigidbody2D>().angularDrag = 100000f;
			AddEditHandle(vine, pt3, EditorButton.swing);
			break;
			
		case "seesaw":
			CreateSeeSaw(data, false);
			break;
			
		case "windmill":
			CreateSeeSaw(data, true);
			break;
			
		case "offsetseesaw":
			CreateOffsetSeeSaw(data, false);
			break;
			
		case "offsetseesawauto":
			CreateOffsetSeeSaw(data, true);
			break;
			
		case "coastercar":
			Vector2 cPt = Utils.ToVector2(data[0]);
			GameObject car = (GameObject)Instantiate(coasterCarPrefab, new Vector3(cPt.x, cPt.y, 0f), Quaternion.identity);
			car.GetComponent<Rigidbody2D>().isKinematic = true;
			AddEditHandle(car, cPt, EditorButton.coastercar);
			break;
			
		case "rocket":
			Vector2 rPt = Utils.ToVector2(data[0]);
			GameObject rocket = (GameObject)Instantiate(rocketPrefab, new Vector3(rPt.x, rPt.y, 0f), Quaternion.identity);
			rocket.GetComponent<Rigidbody2D>().isKinematic = true;
			AddEditHandle(rocket, rPt, EditorButton.rocket);
			break;
			
		case "elevator":
			Vector2 ePt = Utils.ToVector2(data[0]);
			GameObject elevator = (GameObject)Instantiate(elevatorPrefab, new Vector3(ePt.x, ePt.y, 0f), Quaternion.identity);
			AddEditHandle(elevator, ePt, EditorButton.elevator);
			break;
			
		case "box":
			// Box fields: size, an ignored field, position. Scale is size / 0.5, and mass is
			// multiplied by the same factor.
			float bsize = float.Parse(data[0], Utils.EN_US);
			Vector2 bpt = Utils.ToVector2(data[2]);
			GameObject box = (GameObject)Instantiate(boxPrefab, new Vector3(bpt.x, bpt.y, 0f), Quaternion.identity);
			float bs = bsize / 0.5f;
			box.transform.localScale = new Vector3(bs, bs, bs);
			box.GetComponent<Rigidbody2D>().mass *= bs;
			AddEditHandle(box, bpt, EditorButton.box);
			break;
			
		case "pipe":
			float pSize = float.Parse(data[0], Utils.EN_US);
			Vector2 ppt = Utils.ToVector2(data[2]);
			// Pipe fields use the same layout; scale is size / 2.375, so size 1 gives about 0.42.
			float ps = pSize / 2.375f;	// default orig is 2.375f
			GameObject pipe = (GameObject)Instantiate(pipePrefab, new Vector3(ppt.x, ppt.y, 0f), Quaternion.identity);
			pipe.transform.localScale = new Vector3(ps, ps, ps);
			pipe.GetComponent<Rigidbody2D>().mass *= ps;
			AddEditHandle(pipe, ppt, EditorButton.pipe);
			break;
			
		case "mine":
			Vector2 mPt = Utils.ToVector2(data[0]);
			GameObject mine = (GameObject)Instantiate(minePrefab, new Vector3(mPt.x, mPt.y, 0f), Quaternion.identity);
			AddEditHandle(mine, mPt, EditorButton.mine);
			break;
			
		case "zombie":
			Vector2 zPt = Utils.ToVector2(data[0]);
			GameObject zom = (GameObject)Instantiate(zombiePrefab, new Vector3(zPt.x, zPt.y, 0f), Quaternion.identity);
			Zombie z = zom.GetComponent<Zombie>();
			int ztype;
			// The type field is optional; when it is missing or not an integer, type 0 is used.
			if (data.Length == 1 || !int.TryParse(data[1], out ztype)) { ztype = 0; }
			z.ZombieType = ztype;
			z.MakeKinematicForEditor();
			// Every zombie added, including rebuilds for a pinch, raises the static count.
			Scorer.zombieCount++;
			AddEditHandle(zom, zPt, EditorButton.zombie);
			break;
			
		case "sign":
			Vector2 signPt = Utils.ToVector2(data[0]);
			GameObject sign = (GameObject)Instantiate(signPrefab, new Vector3(signPt.x, signPt.y, 0f), Quaternion.identity);
			tk2dTextMesh txtMesh = sign.GetComponent<tk2dTextMesh>();
			
			tk2dSlicedSprite sprite = txtMesh.transform.GetChild(0).GetComponent<tk2dSlicedSprite>();
			
			// Sign fields: position, text, then an optional flag. When the flag is present it must
			// parse as a bool, or bool.Parse throws.
			bool isGraffitied = data.Length >= 3
				&& bool.Parse(data[2]);
			
			if (isGraffitied)
			{
				txtMesh.font = (Resources.Load("Fonts/Graffitidata") as GameObject).GetComponent<tk2dFontData>();
				txtMesh.wordWrapWidth = 2600;
				sprite.SetSprite("zombieSignBackground");
				sprite.color = Color.white;
			}
			
			// The text bounds are measured before the text is set, and the background sprite is
			// stretched to 90% of that height.
			Vector3 size
				= txtMesh.GetEstimatedMeshBoundsForString(data[1]).size;
			txtMesh.text = (isGraffitied) ? data[1].ToUpper() : data[1];
			
			sprite.transform.localScale = new Vector3(1f, size.y * 0.9f, 1f);
			AddEditHandle(sign, signPt, EditorButton.sign);
			break;
			
		case "gascan":
			Vector2 gPt = Utils.ToVector2(data[0]);
			GameObject gascan = (GameObject)Instantiate(gascanPrefab, new Vector3(gPt.x, gPt.y, 0f), Quaternion.identity);
			AddEditHandle(gascan, gPt, EditorButton.gascan);
			break;
			
		default:
			Debug.LogError("Unrecognized track element");
			break;
		}
	}
	
	private void WriteToFile(string nextScene, string levelName)
	{
		Utils.Log("Saving...");
		// The asset is rebuilt on every save, so the path uses the current name and the custom
		// track extension.
		EditLevelAsset = new TrackAsset(
			string.Format("{0}/{1}.{2}", Settings.Instance.CustomTracksSaveDir, levelName, TrackManager.CustomTrackExt)
			, levelName);
		
		using (StreamWriter w = new StreamWriter(EditLevelAsset.Path))
		{
			int bgIdx = 0;
			string version = "1.0";
			// Preamble fields: name | background index (always 0 here) | UTC time in en-US format
			// | origin position | version. LoadTrack reads fields 1 and 3, and field 5 when
			// present.
			string preamble = string.Format("{0}|{1}|{2}|{3}|{4}",
				levelName,
				bgIdx,
				DateTime.UtcNow.ToString(Utils.EN_US),
				Utils.ToParsableString(origin.transform.position),
				version);
			w.WriteLine(preamble);
			
			foreach (GameObject key in terrains.Keys)
			{
				// The kind comes back from the tag that CreateTerrain set from the TerrainType
				// name.
				EditorButton type = (key.tag == "fire") ? EditorButton.fire
					: (key.tag == "ice") ? EditorButton.ice
					: EditorButton.terrain;
				w.WriteLine(TerrainToString(terrains[key], type));
			}
			
			foreach (GameObject obj in editHandles)
			{
				// Write rather than WriteLine, because each handle string already ends with a
				// newline; terrain points and the origin return empty strings, so they are not
				// written twice.
				w.Write(EditHandleToString(obj));
			}
		}
		Utils.Log("Finished save.");
		Scorer s = GameObject.FindGameObjectWithTag("scorer").GetComponent<Scorer>();
		// Shows a "Track Saved" popup at the centre of the screen.
		s.AddScore("Track Saved", 0, ScoreType.trick, cam.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 0f)), Vector2.zero);
		
		TrackManager.ReloadCustomTracks();
		Level.CurrentLevel = EditLevelAsset;
		// A pending share uploads the text just written and clears the flag.
		if (shareOnSave) { shareOnSave = false; KiiManager.Instance.UploadTrack(EditLevelAsset.DisplayName, EditLevelAsset.DataAsString()); }
		
		// An empty scene name keeps the editor open.
		if (nextScene.Length > 0) { Application.LoadLevel(nextScene); }
	}
	
	private void SaveLevel(string nextScene)
	{
		// The custom track folder is created if it does not exist.
		if (!Directory.Exists(Settings.Instance.CustomTracksSaveDir))
		{ Directory.CreateDirectory(Settings.Instance.CustomTracksSaveDir); }
		
		string path = EditLevelAsset.IsCustom ? EditLevelAsset.Path :
			string.Format("{0}/{1}.{2}", Settings.Instance.CustomTracksSaveDir, EditLevelAsset.DisplayName, TrackManager.CustomTrackExt);
		
		string trackName = EditLevelAsset.DisplayName;
		
		continueWithSave = true;
		// An unnamed track only opens the dialog here; the write happens from OnGUI's Save, which
		// uses the remembered scene.
		if (!userNamed)
		{
			TouchScreenKeyboard.hideInput = true;
			_nextScene = nextScene;
			showFileField = true;
			fileName = trackName;
		}
		else
		{
			WriteToFile(nextScene, trackName);
		}
	}
	
	private string LevelNameFromPath(string path)
	{
		// Splits on backslashes if any are present, otherwise on slashes, then cuts at ".txt".
		// Example: "tracks/foo.txt" gives "foo". A name without ".txt" makes Substring throw.
		string[] split = (path.Contains("\\")) ? path.Split('\\') : path.Split('/');
		string lvlName = split[split.Length-1];
		int ext = lvlName.IndexOf(".txt");
		
		return lvlName.Substring(0, ext);
	}

	/// <summary>
	/// Returns one newline-terminated track line per handle, starting with the enum name, which
	/// AddComposite accepts as the element name. Positions come from the handle, not the element,
	/// so an offset seesaw saves the point CreateOffsetSeeSaw expects.
	/// </summary>
	private string EditHandleToString(GameObject editHandle)
	{
		EditHandle eh = editHandle.GetComponent<EditHandle>();
		
		if (IsTerrain(eh.CompositeType)) { return string.Empty; }
		
		switch (eh.CompositeType)
		{
		case EditorButton.origin:
			return string.Empty;
			
		case EditorButton.bridge:
			Bridge b = eh.Composite.GetComponent<Bridge>();
			return string.Format("{0}:{1}|{2}\n", eh.CompositeType.ToString(), b.numSegments, Utils.ToParsableString(eh.transform.position));
			
		case EditorButton.rope:
			Rope r = eh.Composite.GetComponent<Rope>();
			return string.Format("{0}:{1}|{2}\n", eh.CompositeType.ToString(), r.numSegments, Utils.ToParsableString(eh.transform.position));
			
		case EditorButton.swing:
			Transform seat = eh.Composite.transform.GetChild(0);
			return string.Format("{0}:{1}|{2}\n", eh.CompositeType.ToString(), seat.localScale.y, Utils.ToParsableString(eh.transform.position));
			
		case EditorButton.box:
			// The inverse of AddComposite's scaling: size is scale × 0.5 for a box and scale ×
			// 2.375 for a pipe.
			return string.Format(Utils.EN_US, "{0}:{1}|ignored|{2}\n", eh.CompositeType.ToString(), eh.Composite.transform.localScale.x * 0.5f, Utils.ToParsableString(eh.transform.position));
			
		case EditorButton.pipe:
			return string.Format(Utils.EN_US, "{0}:{1}|ignored|{2}\n",
				eh.CompositeType.ToString(),
				eh.Composite.transform.localScale.x * 2.375f,
				Utils.ToParsableString(eh.transform.position));
			
		case EditorButton.zombie:
			Zombie z = eh.Composite.GetComponent<Zombie>();
			return string.Format("{0}:{1}|{2}\n", eh.CompositeType.ToString(), Utils.ToParsableString(eh.transform.position), z.ZombieType % 9);
			
		case EditorButton.sign:
			tk2dTextMesh t = eh.Composite.GetComponent<tk2dTextMesh>();
			// The flag is true when the sign uses the graffiti font, which is how AddComposite
			// marks a poster sign.
			bool poster = t.font == (Resources.Load("Fonts/Graffitidata") as GameObject).GetComponent<tk2dFontData>();
			return string.Format("{0}:{1}|{2}|{3}\n", eh.CompositeType.ToString(), Utils.ToParsableString(eh.transform.position), t.text, poster);
			
		default:
			return string.Format("{0}:{1}\n", eh.CompositeType.ToString(), Utils.ToParsableString(eh.transform.position));
		}
	}
	
	private string TerrainToString(List<Vector2> terrain, EditorButton type)
	{
		// Each point is followed by '|', leaving an empty last field that CreateTerrain skips.
		// Example: points -10,0 and 10,0 give "terrain:-10,0|10,0|".
		string str = (type == EditorButton.terrain) ? "terrain:" :
			(type == EditorButton.fire) ? "terrainFire:" : "terrainIce:";
		
		foreach (Vector2 v in terrain)
		{
			str += Utils.ToParsableString(v) + "|";
		}
		return str;
	}
	
	private void LoadTrack(string[] trackData)
	{
		string[] preamble = trackData[0].Split('|');
		// The target time is optional and read only when the preamble has a sixth field.
		if (preamble.Length >= 6) { Scorer.targetTime = float.Parse(preamble[5], Utils.EN_US); }
		
		Vector2 originPos = Utils.ToVector2(preamble[3]);
		origin = ((GameObject)Instantiate(originPrefab, new Vector3(originPos.x, originPos.y, 0f), Quaternion.identity)).GetComponent<Origin>();
		origin.isEditing = true;
		// The origin is saved in the preamble rather than as its own line, yet still gets a handle
		// so it can be dragged.
		AddEditHandle(origin.gameObject, origin.transform.position, EditorButton.origin);
		
		int bgIdx = int.Parse(preamble[1]) + 1; // bgIdx 0 is foreback0/backback0
		SetupBackground(bgIdx);
		
		// Lines after the preamble: blank ones are skipped, and every other line must contain a
		// colon, which separates the element name from its '|'-separated fields.
		for (int i = 1; i < trackData.Length; i++)
		{
			string ln = trackData[i].Trim();
			if (ln.Length == 0) { continue; }
			
			int colon = ln.IndexOf(':');
			string elementType = ln.Substring(0, colon);
			string segment = ln.Substring(colon+1);
			string[] data = segment.Split('|');
				 
			AddComposite(elementType, data);
		}
	}
	
	private void SetupBackground(int bgIdx)
	{
		// Worlds numbered beyond space use the city art.
		int currentWorld = (TrackManager.currentWorld > (int)World.space) ? (int)World.city : TrackManager.currentWorld;
		
		string wPrefix = string.Empty;
		if (currentWorld == (int)World.park) { wPrefix = "park"; }
		else if (currentWorld == (int)World.space) { wPrefix = "space"; }
		else { wPrefix = "city"; }
		
		// Selects an 8-entry block of the sequence tables. Example: index 1 starts at entry 8, and
		// index 7 wraps to entry 0. Child i of a layer uses entry start + i.
		bgIdx = (bgIdx % 7) * 8;
		
		Transform backChild = backgroundParent.GetChild(0);
		for (int i = 0; i < backChild.childCount; i++)
		{
			tk2dSprite sprite = backChild.GetChild(i).GetComponent<tk2dSprite>();
			
			string spriteName = string.Format("{0}ForeBack{1}", wPrefix, Mathf.Abs(Level.backgroundSeq[bgIdx+i]));
			// A negative entry uses the same sprite number mirrored horizontally.
			bool flip = Level.backgroundSeq[bgIdx+i] < 0;
			
			sprite.SetSprite(backgroundSpriteCollections[currentWorld], spriteName);
			if (flip) { sprite.scale = new Vector3(-sprite.scale.x, sprite.scale.y, sprite.scale.z); }
			
			if (currentWorld == (int)World.space) { sprite.color = Color.black; }
		}
		
		backChild = backgroundParent.GetChild(1);
		for (int i = 0; i < backChild.childCount; i++)
		{
			tk2dSprite sprite = backChild.GetChild(i).GetComponent<tk2dSprite>();
			
			string spriteName = string.Format("{0}ForeBack{1}", wPrefix, Mathf.Abs(Level.foregroundSeq[bgIdx+i]));
			bool flip = Level.foregroundSeq[bgIdx+i] < 0;
			sprite.SetSprite(backgroundSpriteCollections[currentWorld], spriteName);
			
			if (flip) { sprite.scale = new Vector3(-sprite.scale.x, sprite.scale.y, sprite.scale.z); }
		}
		timeOfDaySprite.SetSprite(backgroundSpriteCollections[currentWorld], "timeOfDay");
	}
	
	private void CreateSeeSaw(string[] data, bool useMotor)
	{
		Vector2 pt = Utils.ToVector2(data[0]);
		GameObject seeSaw = (GameObject)Instantiate(seeSawPrefab, new Vector3(pt.x, pt.y, 0f), Quaternion.identity);
		// The hinge is disabled and the body made kinematic, so the seesaw holds still in the
		// editor.
		HingeJoint2D hinge = seeSaw.GetComponent<HingeJoint2D>();
		hinge.enabled = false;
		seeSaw.GetComponent<Rigidbody2D>().isKinematic = true;
		
		if (TrackManager.currentWorld == (int)World.park)
		{
			seeSaw.GetComponent<tk2dSprite>().SetSprite("seesawPark");
		}
		else
		{
			// Outside the park world, the first two children are hidden and their collisions
			// turned off.
			seeSaw.GetComponent<tk2dSprite>().SetSprite("seesaw");
			Transform child = seeSaw.transform.GetChild(0);
			child.GetComponent<Renderer>().enabled = false;
			child.GetComponent<Collider2D>().enabled = false;
			
			child = seeSaw.transform.GetChild(1);
			child.GetComponent<Renderer>().enabled = false;
			child.GetComponent<Collider2D>().enabled = false;
		}
		
		// A windmill is this same seesaw object and differs only in its handle type, which sets
		// the name it is saved under.
		AddEditHandle(seeSaw, pt, (useMotor) ? EditorButton.windmill : EditorButton.seesaw);
	}
	
	private void CreateOffsetSeeSaw(string[] data, bool useMotor)
	{
		Vector2 pt = Utils.ToVector2(data[0]);
		// The visual is placed 4 units above the stored point, while the handle stays on the
		// stored point itself. MoveComposite keeps that offset.
		GameObject offsetSeeSaw = (GameObject)Instantiate(offsetSeeSawPrefab, new Vector3(pt.x, pt.y + 4, 0f), Quaternion.identity);
		HingeJoint2D hinge = offsetSeeSaw.GetComponent<HingeJoint2D>();
		// As with the plain seesaw, the hinge is off and the body kinematic while editing.
		hinge.enabled = false;
		offsetSeeSaw.GetComponent<Rigidbody2D>().isKinematic = true;
		
		AddEditHandle(offsetSeeSaw, pt, (useMotor) ? EditorButton.offsetseesawauto : EditorButton.offsetseesaw);
	}
	
	private void CreateTerrain(string[] data, TerrainType type)
	{
		// The last field is dropped because a saved terrain line ends with '|'. An empty field in
		// between logs an error and leaves that point at 0,0.
		Vector2[] terrain = new Vector2[data.Length-1];
		
		for (int i = 0; i < data.Length-1; i++)
		{
			if (data[i].Length > 0)
			{
				Vector2 pt = Utils.ToVector2(data[i]);
				terrain[i] = pt;
			}
			else { Debug.LogError("Invalid terrain data"); }
		}
		CreateTerrain(terrain, type, null);
	}
	
	/// <summary>
	/// Builds the mesh and collider from GenerateTerrainData, registers a copy of the points in
	/// `terrains`, then adds one handle per point. With no selected point every handle
	/// auto-selects, so the last point ends up selected; otherwise only the handle matching the
	/// given point is selected.
	/// </summary>
	private void CreateTerrain(Vector2[] terrain, TerrainType type, Vector2? selected)
	{
		Vector3[] vertices;
		Vector4[] coords;
		Vector2[] collVerts;
		int[] tris;
		GenerateTerrainData(terrain, out vertices, out coords, out tris, out collVerts);
		
		GameObject terrainObject = (GameObject)Instantiate(terrainPrefab);
		terrainObject.transform.parent = transform;
		
		Mesh mesh = new Mesh();
		MeshFilter meshFilter = terrainObject.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = terrainObject.AddComponent<MeshRenderer>();
		// Ice gets the ice material; steel and fire both use the steel material.
		meshRenderer.material = (type == TerrainType.ice) ? iceMaterial : steelMaterial;
		meshFilter.mesh = mesh;
		
		mesh.vertices = vertices;
		mesh.triangles = tris;
		
		Vector2[] offsetVectors = new Vector2[coords.Length];
		Vector2[] tiling = new Vector2[coords.Length];
		// Each Vector4 carries two UV sets: x and y become uv, z and w become uv2.
		for (int i = 0; i < coords.Length; i++)
		{
			offsetVectors[i] = new Vector2(coords[i].x, coords[i].y);
			tiling[i] = new Vector2(coords[i].z, coords[i].w);
		}
		mesh.uv = offsetVectors;
		mesh.uv2 = tiling;
		
		PolygonCollider2D poly = terrainObject.AddComponent<PolygonCollider2D>();
		poly.points = collVerts;
		// The tag is the TerrainType name, which WriteToFile reads back to choose the line prefix.
		poly.gameObject.tag = type.ToString();
		poly.gameObject.layer = Utils.GROUND;
		
		if (type == TerrainType.ice) { poly.sharedMaterial = icePhysicsMaterial; }
		
		// Fire and ice draw in the Foreground layer and get emitters along each segment; fire
		// emitters use the Character sorting layer.
		if (type != TerrainType.steel)
		{
			meshRenderer.sortingLayerName = "Foreground";
			for (int i = 0; i < terrain.Length-1; i++)
			{
				Vector2 pt1 = terrain[i];
				Vector2 pt2 = terrain[i+1];
				AddParticleEmitters(pt1, pt2,
					(type == TerrainType.fire) ? fireEmitterPrefab : iceEmitterPrefab,
					terrainObject.transform,
					(type == TerrainType.fire) ? "Character" : "Foreground");
			}
		}
		
		terrains.Add(terrainObject, new List<Vector2>(terrain));
		
		foreach (Vector2 v in terrain)
		{
			EditorButton eType = (type == TerrainType.steel) ? EditorButton.terrain
				: (type == TerrainType.fire) ? EditorButton.fire
				: EditorButton.ice;
			
			EditHandle eh = AddEditHandle(terrainObject, v, eType, !selected.HasValue);
			if (selected.HasValue && Utils.ToParsableString(selected.Value) == eh.Id)
			{
				ActiveHandle = eh.transform;
			}
		}
	}
	
	private EditHandle AddEditHandle(GameObject composite, Vector2 v, EditorButton type)
	{
		return AddEditHandle(composite, v, type, true);
	}
	
	private EditHandle AddEditHandle(GameObject composite, Vector2 v, EditorButton type, bool autoSelect)
	{
		EditHandle eh = ((GameObject)Instantiate(editHandlePrefab, v, Quaternion.identity)).GetComponent<EditHandle>();
		// The Id is the spawn position and is never updated when the handle moves;
		// EditTerrainPoint relies on that to find the original point.
		eh.Id = Utils.ToParsableString(v);
		eh.levelEditor = this;
		eh.CompositeType = type;
		eh.Composite = composite;
		
		editHandles.Add(eh.gameObject);
		
		// Any element with a rigidbody is made kinematic, so physics stays still while editing.
		if (composite.GetComponent<Rigidbody2D>() != null) { composite.GetComponent<Rigidbody2D>().isKinematic = true; }
		
		if (autoSelect) { ActiveHandle = eh.transform; }
		
		return eh;		
	}
	
	private void AddParticleEmitters(Vector2 pt1, Vector2 pt2, GameObject emitterPrefab, Transform parent, string sortingLayer)
	{
		// One emitter per whole unit of length, spaced evenly from pt1 and stopping short of pt2.
		// Example: a 4.7-unit segment gets 4 emitters, at 0, 0.25, 0.5 and 0.75 of the way; a
		// segment shorter than 1 unit gets none.
		int nbr = (int)Vector2.Distance(pt1, pt2);
		Vector2 dx = pt2 - pt1;
		
		for (int i = 0; i < nbr; i++)
		{
			GameObject go = (GameObject)Instantiate(emitterPrefab);
			go.transform.parent = parent;
			go.GetComponent<Renderer>().sortingLayerName = sortingLayer;
			go.GetComponent<Renderer>().sortingOrder = 5;
			
			Vector2 pt = pt1 + (dx * ((float)i / nbr));
			go.transform.position = pt;
		}
	}
	
	/// <summary>
	/// Each segment becomes two triangles with six unshared vertices: the two path points plus
	/// their offset points 1.5 units away. With fewer than 2 points, every output stays null.
	/// </summary>
	private void GenerateTerrainData(Vector2[] terrain, out Vector3[] meshVerts, out Vector4[] trailTextureCoords, out int[] triangles, out Vector2[] physicsVerts)
	{
		meshVerts = null;
		trailTextureCoords = null;
		triangles = null;
		physicsVerts = null;
		
		if (terrain.Length >= 2)
		{
			int numSegs = terrain.Length - 1;

			physicsVerts = new Vector2[terrain.Length * 2];
			meshVerts = new Vector3[numSegs * 6];
			trailTextureCoords = new Vector4[numSegs * 6];
			
			float offsetDist = 0;
			
			float thickness = 1.5f;
			int vir = 0, tci = 0, phi = 0;
			for (int i = 0; i < numSegs; i++)
			{
				// The first and last segments pass Vector2.zero for the missing neighbour, which
				// GetOffsetPoint treats as an open end.
				Vector2 p1 = (i == 0) ? Vector2.zero : terrain[i-1];
				Vector2 p2 = terrain[i];
				Vector2 p3 = terrain[i+1];
				Vector2 p4 = (i == terrain.Length-2) ? Vector2.zero : terrain[i+2];
				
				Vector2 pt1 = p2;
				Vector2 pt2 = GetOffsetPoint(p1, p2, p3, thickness);
				Vector2 pt3 = p3;
				Vector2 pt4 = GetOffsetPoint(p2, p3, p4, thickness);
				
				// u runs along the cumulative path length, so the texture continues across
				// segments; v is 0 on the path edge and 1 on the offset edge, and the w value
				// holds a segment length.
				float uDist = Vector2.Distance(pt1, pt3) + offsetDist;
				float tCoord = Vector2.Distance(pt2, pt4);
				float xDist = Vector2.Distance(pt1, pt3);
			
				// tri1
				meshVerts[vir++] = new Vector3(pt1.x, pt1.y, 0);
				meshVerts[vir++] = new Vector3(pt3.x, pt3.y, 0);
				meshVerts[vir++] = new Vector3(pt2.x, pt2.y, 0);
		
				trailTextureCoords[tci++] = new Vector4(offsetDist, 0, 0, xDist);	// UV1 (x,y) and UV2 (z, w)
				trailTextureCoords[tci++] = new Vector4(uDist, 0, 0, xDist);	// UV1 (x,y) and UV2 (z, w)
				trailTextureCoords[tci++] = new Vector4(offsetDist, 1, 0, tCoord);	// UV1 (x,y) and UV2 (z, w)
				
				// tri2
				meshVerts[vir++] = new Vector3(pt2.x, pt2.y, 0);
				meshVerts[vir++] = new Vector3(pt3.x, pt3.y, 0);
				meshVerts[vir++] = new Vector3(pt4.x, pt4.y, 0);
				
				// The collider outline starts at the first offset point and adds each segment's
				// far offset point, then the path points are added in reverse. Example: 3 points
				// give offset0, offset1, offset2, p2, p1, p0, which fills the 2 × 3 slots.
				if (phi == 0) { physicsVerts[phi++] = new Vector2(pt2.x, pt2.y); }
				physicsVerts[phi++] = new Vector2(pt4.x, pt4.y);
				
				trailTextureCoords[tci++] = new Vector4(offsetDist, 1, 0, tCoord);	// UV1 (x,y) and UV2 (z, w)
				trailTextureCoords[tci++] = new Vector4(uDist, 0, 0, xDist);	// UV1 (x,y) and UV2 (z, w)
				trailTextureCoords[tci++] = new Vector4(uDist, 1, 0, tCoord);	// UV1 (x,y) and UV2 (z, w)
				
				offsetDist = uDist;
			}
			
			// for bottom offsetted points
			for (int i = terrain.Length-1; i >= 0; i--)
			{
				physicsVerts[phi++] = terrain[i];
			}
			
			// set triangles
			triangles = new int[meshVerts.Length];
			
			// Vertices are never shared, so the indices simply count up.
			for (int i = 0; i < triangles.Length; i+=3)
			{
				triangles[i] = i;
				triangles[i+1] = i+1;
				triangles[i+2] = i+2;
			}
		}
	}
	
	/// <summary>
	/// At an open end, the point moves `thickness` along the segment's perpendicular. At an inner
	/// point, a line through p2 along the averaged perpendicular meets the incoming segment shifted
	/// by `thickness`, giving a mitred corner.
	/// </summary>
	private Vector2 GetOffsetPoint(Vector2 p1, Vector2 p2, Vector2 p3, float thickness)
	{
		Vector2 offPt = Vector2.zero;
		Vector2 perpVec = Vector2.zero;
		
		if (p1 == Vector2.zero)
		{
			perpVec = PerpendicularVector(p3 - p2);
			offPt = p2 + (perpVec * thickness);
		}
		else if (p3 == Vector2.zero)
		{
			perpVec = PerpendicularVector(p2 - p1);
			offPt = p2 + (perpVec * thickness);
		}
		else
		{
			// Example: p1 (2,0), p2 (6,0), p3 (6,4) give perpendiculars (0,-1) and (1,0), averaged
			// to (0.5,-0.5). The line through (6,0) meets y = -1.5 at (7.5,-1.5).
			Vector2 pv1 = PerpendicularVector(p2 - p1);
			Vector2 pv2 = PerpendicularVector(p3 - p2);
			perpVec = (pv1 + pv2) / 2;
			
			PointLine l1 = new PointLine(p2, p2 + perpVec);
			PointLine l2 = new PointLine(p1 + (pv1 * thickness), p2 + (pv1 * thickness));
			offPt = StandardLine.Intersection(new StandardLine(l1), new StandardLine(l2));
		}
		
		return offPt;
	}
	
	/// <summary>
	/// Rotates a quarter turn clockwise, then normalizes. Example: (3,4) becomes (4,-3), then
	/// (0.8,-0.6). A left-to-right segment therefore gets its thickness below it.
	/// </summary>
	public static Vector2 PerpendicularVector(Vector2 v)
    {
        Vector2 pv = new Vector2(v.y, -v.x);
        pv.Normalize();
        return pv;
    }
}
