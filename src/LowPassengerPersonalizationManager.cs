/*
 * Randomizes a low-quality passenger's look in Awake: body blend shapes, outfit texture and skin
 * tint. It then runs the base class's scale and animation offset. A hurt texture is added later,
 * once the shared global flag turns on.
 */
using UnityEngine;

public class LowPassengerPersonalizationManager : PassengerPersonalizationManager {

	public Texture2D[] outfits;

	protected SkinnedMeshRenderer skinnedMesh;
	
	protected override void Awake() {
		
		// Never load high quality assets for low quality GUI
		this.highQuality = false;
		
		// Get the Skinned Mesh Renderer for blendweights and diffuse texture
		foreach(SkinnedMeshRenderer meshRenderer in transform.GetComponentsInChildren<SkinnedMeshRenderer>()) {
			// Don't use the Skinned Mesh Renderer of the Life Vest
			if (!meshRenderer.name.Contains("Life")) {
				skinnedMesh = meshRenderer;
			}
		}
		
		if (skinnedMesh.sharedMesh) {
			if (skinnedMesh.sharedMesh.blendShapeCount==2) {
				// With two blend shapes the weights sum to at most 70: 50 for shape 1 leaves 0 to
				// 20 for shape 0.
				float weight1 = Random.Range(0f, 70f);
				skinnedMesh.SetBlendShapeWeight(1, weight1);
				skinnedMesh.SetBlendShapeWeight(0, Random.Range(0f, 70f - weight1));
			} else if (skinnedMesh.sharedMesh.blendShapeCount==1) {
				float weight0 = Random.Range(0f, 70f);
				skinnedMesh.SetBlendShapeWeight(0, weight0);
			}
		}

		skinnedMesh.materials[0].SetTexture("_Diffuse", outfits[Random.Range(0, outfits.Length)]);
		
		// Tint lies 40 to 100 percent of the way from a dark brownish color to white, then red is
		// raised by 0.08.
		Color newColor = Color.Lerp(FloatColor(83,70,70), FloatColor(255, 255, 255), Random.Range((float) 0.4, 1f));
		newColor.r += 0.08f;
		
		skinnedMesh.materials[0].SetColor("_MainColor", newColor);
		
		base.Awake();
	}
	
	protected void Update() {
		// hurtEnabled latches, so this runs once after the global flag is set, and localEnableHurt
		// alone decides whether the texture is applied.
		if (!hurtEnabled && PassengerPersonalizationManager.globalEnableHurt) {
			hurtEnabled = true;
			if (localEnableHurt) {
				EnableHurt();
			}
		}
	}
	
	protected void EnableHurt() {
		skinnedMesh.material.SetTexture("_Hurt", this.hurtTextures[Random.Range(0, hurtTextures.Length)]);
	}
	
}
