/*
 * Turns the rider into a ragdoll when a trick is still running as the bike lands, or when a rider
 * part hits the ground layer. Die() does its work at most once per death, guarded by
 * Utils.Rider.IsDead.
 */
using UnityEngine;

public class DeathDetector : MonoBehaviour {
	public Rigidbody2D[] riderParts;

    public bool trickOnly = false;
	
	void Start () {
	
	}
	
	void Update () {
	    if(Utils.Rider.performingTrick && Utils.Bike.grounded) {
	        Die();
  	    }
	}
	
	void OnCollisionEnter2D(Collision2D col) {
        if(Utils.Rider.IsDead) {
            return;
        }
		// With trickOnly false every ground hit counts; with it true only hits made during a trick
		// do.
		if(Utils.Rider.performingTrick || ! trickOnly) {
	        if(col.gameObject.layer == Utils.GROUND) {
	            Utils.Rider.Die();
	            // Above a relative speed of 30 the hinge on riderParts[2] is switched off, so the
	            // hip part moves free of its joint.
	            if(col.relativeVelocity.magnitude > 30) {// too fast, we should break the hip joint
	                Rigidbody2D hip = riderParts[2];
	                HingeJoint2D joint = hip.GetComponent<HingeJoint2D>();
	                joint.enabled = false;
	            }
	        }
	    }
	}
	
    public void Die() {
        if(Utils.Rider.IsDead) {
            return;
        }        
        Debug.Log("dead!");
        Utils.Rider.IsDead = true;
        // The animator is switched off so it no longer poses the parts; each part then starts with
        // the bike's current velocity, so the body carries on at the bike's speed.
        Utils.Rider.GetComponent<Animator>().enabled = false;
        riderParts[2].gameObject.GetComponent<Collider2D>().isTrigger = false; // give momentum to hip
        riderParts[3].gameObject.GetComponent<Collider2D>().isTrigger = false; // give momentum to butt
        Vector2 initialVelocity = Utils.Bike.GetComponent<Rigidbody2D>().velocity;
        for(int i = 0; i < riderParts.Length; i++) {
            riderParts[i].isKinematic = false;
            riderParts[i].velocity = initialVelocity;
            riderParts[i].GetComponent<Renderer>().enabled = true;
        }
    }
}
