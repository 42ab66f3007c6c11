using UnityEngine;

/// <summary>
/// One page of a menu. A closed page stays active, so GameObject.Find still reaches it, but its
/// CanvasGroup hides it and blocks its buttons. Every page starts closed.
/// </summary>
public class MobileMenu : MonoBehaviour {
	private CanvasGroup canvasGroup;

	public bool IsOpen {
		get { return Group().interactable; }
		set {
			CanvasGroup group = Group();
			group.alpha = value ? 1f : 0f;
			group.interactable = value;
			group.blocksRaycasts = value;
		}
	}

	void Awake () {
		IsOpen = false;
	}

	CanvasGroup Group () {
		if (!canvasGroup) {
			canvasGroup = GetComponent<CanvasGroup>();
			if (!canvasGroup) {
				canvasGroup = gameObject.AddComponent<CanvasGroup>();
			}
		}
		return canvasGroup;
	}
}
