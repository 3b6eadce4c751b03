/*
 * Eases the camera's position and orthographic size toward target values each frame, and callers
 * move those targets. reset snaps both back to a starting view sized so the floor's width fills
 * the screen.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour {
	private float camSpeed = 0.05f;
	private Vector3 target;
	private float orthoTarget;
	public float startingYPos;
	public GameObject floor;
	public float targetOrthoSizeH;

	// Use this for initialization
	void Start () {
		float width = GetComponent<Camera>().pixelWidth;
		float height = GetComponent<Camera>().pixelHeight;
		
		float floorHalfWidth = floor.transform.localScale.x/2;
		// Orthographic half-height is derived from the floor's half-width and the screen aspect,
		// e.g. floor scale 10 on an 800x480 screen gives 5*480/800 = 3.
		targetOrthoSizeH = floorHalfWidth * height / width;
		startingYPos = targetOrthoSizeH-1;
		reset();
	}

	public void reset() {
		var camera = GetComponent<Camera>();
		camera.orthographicSize = orthoTarget = targetOrthoSizeH;
		transform.position = target = new Vector3(0, startingYPos, -10);
	}
	
	// Update is called once per frame
	void Update () {
		float fps = 50;
		// Scaling the 0.05 blend by 50*deltaTime keeps the easing rate independent of frame rate;
		// at 50 fps it covers 5% of the remaining gap each frame.
		float camSpeedNow = camSpeed * fps * Time.deltaTime;
		transform.position = transform.position * (1 - camSpeedNow) + target * camSpeedNow;
		GetComponent<Camera>().orthographicSize = GetComponent<Camera>().orthographicSize * (1 - camSpeedNow) + orthoTarget * camSpeedNow;
	}

	public void setTarget(Vector3 target) {
		this.target = target;
	}

	public void setOrthoTarget(float target) {
		this.orthoTarget = target;
	}

	public void moveBy(Vector3 addTarget) {
		target += addTarget;
	}

	/// <summary>
	/// Near zero means the zoom has settled.
	/// </summary>
	public float getOrthoStability() {
		return Mathf.Abs(GetComponent<Camera>().orthographicSize - orthoTarget);
	}
}
