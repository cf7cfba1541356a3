/*
 * Hooks the bike frame to this object with a HingeJoint2D when the handlebar touches it. It skips
 * the hook if one is already attached, a trick is under way, or 0.5 seconds have not passed since
 * the last release. Setting ConnectedToHook false destroys the hinge and starts that delay.
 */
using UnityEngine;

public class ShaftSwing : MonoBehaviour
{
    /// <summary>
    /// Static, so all hooks share one connection and one hinge.
    /// </summary>
    private static bool _connectedToHook;


    static float disconnectTimer;

    static HingeJoint2D connect = null;

    void Start()
    {
        _connectedToHook = false;
    }

    void Update()
    {
    }

    
    public static bool ConnectedToHook
    {
        get { return _connectedToHook; }
        set {
            if(!value && _connectedToHook)
            {
                Destroy(connect);
                disconnectTimer = Time.realtimeSinceStartup;
            }
            _connectedToHook = value;
        }
    }


    void OnTriggerEnter2D(Collider2D col)
    {
        float elapsed = Time.realtimeSinceStartup - disconnectTimer;
        if (col.gameObject.tag == "handlebar" && !ConnectedToHook && elapsed > 0.5f && !Utils.Rider.performingTrick) // reconnect to prevent spam
        {
            Utils.PlayEx(GetComponent<AudioSource>());
            GameObject frame = GameObject.FindGameObjectWithTag("frame");

            Vector3 connectPositionOffset = new Vector3(0.2f, 0.2f, 0);
            ConnectedToHook = true;
            connect = gameObject.AddComponent<HingeJoint2D>();
            connect.connectedBody = frame.GetComponent<Rigidbody2D>();
            connect.connectedAnchor = connectPositionOffset;
        }
    }


}
