/*
 * Shows two camera views at once: the main one fills the screen, and the secondary one draws over
 * its upper-right third. Releasing the mouse in that corner swaps them. Each frame, the horizontal
 * axis turns the front door camera and the vertical axis moves the top camera, within z bounds of
 * -10 to 10. Start must find both cameras before Update runs.
 */
using UnityEngine;
using UnityEngine.UI;


public class DoubleCameraManager : MonoBehaviour 
{
			
		private Camera frontDoorCamera;
		private	Camera topCamera;
	
		private Camera currentMainCamera;
		private Camera currentSecondaryCamera;

		public float rotationSensitivity = 30f;
		public float positionSensitivity = 10f;




	void Start ()
	{
		frontDoorCamera = GameObject.Find ("FrontDoorCamera").GetComponent<Camera> ();
		topCamera = GameObject.Find ("TopCamera").GetComponent<Camera> ();

		currentMainCamera = topCamera;
		currentSecondaryCamera = frontDoorCamera;

			SetCameraSizes ();
	}


			void Update()
			{
			// rotate camera left and right
			frontDoorCamera.transform.Rotate(0f, Input.GetAxis("Horizontal") * rotationSensitivity * Time.deltaTime, 0f);

			// move camera forwards and backwards
			if ((Input.GetAxis("Vertical") > 0 && topCamera.transform.position.z < 10) || (Input.GetAxis("Vertical") < 0 && topCamera.transform.position.z > -10))
			{
				topCamera.transform.Translate(0f, Input.GetAxis("Vertical") * positionSensitivity * Time.deltaTime, 0f);
			}

			
		if (Input.GetMouseButtonUp(0))	
		{
			// Both tests must pass, matching the secondary viewport; on 1920x1080 a release needs
			// x above 1280 and y above 720.
			if (Input.mousePosition.x > (2f*Screen.width/3f))
			if (Input.mousePosition.y > (2f*Screen.height/3f))
			
			{
			Camera ctmp = currentMainCamera;
			currentMainCamera = currentSecondaryCamera;
			currentSecondaryCamera = ctmp;

			SetCameraSizes();

			}}
		}


	void SetCameraSizes()
	{


			currentMainCamera.pixelRect = new UnityEngine.Rect (0, 0, Screen.width, Screen.height);
			currentMainCamera.depth = 0;

			currentSecondaryCamera.pixelRect = new UnityEngine.Rect (2f * Screen.width / 3f, 
	                                               2f * Screen.height / 3f, 
	                                               Screen.width / 3f, 
	                                               Screen.height / 3f);
			// The higher depth renders last, so the secondary view stays drawn on top.
			currentSecondaryCamera.depth = 1;

	}
}
