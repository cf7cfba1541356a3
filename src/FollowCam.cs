/*
 * Each LateUpdate places a tracker ahead of followObj and moves the camera onto it, clamped to
 * minXAndY and maxXAndY, with z as zoom. The lead flips behind after the player has gone back far
 * enough, the view zooms out and drops lower the longer the bike is airborne, and it pulls back to
 * deadZoom three seconds after the rider dies. While portalAnimating is set only the tracker
 * moves.
 */
using UnityEngine;

public class FollowCam : MonoBehaviour {

    public float xOffset;
    public Vector2 maxXAndY;
    public Vector2 minXAndY;
	
    // Between these bounds the camera will not track the player.
	public float xMargin = 1f;		
	public float yMargin = 1f;		
	
    // Speed at which the camera will catch up.
	public float xSmooth = 8f;		
	public float ySmooth = 8f;
    
    public float deadZoom = -20f;
    public float InAirZoomChange = 5f;

	private Vector3 targetCamTrackerPos = Vector3.zero;
	private Vector3 velocity = Vector3.zero;
	private readonly float maxCameraDistFromPlayer = 6f;
	
	public GameObject cameraTracker;
	
    public Level level;
    private tk2dCamera cam;
    private float defaultZoom;

    public GameObject followObj;
    public Groundcheck groundCheck;
    private float timeOffGround;

    private float targetZoom;
    private Vector3 targetPos;
	
	private float lastX;
	private float backX = -1;
	private float forwardX = -1;
	private float targetOffset;
	private float currentOffset;
	public bool goingBackwards;
	
	public bool portalAnimating;
	
    void Start () {
		targetOffset = currentOffset = xOffset;
	}
	
    void Awake() {
        cam = this.GetComponent<tk2dCamera>();
        defaultZoom = this.transform.position.z;
    }

	void LateUpdate() {
		UpdateGoingBackwards();
		
		if (goingBackwards)
			targetOffset = -xOffset / 2;
		else
			targetOffset = xOffset;
		
		// Moves 1% of the remaining gap each frame, so a flip from xOffset to -xOffset/2 eases in
		// over many frames.
		currentOffset = Mathf.Lerp(currentOffset, targetOffset, 0.01f);
		
		if(Utils.Rider.DiedTime != null && Time.timeSinceLevelLoad - Utils.Rider.DiedTime > 3) {
			targetZoom = deadZoom;
		} else {
			if(groundCheck.grounded) {
			    // timeOffGround stays in 0..2, rising 1 per second airborne and falling 2 per
			    // second grounded; zoom starts only past 1, e.g. at 2 the zoom is defaultZoom -
			    // InAirZoomChange.
			    timeOffGround = Mathf.Max(timeOffGround - Time.deltaTime*2,0);
			} else {
				timeOffGround = Mathf.Min(2,timeOffGround + Time.deltaTime);
			}
			float zoomGroundDist = Mathf.Max(timeOffGround - 1,0);
		    targetZoom = defaultZoom - InAirZoomChange * zoomGroundDist;
		}
		// The tracker sits up to 6 units below the player: 3 at one second off the ground, 6 from
		// two seconds on.
		float distMult = maxCameraDistFromPlayer * Mathf.Min(timeOffGround * .5f, 1);

		targetCamTrackerPos.x = followObj.transform.position.x + currentOffset;
		targetCamTrackerPos.y = followObj.transform.position.y - distMult;
		cameraTracker.transform.position = targetCamTrackerPos;
		
		if (!portalAnimating)
		{
			TrackPlayer();
		}
	}
	
	private void UpdateGoingBackwards()
	{
		float currentX = followObj.transform.position.x;
		
		if (currentX < lastX)
		{
			forwardX = -1;
			
			if (backX == -1)
			{
				backX = lastX;
			}
			else
			{
				// goingBackwards turns on once x has fallen more than 4 units below where the
				// backward run began, and turns off only after a forward run of more than 4; -1
				// marks a run not yet started.
				goingBackwards = (backX - currentX) > 4;
			}
		}
		else
		{
			backX = -1;
			
			if (goingBackwards)
			{
				if (forwardX == -1)
				{
					forwardX = lastX;
				}
				else
				{
					goingBackwards = ((currentX - forwardX) <= 4);
				}
			}
		}
		
		lastX = currentX;
	}
    
	private void TrackPlayer() {
        targetPos.x = Mathf.Clamp(cameraTracker.transform.position.x, minXAndY.x, maxXAndY.x);
        targetPos.y = Mathf.Clamp(cameraTracker.transform.position.y, minXAndY.y, maxXAndY.y);
        targetPos.z = targetZoom;
        this.transform.position = targetPos;
	}
}
