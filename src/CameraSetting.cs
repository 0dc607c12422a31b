/*
 * Scales the attached camera's field of view at wake by the screen's aspect compared with a
 * 1080×1920 layout.
 */
using UnityEngine;

public class CameraSetting : MonoBehaviour {

    private Camera mainCamera;

	// Use this for initialization
	void Awake () {
        mainCamera = GetComponent<Camera>();
        mainCamera.fieldOfView = mainCamera.fieldOfView * Screen.height / 1920.0f * 1080.0f / Screen.width;
	}
	
}
