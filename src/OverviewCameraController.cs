/*
 * Drives a secondary overview camera. It only shows after InitCamera has been called and while the
 * simulation manager's mode is First_Person_Active_Plus_Overview. OnGUI draws a five-choice
 * selector over the top-right 35% of the screen, or a single Overview button when the camera is
 * off. Update reads the selection and moves this camera to the matching transform, or disables it
 * for Off. Outside that mode the camera is disabled every frame.
 */
using UnityEngine;

public class OverviewCameraController : MonoBehaviour {
	public GUISkin myGuiSkin;
	public Transform applicationCameraForCamLibTransform;
	public Transform overWingsCameraPlaceholder;
	public Transform wingsToFrontCameraPlaceholder;
	public Transform wingsToBackCameraPlaceholder;
	/// <summary>
	/// selectedCamera indexes this array and Update switches on the string, so these labels must
	/// match the case labels.
	/// </summary>
	string[] cameraNames = new string[5] { "Auto", "Over", "To front", "To back", "Off"};
	int selectedCamera;
	bool cameraOn;
	bool simulationStarted;
	
	void Start () {
		this.simulationStarted = false;
		this.selectedCamera = 0;
	}
	
	void OnGUI () {	
		if (this.simulationStarted && SimulationManager.simulationManagerInstance.cameraAndControlMode == ElevaidEnums.CameraAndControlMode.First_Person_Active_Plus_Overview) {
			GUI.color = new Color (0.7f,0.7f,0.7f,1);
			
			// cameraOn is set in Update, so the panel drawn here follows the choice handled on the
			// previous frame.
			if (cameraOn) {
					GUI.Box (new Rect (Mathf.Floor (Screen.width * 0.65f), 0, Mathf.Ceil (Screen.width * 0.35f), Mathf.Ceil (Screen.height * 0.35f)), string.Empty, myGuiSkin.box);
			
				selectedCamera = GUI.SelectionGrid(new Rect(Screen.width*0.65f + 10, 0, Screen.width*0.35f - 15, 40), selectedCamera, cameraNames, 5, myGuiSkin.toggle) ;
			} else {
				GUI.Box (new Rect(Screen.width-100,0,100,50), string.Empty, myGuiSkin.box);
				
				if (GUI.Button(new Rect(Screen.width-93,1,90,40), "Overview", myGuiSkin.customStyles[0])) {
					// Index 0 is Auto, which the next Update turns back into an active camera.
					selectedCamera = 0;
				}
			}
		}
	}
	
	void Update () {
		if (this.simulationStarted && SimulationManager.simulationManagerInstance.cameraAndControlMode == ElevaidEnums.CameraAndControlMode.First_Person_Active_Plus_Overview) {
			switch(cameraNames[selectedCamera]) {
			
			case "Auto":
				// Auto follows applicationCameraForCamLibTransform each frame, so the view moves
				// with it.
				base.transform.position = this.applicationCameraForCamLibTransform.position;
				base.transform.rotation = this.applicationCameraForCamLibTransform.rotation;
				cameraOn = true;
				GetComponent<Camera>().enabled=true;
				break;
			case "Over":
				base.transform.position = overWingsCameraPlaceholder.position;
				base.transform.rotation = overWingsCameraPlaceholder.rotation;
				cameraOn = true;
				GetComponent<Camera>().enabled=true;
				break;
			case "To front":
				base.transform.position = wingsToFrontCameraPlaceholder.position;
				base.transform.rotation = wingsToFrontCameraPlaceholder.rotation;
				cameraOn = true;
				GetComponent<Camera>().enabled=true;
				break;
			case "To back":
				base.transform.position = wingsToBackCameraPlaceholder.position;
				base.transform.rotation = wingsToBackCameraPlaceholder.rotation;
				cameraOn = true;
				GetComponent<Camera>().enabled=true;
				break;
			case "Off":
				cameraOn = false;
				GetComponent<Camera>().enabled=false;
				break;	
			default:
				break;
			}
		} else {
			cameraOn = false;
			GetComponent<Camera>().enabled=false;
		}
	}
	
	/// <summary>
	/// Nothing appears until this is called; simulationStarted is never cleared in this class.
	/// </summary>
	public void InitCamera() {
		this.simulationStarted = true;
		this.cameraOn = true;
	}
}
