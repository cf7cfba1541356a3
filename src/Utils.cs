/*
 * Gives the rest of the game one shared place for scene lookups and small helpers. The Rider,
 * Bike, Scorer and Controls properties each look up their object by tag on first use and cache the
 * component in a static field, so later reads cost nothing. The rest are stateless helpers for
 * ground distance, vector math, vector-string round trips, switching physics on and off down a
 * hierarchy, random track names, muted audio playback and logging.
 */
using UnityEngine;
using System;

public static class Utils{
	private static Rider _rider;
	public static Rider Rider{
		get
		{
			// Unity's overloaded == also treats a destroyed component as null, so after a scene
			// reload the cache is refreshed by a new tag lookup.
			if(_rider == null)
			{
				GameObject player = GameObject.FindGameObjectWithTag("Rider");
				_rider = player.GetComponent<Rider>();
			}
			return _rider;
		}
		// Only Rider has a setter, so callers can preset or clear this cache.
		set{_rider = value;}
	}
	
	private static Bike _bike;
	public static Bike Bike
	{
		get
		{
			if(_bike == null)
			{
				_bike = GameObject.FindGameObjectWithTag("frame").GetComponent<Bike>();
			}
			return _bike;
		}
	}
	
	private static Scorer _scorer;
	public static Scorer Scorer{
		get{
			if(_scorer == null){
				GameObject scorerGO = GameObject.FindGameObjectWithTag("scorer");
				_scorer = scorerGO.GetComponent<Scorer>();
			}
			return _scorer;
		}
	}
	
	private static Controls _controls;
	public static Controls Controls{
		get{
			if(_controls == null)
			{
				GameObject ctrlsGO = GameObject.FindGameObjectWithTag("GameController");
				_controls = ctrlsGO.GetComponent<Controls>();
			}
			return _controls;
		}
	}
	public static System.Globalization.CultureInfo EN_US = new System.Globalization.CultureInfo("en-us");
	
	/// <summary>
	/// These are layer indices, not masks; callers shift them, as in 1 &lt;&lt; Utils.GROUND below.
	/// </summary>
	public static readonly int GROUND = 12;
	public static readonly int RIDER = 14;
	public static readonly int BIKE = 13;
	public static readonly int ENEMIES = 10;
	public static readonly int GROUNDLESS = 19;
	
	public static bool PointIsOverObject(Camera cam, Vector2 point, GameObject obj)
	{
		if(!obj.GetComponent<Renderer>().enabled)
			return false;
		
		Ray ray = cam.ScreenPointToRay(point);
		return obj.GetComponent<Renderer>().bounds.IntersectRay(ray);
	}
	
	/**
	 * return distance to the ground below, or to the ground above if there is none below, otherwise return 0
	 */
	public static float CalculateDistanceFromGround(Vector2 refPt)
	{
		float distance = 0f;
		RaycastHit2D rayCast = Physics2D.Raycast(refPt, -Vector2.up, float.MaxValue, 
					1 << Utils.GROUND);
		if(rayCast.collider != null)
		{
			// Ground below gives a positive result: refPt.y 5 and a hit at 2 returns 3.
			distance = refPt.y - rayCast.point.y;
		}
		else
		{
			rayCast = Physics2D.Raycast(refPt, Vector2.up, float.MaxValue,
						1 << Utils.GROUND);
			if(rayCast.collider != null)
			{
				// Ground above gives a negative result: refPt.y 5 and a hit at 8 returns -3.
				distance = refPt.y - rayCast.point.y;
			}
		}
		return distance;
	}
	
	public static Vector2 PerpendicularVector(Vector2 v){
		// Rotates clockwise, so (1,0) becomes (0,-1); Normalize leaves a zero vector as zero.
		Vector2 perp = new Vector2(v.y, -v.x);
		perp.Normalize();
		return perp;
	}
	
	public static void PlayEx(this AudioSource src){
		if(Settings.Instance.SoundMuted)
			return;
		src.Play();
	}
	
	/// <summary>
	/// The y sign is flipped, which undoes the default ToParsableString, so "3,4" reads as (3,-4).
	/// EN_US keeps '.' as the decimal mark.
	/// </summary>
	public static Vector2 ToVector2(this string vectorAsString){string[] split = vectorAsString.Split(new char[]{','});return new Vector2(float.Parse(split[0], EN_US), -float.Parse(split[1], EN_US)); }
	
	public static string ToParsableString(this Vector2 v, bool flipY)
	{
		return string.Format(EN_US, "{0},{1}", v.x, flipY ? -v.y : v.y);
	}
	
	public static string ToParsableString(this Vector2 v)
	{
		return v.ToParsableString(true);
	}
	
	public static string ToParsableString(this Vector3 v)
	{
		return ((Vector2)v).ToParsableString();
	}
	
	public static void EnableCollidersRecursive(Transform parent, bool enable)
	{	
		// Children are handled before the parent, so the whole subtree ends up in the same state.
		for(int j = 0; j < parent.childCount; ++j)
		{
			EnableCollidersRecursive(parent.GetChild(j), enable);
		}
		
		if(parent.GetComponent<Collider2D>() != null)
		{
			parent.GetComponent<Collider2D>().enabled = enable;
		}
		
	}
	
	public static void EnableRigidBodiesRecursive(Transform parent, bool enable)
	{
		for(int j = 0; j < parent.childCount; ++j)
		{
			EnableRigidBodiesRecursive(parent.GetChild(j), enable);
		}
		
		if(parent.GetComponent<Rigidbody2D>() != null)
		{
			// Physics is never switched off here; bodies are stopped and only lose gravity.
			parent.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			parent.GetComponent<Rigidbody2D>().gravityScale = enable ? 1.0f : 0.0f;
		}
	}
	
	private static string[] trackNameParts =  {"Zombie", "Blonde",
			"Run", "Track", "Scream", "Blood", "Bridge", "Over", "Rage", "Torrent", "Smoke", 
			"Bike", "Motor", "Cycle", "Holocaust", "Apocalypse", "Sworn", "Wheels", "Seesaw",
			"Rampant", "Seldom", "Fly", "Air", "Time", "Many", "Few", "Storm", "Bounce", "Crash",
			"Perfect", "Righteous", "Groan", "Half-way", "Pit", "Doom", "Chaos", "Murder", "Fun", 
			"Sparks", "Silly", "Killing", "Sweet", "Gas", "Brake", "Thunder", "Blitz", "Steel", 
			"Mount", "Limbs", "Head", "Bounce", "Red", "Hard", "Capital", "War", "Finish", "Boom",
			"Ouch"};
	
	public static string GenerateRandomTrackName()
	{
		// The two words are drawn independently, so a name can repeat a word. "Bounce" is listed
		// twice, so it comes up more often.
		return string.Format("{0} {1}", trackNameParts[UnityEngine.Random.Range(0, trackNameParts.Length)],
				trackNameParts[UnityEngine.Random.Range(0, trackNameParts.Length)]);
	}
	
	public static Log _log = null;
	
	public static void Log(string msg)
	{
		// With no Log object set, messages go to the Unity console.
		if(_log == null)
		{
			Debug.Log(msg);
			return;
		}
		
		_log.LogMsg(msg);
	}
}
