/*
 * Tells the menu manager which level this panel stands for whenever a pointer presses on it or
 * releases it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EGTouchPanel : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{

	public int myLevel;

	private MobileMenuManager menuManager;

	void Start ()
	{

		// The handlers below need an object named GUI carrying this component.
		menuManager = GameObject.Find ("GUI").GetComponent<MobileMenuManager> ();

	}



	public void OnPointerUp (PointerEventData eventData)
	{
		menuManager.touchedLevel = myLevel;
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		menuManager.touchedLevel = myLevel;
	}

}
