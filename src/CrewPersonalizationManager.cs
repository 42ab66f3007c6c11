/*
 * Randomizes a crew model once, when it wakes. It shows at most one hair mesh and gives the skin
 * and hair random textures and tints. It also varies scale, animation phase and voice pitch
 * according to the female flag.
 */
using UnityEngine;

public class CrewPersonalizationManager : MonoBehaviour {
    public Transform[] hair;

    public Texture2D[] skinTextures;
    public Texture2D[] hairTextures;

    public bool female;

    private Animator animator;
    int hairEnabled;


    void Awake()
    {
        hairEnabled = EnableOne(hair);

        // Skin tint lies between a dark tone and white with t in [0.4, 1]: at t = 0.4, red is
        // 83/255 + 0.4 × (1 − 83/255) ≈ 0.595, then 0.675 after the added 0.08.
        Color origColor = Color.Lerp(FloatColor(83, 70, 70), FloatColor(255, 255, 255), Random.Range(0.4f, 1f));
        origColor.r += 0.08f;
        Customize(this.transform.Find("Body"), skinTextures, 0, origColor);
        if (hair.Length > 0)
        {
            Customize(hair[hairEnabled],hairTextures, 0, Color.white);
        }

        // Uniform scale: female 1 + 0.035 × [−0.5, 1.1] gives 0.9825 to 1.0385, and male 1 + 0.05
        // × [−1, 0] gives 0.95 to 1.
        float height = 1f;
        if (female)
        {
            height += 0.035f * Random.Range(-0.5f, 1.1f);
        } else
        {
            height += 0.05f * Random.Range(-1f,0f);
        }
        this.transform.localScale = new Vector3(height,height,height);
        animator = GetComponent<Animator>();

        animator.ForceStateNormalizedTime(Random.Range(0,1f));

        AudioSource audioSource = GetComponent<AudioSource>();
        if (audioSource)
        {
            if (female)
            {
                audioSource.pitch = Random.Range(1.25f, 1.35f);
            } else
            {

                audioSource.pitch = Random.Range(0.90f,1f);
            }
        }
    }

    int EnableOne(Transform[] objects)
    {
        // Integer Random.Range excludes the maximum, so the index is 0 to Length − 1; an empty
        // array returns 0 and enables nothing, hence the Length check in Awake.
        int ret = Random.Range(0,objects.Length);
        for (int i = 0; i < objects.Length; i++)
        {
            if (i == ret)
            {
                 objects[i].GetComponent<Renderer>().enabled = true;
            } else
            {
                objects[i].GetComponent<Renderer>().enabled = false;
            }
        }
        return ret;
    }
    
    void Customize(Transform subtransform, Texture2D[] texture, int materialIndex, Color color)
    {
        int selectedTexture = Random.Range(0, texture.Length);
        // Material 1 is written only when the renderer has exactly two materials; the texture
        // array must be non-empty, because index 0 of an empty array throws.
        if (materialIndex == 0 || (materialIndex == 1 && subtransform.GetComponent<Renderer>().materials.Length == 2))
        {
            subtransform.GetComponent<Renderer>().materials[materialIndex].mainTexture = texture[selectedTexture];
            subtransform.GetComponent<Renderer>().materials[materialIndex].color = color;
        }
    }

    Color FloatColor(int red, int green, int blue)
    {
        return new Color((float)(red)/255f, (float)(green) / 255f, (float)(blue) / 255f);
    }

}
