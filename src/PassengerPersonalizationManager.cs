/*
 * Base for passenger looks. Awake sets a random uniform scale and starts the animator at a random
 * point. The static globalEnableHurt flag is shared by every passenger.
 */
using UnityEngine;

public abstract class PassengerPersonalizationManager : MonoBehaviour {
	
	public static bool globalEnableHurt = false;
	
	public Texture2D[] hurtTextures;
	protected int hurtIndex;
	
	protected bool hurtEnabled;
	protected bool localEnableHurt = true;
	
	public bool highQuality = false;
	
	public bool female = false;
	public bool child = false;
	
	protected Animator animator;
	protected Material[] allHumanMaterials;
	
	/// <summary>
	/// Maps 0-255 channels to Unity's 0-1 range, e.g. 255 becomes 1.
	/// </summary>
	protected Color FloatColor(int red, int green, int blue) {
		return new Color(red/255f, green/255f, blue/255f);
	}
	
	protected virtual void Awake() {
		
		float randomScale = 1;
		
		if (female) {
			// Females get a scale of 1 + 0.035 times a value from -0.5 to 1.1, about 0.98 to 1.04;
			// males get 0.95 to 1.0.
			randomScale += 0.035f * Random.Range(-0.5f, 1.1f);
		} else {
			randomScale += 0.05f * Random.Range(-1f, 0f);
		}
		
		transform.localScale = new Vector3(randomScale, randomScale, randomScale);
		
		this.animator = GetComponent<Animator>();
		
		this.animator.ForceStateNormalizedTime(Random.Range(0f, 1f));
	}
}
