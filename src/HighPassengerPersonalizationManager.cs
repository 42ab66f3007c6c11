/*
 * Dresses a high-quality passenger on Awake by enabling one randomly chosen variant renderer for
 * each body slot and then tinting it. Clothing colors come from GarmentManager according to the
 * inherited female flag, skin tone is random, and hair reuses the top's outfit and color on its
 * second material. A random age blend shape is then set on the skinned meshes before the base
 * Awake runs. Update later applies hurt textures and head expressions once, when the global hurt
 * flag turns on. The RecolorClothes overloads re-tint the pieces already chosen.
 */
using UnityEngine;

public class HighPassengerPersonalizationManager : PassengerPersonalizationManager
{
	/// <summary>
	/// Serialized set of up, mid and down pieces with the outfit textures used for them; each
	/// variant's textures are applied only to its own pieces.
	/// </summary>
	[System.Serializable]
	public class CharacterVariant
	{
		public Transform up, mid, down;
		public Texture2D[] outfits;
	}
	public CharacterVariant[] variants;
	Transform[] up, mid, down;
	Texture2D[][] outfits;

	public Transform[] head;
	public Transform[] hair;
	
	public Texture2D[] headTextures;
	public Texture2D[] hairTextures;

	
	int upEnabled, midEnabled, downEnabled, headEnabled, hairEnabled;

	protected SkinnedMeshRenderer[] bodyParts;

	protected override void Awake()
	{
		highQuality = true;
		
		// Flattens variants into parallel arrays indexed by variant, so the index EnableOne
		// returns selects both the piece and its outfit textures.
		up = new Transform[variants.Length];
		mid = new Transform[variants.Length];
		down = new Transform[variants.Length];
		outfits = new Texture2D[variants.Length][];
		
		for (int i = 0; i < variants.Length; i++)
		{
			up[i] = variants[i].up;
			mid[i] = variants[i].mid;
			down[i] = variants[i].down;
			outfits[i] = variants[i].outfits;
		}

		// Up, mid and down variants are chosen independently, so one passenger can mix pieces from
		// different variants.
		upEnabled = EnableOne(up);
		midEnabled = EnableOne(mid);
		downEnabled = EnableOne(down);
		
		headEnabled = EnableOne(head);
		hairEnabled = EnableOne(hair);
		
		Color[] cloth_colors;

		if (female)
		{
			cloth_colors = GarmentManager.CalculateClothesColors(GarmentManager.Gender.Female);
		}
		else
		{
			cloth_colors = GarmentManager.CalculateClothesColors(GarmentManager.Gender.Male);
		}
		

		// Colors are in GarmentManager order: 0 top, 1 pants, 2 shoes.
		Customize(up[upEnabled], outfits[upEnabled], 0, cloth_colors[0]);
		Customize(mid[midEnabled], outfits[midEnabled], 0, cloth_colors[1]);
		Customize(down[downEnabled], outfits[downEnabled], 0, cloth_colors[2]);
		
		// Skin tone lies 40–100% of the way from the darker endpoint toward white, with red then
		// raised by 0.08.
		Color skinColor = Color.Lerp(FloatColor(83, 70, 70), FloatColor(255, 255, 255), Random.Range(0.4f, 1));
		skinColor.r += 0.08f;

		// Material 1 of each body piece takes the skin texture and tone; Customize applies it only
		// to renderers with exactly two materials.
		Customize(up[upEnabled], headTextures, 1, skinColor);
		Customize(mid[midEnabled], headTextures, 1, skinColor);
		Customize(down[downEnabled], headTextures, 1, skinColor);
		Customize(head[headEnabled], headTextures, 0, skinColor);
		if(hair.Length>0){
			Customize(hair[hairEnabled], hairTextures, 0, Color.white);
			Customize(hair[hairEnabled], outfits[upEnabled], 1, cloth_colors[0]);
		}
		bodyParts = transform.GetComponentsInChildren<SkinnedMeshRenderer>();

		// The random age drives blend shape 0 on every skinned mesh that has blend shapes, except
		// the one named LifeVest.
		float age = Random.Range(0f, 70f);
		foreach (var renderer in bodyParts) {
			if (renderer.sharedMesh && renderer.sharedMesh.blendShapeCount > 0 && renderer.name != "LifeVest")
				renderer.SetBlendShapeWeight(0, age);
		}
		
		base.Awake();
	}

	protected void Update()
	{		
		// hurtEnabled is set first, so this block runs only once per passenger, on the first frame
		// the global flag is on.
		if (!hurtEnabled && globalEnableHurt)
		{
			hurtEnabled = true;
			
			if (localEnableHurt)
				EnableHurt();
			
			for (int i = 0; i < bodyParts.Length; i++)
			{
				// Only head meshes with exactly four blend shapes get an expression: shape 2 for
				// the object named "Passenger redirect", shape 3 for all others.
				if (bodyParts[i].name.Contains("HEAD") && bodyParts[i].sharedMesh && bodyParts[i].sharedMesh.blendShapeCount == 4)
				{
					if (name == "Passenger redirect")
					{
						bodyParts[i].SetBlendShapeWeight(2, 100);
					}
					else
					{
						bodyParts[i].SetBlendShapeWeight(3, 100);
					}
				}
			}
		}
	}

	protected void EnableHurt()
	{
		for (int i = 0; i < bodyParts.Length; i++)
		{
			for (int j = 0; j < bodyParts[i].materials.Length; j++)
			{
				if (bodyParts[i].name.Contains("HEAD"))
				{
					// Reseeding the global Random from the object's name makes the chosen hurt
					// texture repeatable for a given name. It also changes the sequence for any
					// later Random calls.
					Random.seed = (Mathf.Abs(Animator.StringToHash(name)) % 5000);
					bodyParts[i].materials[j].SetTexture("_Hurt", hurtTextures[Random.Range(0, hurtTextures.Length)]);
				}
			}
		}
	}

	/// <summary>
	/// Enables the renderer of one randomly chosen transform, disables the rest, and returns the
	/// chosen index.
	/// </summary>
	int EnableOne(Transform[] objects)
	{
		int index = Random.Range(0, objects.Length);
		
		for (int i = 0; i < objects.Length; i++)
		{
			if (i == index)
			{
				objects[i].GetComponent<Renderer>().enabled = true;
			}
			else
			{
				objects[i].GetComponent<Renderer>().enabled = false;
			}
		}
		
		return index;
	}

	/// <summary>
	/// Picks a random texture from the array and applies it, with the color, to the given material.
	/// Index 0 always applies, index 1 only when the renderer has exactly two materials, and other
	/// indexes do nothing.
	/// </summary>
	void Customize(Transform transform, Texture2D[] texture, int materialIndex, Color color)
	{
		int index = Random.Range(0, texture.Length);

		if (materialIndex == 0 || 
			(materialIndex == 1 && transform.GetComponent<Renderer>().materials.Length == 2))
		{
			transform.GetComponent<Renderer>().materials[materialIndex].SetTexture("_Diffuse", texture[index]);
			transform.GetComponent<Renderer>().materials[materialIndex].SetColor("_MainColor", color);
		}
	}

	/// <summary>
	/// Applies one HSB color to the top, pants, shoes and the hair's second material. Customize
	/// picks a fresh random texture each time, so recoloring can also change the outfit texture.
	/// </summary>
	public void RecolorClothes(float hue, float saturation, float brightness)
	{
		HSBColor topColor = new HSBColor(hue, saturation, brightness);
		HSBColor pantsColor = new HSBColor(hue, saturation, brightness);
		HSBColor shoesColor = new HSBColor(hue, saturation, brightness);
		
		Customize(up[upEnabled], outfits[upEnabled], 0, topColor.ToColor());
		Customize(mid[midEnabled], outfits[midEnabled], 0, pantsColor.ToColor());
		Customize(down[downEnabled], outfits[downEnabled], 0, shoesColor.ToColor());
		
		if (hair.Length > 0)
		{
			Customize(hair[hairEnabled], outfits[upEnabled], 1, topColor.ToColor());
		}	
	}
	
	/// <summary>
	/// baseColors holds BaseColor indexes for top, pants and shoes. No compatibility filtering is
	/// done, and non-neutral colors still update GarmentManager's shared band counts.
	/// </summary>
	public void RecolorClothes(GarmentManager.Gender gender, int[] baseColors)
	{
		HSBColor topColor, pantsColor, shoesColor;

		topColor = GarmentManager.ChooseGarmentColor(gender, GarmentManager.Garment.Top, (GarmentManager.BaseColor)
			(int) System.Enum.GetValues(typeof(GarmentManager.BaseColor)).GetValue(baseColors[0]));
		pantsColor = GarmentManager.ChooseGarmentColor(gender, GarmentManager.Garment.Pants, (GarmentManager.BaseColor)
			(int) System.Enum.GetValues(typeof(GarmentManager.BaseColor)).GetValue(baseColors[1]));
		shoesColor = GarmentManager.ChooseGarmentColor(gender, GarmentManager.Garment.Shoes, (GarmentManager.BaseColor)
		     (int) System.Enum.GetValues(typeof(GarmentManager.BaseColor)).GetValue(baseColors[2]));
		
		Customize(up[upEnabled], outfits[upEnabled], 0, topColor.ToColor());
		Customize(mid[midEnabled], outfits[midEnabled], 0, pantsColor.ToColor());
		Customize(down[downEnabled], outfits[downEnabled], 0, shoesColor.ToColor());
		
		if (hair.Length > 0)
		{
			Customize(hair[hairEnabled], outfits[upEnabled], 1, topColor.ToColor());
		}
	}
}
