using UnityEngine;

/// <summary>
/// Builds a hanging chain of numSegments hinged segments, with the segment object itself as the
/// first link.
/// </summary>
public class Rope : MonoBehaviour
{

    /// <summary>
    /// The prefab of a joint peice of the rope.
    /// </summary>
    public GameObject segment;

    /// <summary>
    /// The number of segments in the rope.
    /// </summary>
    public int numSegments;

    /// <summary>
    /// Flag to indicate the rope has been created by the editor (rather that at runtime).
    /// </summary>
    public bool isEditor;

    /// <summary>
    /// Creates the rope.
    /// </summary>
    void Start()
    {

        // position of the root of the rope.
        Vector3 s_pos = gameObject.transform.position;

        // height of the rope segment
        float height = segment.GetComponent<BoxCollider2D>().size.y * 0.9f;


        // create the first segment
        HingeJoint2D joint = segment.GetComponent<HingeJoint2D>();
        if (!isEditor)
        {
            // the joint connects to the node position, defined by the root of the rope.
            joint.connectedAnchor = s_pos;
        }

        // Editor-built ropes stay kinematic and do not swing.
        segment.GetComponent<Rigidbody2D>().isKinematic = isEditor;
        // With no connected body the anchor is a world point, pinning the first segment to the
        // root.
        joint.connectedBody = null;
        // The first link hangs at the root, so its distance from the root stays 0.
        segment.GetComponent<RopeSegment>().rootPos = s_pos;
        // With numSegments of 1 or less the loop adds nothing.
        GameObject last_seg = segment;


        // the point on the segment, where it connects to the previous
        Vector2 link2 = new Vector2(0, -height / 2);

        // create the reset of the rope
        for (int i = 0; i < numSegments - 1; i++)
        {

            // instantiate the segment
            GameObject g = Instantiate(segment,
                new Vector3(s_pos.x, s_pos.y - height, 0),
                Quaternion.identity)
            as GameObject;

            g.GetComponent<Rigidbody2D>().isKinematic = isEditor;
            g.transform.parent = gameObject.transform;

            // Each segment sits 0.9 of a collider height below the last; a height of 1 gives 0.9
            // spacing.
            s_pos = g.transform.position;
            HingeJoint2D g_joint = g.GetComponent<HingeJoint2D>();

            g_joint.connectedBody = last_seg.GetComponent<Rigidbody2D>();
            // Hinges to the previous segment's bottom, 0.45 below its centre for a height of 1.
            g_joint.connectedAnchor = link2;

            // Overrides the parent set above.
            g.transform.parent = segment.transform.parent;
            g.GetComponent<RopeSegment>().rootPos = gameObject.transform.position;
            // Uses the full collider height, so the third added segment with height 1 gets 3.
            g.GetComponent<RopeSegment>().distanceFromRoot = segment.GetComponent<BoxCollider2D>().size.y * (i + 1);
            last_seg = g;
        }
    }


    void Update()
    {
    }
}
