using System.Collections.Generic;
using UnityEngine;

public class EvacGameLogger : MonoBehaviour {

	public const int nonFatalPenality = 5; //Penalita', in sec, per un errore non fatale
	public const int fatalPenality = 15; //Penalita', in sec, per un errore fatale

	public static EvacGameLogger loggerInstance;

	public bool isFearful;
	
	private System.DateTime startTime; //Data e ora iniziali
	private int timezone;
	
	//Log
	public List<EvacGameLogEvent> eventList; //Lista dei singoli eventi (azioni o errori quali paura)
	private System.DateTime stopTime; //Data e ora finali
	public string levelName;
	public int levelNum;
	public int[] fatalErrors;
	public int[] nonFatalErrors;
	public int timeScore;
	public string currentBadge;
	public bool isCompleted;
	
	//FPS measure
	private float timeSinceLastFps;
	private int frameCount;
	private long totalFrameCount;
	private float lastFps;
	private float fpsLerp = 0;
	private int fpsMin;
	private int fpsMax;
	private int fpsMeasureNum;

	private bool paused;
	public float playSeconds;

	private void Awake() {
		loggerInstance = this;
		
		startTime = System.DateTime.Now;
		timezone = System.DateTimeOffset.Now.Offset.Hours - (System.DateTimeOffset.Now.LocalDateTime.IsDaylightSavingTime() ? 1 : 0);

		stopTime = System.DateTime.Now;
		
		eventList = new List<EvacGameLogEvent>();
		levelName = "Level";
		levelNum = 0;
		
		DontDestroyOnLoad(this);
		
		//FPS mesure
		timeSinceLastFps = Time.timeSinceLevelLoad;
		fpsMin = int.MaxValue;
		fpsMax = 0;
		fpsMeasureNum = 0;

		playSeconds = 0;
	}

	public void GamePaused() {
		paused = true;
	}
	public void GameResumed() {
		paused = false;
	}

	private void Update() {
		if(!paused) {
			//FPS mesure
			totalFrameCount += 1; //Frame count totale
			playSeconds += Time.deltaTime; //Tempo di gioco
			
			if(timeSinceLastFps < 1) {
				timeSinceLastFps += Time.deltaTime; //E' trascorso meno di un secondo dalla precedente misura fps: incremento di deltaTime e frameCount
				frameCount += 1;
			} else { //E' trascorso un secondo (o piu', in questo caso lasciamo un po' di tolleranza sul risultato)
				lastFps = frameCount+1; 
				fpsMeasureNum += 1;
				
				//La prima misura da' spesso numeri esorbitanti: la ignoriamo. Per evitare di avere risultati troppo discontinui, abbiamo deciso di utilizzare un Lerp tra i risultati delle misure di fps.
				if(fpsMeasureNum == 1) {
					fpsLerp = lastFps;
				} else if(fpsMeasureNum > 2) { 
					if(fpsLerp<fpsMin)
						fpsMin = Mathf.RoundToInt(fpsLerp);
					if(fpsLerp>fpsMax)
						fpsMax = Mathf.RoundToInt(fpsLerp);
				}
				
				timeSinceLastFps = 0;
				frameCount = 0;
			}
			
			fpsLerp = Mathf.Lerp(fpsLerp, lastFps, Time.deltaTime*3);
		}
	}
	
	
	public void AddLogEvent(EvacGameLogEvent egLogEvent) { //Aggiunta evento alla lista
		eventList.Add(egLogEvent);
	}

	public void UnlockAchievementAndSendTimeScore()
	{
		//Unlocking achievement
		string leaderboardID = string.Empty;
		switch(levelNum)
		{
			case 1:
				if(currentBadge == "Gold")
					SocialWrapper.ReportProgress("LV1_GOLD_ACHIEVEMENT_ID", 100);
				if(playSeconds <= 165)
					SocialWrapper.ReportProgress("LV1_FAST_ACHIEVEMENT_ID", 100);
				leaderboardID = "LV1_TIME_LEADERBOARD_ID";
				break;
			case 2:
				if(currentBadge == "Gold")
					SocialWrapper.ReportProgress("LV2_GOLD_ACHIEVEMENT_ID", 100);
				if(playSeconds <= 155)
					SocialWrapper.ReportProgress("LV2_FAST_ACHIEVEMENT_ID", 100);
				leaderboardID = "LV2_TIME_LEADERBOARD_ID";
				break;
			case 3:
				if(currentBadge == "Gold")
					SocialWrapper.ReportProgress("LV3_GOLD_ACHIEVEMENT_ID", 100);
				if(playSeconds <= 135)
					SocialWrapper.ReportProgress("LV3_FAST_ACHIEVEMENT_ID", 100);
				leaderboardID = "LV3_TIME_LEADERBOARD_ID";
				break;
			case 4:
				if(currentBadge == "Gold")
					SocialWrapper.ReportProgress("LV4_GOLD_ACHIEVEMENT_ID", 100);
				if(playSeconds <= 105)
					SocialWrapper.ReportProgress("LV4_FAST_ACHIEVEMENT_ID", 100);
				leaderboardID = "LV4_TIME_LEADERBOARD_ID";
				break;
			default:
				break;
		}
		
		//Sending score to the relative leaderboard
		SocialWrapper.ReportScore(timeScore*1000, leaderboardID);
	}
	
	//FUNZIONE DI SAVE DEL LOG
	public void SaveLog(bool onCompleteness) { 
		//Fermare il tempo di gioco
		paused = true;
		
		isCompleted = onCompleteness;
		
		stopTime = System.DateTime.Now;
		
		int wings;
		
		if(onCompleteness) {
			//Assegnazione punteggio e badge
			timeScore = (int)playSeconds;
			
			if(levelNum == 0) {
				SocialWrapper.ReportProgress("FIRST_LEVEL_COMPLETED_ACHIEVEMENT_ID", 100);	//sbloccare achievement 'First level completed'
			}
			
			fatalErrors = new int[System.Enum.GetNames(typeof(EvacGameErrorManager.FatalErrorCause)).Length];
			nonFatalErrors = new int[System.Enum.GetNames(typeof(EvacGameErrorManager.NonFatalErrorCause)).Length];
			
			foreach(EvacGameLogEvent logEntry in eventList)
			{
				if(logEntry is EvacGameFatalErrorLogEvent)
					fatalErrors[(int)(((EvacGameFatalErrorLogEvent)logEntry).errorCause)]++;
				else if (logEntry is EvacGameNonFatalErrorLogEventType)
					nonFatalErrors[(int)(((EvacGameNonFatalErrorLogEventType)logEntry).errorCause)]++;
			}
			
			int fatalErrorsCount = 0;
			for(int i=0; i<System.Enum.GetNames(typeof(EvacGameErrorManager.FatalErrorCause)).Length; i++)
			{
				if(fatalErrors[i] > 0)
				{
					fatalErrorsCount++;
					timeScore += fatalPenality*fatalErrors[i];
				}
			}
			
			int nonFatalErrorsCount = 0;
			for(int i=0; i<System.Enum.GetNames(typeof(EvacGameErrorManager.NonFatalErrorCause)).Length; i++)
			{
				if(nonFatalErrors[i] > 0)
				{
					nonFatalErrorsCount++;
					timeScore += nonFatalPenality*nonFatalErrors[i];
				}
			}
			
			currentBadge = string.Empty;
			string bestBadge = PlayerPrefs.GetString("LV"+levelNum+"BestScoreWings", string.Empty);
			if(fatalErrorsCount > 0)
			{
				currentBadge =  "None";
				wings = 0;
				if(bestBadge == string.Empty)
					bestBadge = currentBadge;
			}
			else if(nonFatalErrorsCount > 1)
			{
				currentBadge = "Bronze";
				wings = 1;
				if(bestBadge == string.Empty || bestBadge == "None")
					bestBadge = currentBadge;
			}
			else if(nonFatalErrorsCount > 0)
			{
				currentBadge = "Silver";
				wings = 2;
				if(bestBadge == string.Empty || bestBadge == "None" || bestBadge == "Bronze")
					bestBadge = currentBadge;
			}
			else
			{
				currentBadge = "Gold";
				wings = 3;
				bestBadge = currentBadge;
			}
			
			int bestTimeScore = PlayerPrefs.GetInt("LV"+levelNum+"BestTimeScore", int.MaxValue);
			if(timeScore < bestTimeScore)
				bestTimeScore = timeScore;
			
			//Salvataggio dati
			PlayerPrefs.SetString("LV"+levelNum+"BestScoreWings", bestBadge);
			PlayerPrefs.SetInt("LV"+levelNum+"BestTimeScore", bestTimeScore);
			PlayerPrefs.Save();
		}
		else {
			timeScore = -1;
			wings = -1;
		}
		
		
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
		
		//Invio del profilo del dispositivo
		JSONObject jsonDevice = new JSONObject(JSONObject.Type.OBJECT);
		
		string deviceID = PlayerPrefs.GetString("DeviceID", string.Empty);
		if(deviceID.Equals(string.Empty))
		{
			deviceID = SystemInfo.deviceUniqueIdentifier;
			PlayerPrefs.SetString("DeviceID", deviceID);
		}
		
		float totalTime = PlayerPrefs.GetFloat("TotalAppUsage", 0) + (float)stopTime.Subtract(startTime).TotalSeconds;
		PlayerPrefs.SetFloat("TotalAppUsage", totalTime);
		PlayerPrefs.Save();
		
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
		jsonDevice.AddField("FirstTimezone", timezone);
		jsonDevice.AddField("Version", "1.0.0f");
				
		jsonDevice.AddField("TutorialCompleted", PlayerPrefs.GetInt("TutorialPlayed", 0));
		jsonDevice.AddField("BestScore1", PlayerPrefs.GetInt("LV1BestTimeScore", -1));
		jsonDevice.AddField("BestScore2", PlayerPrefs.GetInt("LV2BestTimeScore", -1));
		jsonDevice.AddField("BestScore3", PlayerPrefs.GetInt("LV3BestTimeScore", -1));
		jsonDevice.AddField("BestScore4", PlayerPrefs.GetInt("LV4BestTimeScore", -1));
		jsonDevice.AddField("TotalAppUsage", PlayerPrefs.GetFloat("TotalAppUsage", 0));
		jsonDevice.AddField("LastQualitySetting", lsQuality);
		jsonDevice.AddField("LastPlayerID", SocialWrapper.GetPlayerID());
		
		DBManager.saveData("DeviceProfile", jsonDevice);
		
		
		//Invio del log
		JSONObject jsonDataSession = new JSONObject(JSONObject.Type.OBJECT);
		
		JSONObject jsonData;
		
		jsonDataSession.AddField("DeviceID", deviceID);
		jsonDataSession.AddField("Version", "1.0.0f");
		
		jsonDataSession.AddField("Level", levelName);
		jsonDataSession.AddField("QualitySetting", lsQuality);
		jsonDataSession.AddField("MinFps", fpsMin);
		jsonDataSession.AddField("MaxFps", fpsMax);
		jsonDataSession.AddField("AvgFps", fpsMeasureNum > 0 ? Mathf.RoundToInt((int)(totalFrameCount/fpsMeasureNum)) : 0);
		jsonDataSession.AddField("StartTime", startTime.ToString("yyyy-MM-dd-HH-mm-ss"));
		jsonDataSession.AddField("StopTime", stopTime.ToString("yyyy-MM-dd-HH-mm-ss"));
		jsonDataSession.AddField("Timezone", timezone);
		jsonDataSession.AddField("PlaySeconds", (int)playSeconds);
		jsonDataSession.AddField("Score", timeScore);
		jsonDataSession.AddField("Badge", wings);
		jsonDataSession.AddField("PlayerID", SocialWrapper.GetPlayerID());
		
		JSONObject jsonDataActionList = new JSONObject(JSONObject.Type.ARRAY);
		JSONObject jsonDataErrorList = new JSONObject(JSONObject.Type.ARRAY);
		
		foreach(EvacGameLogEvent logEntry in eventList) {
			jsonData = new JSONObject(JSONObject.Type.OBJECT);
			
			jsonData.AddField("TimeStamp", logEntry.timestamp.ToString("yyyy-MM-dd-HH-mm-ss"));
			jsonData.AddField("PosX", logEntry.position.x);
			jsonData.AddField("PosY", logEntry.position.y);
			jsonData.AddField("PosZ", logEntry.position.z);
			
			if(logEntry is EvacGameActionLogEvent) {
				jsonData.AddField("BehaviorName", ((EvacGameActionLogEvent)logEntry).behaviorName);
				jsonData.AddField("BehaviorTarget", ((EvacGameActionLogEvent)logEntry).behaviorTarget);
				jsonDataActionList.Add(jsonData);
			} else if(logEntry is EvacGameFatalErrorLogEvent) {
				jsonData.AddField("Type", "Fatal");
				jsonData.AddField("Cause", ""+((EvacGameFatalErrorLogEvent)logEntry).errorCause);
				jsonDataErrorList.Add(jsonData);
			} else {
				jsonData.AddField("Type", "NonFatal");				
				jsonData.AddField("Cause", ""+((EvacGameNonFatalErrorLogEventType)logEntry).errorCause);
				jsonDataErrorList.Add(jsonData);
			}
		}
		
		jsonDataSession.AddField("Actions", jsonDataActionList);
		jsonDataSession.AddField("Errors", jsonDataErrorList);
		
		DBManager.saveData("EGSession", jsonDataSession);
		
		DBManager.sendData();
	}
}
