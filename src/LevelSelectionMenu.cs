/*
 * Shows a start menu with three two-column selection grids: camera and control mode, scenario, and
 * flight phases. Start fills the grids from two enums and from the scenario XML assets. Pressing
 * Start stores the picks in the public fields and keeps this object alive across the scene load.
 * It then deserializes the chosen scenario XML into an EmergencyScenarioType and loads the scene
 * named after that scenario's aircraft model and post-impact rotation.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using Schemas;
using UnityEngine;

public class LevelSelectionMenu : MonoBehaviour {
	public GUISkin guiSkin;
	
	public ElevaidEnums.CameraAndControlMode chosenCameraAndControlMode;
	public string chosenScenarioName;
	public EmergencyScenarioType chosenEmergencyScenarioType;
	public ElevaidEnums.FlightPhasesToSimulate chosenFlightPhases;
	
	string[] cameraAndControlStrings;
	string[] scenarioStrings;
	string[] flightPhasesStrings;
	
	int selectedCameraAndControl;
	int selectedScenario;
	int selectedPhases;
	
	void Start () {
		// Clear all data
		selectedCameraAndControl = 0;
		selectedScenario = 0;
		selectedPhases = 0;
	
		// Names are shown with underscores as spaces; the later cast of a grid index back to the
		// enum gives the right value only while the enum values run 0 to n-1.
		cameraAndControlStrings = Enum.GetNames(typeof(ElevaidEnums.CameraAndControlMode));
		
		for (int i=0; i < cameraAndControlStrings.Length; i++) {
			cameraAndControlStrings[i] = cameraAndControlStrings[i].Replace ("_", " ");
		}
		
		// Read the scenarios
		TextAsset[] scenarios = Resources.LoadAll<TextAsset>("XML/Scenarios");
		List<string> scenarioStringsList = new List<string>();
	
		for (int i=0; i < scenarios.Length; i++) {
			
			string scenarioName = scenarios[i].name;
			
			// Only add if the Emergency Scenario can be Loaded
			if (!scenarioName.Contains("EvacGame")) {
				scenarioStringsList.Add(scenarioName);
			}
		}
		
		scenarioStrings = scenarioStringsList.ToArray();
		
		flightPhasesStrings = Enum.GetNames(typeof(ElevaidEnums.FlightPhasesToSimulate));
		
		for (int i=0; i < flightPhasesStrings.Length; i++) {
			flightPhasesStrings[i] = flightPhasesStrings[i].Replace ("_", " ");
		}
	}
	
    void OnGUI() 
    {
    	GUI.color = new Color(0.7f, 0.7f, 0.7f, 1);
    	
    	// CAMERA AND CONTROL
    	int selectionWidth = 2*Screen.width/3;
    	// Each grid has two columns and 50 pixels per row, in integer maths, so 5 entries give
    	// 250/2 = 125 pixels for their three rows.
    	int selectionHeight = cameraAndControlStrings.Length*50/2;
    	selectedCameraAndControl = GUI.SelectionGrid(new Rect((Screen.width - selectionWidth)/2, 100, selectionWidth, selectionHeight), selectedCameraAndControl, cameraAndControlStrings, 2, guiSkin.customStyles[3]);
    	
    	// SCENARIO
    	selectionHeight = scenarioStrings.Length*50/2;
        // The scenario grid is centred vertically, the phases grid ends 150 pixels above the
        // bottom, and the Start button sits 100 pixels above it.
        selectedScenario = GUI.SelectionGrid(new Rect((Screen.width - selectionWidth)/2, (Screen.height - selectionHeight)/2, selectionWidth, selectionHeight), selectedScenario, scenarioStrings, 2, guiSkin.customStyles[3]);
        
        // PHASES TO SIMULATE
        selectionHeight = flightPhasesStrings.Length*50/2;
        selectedPhases = GUI.SelectionGrid(new Rect((Screen.width - selectionWidth)/2, Screen.height - selectionHeight - 150, selectionWidth, selectionHeight), selectedPhases, flightPhasesStrings, 2, guiSkin.customStyles[3]);
    
        // START
        if (GUI.Button(new Rect(Screen.width/2 - 100, Screen.height - 100, 200, 50), "Start", guiSkin.customStyles[1]) == true) {
        	// Set chosen values
			this.chosenCameraAndControlMode = (ElevaidEnums.CameraAndControlMode) selectedCameraAndControl;
			// If no scenario assets were loaded, scenarioStrings is empty and this index throws.
			this.chosenScenarioName = scenarioStrings[selectedScenario];
			this.chosenFlightPhases = (ElevaidEnums.FlightPhasesToSimulate) selectedPhases;
			
			// Do not destroy
			DontDestroyOnLoad(this);
			
			// Read Test scenario
			TextAsset scenario = Resources.Load ("XML/Scenarios/" + chosenScenarioName) as TextAsset;
			XmlSerializer scenarioSerializer = new XmlSerializer(typeof(EmergencyScenarioType));
            using(StringReader textReader = new StringReader(scenario.text)) {
                chosenEmergencyScenarioType = (EmergencyScenarioType) scenarioSerializer.Deserialize(textReader);
            }
			
        	// And load the actual emergency scenario:
        	Application.LoadLevel(chosenEmergencyScenarioType.StaticData.MandatoryData.AircraftModel.ToString() + "_" + chosenEmergencyScenarioType.StaticData.MandatoryData.PostImpactRotation.ToString());
        }
    }
}
