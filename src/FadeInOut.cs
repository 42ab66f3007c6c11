using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the full-screen image it sits on (the FadePanel): FadeIn clears it to transparent and
/// FadeOut covers the screen. Only the alpha changes; the panel keeps its own (black) colour.
/// </summary>
public class FadeInOut : MonoBehaviour {
	public static FadeInOut instance;
	private Image panel;
	private float fromAlpha;
	private float toAlpha;
	private float duration;
	private float elapsed;
	private bool fading;

	void Awake () {
		instance = this;
		panel = GetComponent<Image>();
	}

	public void FadeIn (float seconds) {
		StartFade(0f, seconds);
	}

	public void FadeOut (float seconds) {
		StartFade(1f, seconds);
	}

	void StartFade (float alpha, float seconds) {
		fromAlpha = panel.color.a;
		toAlpha = alpha;
		duration = seconds;
		elapsed = 0f;
		fading = true;
	}

	void Update () {
		if (!fading) {
			return;
		}
		elapsed += Time.deltaTime;
		fading = elapsed < duration;
		Color color = panel.color;
		color.a = fading ? Mathf.Lerp(fromAlpha, toAlpha, elapsed / duration) : toAlpha;
		panel.color = color;
	}
}
