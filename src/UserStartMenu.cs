/*
 * Starts the simulation through the shared simulation manager on Start; update and GUI do nothing.
 */
using UnityEngine;

public class UserStartMenu : MonoBehaviour
{
	public GUISkin guiSkin;
	protected int page;
	protected Texture2D firstPage;
	protected Texture2D secondPage;
	
	void Start () {
		SimulationManager.simulationManagerInstance.StartSimulation();
	}
	
	void Update () {
	}
	
	void OnGUI () {
	}
}
