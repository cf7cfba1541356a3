using UnityEngine;

public class EditHandle : MonoBehaviour {

	public LevelEditor			levelEditor;
	
	public Camera cam;
	
	void Start () {
	    // Overwrites any inspector value with the camera tagged MainCamera.
	    cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
	}
	
	void Update () {
	
	}
	
	/// <summary>
	/// The ID of the composite level object.
	/// </summary>
	public string 	Id 								{ get; set; }
	
	/// <summary>
	/// The composite level object.
	/// </summary>
	public GameObject 	Composite 						{ get; set; }
	
	/// <summary>
	/// The type of composite level object.
	/// </summary>
	public EditorButton	CompositeType 					{ get; set; }
	
	
    /// <summary>
    /// Hit-tests against that main camera, so it must run after Start.
    /// </summary>
    public bool IsTouched(Vector2 point) {
		return Utils.PointIsOverObject(cam, point, this.gameObject);
    }
}
