/*
 * Shows or hides this on-screen control's Image, and its Joystick if present. It follows
 * UserControls.interactionEnabled on MaleUser, the FadePanel alpha and forceDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class MobileUIEnabler : MonoBehaviour {
	private Joystick joystick;
	private Image image;
	private UserControls userControls;
	private bool isEnabled;
	private Image fadePanel; 
	
	public bool forceDisable;

	// Use this for initialization
	void Start () {
		this.joystick = GetComponent<Joystick>();
		this.image = GetComponent<Image>();
		this.userControls = GameObject.Find("MaleUser").GetComponent<UserControls>();
		this.fadePanel = GameObject.Find("FadePanel").GetComponent<Image>();
		this.isEnabled = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (!this.fadePanel) {
			// Looks FadePanel up again if the cached reference has become null or destroyed.
			this.fadePanel = GameObject.Find("FadePanel").GetComponent<Image>();
		}
    	
		// Components switch only when the wanted state differs from isEnabled; at an alpha of
		// exactly 0.5 neither branch runs and the state stays as it was.
		if (!isEnabled && userControls.interactionEnabled && fadePanel.color.a < 0.5f && !forceDisable) {
			if (this.joystick) {
				this.joystick.enabled = true;
			}
			this.image.enabled = true;
			this.isEnabled = true;
		} else if (isEnabled && (!userControls.interactionEnabled || fadePanel.color.a > 0.5f || forceDisable)) {
			if (this.joystick) {
				this.joystick.enabled = false;
			}
			this.image.enabled = false;
			this.isEnabled = false;
		}
	}
}
