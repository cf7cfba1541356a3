/*
 * Shows messages on a tk2d text mesh and echoes them to the Unity console through one instance
 * that survives scene loads. Awake hands that instance to Utils, unless no text mesh is found, in
 * which case it disables itself.
 */
using UnityEngine;

// Singleton! Use Log.Instance.LogMsg("my string")
public class Log : MonoBehaviour
{
    private tk2dTextMesh text;
    private string _log = string.Empty; // accumulate messages here
    private string lastMsg = string.Empty;
    private static Log instance;
    public int maxChars = 200;

    void Start()
    {
    }

    public static Log Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);

            text = GetComponent<tk2dTextMesh>();
            if (text == null)
            {
                Debug.Log("Log needs a GUIText component!");
                enabled = false;
                return;
            }

            // tell Utils what the singleton is
            Utils._log = this;
        }
    }

    void Update()
    {
    }

    public void LogMsg(string msg)
    {
        // Only consecutive repeats are dropped; a message that was logged earlier but not last is
        // appended again.
        if (msg != lastMsg)
        {
            _log += ("\n" + msg);
            // maintain only the last maxChars characters
            text.text = _log.Substring(Mathf.Max(0, _log.Length - maxChars));
            lastMsg = msg;

            Debug.Log(msg);
        }
    }
}
