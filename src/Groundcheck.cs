/*
 * Decides each frame whether the bike touches the ground layer, from rays under each wheel and one
 * out of the frame, and scores wheelies and stoppies when they end.
 */
using UnityEngine;

public class Groundcheck : MonoBehaviour {
	public bool grounded;
	
	public Transform frontWheel;
	public Transform backWheel;
	public Transform frame;
	
	private bool wasDoingWheelie = false;
	private float wheelieStart;
	private bool wasDoingStoppie = false;
	private float stoppieStart;

	void Start () {
	
	}
	
	void Update () {
	   bool backWheelOnGround = IsGrounded(ref backWheel, -Vector2.up, 0.8f);
	   bool frontWheelOnGround = IsGrounded(ref frontWheel, -Vector2.up, 0.8f);
	   // The frame ray points perpendicular to the line between the wheels and reaches further, so
	   // the bike counts as grounded when any of the three rays finds ground close enough.
	   grounded = IsGrounded(ref frame, Utils.PerpendicularVector(frontWheel.position - backWheel.position), 1.3f) || backWheelOnGround || frontWheelOnGround;
        if(! grounded) {
            Utils.Rider.StopFireClock();
        }
       if(backWheelOnGround && (! frontWheelOnGround)) {
            if(! wasDoingWheelie) {
                wasDoingWheelie = true;
                wheelieStart = Time.realtimeSinceStartup;
            }
        } else if(wasDoingWheelie) {
            wasDoingWheelie = false;
            float wheelieTime = Time.realtimeSinceStartup - wheelieStart;
            // Only stunts longer than a second score: 150 points a second, capped at 2000, e.g. 3
            // s gives 450; the cap is reached near 13.3 s.
            if(wheelieTime > 1) {
                Utils.Scorer.AddScore("Wheelie!", (int)Mathf.Min(150 * wheelieTime, 2000), ScoreType.trick);
            }
        }
        if(frontWheelOnGround && (! backWheelOnGround)) {
            if(! wasDoingStoppie) {
                wasDoingStoppie = true;
                stoppieStart = Time.realtimeSinceStartup;
            }
        } else if(wasDoingStoppie) {
            wasDoingStoppie = false;
            float stoppieTime = Time.realtimeSinceStartup - stoppieStart;
            if(stoppieTime > 1) {
                Utils.Scorer.AddScore("Stoppie!", (int)Mathf.Min(150 * stoppieTime, 2000), ScoreType.trick);
            }
        }
	}
	
	private bool IsGrounded(ref Transform wheel, Vector2 dir, float distance) {
	    bool isGrounded = false;
	    // The ray has no length limit and hits only the ground layer; the distance to the first
	    // hit is then compared with the given reach.
	    RaycastHit2D hit = Physics2D.Raycast(wheel.position, dir, System.Single.MaxValue, 1 << Utils.GROUND);
	    if(hit.collider != null) {
		   float dist = Vector2.Distance(wheel.position, hit.point);
		   isGrounded = dist < distance;
	    }
		Debug.DrawRay(wheel.position, dir * distance);
		
	    return isGrounded;
	} 
}
