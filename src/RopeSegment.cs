/*
 * Attaches the bike frame to a rope when the handlebar touches a segment. A DistanceJoint2D on the
 * frame keeps it within distanceFromRoot of rootPos, and a HingeJoint2D pins the segment to the
 * frame. The joints and flags are static, so all segments share one connection.
 */
using UnityEngine;

public class RopeSegment : MonoBehaviour
{
    private static DistanceJoint2D ropeLimiter;
    public Vector2 rootPos;
    public float distanceFromRoot;

    private static bool _connectedToRope = false;

    static float disconnectTimer;

    static HingeJoint2D connect = null;

    void Start()
    {
        _connectedToRope = false;
        disconnectTimer = 0;
    }
    void Update()
    {
    }
    public static bool ConnectedToRope
    {
        get { return _connectedToRope; }
        set
        {
            // Only a true-to-false change destroys both joints and starts the 0.5 second delay
            // that OnTriggerEnter2D checks before reattaching.
            if (!value && _connectedToRope)
            {
                Destroy(connect);
                Destroy(ropeLimiter);
                disconnectTimer = Time.realtimeSinceStartup;
            }
            _connectedToRope = value;
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        float elapsed = Time.realtimeSinceStartup - disconnectTimer;
        if (col.gameObject.tag == "handlebar" && !ConnectedToRope && elapsed > 0.5f && !Utils.Rider.performingTrick) // reconnect to prevent spam
        {
            GameObject frame = GameObject.FindGameObjectWithTag("frame");
      
            Vector3 connectPositionOffset = new Vector3(0.2f, 0.2f, 0);
            ConnectedToRope = true;

            Utils.PlayEx(transform.parent.GetComponent<AudioSource>());

            ropeLimiter = frame.AddComponent<DistanceJoint2D>();
            ropeLimiter.connectedAnchor = rootPos;
            // With no connected body the connected anchor is a world point, so rootPos is read in
            // world coordinates.
            ropeLimiter.connectedBody = null;
            ropeLimiter.anchor = connectPositionOffset;
            ropeLimiter.distance = distanceFromRoot;

            connect = gameObject.AddComponent<HingeJoint2D>();
            connect.connectedBody = frame.GetComponent<Rigidbody2D>();
            connect.connectedAnchor = connectPositionOffset;
        }
    }
}
