/*
 * Each LateUpdate, moves the object away from its Awake position by the player's position times
 * followSpeed, clamped on each axis, and keeps its own z.
 */
using UnityEngine;

public class BackgroundCam : MonoBehaviour {

	public Transform player;
	Vector3 target;
	
	public float followSpeed = 0.03f;
	public Vector2 maxXAndY = new Vector2(33, 13.0F);
	public Vector2 minXAndY = new Vector2(0.48F, 0.2F);
	
	void Awake() {
		target = gameObject.transform.position;
	}
	
	void Start () {
		
	} // end start


	void Update () {
		
	} // end update


	void LateUpdate() {
		TrackPlayer();
	} // end late update
	
	
	void TrackPlayer() {
		// With followSpeed 0.03, a player at x=100 adds 3 to the starting x, and the result is
		// then clamped to 0.48–33.
		Vector3 diff = player.transform.position * followSpeed;
		
		float newX = Mathf.Clamp(target.x + diff.x, minXAndY.x, maxXAndY.x);
		float newY = Mathf.Clamp(target.y + diff.y, minXAndY.y, maxXAndY.y);
		
		transform.position = new Vector3(newX, newY, transform.position.z);
	} // end track player
	
} // end class
