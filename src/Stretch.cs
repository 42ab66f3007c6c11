/*
 * Sets the camera aspect from the screen size at start. Keys then nudge cameras named LeftEye and
 * RightEye in opposite directions. T moves LeftEye right and RightEye left, Y does the reverse, at
 * 0.1 units per second. G and H turn them about the vertical axis. Only one key is handled per
 * frame, checked in the order T, Y, G, H.
 */
using UnityEngine;

public class Stretch : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// The float cast avoids integer division: 1920/1080 gives about 1.78 instead of 1.
		GetComponent<Camera>().aspect = (float) Screen.width/Screen.height;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKey(KeyCode.T)) {
			if (GetComponent<Camera>().name.Equals("LeftEye")) {
				transform.Translate(Vector3.right * Time.deltaTime * 0.1f);
			}else if (GetComponent<Camera>().name.Equals("RightEye")) {
				transform.Translate(Vector3.left * Time.deltaTime * 0.1f);
			}
		} else if (Input.GetKey(KeyCode.Y)) {
			if (GetComponent<Camera>().name.Equals("LeftEye")) {
				transform.Translate(Vector3.left * Time.deltaTime * 0.1f);
			}else if (GetComponent<Camera>().name.Equals("RightEye")) {
				transform.Translate(Vector3.right * Time.deltaTime * 0.1f);
			}
		} else if (Input.GetKey(KeyCode.G)) {
			if (GetComponent<Camera>().name.Equals("LeftEye")) {
				// Turn rate is 0.5 × 0.1 = 0.05 degrees per second.
				transform.Rotate(Vector3.up, 0.5f*Time.deltaTime*0.1f);
			}else if (GetComponent<Camera>().name.Equals("RightEye")) {
				transform.Rotate(Vector3.up, -0.5f*Time.deltaTime*0.1f);
			}
		} else if (Input.GetKey(KeyCode.H)) {
			if (GetComponent<Camera>().name.Equals("LeftEye")) {
				transform.Rotate(Vector3.up, -0.5f*Time.deltaTime*0.1f);
			}else if (GetComponent<Camera>().name.Equals("RightEye")) {
				transform.Rotate(Vector3.up, 0.5f*Time.deltaTime*0.1f);
			}
		}
	}
}
