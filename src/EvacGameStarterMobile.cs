using UnityEngine;
using UnityEngine.SceneManagement;

public class EvacGameStarterMobile : MonoBehaviour {
	
	private float afterWarningDelay;
	
	private void Awake () {
		//Inizializzazione DBManager
		if(!GameObject.Find ("DBManager(Clone)"))
			Instantiate(Resources.Load("DBManager"));
	}
	
	private void Start () {
		Application.runInBackground = true;
		//================ Language settings ================ 
		PlayerPrefs.SetString("Language", "English");
		
		if(PlayerPrefs.GetInt("UseSubtitles", -1) == -1)
		{
			if(Application.systemLanguage == SystemLanguage.English)
				PlayerPrefs.SetInt("UseSubtitles", 0);
			else
				PlayerPrefs.SetInt("UseSubtitles", 1);
		}
		
		//================ Resolution and graphics quality settings ================
		//Cerco di identificare la risoluzione e la qualita' massima giusta per il target device
		PlayerPrefs.SetInt("MobileMaxWidth", Screen.currentResolution.width);
		PlayerPrefs.SetInt("MobileMaxHeight", Screen.currentResolution.height);
		PlayerPrefs.SetInt("MobileMaxDPI", (int)Screen.dpi);
		string lastQuality = PlayerPrefs.GetString("MobileQuality", string.Empty);
		
		if(lastQuality == "Low") {
			Screen.SetResolution(Screen.currentResolution.width/2, Screen.currentResolution.height/2, true);
			QualitySettings.SetQualityLevel(8);
		} else if(lastQuality == "High") {
			Screen.SetResolution(Screen.currentResolution.width/2, Screen.currentResolution.height/2, true);
			QualitySettings.SetQualityLevel(7);
		} else {
			//Utente non ancora profilato: assumiamo quality = high
			PlayerPrefs.SetString("MobileQuality", "High");
			Screen.SetResolution(Screen.currentResolution.width/2, Screen.currentResolution.height/2, true);
			QualitySettings.SetQualityLevel(7);
		}
		
		//================ Settings mouse ================
		if(PlayerPrefs.GetInt("IntSensitivity", -1).Equals(-1)) {
			PlayerPrefs.SetInt("IntSensitivity", 50);
		}
		if(PlayerPrefs.GetString("InvertVerticalAxis", string.Empty).Equals(string.Empty)) {
			PlayerPrefs.SetString("InvertVerticalAxis", "No");
		}
		if(PlayerPrefs.GetString("InvertHorizontalAxis", string.Empty).Equals(string.Empty)) {
			PlayerPrefs.SetString("InvertHorizontalAxis", "No");
		}
		
		PlayerPrefs.Save();
		
		//================ Creazione DeviceProfile ================
		string platform = string.Empty;
		#if UNITY_EDITOR
		platform = "PC";
		#elif UNITY_IPHONE
		platform = "MOBILE_IOS";
		#elif UNITY_ANDROID
		platform = "MOBILE_AND";
		#else
		platform = "PC";
		#endif
		
		string deviceID = PlayerPrefs.GetString("DeviceID", string.Empty);
		if(deviceID.Equals(string.Empty)) {
			deviceID = SystemInfo.deviceUniqueIdentifier;
			PlayerPrefs.SetString("DeviceID", deviceID);
					
			PlayerPrefs.SetFloat("TotalAppUsage", 0); 
			
			PlayerPrefs.Save();
			
			JSONObject jsonDevice = new JSONObject(JSONObject.Type.OBJECT);
			
			jsonDevice.AddField("DeviceID", deviceID);
			jsonDevice.AddField("Platform", platform);
			jsonDevice.AddField("OperatingSystem", SystemInfo.operatingSystem);
			jsonDevice.AddField("DeviceModel", SystemInfo.deviceModel);
			jsonDevice.AddField("CPUModel", SystemInfo.processorType);
			jsonDevice.AddField("DeviceRAM", SystemInfo.systemMemorySize);
			jsonDevice.AddField("GPUModel", SystemInfo.graphicsDeviceName);
			jsonDevice.AddField("GPURAM", SystemInfo.graphicsMemorySize);
			jsonDevice.AddField("GPUAPI", ""+SystemInfo.graphicsDeviceType);
			jsonDevice.AddField("ScreenWidth", PlayerPrefs.GetInt("MobileMaxWidth"));
			jsonDevice.AddField("ScreenHeight", PlayerPrefs.GetInt("MobileMaxHeight"));
			jsonDevice.AddField("Dpi", PlayerPrefs.GetInt("MobileMaxDPI"));
			jsonDevice.AddField("Language", Utility.GetApplicationSystemLanguage().ToString());
			jsonDevice.AddField("FirstTimezone", System.DateTimeOffset.Now.Offset.Hours - (System.DateTimeOffset.Now.LocalDateTime.IsDaylightSavingTime() ? 1 : 0));
			jsonDevice.AddField("Version", "1.0.0f");
					
			jsonDevice.AddField("TutorialCompleted", 0);
			jsonDevice.AddField("BestScore1", -1);
			jsonDevice.AddField("BestScore2", -1);
			jsonDevice.AddField("BestScore3", -1);
			jsonDevice.AddField("BestScore4", -1);
			jsonDevice.AddField("TotalAppUsage", 0);
			int lsQuality;
			switch(PlayerPrefs.GetString("MobileQuality", string.Empty))
			{
				case "Low":
					lsQuality = 1;
					break;
				case "High":
					lsQuality = 2;
					break;
				default:
					lsQuality = 2;
					break;
			}
			jsonDevice.AddField("LastQualitySetting", lsQuality);
			jsonDevice.AddField("LastPlayerID", string.Empty);
			
			DBManager.saveData("DeviceProfile", jsonDevice);
		}
		
		DBManager.sendData();
		
		afterWarningDelay = 0;
		
		//Pre-loading degli shader, per evitare blocchi improvvisi
		Shader.WarmupAllShaders();
		
		//Warning legale: se l'utente ha gia' accettato, la abbiliamo
		if(PlayerPrefs.GetInt("TermsAccepted", 0) == 1)
			GameObject.Find("StarterGUI").SetActive(false);
	}
	
	private void Update() {
		if(PlayerPrefs.GetInt("TermsAccepted", 0) == 1) {
			afterWarningDelay += Time.deltaTime;
			if(afterWarningDelay > 0.5f) {
				//Se non e' stato proposto il test, dalla schermata di avvio si va' direttamente al test
				if(PlayerPrefs.GetInt("FirstTestProposed", 0) == 0){
					SceneManager.LoadScene("EG_Test");
				} else {
					SceneManager.LoadScene("EG_Menu_Mobile");
				}
			}
		} else {
		//Android: premendo 'back' chiudo il gioco
			if (Input.GetKeyDown(KeyCode.Escape))
				Application.Quit();
		}

	}
	
	public void AcceptTerms() {
		PlayerPrefs.SetInt("TermsAccepted", 1);
		PlayerPrefs.Save();
	}
}
