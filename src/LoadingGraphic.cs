/*
 * Keeps one spinning loading graphic alive across scene loads. Awake keeps the first instance and
 * destroys later copies, Update rotates it, and Show switches its sprite's renderer on or off.
 */
using UnityEngine;

public class LoadingGraphic : MonoBehaviour
{
    private static LoadingGraphic instance;

    void Start()
    {
    }

    void Update()
    {
        Vector3 rot = transform.localRotation.eulerAngles;
        // Adds 180 degrees a second, so the graphic makes one full turn every two seconds at any
        // frame rate.
        rot.z += 180f * Time.deltaTime;

        transform.localRotation = Quaternion.Euler(rot);
    }

    public bool Show
    {
        set
        {
            GetComponent<tk2dSprite>().GetComponent<Renderer>().enabled = value;
        }
    }

    public static LoadingGraphic Instance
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
        }
        
        DontDestroyOnLoad(this.gameObject);
    }
}
