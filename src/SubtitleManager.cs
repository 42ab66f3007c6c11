using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one subtitle at a time on the Text it sits on. Texts write line breaks as a literal "\n";
/// an empty text clears the subtitle, which otherwise goes after a time that grows with its length.
/// </summary>
public class SubtitleManager : MonoBehaviour {
	public static SubtitleManager subtitleManagerInstance;
	private Text subtitleText;
	private float hideTime;

	void Awake () {
		subtitleManagerInstance = this;
		subtitleText = GetComponent<Text>();
	}

	public void StartNewSubtitle (string text) {
		text = string.IsNullOrEmpty(text) ? string.Empty : text.Replace("\\n", "\n");
		subtitleText.text = text;
		hideTime = Time.time + 2f + 0.06f * text.Length;
	}

	void Update () {
		if (subtitleText.text != string.Empty && Time.time > hideTime) {
			subtitleText.text = string.Empty;
		}
	}
}
