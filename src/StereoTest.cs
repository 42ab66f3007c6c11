using UnityEngine;

public class StereoTest : MonoBehaviour {
	public Texture2D Background;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI() {
		Vector3 guiScale = new Vector3(0.5f, 1f, 1f);
		Matrix4x4 oldGUIMatrix = GUI.matrix;
		// The half-width matrix is set and then restored at once, so nothing is drawn with it.
		GUI.matrix = Matrix4x4.TRS(new Vector3(Screen.width/2, 0, 0), Quaternion.identity, guiScale);
		GUI.matrix = oldGUIMatrix;
	}
}
