/*
 * Builds a hanging bridge from one template segment when the scene starts. Copies are laid out one
 * width apart to the right, each hinged to the one before it, and the last one gets an extra hinge
 * pinned to a fixed world point. In editor mode all segments are kinematic and the template's
 * first anchor is left as it was.
 */
using UnityEngine;

public class Bridge : MonoBehaviour
{
    public GameObject segment;
    public int numSegments = 0;

    public Vector3 offset = new Vector3(3.2f, 1.3f, 0);
    public bool isEditor = false;

    void Awake()
    {
        var firstJoint = segment.GetComponent<HingeJoint2D>();
        // Pins the template's hinge to position + offset, the same point where Start begins the
        // chain.
        if (!isEditor)
            firstJoint.connectedAnchor = gameObject.transform.position + offset;
    }

    // Use this for initialization
    void Start()
    {
        var anchorPoint = gameObject.transform.position + offset;
        // Spacing is 90% of the collider width; for example, width 1 places the segments 0.9
        // apart.
        var width = segment.GetComponent<BoxCollider2D>().size.x * 0.9f;

        segment.GetComponent<Rigidbody2D>().isKinematic = isEditor;

        // The sprite is set on the template before copying, so every copy inherits it.
        if (TrackManager.currentWorld == (int)World.park)
        {
            segment.GetComponent<tk2dSprite>().SetSprite("parkBridgeLink");
        }

        var prevSegment = segment;
        GameObject thisSegment = segment;
        var connectedAnchor = new Vector2(0.9f, 0f);

        // The template counts as one segment, so numSegments - 1 copies are made. With numSegments
        // at 1 or less no copy is made, and the end hinge goes on the template.
        for (int segmentNum = 0; segmentNum < numSegments - 1; segmentNum++)
        {
            thisSegment = (GameObject)Instantiate(segment, new Vector3(anchorPoint.x + width, anchorPoint.y, 0), Quaternion.identity);
            thisSegment.GetComponent<Rigidbody2D>().isKinematic = isEditor;

            thisSegment.transform.parent = this.transform;
            anchorPoint = thisSegment.transform.position;

            var hinge = thisSegment.GetComponent<HingeJoint2D>();
            hinge.connectedBody = prevSegment.GetComponent<Rigidbody2D>();
            hinge.connectedAnchor = connectedAnchor;

            prevSegment = thisSegment;
        }

        // The end hinge's connected anchor is one width past the last segment, with no body, so
        // that end is fixed in the world.
        var lastHinge = thisSegment.AddComponent<HingeJoint2D>();
        lastHinge.anchor = connectedAnchor;
        lastHinge.connectedAnchor = new Vector2(anchorPoint.x + width, anchorPoint.y);
        lastHinge.connectedBody = null;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
