/*
 * Every frame, in edit mode as well, turns its object so its forward and up directions match the
 * main camera's.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Billboard : MonoBehaviour 
{
	private Camera cameraObject;

    private void Start() 
	{
		cameraObject = Camera.main;
    }
    
	private void Update() 
	{
		transform.LookAt(transform.position + cameraObject.transform.rotation * Vector3.forward, cameraObject.transform.rotation * Vector3.up);
    }
}
