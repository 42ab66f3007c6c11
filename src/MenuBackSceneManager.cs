using UnityEngine;

/// <summary>
/// The 3-D scene behind the main menu ("Scene"): Show and Hide switch its children, so the object
/// itself can still be found.
/// </summary>
public class MenuBackSceneManager : MonoBehaviour {
	public void Show () {
		SetChildrenActive(true);
	}

	public void Hide () {
		SetChildrenActive(false);
	}

	void SetChildrenActive (bool active) {
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild(i).gameObject.SetActive(active);
		}
	}
}
