/*
 * Builds a playable level from a track held as text lines. Start reads the header line to place
 * the frame, rider, origin marker and camera at the origin. LoadTrack then sets scoring values,
 * tiles the background and creates one object per element line according to the key before its
 * colon. Terrain lines go through CreateTerrain, which uses GenerateTerrainData and GetOffsetPoint
 * to build a strip mesh and a polygon collider, then adds fire sounds or particle emitters
 * depending on the terrain type. Fire sounds are kept in a list that Update stops or restarts to
 * follow the mute setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Level : MonoBehaviour
{
	/// <summary>
	/// Static, so the chosen track outlives a scene load; Start falls back to defaultTrack only
	/// while this is still null.
	/// </summary>
	public static TrackAsset CurrentLevel = null;

	/// <summary>
	/// Filled by AddFireSound. Update checks only the first entry's playing state and then stops or
	/// plays all of them together.
	/// </summary>
	private List<GameObject> levelSounds = new List<GameObject>();

	public GameObject seeSawPrefab;
	public GameObject offsetSeeSawPrefab;
	public GameObject coasterCarPrefab;
	public GameObject rocketPrefab;
	public GameObject boxPrefab;
	public GameObject elevatorPrefab;
	public GameObject zombiePrefab;
	public GameObject bridgePrefab;
	public GameObject pipePrefab;
	public GameObject ropePrefab;
	public GameObject minePrefab;
	public GameObject signPrefab;
	public GameObject gascanPrefab;
	public GameObject originPrefab;
	public GameObject fireEmitterPrefab;
	public GameObject iceEmitterPrefab;
	public GameObject terrainPrefab;
	public GameObject shaftSwingPrefab;
	public GameObject fireSoundPrefab;
	public Material[] steelMaterials;
	public Material glassMaterial;
	public TextAsset defaultTrack;
	public SimpleCam mainCameraScript;
	public tk2dTiledSprite timeOfDaySprite;
	public Transform backgroundParent;
	public tk2dSpriteCollectionData[] backgroundSpriteCollections;


	//various background data taken from parallax background
	static public readonly int[] backgroundSeq=
	{
		1,  2, -3,  4,  3,  1, -4,  2,  3,  1,  3, -1,
		-3,  4,  4,  3, -2,  1,  2, -3, -4,  3,  2,  3,
		-1,  1,  3,  4,  3,  2,  3,  4, -2,  1,  2, -3,
		-1,  4,  1,  2, -3,  4, -2, -1,  4,  1, -3,  2,
		1,  3,  1,  4, -2, -3
	};
	
	/// <summary>
	/// Uses the same layout as backgroundSeq: 54 values forming 9 runs of 6. The magnitude is the
	/// tile number in the sprite name, and a negative sign mirrors that tile.
	/// </summary>
	static public readonly int[] foregroundSeq=
	{
		-1,  3,  2,  4, -3,  2, -2,  3,  4,  2, -4,  2,
		3, -3,  2, -1, -4,  1,  4, -4, -3,  2, -3,  4,
		-3, -4,  1,  2, -3,  4,  2,  3,  1, -4,  1,  2,
		1, -2,  1, -3, -4,  4, -4,  2, -1, -4,  2, -3,
		1,  4,  1, -3,  2, -4
	};
	
	/// <summary>
	/// Parsed from the fourth '|' field of the header line. It is the spawn point for the frame,
	/// rider and origin marker, and the camera's start point.
	/// </summary>
	private Vector2 originPos;

	void Start()
	{

		if (CurrentLevel == null)
		{
			CurrentLevel = new TrackAsset(defaultTrack);
		}

		string[] trackData = CurrentLevel.Lines;

		// Header fields by index: 1 is the background number, 3 is the origin, and 5 is an
		// optional target time that LoadTrack reads.
		string[] parts = trackData[0].Split('|');
		originPos = Utils.ToVector2(parts[3]);

		GameObject frame = GameObject.FindGameObjectWithTag("frame");
		frame.transform.position = originPos;

		GameObject rider = GameObject.FindGameObjectWithTag("Rider");
		rider.transform.position = originPos;

		Debug.Log(originPos);

		GameObject originInstantiation = (GameObject) Instantiate(originPrefab, new Vector3(originPos.x, originPos.y, 0), Quaternion.identity);
		Debug.Log(originInstantiation.transform.localPosition);

		// The origin marker gets the same camera script that gascan portals receive in LoadTrack.
		originInstantiation.GetComponent<Origin>().mainCameraScript = mainCameraScript;

		LoadTrack(trackData);

		//level has just been loaded, so set the followcam's position so it's not too far out
		GameObject mainCam = GameObject.FindGameObjectWithTag("MainCamera");
		// Without a FollowCam the camera stays where the scene placed it. With one, the camera is
		// moved to the origin plus the follow offset so it starts near the rider.
		FollowCam followCam = mainCam.GetComponent<FollowCam>();
		if(followCam != null)
		{
			float xOffset = followCam.xOffset;
			mainCam.transform.position = new Vector3(originPos.x+ xOffset, originPos.y, mainCam.transform.position.z);
			followCam.cameraTracker.transform.position = originPos;
		}
		Settings.Instance.TrickJustUnlocked=false;
	}

	/// <summary>
	/// Escape leaves for the track select scene each frame it is pressed.
	/// </summary>
	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.LoadLevel("TrackSelect");
		}
		// Stops all sounds when muted while the first one plays, and plays all when unmuted while
		// the first one is silent. Each frame this does at most one of the two, and a sound that
		// finishes on its own is restarted while unmuted.
		if (levelSounds.Count > 0) {
			if (Settings.Instance.SoundMuted && levelSounds[0].GetComponent<AudioSource>().isPlaying) {
				foreach (GameObject go in levelSounds) {
					go.GetComponent<AudioSource>().Stop();
				}
			}
			else if (!Settings.Instance.SoundMuted && !levelSounds[0].GetComponent<AudioSource>().isPlaying) {
				foreach (GameObject go in levelSounds) {
					go.GetComponent<AudioSource>().Play();
				}
			}
		}
	}

	/// <summary>
	/// Resets the zombie counter first because the zombie case below counts up from it. With fewer
	/// than six header fields, Scorer.targetTime keeps whatever value it already had.
	/// </summary>
	private void LoadTrack(string[] trackData) {
		Scorer.zombieCount=0;

		var parts = trackData[0].Split('|');

		if (parts.Length >= 6) {
			Scorer.targetTime = float.Parse(parts[5], Utils.EN_US);
		}

		//handle bg
		int bgUsed= int.Parse(parts[1]);
		// Reads the background number with int.Parse and no culture argument; SetupBackground
		// wraps it modulo 9.
		SetupBackground(bgUsed);
		
		string line;
		for (int j = 1; j < trackData.Length; j++)
		{
			line = trackData [j].Trim ();
			if(line.Length == 0)
			{
				continue;
			}

			// Each element line is key:value, and the value's fields are split on '|'. A non-blank
			// line without a colon makes colonIndex -1, and Substring then throws.
			int colonIndex = line.IndexOf(':');
			string key = line.Substring (0, colonIndex);
			string value = line.Substring (colonIndex + 1);
			var meshCoords = value.Split('|');
			switch (key) {
			// An unknown key is logged, and loading continues with the next line.
			default :
				Debug.LogError ("Unrecognized track element");
				break;

			case "terrain" :
				CreateTerrain(meshCoords, TerrainType.steel);
				break;

			case "terrainFire" :
				CreateTerrain(meshCoords, TerrainType.fire);
				break;

			case "terrainIce" :
				CreateTerrain(meshCoords, TerrainType.ice);
				break;

			case "bridge":
				// Bridge and rope share one layout: field 0 is the segment count and field 1 is
				// the position.
				int numSegments = int.Parse(meshCoords[0], Utils.EN_US);
				Vector2 position = Utils.ToVector2(meshCoords[1]);
				GameObject bridgeGO = (GameObject) Instantiate(bridgePrefab, new Vector3(position.x, position.y, 0f), Quaternion.identity);
				Bridge bridge = bridgeGO.GetComponent<Bridge>();
				bridge.numSegments = numSegments;
				break;
			
			case "rope":
				int numSegmentsRope = int.Parse(meshCoords[0], Utils.EN_US);
				Vector2 positionRope = Utils.ToVector2(meshCoords[1]);
				GameObject ropeGO = (GameObject) Instantiate(ropePrefab, new Vector3(positionRope.x, positionRope.y, 0f), Quaternion.identity);
				Rope rope = ropeGO.GetComponent<Rope>();
				rope.numSegments = numSegmentsRope;
				break;

			case "swing":
				float swingLength = float.Parse(meshCoords[0], Utils.EN_US);
				Vector2 swingPos = Utils.ToVector2(meshCoords[1]);
				GameObject swingGO = (GameObject)Instantiate(shaftSwingPrefab, new Vector3(swingPos.x, swingPos.y, 0f), Quaternion.identity);
				// Swing field 0 stretches only the first child's Y scale; the root stays unscaled.
				swingGO.transform.GetChild(0).localScale = new Vector3(1, swingLength, 1);
				break;

			case "seesaw":
				CreateSeeSaw(meshCoords, false);
				break;

			case "offsetseesaw":
				CreateOffsetSeeSaw(meshCoords, false);
				break;

			case "offsetseesawauto":
				CreateOffsetSeeSaw(meshCoords, true);
				break;

			// A windmill is the plain seesaw with its hinge motor switched on.
			case "windmill":
				CreateSeeSaw(meshCoords, true);
				break;

			case "coastercar":
				Vector2 coasterPos = Utils.ToVector2(meshCoords[0]);
				Instantiate(coasterCarPrefab, new Vector3(coasterPos.x, coasterPos.y, 0f), Quaternion.identity);
				break;
			
			case "rocket":
				Vector2 rocketPos = Utils.ToVector2(meshCoords[0]);
				Instantiate(rocketPrefab, new Vector3(rocketPos.x, rocketPos.y, 0f), Quaternion.identity);
				break;

			case "elevator":
				Vector2 elevatorPos = Utils.ToVector2(meshCoords[0]);
				Instantiate(elevatorPrefab, new Vector3(elevatorPos.x, elevatorPos.y), Quaternion.identity);
				break;
			
			case "box":
				// Field 0 is the size and field 2 the position; field 1 is not read here. Scale is
				// size / 0.5, so size 1.0 gives scale 2 and twice the prefab mass.
				float boxSize = float.Parse(meshCoords[0], Utils.EN_US);
				Vector2 boxPos = Utils.ToVector2(meshCoords[2]);
				GameObject box = (GameObject) Instantiate(boxPrefab, new Vector3(boxPos.x, boxPos.y), Quaternion.identity);
				float scale = boxSize/0.5f;
				box.transform.localScale = new Vector3(scale, scale, scale);
				box.GetComponent<Rigidbody2D>().mass *= scale; //increase mass to compensate for increase in volume
				break;
			
			case "pipe":
				float pipeSize = float.Parse (meshCoords [0], Utils.EN_US);
				Vector2 pipePos = Utils.ToVector2 (meshCoords [2]);
				// Same layout as box, but the base size is 2.375, so a pipe of size 4.75 gets
				// scale 2 and double mass.
				float pipeScale = pipeSize / 2.375f;
				GameObject pipe = (GameObject) Instantiate (pipePrefab, new Vector3 (pipePos.x, pipePos.y, 0), Quaternion.identity);
				pipe.transform.localScale = new Vector3 (pipeScale, pipeScale, pipeScale);
				pipe.GetComponent<Rigidbody2D>().mass *= pipeScale; //increase mass to compensate for increase in volume
				break;
			
			case "mine":
				Vector2 minePos = Utils.ToVector2(meshCoords[0]);
				Instantiate(minePrefab, new Vector3(minePos.x, minePos.y, 0f), Quaternion.identity);
				break;
			
			case "zombie":
				Vector2 zombiePos = Utils.ToVector2(meshCoords[0]);
				GameObject zombieInst = (GameObject) Instantiate(zombiePrefab, new Vector3(zombiePos.x, zombiePos.y, 0f), Quaternion.identity);
				int zt = 0;
				// The world selects which zombie ids are valid. A missing or non-numeric field 1
				// picks a random id from that list. A number not in the list is wrapped by modulo,
				// so with 4 ids a value of 10 gives index 2.
				int[] zombieIds = TrackManager.currentWorld == (int)World.park ? Zombie.ParkZombies : TrackManager.currentWorld == (int)World.space ? Zombie.SpaceZombies : Zombie.CityZombies;
				if (meshCoords.Length == 1 || !int.TryParse(meshCoords[1], out zt)) {
					zt = zombieIds[UnityEngine.Random.Range(0, zombieIds.Length)];
				} else if (!zombieIds.Contains(zt)) {
					zt = zombieIds[zt % zombieIds.Length];
				}
				Zombie z = zombieInst.GetComponent<Zombie>();
				z.ZombieType = zt;
				// Every zombie line adds one to the count, whichever type it ends up as.
				Scorer.zombieCount++;
				break;
			
			case "sign":
				Vector2 signPos = Utils.ToVector2(meshCoords[0]);
				GameObject signInst = (GameObject) Instantiate(signPrefab, new Vector3(signPos.x, signPos.y, 0f), Quaternion.identity);
				tk2dTextMesh signText = signInst.GetComponent<tk2dTextMesh>();
				tk2dSlicedSprite signBg = signText.transform.GetChild(0).GetComponent<tk2dSlicedSprite>();
				// Field 1 is the text. An optional field 2 parsed as a bool switches to poster
				// style, which uses the graffiti font, a wider wrap width, a white poster
				// background and uppercased text.
				bool usePoster = meshCoords.Length >= 3 && bool.Parse(meshCoords[2]);
				if (usePoster) {
					signText.font = (Resources.Load("Fonts/Graffitidata") as GameObject).GetComponent<tk2dFontData>();
					signText.wordWrapWidth = 2600;
					signBg.SetSprite("zombieSignBackground");
					signBg.color = Color.white;
				}
				signText.text = usePoster ? meshCoords[1].ToUpper() : meshCoords[1];
				Vector3 size = signText.GetEstimatedMeshBoundsForString(signText.text).size;
				// Width stays 150. Height is the estimated text height times 24 with a floor of
				// 33, so a text height of 2 gives 48.
				signBg.dimensions = new Vector2(150, Mathf.Max(33, size.y * 24));
				break;

			case "gascan":
				Vector2 gascanPos = Utils.ToVector2(meshCoords[0]);
				GameObject gascanInst = (GameObject) Instantiate(gascanPrefab, new Vector3(gascanPos.x, gascanPos.y, 0f), Quaternion.identity);
				gascanInst.GetComponent<Portal>().mainCameraScript = mainCameraScript;
				break;
			}
		}
	}

	/// <summary>
	/// Any world index above space uses the city sprites. Background numbers wrap modulo 9, and
	/// each picks a run of 6 entries; for example, 11 gives run 2, which means entries 12 to 17.
	/// Child i of each layer takes entry seqOffset + i.
	/// </summary>
	void SetupBackground(int bgIdx) {
		int worldIdx = TrackManager.currentWorld > (int)World.space ? (int)World.city : TrackManager.currentWorld;
		string worldDesc = worldIdx == (int)World.park ? "park" : (worldIdx == (int)World.space ? "space" : "city");
		//each of the 9 backgrounds uses a 6 tile sequence
		int seqOffset=(bgIdx%9)*6;
		
		Transform trans=backgroundParent.GetChild(0);
		
		//do background tiling
		for(int i=0; i<trans.childCount; i++)
		{
			tk2dSprite sprite=trans.GetChild(i).GetComponent<tk2dSprite>();
			// For the park world, entry -3 gives sprite "parkForeBack3" shown mirrored.
			string spriteName=string.Format("{0}ForeBack{1}", worldDesc, Mathf.Abs(backgroundSeq[seqOffset+i]));
			bool flipped=backgroundSeq[seqOffset+i]<0;
			
			sprite.SetSprite(backgroundSpriteCollections[worldIdx], spriteName);
			if(flipped)
			{
				// Negates the current X scale rather than setting it, so a mirrored tile relies on
				// the prefab's starting scale being unmirrored.
				sprite.scale=new Vector3(-sprite.scale.x, sprite.scale.y, sprite.scale.z);
			}
			if (worldIdx == (int)World.space) {
				// Only the back layer is tinted black in space; the foreground loop below leaves
				// colours alone.
				sprite.color = Color.black;
			}
		}
		
		trans=backgroundParent.GetChild(1);
		
		//foreground
		for(int i=0; i<trans.childCount; i++)
		{
			tk2dSprite sprite=trans.GetChild(i).GetComponent<tk2dSprite>();
			string spriteName=string.Format("{0}ForeBack{1}", worldDesc, Mathf.Abs(foregroundSeq[seqOffset+i]));
			bool flipped=foregroundSeq[seqOffset+i]<0;
			
			sprite.SetSprite(backgroundSpriteCollections[worldIdx], spriteName);
			if(flipped)
			{
				sprite.scale=new Vector3(-sprite.scale.x, sprite.scale.y, sprite.scale.z);
			}
		}
		
		timeOfDaySprite.SetSprite(backgroundSpriteCollections[worldIdx], "timeOfDay");
		
	}

	/// <summary>
	/// Field 0 is the pivot. In the park world the park sprite is used. In other worlds the first
	/// two children are hidden and stop colliding. The hinge's connected anchor is set to the same
	/// coordinates the seesaw spawned at.
	/// </summary>
	void CreateSeeSaw(string[] data, bool useMotor) {
		Vector2 coords = Utils.ToVector2(data[0]);
		GameObject seeSaw = (GameObject) Instantiate(seeSawPrefab, new Vector3(coords.x,coords.y,0), Quaternion.identity);
		var hingeJoint = seeSaw.GetComponent<HingeJoint2D>();
		if (TrackManager.currentWorld == (int)World.park) {
			seeSaw.GetComponent<tk2dSprite>().SetSprite("seesawPark");
		}
		else {
			seeSaw.GetComponent<tk2dSprite>().SetSprite("seesaw");
			Transform ugly = seeSaw.transform.GetChild(0);
			ugly.GetComponent<Renderer>().enabled = false;
			ugly.GetComponent<Collider2D>().enabled = false;
			ugly = seeSaw.transform.GetChild(1);
			ugly.GetComponent<Renderer>().enabled = false;
			ugly.GetComponent<Collider2D>().enabled = false;
		}
		hingeJoint.connectedAnchor = coords;
		hingeJoint.useMotor = useMotor;
	}

	void CreateOffsetSeeSaw(string[] data, bool useMotor) {
		Vector2 coords = Utils.ToVector2(data[0]);
		GameObject seeSaw = (GameObject) Instantiate(offsetSeeSawPrefab, new Vector3(coords.x,coords.y,0), Quaternion.identity);
		var hingeJoint = seeSaw.GetComponent<HingeJoint2D>();
		// Unlike the plain seesaw, the anchor sits 4 units above the spawn point.
		hingeJoint.connectedAnchor = new Vector2 (coords.x, coords.y + 4);
		hingeJoint.useMotor = useMotor;
	}

	/// <summary>
	/// The last field is never taken as a point, so the value is read as ending with an extra field
	/// such as a trailing '|'. An empty field is logged and its slot stays Vector2.zero, which
	/// GetOffsetPoint treats as "no neighbour".
	/// </summary>
	void CreateTerrain (string[] data, TerrainType type) {
		Vector2[] controlPoints = new Vector2[data.Length - 1];

		for (int i = 0; i < data.Length - 1; i++) {
			if (data[i].Length > 0) {
				Vector2 point = Utils.ToVector2(data[i]);
				controlPoints[i] = point;
			}
			else {
				Debug.LogError ("Invalid terrain data");
			}
		}

		// Generate mesh verts and collider verts
		Vector3[] verts;
		Vector4[] trailCoords;
		Vector2[] physicsVerts;
		int[] triangles;

		GenerateTerrainData(controlPoints, out verts, out trailCoords, out triangles, out physicsVerts);

		GameObject terrainObject = Instantiate(terrainPrefab) as GameObject;
		// Terrain objects are parented under this Level object.
		terrainObject.transform.parent = transform;

		Mesh meshObject = new Mesh ();

		MeshFilter meshFilter = terrainObject.AddComponent<MeshFilter>();
		var renderer = terrainObject.AddComponent<MeshRenderer> ();
		// Ice always uses glass. Other terrain indexes steelMaterials by world, so that array
		// needs an entry for every world index in use.
		renderer.material = type == TerrainType.ice ? glassMaterial : steelMaterials[TrackManager.currentWorld];

		meshFilter.mesh = meshObject;
		
		
		meshObject.vertices = verts;
		meshObject.triangles = triangles;
		// Splits each packed Vector4: xy goes to the first UV set (U along the strip, V across it)
		// and zw to uv2.
		Vector2[] trailUV = new Vector2[trailCoords.Length];
		Vector2[] uv2 = new Vector2[trailCoords.Length];
		for (int i = 0; i < trailCoords.Length; i++) {
			trailUV[i]= new Vector2(trailCoords[i].x, trailCoords[i].y);
			uv2[i] = new Vector2(trailCoords[i].z, trailCoords[i].w);
		}
		meshObject.uv = trailUV;
		
		meshObject.uv2 = uv2;

		var collider = terrainObject.AddComponent<PolygonCollider2D>();
		collider.points = physicsVerts;
		// The tag is the enum name, such as "fire", so a tag with each TerrainType name has to
		// exist.
		collider.gameObject.tag = type.ToString ();
		collider.gameObject.layer = Utils.GROUND;

		renderer.sortingLayerName = "Background";
		renderer.sortingOrder = 0;
		
		if (type == TerrainType.fire) {
			// data[data.Length - 2] is the last control point. Sounds go at the first point, the
			// last point and the midpoint between them; emitters go along every segment.
			Vector2 start = Utils.ToVector2(data[0]);
			Vector2 end = Utils.ToVector2(data[data.Length - 2]);
			Vector2 centre = start + ((end - start) / 2);
			AddFireSound(centre);
			AddFireSound(start);
			AddFireSound(end);
			for (int i = 0; i < controlPoints.Length - 1; i ++) {
				Vector2 pt1 = controlPoints[i];
				Vector2 pt2 = controlPoints[i + 1];
				AddParticleEmitters (pt1, pt2, fireEmitterPrefab, terrainObject.transform, "Character");
			}
		}
		else if (type == TerrainType.ice) {
			// pc works out to pt3, so emitters run from each triangle's third vertex to its
			// second. That is outer-left to inner-right in a quad's first triangle and outer-right
			// to inner-right in its second. The bound skips the final triangle.
			for (int i = 0; i < verts.Length - 3; i += 3) {
				Vector3 pt1 = verts[i ];
				Vector3 pt2 = verts[i + 1];
				Vector3 pt3 = verts[i + 2];
				Vector3 pc = pt1 - (pt1 - pt3);
				AddParticleEmitters (pc, pt2, iceEmitterPrefab, terrainObject.transform, "Foreground");
			}
		}
	}

	/// <summary>
	/// Starts the sound at once and registers it so Update can follow the mute setting.
	/// </summary>
	private void AddFireSound(Vector2 pos) {
		GameObject sound = (GameObject) Instantiate (fireSoundPrefab, pos, Quaternion.identity);
		sound.GetComponent<AudioSource>().PlayEx();
		levelSounds.Add (sound);
	}

	private void AddParticleEmitters (Vector2 pt1, Vector2 pt2, GameObject emitterPrefab, Transform parent, string sortingLayer) {
		// The count is the segment length truncated. A length of 3.7 gives 3 emitters at 0, 1/3
		// and 2/3 of the way from pt1, none at pt2, and a segment shorter than 1 gets none.
		int numEmitters = (int) (Vector2.Distance (pt1, pt2));
		Vector2 delta = pt2 - pt1;
		for (int i = 0; i < numEmitters; i ++) {
			GameObject emitterObject = Instantiate (emitterPrefab) as GameObject;
			emitterObject.transform.parent = parent;
			emitterObject.GetComponent<Renderer>().sortingLayerName = sortingLayer;
			emitterObject.GetComponent<Renderer>().sortingOrder = 5;
			Vector2 pos = pt1 + delta * i / numEmitters;
			emitterObject.transform.position = pos;
		}
	}

	/// <summary>
	/// With fewer than two points all outputs stay null. Otherwise each segment becomes a quad of
	/// two unshared triangles: the inner edge is the segment itself and the outer edge is offset
	/// 1.5 units by GetOffsetPoint. Three points give 2 quads, 12 vertices and 6 physics points.
	/// </summary>
	void GenerateTerrainData (Vector2[] terrain, out Vector3[] meshVerts, out Vector4[] trailTextureCoords, out int[] triangles, out Vector2[] physicsVerts) {
		meshVerts = null;
		trailTextureCoords = null;
		triangles = null;
		physicsVerts = null;
		
		if (terrain.Length >= 2) {
			int numQuads = terrain.Length - 1;

			physicsVerts = new Vector2[terrain.Length * 2];

			meshVerts = new Vector3[numQuads * 6];

			trailTextureCoords = new Vector4[numQuads * 6];

			float leftTrailU = 0;
			float trailThickness =1.5f;
			int meshVertCount = 0;
			int tileUVCount = 0;
			int physVertCount = 0;
			
			for (int i = 0; i < numQuads; i++) {

				// Vector2.zero marks a missing neighbour at either end, so a middle point lying
				// exactly at (0,0) is also handled as an end.
				Vector2 pt0 = (i == 0) ? Vector2.zero : terrain[i-1];
				Vector2 pt1 = terrain[i];
				Vector2 pt2 = terrain[i+1];
				Vector2 pt3 = (i == terrain.Length-2) ? Vector2.zero : terrain[i + 2];

				Vector2 innerLeft = pt1;
				Vector2 innerRight = pt2;
				Vector2 outerLeft = GetOffsetPoint (pt0, pt1, pt2, trailThickness);
				Vector2 outerRight = GetOffsetPoint (pt1, pt2, pt3, trailThickness);

				// U accumulates inner-edge length so the texture continues across segments;
				// lengths 2 then 3 give U 0 to 2, then 2 to 5. V is 0 on the inner edge and 1 on
				// the outer edge. uv2.y holds the inner length on inner vertices and the outer
				// length on outer ones.
				float rightTrailU = leftTrailU + Vector2.Distance(innerLeft, innerRight);
				float leftTrailV = Vector2.Distance(outerLeft, outerRight);
				float rightTrailV = Vector2.Distance(innerLeft, innerRight);
				
				// Build quad
				meshVerts [meshVertCount++] = new Vector3 (innerLeft.x, innerLeft.y, 0);
				meshVerts [meshVertCount++] = new Vector3 (innerRight.x, innerRight.y, 0);
				meshVerts [meshVertCount++] = new Vector3 (outerLeft.x, outerLeft.y, 0);

				trailTextureCoords [tileUVCount++] = new Vector4(leftTrailU, 0, 0, rightTrailV);
				trailTextureCoords [tileUVCount++] = new Vector4(rightTrailU, 0, 0, rightTrailV);
				trailTextureCoords [tileUVCount++] = new Vector4(leftTrailU, 1, 0, leftTrailV);

				
				meshVerts [meshVertCount++] = new Vector3 (outerLeft.x, outerLeft.y, 0);
				meshVerts [meshVertCount++] = new Vector3 (innerRight.x, innerRight.y, 0);
				meshVerts [meshVertCount++] = new Vector3 (outerRight.x, outerRight.y, 0);

				// The first quad also adds its outer-left point, and each quad adds its
				// outer-right point, giving one outer point per control point.
				if (physVertCount == 0) {
					physicsVerts [physVertCount++] = new Vector2(outerLeft.x, outerLeft.y);
				}
				physicsVerts [physVertCount++] = new Vector2(outerRight.x, outerRight.y);

				trailTextureCoords [tileUVCount++] = new Vector4(leftTrailU, 1, 0, leftTrailV);
				trailTextureCoords [tileUVCount++] = new Vector4(rightTrailU, 0, 0, rightTrailV);
				trailTextureCoords [tileUVCount++] = new Vector4(rightTrailU, 1, 0, leftTrailV);

				leftTrailU = rightTrailU;
			}

			// Appending the control points in reverse closes the collider outline along the outer
			// edge and back along the inner one.
			for (int i = terrain.Length-1; i >= 0; i--) {
				physicsVerts [physVertCount++] = terrain [i];
			}

			// Vertices are never shared, so the triangle indices are simply 0, 1, 2, 3, and so on.
			triangles = new int[meshVerts.Length];

			for (int i = 0; i < triangles.Length; i += 3) {
				triangles [i] = i;
				triangles [i + 1] = i + 1;
				triangles [i + 2] = i + 2;
			}
		}
	}

	/// <summary>
	/// Ends are offset along the normal of their single segment. An interior point is where the
	/// line through p2 along the averaged normal meets segment p1-p2 shifted by thickness along n1.
	/// For collinear points this is p2 + n1 * thickness. A segment from (1,5) to (4,5) has normal
	/// (0,-1), so its end offset at 1.5 is (4,3.5).
	/// </summary>
	Vector2 GetOffsetPoint (Vector2 p1, Vector2 p2, Vector2 p3, float thickness) {
		
		Vector2 offsetPoint = Vector2.zero;
		Vector2 normal = Vector2.zero;

		if (p1 == Vector2.zero) {
			// First point has no prior - just offset by dist in direction of p2-p3
			normal = PerpendicularVector (p3 - p2);
			offsetPoint = p2 + normal * thickness;
		}
		else if (p3 == Vector2.zero) {
			// Last point has nothing after it - just offset by dist in direction of p1-p2
			normal = PerpendicularVector (p2 - p1);
			offsetPoint = p2 + normal * thickness;
		}
		else {
			// Intermediate point - need to take into account both adjacent lines
			// First find normals at both points
			
			Vector2 n1 = PerpendicularVector (p2 - p1);
			Vector2 n2 = PerpendicularVector (p3 - p2);

			// Normal at p2 is average of n1 and n2
			normal = (n1 + n2) / 2;
			
			// Now find where the offset point will be by finding the intersection of the offset
			// lines created by n1, n2 at thickness distance away
			
			PointLine offsetLine1 = new PointLine(p2, p2 + normal);
			PointLine offsetLine2 = new PointLine(p1 + (n1) * thickness, p2 + (n1) * thickness);

			offsetPoint = StandardLine.Intersection(new StandardLine(offsetLine1), new StandardLine(offsetLine2));
		}
		
		return offsetPoint;
	}

	/// <summary>
	/// Rotates v a quarter turn clockwise and scales it to unit length. A zero vector, such as two
	/// identical consecutive points, stays zero after Normalize.
	/// </summary>
	public static Vector2 PerpendicularVector (Vector2 v) {
		Vector2 normal = new Vector2 (v.y, -v.x);
		normal.Normalize ();
		return normal;
	}
}
