/*
 * Turns a fatal mistake by the player in the evacuation simulation into a short death or setback
 * sequence, followed by an on-screen safety tip, and supplies the text for fatal and non-fatal
 * mistakes in Italian or English. GameOver logs the cause, stops the simulation clock, stores the
 * tip and sprite for that cause and starts one coroutine chosen by the cause. The coroutines play
 * camera shake, sounds, animations and overlays, then move the user or rewind the scenario, and
 * once their effects finish they start ResetSimulator. ResetSimulator and Update share the
 * visualizeMessage and dismissErrorMessage flags and two faders, which DrawNewGUI reads every
 * frame to draw the message panel and the blood overlay. Start must run before GameOver, because
 * it fills the lookup tables and loads the clips that the coroutines play.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using static Utility;
using System.Collections.Generic;



/// <summary>
/// A scene-wide single instance. Awake publishes it, Start builds the localized tables and loads
/// assets, and Update binds the UI lazily and then redraws it each frame. GameOver is the public
/// entry point that other components call when the user commits a fatal error.
/// </summary>
public class EvacGameErrorManager : MonoBehaviour {

	//Cause specifiche di morte  tra quelle in cui può incorrere l'utente
	//(attenzione a parte NoSeatBelt e NoBrace, è importante mantenere l'ordine degli altri!!!)
	public enum FatalErrorCause
	{
		/// <summary>
		/// Each value is cast to int and used as an index into fatalErrorDescriptions, safetyTips
		/// and fatalSprites, whose length equals the member count. The values run from 0 to 19 with
		/// no gaps, so every member fits. A new member needs the next free value; otherwise its
		/// index can fall outside the arrays and throw. The value is also passed to the logger and,
		/// in several sequences, to BackInTime.
		/// </summary>
		NoOxygenMask 			= 0,
		NoSeatBeltTaxi			= 1,
		NoSeatBelt				= 2,
		NoBrace					= 3,
		NoTakeLifeVest			= 4,
		EarlyInflateLiveVest	= 5,
		DrownOnSeats			= 6,
		BurstOnSeats			= 7,
		KeepLuggage				= 8,
		DrownOnAisle			= 9,
		InsideSmoke			 	= 10,
		LongInsideSmoke 		= 11,
		BurstOnAisle			= 12,
		WaterDoor				= 13,
		FireDoor				= 14,
		DebrisDoor				= 15,
		BurstBecauseOfLuggager	= 16,
		NoLifeVest				= 17,
		FallFromWings			= 18,
		HurtInUnsafeArea = 19
	}

	//Cause specifiche di errori blandi
	public enum NonFatalErrorCause
	{
		/// <summary>
		/// Indexes nonFatalErrorDescriptions, which is sized by the member count, so the values
		/// must stay contiguous from 0; here they run from 0 to 6. Nothing in this class raises
		/// these errors. It only supplies their text through GetNonFatalErrorMessage.
		/// </summary>
		StandNoVest = 0, 		
		LifeVestNoWater = 1, 	
		WastedTimeOnSeat = 2,
		TakenLuggage = 3, 	
		WrongDirection = 4,
		WastedTimeOnAisle = 5,
		SitOnRaftBlocking = 6
	}

    /// <summary>
    /// Assigned in Awake. If several instances wake, the last one to run Awake is the one kept
    /// here.
    /// </summary>
    public static EvacGameErrorManager errorManagerInstance;    //Istanza di questa classe, è una Singleton
    
    /// <summary>
    /// Added at runtime in Start with spatialBlend 0, so its sounds play as flat 2D audio wherever
    /// the camera is. Turbulence is set as the main clip and started with Play, while the other
    /// clips go through PlayOneShot, so they can overlap it.
    /// </summary>
    private AudioSource audioSource;
    private AudioClip turbulence, bodyHit, bump, splash, heartBeats, drown;
    private AudioClip explosion;
    private AudioClip suffocation;
    private AudioClip painScream;

    /// <summary>
    /// Three parallel lookup tables with one slot per enum member, all filled in Start in the
    /// language read from PlayerPrefs. Each slot holds null until Start has run.
    /// </summary>
    private string[] fatalErrorDescriptions = new string[Enum.GetNames(typeof(FatalErrorCause)).Length];
    private string[] nonFatalErrorDescriptions = new string[Enum.GetNames(typeof(NonFatalErrorCause)).Length];
    /// <summary>
    /// Shares its length and indexing with fatalErrorDescriptions. Several causes reuse the same
    /// tip text, for example DrownOnAisle and BurstOnAisle, and DrownOnSeats and BurstOnSeats.
    /// </summary>
    private string[] safetyTips = new string[Enum.GetNames(typeof(FatalErrorCause)).Length];


    /// <summary>
    /// Found by name in Start, together with its Animator and controls. UserPassenger is fetched
    /// lazily in GameOver, so every coroutine that reads userPassenger depends on GameOver having
    /// run first.
    /// </summary>
    private GameObject userGO;
	private Animator userAnimator;
	private EvacGameUserControlsNew userControls;
    private UserPassenger userPassenger;

    /// <summary>
    /// Drives the alpha of the message panel, text, image and touch prompt. ResetSimulator fades it
    /// up and down, and DrawNewGUI reads its GetCosValue every frame.
    /// </summary>
    private Fader showMessageFader = new Fader(0, Fader.Directions.up, 1);
    /// <summary>
    /// Drives the blood overlay. Sequences raise it at the moment of impact and lower it once the
    /// screen is black. DrawNewGUI treats any GetValue above zero as active.
    /// </summary>
    private Fader goreFader = new Fader(0, Fader.Directions.up, 0.2f);
	/// <summary>
	/// Set from safetyTips in GameOver and copied into gameOverText on every frame while
	/// visualizeMessage is true.
	/// </summary>
	private string actualString;                            //Da scrivere sull'animazione
	/// <summary>
	/// Set from fatalSprites in GameOver and assigned to gameOverImage on every frame while
	/// visualizeMessage is true.
	/// </summary>
	private Sprite actualSprite; 							//Immagine da ridurre
	/// <summary>
	/// Set to true at the start of ResetSimulator and back to false near its end. While it is
	/// false, DrawNewGUI forces the message elements to alpha 0.
	/// </summary>
	private bool visualizeMessage;					        //true se deve disegnare la scritta
	/// <summary>
	/// Not assigned in this class, but WaterDoor, FireDoor and DebrisDoor read it. It must
	/// therefore reference the door involved before GameOver is called with WaterDoor, FireDoor or
	/// DebrisDoor.
	/// </summary>
	public Door openedDoor;									//Porta da cui vuole uscire l'utente
    /// <summary>
    /// Computed once in Start as the negation of the simulation manager's isNonFearful. When it is
    /// true, the sequences add stronger shake, blood, extra sounds and longer pauses.
    /// </summary>
    private bool fearful;
    /// <summary>
    /// Set by Update on any touch and cleared when ResetSimulator starts. ResetSimulator leaves its
    /// wait loop early once this flag is true.
    /// </summary>
    private bool dismissErrorMessage;

    public float A;
    public float B;
    public float C;
    public float D;

    /// <summary>
    /// One sprite per fatal cause, loaded in Start. Several causes share an asset; for example,
    /// NoSeatBelt and NoSeatBeltTaxi both load SeatBeltFasten.
    /// </summary>
    private Sprite[] fatalSprites = new Sprite[Enum.GetNames(typeof(FatalErrorCause)).Length];


    /// <summary>
    /// Found in Start and set active again by KeepLuggageGameOver, so the shelf luggage is shown
    /// after the luggage held in the hand is hidden.
    /// </summary>
    private GameObject luggageOnShelf;

    /// <summary>
    /// Unity runs Awake before any Start, so other components can already reach
    /// errorManagerInstance in their own Start.
    /// </summary>
    void Awake() {
		EvacGameErrorManager.errorManagerInstance = this;
	}
    /// <summary>
    /// Stays null until Update finds the object named "Canvas". That null check is what limits the
    /// UI lookups in Update to a single successful pass.
    /// </summary>
    GameObject myGOMCanvas;
    private Text gameOverText;
    private Image gameOverImage;

    /// <summary>
    /// Bound in Update rather than Start. DrawNewGUI uses them every frame, so the first Update
    /// must have found them before anything is drawn.
    /// </summary>
    private Image bloodPanel, textPanel;
    private Text touchToContinueText;
    /// <summary>
    /// Fills the three text tables in one language, loads the game-over sprites and the sound
    /// clips, reads the fear setting, and finds the user and the shelf luggage by name. GameOver
    /// indexes these tables, so Start must have completed before any cause is reported.
    /// </summary>
    private void Start()
    {
        // Only the exact stored value "Italiano" selects Italian. Any other value, or no saved key
        // at all, falls to the English branch. Each branch fills every slot of all three tables.
        if (PlayerPrefs.GetString("Language").Equals("Italiano"))
        {
            // The embedded \n sequences break each tip across several lines on the game-over
            // panel. Slots are addressed by the enum cast, so the order of these assignments has
            // no effect.
            safetyTips[(int) FatalErrorCause.NoSeatBelt] = "In caso di instabilità del velivolo o\nturbolenza, allaccia le cinture di sicurezza";

            safetyTips[(int) FatalErrorCause.NoBrace] = "Durante un atterraggio di emergenza,\nassumi la posizione di preparazione\nall'impatto con le cinture allacciate";

            safetyTips[(int) FatalErrorCause.NoTakeLifeVest] = "Prendi il giubbotto di salvataggio\nsotto il tuo sedile";

            safetyTips[(int) FatalErrorCause.EarlyInflateLiveVest] = "Non gonfiare il giubbotto\ndi salvataggio dentro l'aereo";

            safetyTips[(int) FatalErrorCause.WaterDoor] = "Quando la porta è sotto il livello\ndell'acqua, non aprirla";

            safetyTips[(int) FatalErrorCause.NoLifeVest] = "Gonfia il giubbotto di salvataggio\nnon appena esci dall'aereo";

            safetyTips[(int) FatalErrorCause.NoSeatBeltTaxi] = "Durante la fase di taxi,\ntieni le cinture di sicurezza allacciate";

            safetyTips[(int) FatalErrorCause.NoOxygenMask] = "Quando scende la mascherina dell'ossigeno,\nindossala immediatamente";

            safetyTips[(int) FatalErrorCause.KeepLuggage] = "Lascia i bagagli\nsull'aereo";

            safetyTips[(int) FatalErrorCause.DrownOnAisle] = "Raggiungi rapidamente\nl'uscita usabile più vicina\nSegui le luci a terra";

            safetyTips[(int) FatalErrorCause.DrownOnSeats] = "Non perdere tempo sul sedile\nRaggiungi rapidamente\nl'uscita usabile più vicina";

            safetyTips[(int) FatalErrorCause.InsideSmoke] = "Abbassati e proteggi\nnaso e bocca dal fumo";

            safetyTips[(int) FatalErrorCause.LongInsideSmoke] = "Non stai andando verso l'uscita più vicina\nCambia direzione";

            safetyTips[(int) FatalErrorCause.BurstOnAisle] = "Raggiungi rapidamente\nl'uscita usabile più vicina\nSegui le luci a terra";

            safetyTips[(int) FatalErrorCause.FallFromWings] = "Lascia le ali\nutilizzando gli appositi scivoli";

            safetyTips[(int) FatalErrorCause.BurstOnSeats] = "Non perdere tempo sul sedile\nRaggiungi rapidamente\nl'uscita usabile più vicina";

            safetyTips[(int) FatalErrorCause.HurtInUnsafeArea] = "Raggiungi rapidamente un posto sicuro\nlontano dall'aereo";

            safetyTips[(int) FatalErrorCause.BurstBecauseOfLuggager] = "Dì agli altri passeggeri\ndi lasciare il bagaglio";

            safetyTips[(int) FatalErrorCause.FireDoor] = "Quando c'è fuoco dietro una porta,\nnon aprirla";

            safetyTips[(int) FatalErrorCause.DebrisDoor] = "Quando ci sono dei detriti\ndietro una porta, non aprirla";



            //Descrizione cause fatali (sotto URL errore)
            fatalErrorDescriptions[(int)FatalErrorCause.NoSeatBelt] = "Cinture non allacciate";

            fatalErrorDescriptions[(int) FatalErrorCause.NoBrace] = "Non assunto posizione di sicurezza";

            fatalErrorDescriptions[(int) FatalErrorCause.EarlyInflateLiveVest] = "Gonfiato giubbotto dentro l'aereo";

            fatalErrorDescriptions[(int) FatalErrorCause.WaterDoor] = "Aperto porta sotto l'acqua";

            fatalErrorDescriptions[(int) FatalErrorCause.NoLifeVest] = "Giubbotto di salvataggio non gonfiato";

            fatalErrorDescriptions[(int) FatalErrorCause.NoTakeLifeVest] = "Giubbotto di salvataggio non recuperato";

            fatalErrorDescriptions[(int) FatalErrorCause.KeepLuggage] = "Rallentato uscita tenendo il bagaglio";

            fatalErrorDescriptions[(int) FatalErrorCause.DrownOnAisle] = "Affogato (corridoio)";

            fatalErrorDescriptions[(int) FatalErrorCause.DrownOnSeats] = "Affogato (sedile)";

            fatalErrorDescriptions[(int) FatalErrorCause.InsideSmoke] = "Non abbassato sotto il fumo";

            fatalErrorDescriptions[(int) FatalErrorCause.LongInsideSmoke] = "Cercato uscite piu' lontane e morto nel fumo";

            fatalErrorDescriptions[(int) FatalErrorCause.BurstOnAisle] = "Perso tempo e raggiunto dal fuoco (corridoio)";

            fatalErrorDescriptions[(int) FatalErrorCause.FallFromWings] = "Caduto dalle ali";

            fatalErrorDescriptions[(int) FatalErrorCause.BurstOnSeats] = "Perso tempo e raggiunto dal fuoco (sedile)";

            fatalErrorDescriptions[(int) FatalErrorCause.HurtInUnsafeArea] = "Rimasto in area non sicura";

            fatalErrorDescriptions[(int) FatalErrorCause.BurstBecauseOfLuggager] = "Non detto di lasciare il bagaglio";

            fatalErrorDescriptions[(int) FatalErrorCause.NoSeatBeltTaxi] = "Cinture non allacciate (taxi)";

            fatalErrorDescriptions[(int) FatalErrorCause.NoOxygenMask] = "Non indossato mascherina dell'ossigeno";

            fatalErrorDescriptions[(int) FatalErrorCause.FireDoor] = "Aperto porta vicino al fuoco";

            fatalErrorDescriptions[(int) FatalErrorCause.DebrisDoor] = "Aperto porta vicino a detriti";
            


            	//Descrizione cause non fatali (sotto URL errore)
		nonFatalErrorDescriptions[(int) NonFatalErrorCause.WrongDirection] = "Cercato uscita diversa dalla più vicina";

		// Seven descriptions are set here, one for each NonFatalErrorCause member.
		nonFatalErrorDescriptions[(int) NonFatalErrorCause.StandNoVest] = "Perso tempo prima di prendere il giubbotto";

		nonFatalErrorDescriptions[(int) NonFatalErrorCause.TakenLuggage] = "Preso bagaglio";

		nonFatalErrorDescriptions[(int) NonFatalErrorCause.WastedTimeOnSeat] = "Perso tempo sul sedile";

		nonFatalErrorDescriptions[(int) NonFatalErrorCause.WastedTimeOnAisle] = "Perso tempo in corridoio";

		nonFatalErrorDescriptions[(int) NonFatalErrorCause.SitOnRaftBlocking] = "Non seduto alla fine del gommone";

		nonFatalErrorDescriptions[(int) NonFatalErrorCause.LifeVestNoWater] = "Perso tempo con il giubbotto superfluo";
        }

        else
        {
            // Mirrors the Italian branch slot for slot, so the language choice changes only the
            // text, not which causes have an entry.
            safetyTips[(int) FatalErrorCause.NoSeatBelt] = "In case of aircraft instability or turbulence,\nfasten your seat belts";

            safetyTips[(int) FatalErrorCause.NoBrace] = "During an emergency landing, assume the\nbrace position with your seat belts fastened";

            safetyTips[(int) FatalErrorCause.NoTakeLifeVest] = "Take the life vest\nunder your seat";

            safetyTips[(int) FatalErrorCause.EarlyInflateLiveVest] = "Do not inflate the life vest\ninside the aircraft";

            safetyTips[(int) FatalErrorCause.WaterDoor] = "When the door is under the water level,\ndo not open it";

            safetyTips[(int) FatalErrorCause.NoLifeVest] = "Inflate the life vest\nas soon as you exit the aircraft";

            safetyTips[(int) FatalErrorCause.NoSeatBeltTaxi] = "During the taxi phase,\nkeep your seat belts fastened";

            safetyTips[(int) FatalErrorCause.NoOxygenMask] = "When the oxygen mask drops down,\nwear it immediately";

            safetyTips[(int) FatalErrorCause.KeepLuggage] = "Leave your luggage\non the aircraft";

            safetyTips[(int) FatalErrorCause.DrownOnAisle] = "Quickly reach the closest usable exit\nFollow floor lights";

            safetyTips[(int) FatalErrorCause.DrownOnSeats] = "Do not waste time on seat\nQuickly reach the closest usable exit";

            safetyTips[(int) FatalErrorCause.InsideSmoke] = "Bend over and protect\nnose and mouth from smoke";

            safetyTips[(int) FatalErrorCause.LongInsideSmoke] = "You are not going towards the closest exit\nChange direction";

            safetyTips[(int) FatalErrorCause.BurstOnAisle] = "Quickly reach the closest usable exit\nFollow floor lights";

            safetyTips[(int) FatalErrorCause.FallFromWings] = "Leave the wings\nusing the wing slides";

            safetyTips[(int) FatalErrorCause.BurstOnSeats] = "Do not waste time on seat\nQuickly reach the closest usable exit";

            safetyTips[(int) FatalErrorCause.HurtInUnsafeArea] = "Quickly reach a safe place\nfar from the aircraft";

            safetyTips[(int) FatalErrorCause.BurstBecauseOfLuggager] = "Tell other passengers\nto leave their luggage";

            safetyTips[(int) FatalErrorCause.FireDoor] = "When there is fire behind a door,\ndo not open it";

            safetyTips[(int) FatalErrorCause.DebrisDoor] = "When there is debris behind a door,\ndo not open it";

            //Descrizione cause fatali (sotto URL errore)
            fatalErrorDescriptions[(int)FatalErrorCause.NoSeatBelt] = "Seat belts not fastened";

            fatalErrorDescriptions[(int) FatalErrorCause.NoBrace] = "Did not brace";

            fatalErrorDescriptions[(int) FatalErrorCause.EarlyInflateLiveVest] = "Life vest inflated inside aircraft";

            fatalErrorDescriptions[(int) FatalErrorCause.WaterDoor] = "Opened door under water";

            fatalErrorDescriptions[(int) FatalErrorCause.NoLifeVest] = "Life vest not inflated";

            fatalErrorDescriptions[(int) FatalErrorCause.NoTakeLifeVest] = "Life vest not retrieved";

            fatalErrorDescriptions[(int) FatalErrorCause.KeepLuggage] = "Delayed by keeping luggage";

            fatalErrorDescriptions[(int) FatalErrorCause.DrownOnAisle] = "Drowned (aisle)";

            fatalErrorDescriptions[(int) FatalErrorCause.DrownOnSeats] = "Drowned (seat)";

            fatalErrorDescriptions[(int) FatalErrorCause.InsideSmoke] = "Did not bend under smoke";

            fatalErrorDescriptions[(int) FatalErrorCause.LongInsideSmoke] = "Headed to farther exits and died in smoke";

            fatalErrorDescriptions[(int) FatalErrorCause.BurstOnAisle] = "Wasted time and reached by fire (aisle)";

            fatalErrorDescriptions[(int) FatalErrorCause.FallFromWings] = "Fallen from wings";

            fatalErrorDescriptions[(int) FatalErrorCause.BurstOnSeats] = "Wasted time and reached by fire (seat)";

            fatalErrorDescriptions[(int) FatalErrorCause.HurtInUnsafeArea] = "Stayed in unsafe area";

            fatalErrorDescriptions[(int) FatalErrorCause.BurstBecauseOfLuggager] = "Did not tell to drop luggage";

            fatalErrorDescriptions[(int) FatalErrorCause.NoSeatBeltTaxi] = "Seat belts not fastened (taxi)";

            fatalErrorDescriptions[(int) FatalErrorCause.NoOxygenMask] = "Did not wear oxygen mask";

            fatalErrorDescriptions[(int) FatalErrorCause.FireDoor] = "Opened door near fire";

            fatalErrorDescriptions[(int) FatalErrorCause.DebrisDoor] = "Opened door near debris";

            //Descrizione cause non fatali (sotto URL errore)
		nonFatalErrorDescriptions[(int) NonFatalErrorCause.WrongDirection] = "Headed to non-closest exit";

		nonFatalErrorDescriptions[(int) NonFatalErrorCause.StandNoVest] = "Wasted time before taking life vest";

		nonFatalErrorDescriptions[(int) NonFatalErrorCause.TakenLuggage] = "Took luggage";

		nonFatalErrorDescriptions[(int) NonFatalErrorCause.WastedTimeOnSeat] = "Wasted time on seat";

		nonFatalErrorDescriptions[(int) NonFatalErrorCause.WastedTimeOnAisle] = "Wasted time on aisle";

		nonFatalErrorDescriptions[(int) NonFatalErrorCause.SitOnRaftBlocking] = "Did not seat at end of raft";

		nonFatalErrorDescriptions[(int) NonFatalErrorCause.LifeVestNoWater] = "Wasted time with unnecessary life vest";
        }
		//Immagini GameOver
		fatalSprites[(int)FatalErrorCause.NoSeatBelt] = Resources.Load<Sprite>("GUI/BehaviorSprites/SeatBeltFasten");
		// The sprite loads sit outside the language branch and are identical for both languages.
		// Resources.Load returns null for a path it cannot find, and the game-over image would
		// then receive no sprite for that cause.
		fatalSprites[(int)FatalErrorCause.NoBrace] = Resources.Load<Sprite>("GUI/BehaviorSprites/SeatBrace");
		fatalSprites[(int)FatalErrorCause.EarlyInflateLiveVest] = Resources.Load<Sprite>("GUI/BehaviorSprites/NoLifeVest");
		fatalSprites[(int)FatalErrorCause.WaterDoor] = Resources.Load<Sprite>("GUI/BehaviorSprites/NoExit");
		fatalSprites[(int)FatalErrorCause.NoLifeVest] = Resources.Load<Sprite>("GUI/BehaviorSprites/LifeVest");
		fatalSprites[(int)FatalErrorCause.NoTakeLifeVest] = Resources.Load<Sprite>("GUI/BehaviorSprites/LifeVest");
		fatalSprites[(int)FatalErrorCause.KeepLuggage] = Resources.Load<Sprite>("GUI/BehaviorSprites/NoLuggage");
		fatalSprites[(int)FatalErrorCause.DrownOnAisle] = Resources.Load<Sprite>("GUI/BehaviorSprites/GoExit");
		fatalSprites[(int)FatalErrorCause.DrownOnSeats] = Resources.Load<Sprite>("GUI/BehaviorSprites/GoExit");
		fatalSprites[(int)FatalErrorCause.InsideSmoke] = Resources.Load<Sprite>("GUI/BehaviorSprites/BendDown");
		fatalSprites[(int)FatalErrorCause.LongInsideSmoke] = Resources.Load<Sprite>("GUI/BehaviorSprites/GoExit");
		fatalSprites[(int)FatalErrorCause.BurstOnAisle] = Resources.Load<Sprite>("GUI/BehaviorSprites/GoExit");
		fatalSprites[(int)FatalErrorCause.FallFromWings] = Resources.Load<Sprite>("GUI/BehaviorSprites/Slide");
		fatalSprites[(int)FatalErrorCause.BurstOnSeats] = Resources.Load<Sprite>("GUI/BehaviorSprites/GoExit");
		fatalSprites[(int)FatalErrorCause.HurtInUnsafeArea] = Resources.Load<Sprite>("GUI/BehaviorSprites/Warning");
		fatalSprites[(int)FatalErrorCause.BurstBecauseOfLuggager] = Resources.Load<Sprite>("GUI/BehaviorSprites/NoLuggage");
		fatalSprites[(int)FatalErrorCause.NoSeatBeltTaxi] = Resources.Load<Sprite>("GUI/BehaviorSprites/SeatBeltFasten");
		fatalSprites[(int)FatalErrorCause.NoOxygenMask] = Resources.Load<Sprite>("GUI/BehaviorSprites/OxygenMask");
		fatalSprites[(int)FatalErrorCause.FireDoor] = Resources.Load<Sprite>("GUI/BehaviorSprites/NoExit");
		fatalSprites[(int)FatalErrorCause.DebrisDoor] = Resources.Load<Sprite>("GUI/BehaviorSprites/NoExit");

        // The cast requires the active simulation manager to be a SimulationManagerForEvacGame;
        // any other type throws InvalidCastException. The value is read once, so a later change to
        // isNonFearful does not affect the sequences.
        fearful = !((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).isNonFearful;

        audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.spatialBlend = 0;
		turbulence = (AudioClip)Resources.Load("Sounds/EvacGameSounds/Shared/Turbulence");
		bodyHit = (AudioClip)Resources.Load("Sounds/EvacGameSounds/Shared/BodyHit");
		bump = (AudioClip)Resources.Load("Sounds/EvacGameSounds/Shared/Bump");
		splash = (AudioClip)Resources.Load("Sounds/EvacGameSounds/Shared/WaterSplash");
		heartBeats = (AudioClip)Resources.Load("Sounds/EvacGameSounds/Shared/HeartBeats");
		drown = (AudioClip)Resources.Load("Sounds/EvacGameSounds/Shared/Drown");
        explosion = (AudioClip)Resources.Load("Sounds/FireExplosion");
        suffocation = (AudioClip)Resources.Load("Sounds/EvacGameSounds/Shared/Suffocation");
        painScream = (AudioClip)Resources.Load("Sounds/EvacGameSounds/Shared/PainScream");

		// Both lookups match an exact name and run only here. GameObject.Find returns only active
		// objects, so "MaleUser" must be active when Start runs.
		userGO = GameObject.Find("MaleUser");
		userAnimator = userGO.GetComponent<Animator>();
        // Forces the null state that Update checks, so the UI binding runs on the first frame.
        myGOMCanvas = null;
		userControls = userGO.GetComponent<EvacGameUserControlsNew>();
        // As with the user, this object must be active when Start runs, because GameObject.Find
        // skips inactive objects and KeepLuggageGameOver later calls SetActive on this reference.
        luggageOnShelf = GameObject.Find("LuggageOnShelf");
	}

    /// <summary>
    /// Binds the UI references once, turns any touch into a dismiss request and then redraws the
    /// message and the blood overlay every frame.
    /// </summary>
    private void Update()
    {
        // The lookups repeat on every frame in which myGOMCanvas is still null. Once "Canvas" is
        // found, they stop.
        if (myGOMCanvas == null)
        {
            //mettiamo anche tutti i Components
            textPanel = GameObject.Find("MessageTextPanel").GetComponent<Image>();
            gameOverText = textPanel.transform.Find("GameOverText").GetComponent<Text>();
            gameOverImage = textPanel.transform.Find("Image").GetComponent<Image>();
            touchToContinueText = textPanel.transform.Find("TouchToContinue").GetComponent<Text>();
            touchToContinueText.enabled = false;

            myGOMCanvas = GameObject.Find("Canvas");
            // Keeps the panel's left offset and sets its bottom offset to 100, which raises the
            // panel's bottom edge 100 units above its anchor.
            textPanel.rectTransform.offsetMin = new Vector2(textPanel.rectTransform.offsetMin.x, 100);

            bloodPanel = myGOMCanvas.transform.Find("BloodPanel").GetComponent<Image>();
        }
        // Only touches count, not mouse clicks. Once set, the flag stays set until ResetSimulator
        // clears it.
        if (!dismissErrorMessage && Input.touchCount > 0)
            dismissErrorMessage = true;
        // Runs on every frame, even when nothing is shown, because the hidden state is also
        // written out as alpha 0.
        DrawNewGUI();
    }

	/// <summary>
	/// No bounds check is made, so a cause outside 0 to 6 throws IndexOutOfRangeException. The text
	/// is in the language chosen at Start.
	/// </summary>
	public string GetNonFatalErrorMessage(NonFatalErrorCause cause)
	{
		return nonFatalErrorDescriptions[(int) cause];
	}

	/// <summary>
	/// Returns null if it is called before Start fills the table; a cause outside 0 to 19 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public string GetFatalErrorMessage(FatalErrorCause cause)
	{
		return fatalErrorDescriptions[(int) cause];
	}

	//Funzione che viene chiamata quando la passeggera commette un errore fatale, viene chiamata la rispettia coroutine di fine partita 
	public void GameOver(FatalErrorCause cause)
	{
        // Logs the cause with the current time and the user's position, then freezes the
        // simulation by setting the clock speed to 0, which ResetSimulator later sets back to 1.
        // Missing cached components are fetched next. The tip and sprite are stored before the
        // switch, so the right message is ready when ResetSimulator raises visualizeMessage. Each
        // case disables interaction and starts one coroutine. A second call while a sequence is
        // still running starts another coroutine alongside the first.
        EvacGameLogger.loggerInstance.AddLogEvent(new EvacGameFatalErrorLogEvent(DateTime.Now, userGO.transform.position, cause));
        SimulationManager.simulationManagerInstance.simulationClockSpeed = 0;
        if (userControls == null)
			userControls = userGO.GetComponent<EvacGameUserControlsNew>();

        if (userPassenger == null)
            userPassenger = userGO.GetComponent<UserPassenger>();

        // A value outside 0 to 19 throws at these two lookups, before the switch is reached.
        actualString = safetyTips[(int)cause];
        actualSprite = fatalSprites[(int)cause];
        switch (cause) {

        case FatalErrorCause.NoSeatBelt:

            // The flag passed to DisableInteraction is false for nine causes: NoSeatBelt, NoBrace,
            // EarlyInflateLiveVest, KeepLuggage, NoTakeLifeVest, DrownOnAisle, DrownOnSeats,
            // NoSeatBeltTaxi and NoOxygenMask. It is true for the other eleven. Keep the flag with
            // its cause when editing cases.
            userControls.DisableInteraction(false);
            StartCoroutine(NoSeatBeltGameOver());
            break;

        case FatalErrorCause.NoBrace:

            userControls.DisableInteraction(false);
            StartCoroutine(NoBraceGameOver());
            break;

        case FatalErrorCause.EarlyInflateLiveVest:
            
            userControls.DisableInteraction(false);
            StartCoroutine(EarlyInflateLiveVest());
            break;

        case FatalErrorCause.WaterDoor:

            userControls.DisableInteraction(true);
            StartCoroutine(WaterDoor());
			break;

        // NoLifeVest runs WaterSlip, which respawns the user at the OutsideRespawnPlace of the
        // exit named by userPassenger.chosenExit.
        case FatalErrorCause.NoLifeVest:

            userControls.DisableInteraction(true);
            StartCoroutine(WaterSlip());
			break;

        case FatalErrorCause.KeepLuggage:
			
            userControls.DisableInteraction(false);
            StartCoroutine(KeepLuggageGameOver());
			break;

        case FatalErrorCause.NoTakeLifeVest:

            userControls.DisableInteraction(false);
            StartCoroutine(NoTakeLifeVestGameOver());
			break;

        case FatalErrorCause.DrownOnAisle:

            userControls.DisableInteraction(false);
            StartCoroutine(WaterInAisle());
			break;

        case FatalErrorCause.DrownOnSeats:

            userControls.DisableInteraction(false);
            StartCoroutine(WaterOnSeats());
			break;

        case FatalErrorCause.InsideSmoke:

            userControls.DisableInteraction(true);
            StartCoroutine(SmokeGameOver());
			break;

        case FatalErrorCause.LongInsideSmoke:

            userControls.DisableInteraction(true);
            StartCoroutine(LongSmokeGameOver());
			break;

        case FatalErrorCause.BurstOnAisle:

            userControls.DisableInteraction(true);
            StartCoroutine(BurstOnAisle());
			break;

        case FatalErrorCause.FallFromWings:

            userControls.DisableInteraction(true);
            StartCoroutine(FallFromWings());
			break;

        case FatalErrorCause.BurstOnSeats:

            userControls.DisableInteraction(true);
            StartCoroutine(BurstOnSeats());
			break;

        case FatalErrorCause.HurtInUnsafeArea:

            userControls.DisableInteraction(true);
            StartCoroutine(HurtInUnsafeArea());
			break;

        case FatalErrorCause.BurstBecauseOfLuggager:

            userControls.DisableInteraction(true);
            StartCoroutine(BurstBecauseOfLuggager());
			break;

        case FatalErrorCause.NoSeatBeltTaxi:

            userControls.DisableInteraction(false);
            StartCoroutine(NoSeatBeltTaxiGameOver());
			break;

        case FatalErrorCause.NoOxygenMask:

            userControls.DisableInteraction(false);
            StartCoroutine(NoOxygenMaskGameOver());
			break;

        case FatalErrorCause.FireDoor:

            userControls.DisableInteraction(true);
            StartCoroutine(FireDoor());
			break;

        case FatalErrorCause.DebrisDoor:

            userControls.DisableInteraction(true);
            StartCoroutine(DebrisDoor());
			break;

        // Never reached: every named member has its own case, and any other value has already
        // thrown at the array lookups above the switch.
        default:
			break;
		} 
	}


	//NOGAMEOVER
	private IEnumerator NoTakeLifeVestGameOver() {	
		// This sequence does not kill the user. After a one-second fade to black, the user is put
		// back on the seat they started from, marked as seated in both the passenger data and the
		// animator, and ResetSimulator then shows the tip. The move happens while the screen is
		// black.
		FadeInOut.instance.FadeOut(1f);
		yield return new WaitForSeconds(1f);
        // AssignSeat runs first, and then the transform is snapped to the seat's position.
        // BackInTime is not called here, whereas twelve of the twenty sequences do call it.
        userPassenger.AssignSeat(userPassenger.initialSeat);
        userPassenger.GetComponent<Transform>().position = userPassenger.initialSeat.gameObject.GetComponent<Transform>().position;
        userAnimator.SetBool("Seated",true);
        userPassenger.isSeated = true;
        StartCoroutine(ResetSimulator());
		
	}
    //NOGAMEOVER
    private IEnumerator KeepLuggageGameOver()
	{
		// After the fade, the held luggage is dropped from the user, the user is moved to the
		// aisle respawn point, the bin and the shelf luggage are restored, and the scenario is
		// rewound with BackInTime before the tip is shown.
		FadeInOut.instance.FadeOut(1f);
		yield return new WaitForSeconds(1f);
        // Both flags are cleared together, so neither the current luggage state nor the earlier
        // one carries over into the retry.
        userPassenger.hasLuggage = userPassenger.hadLuggage = false;
        // The path must match the character rig's bone hierarchy exactly. If a bone is renamed,
        // Find returns null and SetActive throws.
        userPassenger.transform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/LuggageHorizontal").gameObject.SetActive(false);
        userPassenger.transform.position = GameObject.Find("AisleRespawnPlace").transform.position;
		//chiudo vani aperti
		if(SimulationManager.simulationManagerInstance is SMForA320UnplannedDitchingEG6bis)
		{
			// The manager's concrete type decides which bin is given a fixed rotation. A manager
			// type not listed here leaves the bins untouched, and a renamed bin makes
			// GameObject.Find return null and throw.
			GameObject.Find("OverheadBinDoor_29").transform.localEulerAngles = new Vector3(0,0,180);
		}
		else if(SimulationManager.simulationManagerInstance is SMFor777OverrunEG5)
		{
			GameObject.Find("OverHeadBin_RC 19").transform.localEulerAngles = new Vector3(270,-90,0);
		}
		else if(SimulationManager.simulationManagerInstance is SMFor777Incursion)
		{
			GameObject.Find("OverHeadBin_L 22").transform.localEulerAngles = new Vector3(270,90,180);
		}
		else if(SimulationManager.simulationManagerInstance is SMForA320Survivor)
		{
			GameObject.Find("OverheadBinDoor_11").transform.localEulerAngles = new Vector3(0,0,0);
		}
		// Shows the luggage on the shelf again, so the scene matches the state before the user
		// took the bag.
		luggageOnShelf.SetActive(true);
        ((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).BackInTime(FatalErrorCause.KeepLuggage);
		// Starts only after BackInTime, so the scene has already been rewound when the tip appears
		// and the clock restarts.
		StartCoroutine(ResetSimulator());
		
	}

    //GAMEOVER
    private IEnumerator NoSeatBeltGameOver()
	{
		//scuotimento fotocamera con turbolenza in background
		audioSource.clip = turbulence;
		// Timeline when fearful: turbulence with shake 0.5 for 1.3 s, then impact with shake 1.5.
		// Blood and heartbeat follow 0.35 s later, then 1.15 s more, then 2 s at shake 0.05, then
		// a 1 s fade, for 5.8 s in all. When not fearful, the impact shake is 0.5 and the fade
		// starts right after it: 1.3 + 1 = 2.3 s.
		audioSource.volume = 1f;
		audioSource.Play();
        if (fearful)
            ShakeCamera.instance.Intensity = 0.5f;
        else
            ShakeCamera.instance.Intensity = 0.1f;
        yield return new WaitForSeconds(1.3f);
        if (fearful) { 
            //impatto con la testa sul sedile, forte scuotimento
		    audioSource.PlayOneShot(bodyHit, 1f);
        }
        audioSource.PlayOneShot(bump, 1f);
        if (fearful)
            ShakeCamera.instance.Intensity = 1.5f;
        else
            ShakeCamera.instance.Intensity = 0.5f;

        userAnimator.SetTrigger("EGOBump");
        if (fearful) {
            float hitTime = 0.35f;
            yield return new WaitForSeconds(hitTime);
			goreFader.Reset(0.5f);
			goreFader.StartFadeUp(1);
            audioSource.PlayOneShot(heartBeats, 1f);            
            // Subtracting hitTime keeps the time from impact to the shake drop at 1.5 s for any
            // hitTime: 0.35 + 1.15 = 1.5.
            yield return new WaitForSeconds(1.5f - hitTime);
			ShakeCamera.instance.Intensity = 0.05f;
			yield return new WaitForSeconds(2f);
        }
		// The shake is stopped before the fade begins, so the black screen holds still.
		ShakeCamera.instance.Intensity = 0.0f;
        FadeInOut.instance.FadeOut(1f);
        yield return new WaitForSeconds(1f);
		// Lowers the blood overlay while the screen is black, so it is gone by the time the scene
		// fades back in.
		if(fearful)
		{
			goreFader.Reset(0.5f);
			goreFader.StartFadeDown(1);
		}
        // Uses Unity's object truthiness, so this step is skipped when the scene has no
        // ExplosionManager or it has been destroyed.
        if (ExplosionManager.instance)
        {
            ExplosionManager.instance.Reset();
        }
        ((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).BackInTime(FatalErrorCause.NoSeatBelt);
        // Brace state is cleared in both the passenger data and the animator, and the seated idle
        // pose is forced, so the retry starts from the same seated pose whatever pose the user had
        // at impact.
        userPassenger.isBracing = false;
        userAnimator.SetBool("Brace", false);
        userAnimator.Play("IdleSeatedStill");
        StartCoroutine(ResetSimulator());

	}

    //GAMEOVER
    private IEnumerator NoSeatBeltTaxiGameOver()
	{
		//scuotimento fotocamera con turbolenza in background
		audioSource.clip = turbulence;
		// Same timeline as NoSeatBeltGameOver, 5.8 s when fearful or 2.3 s otherwise. It differs
		// only in the cause passed to BackInTime.
		audioSource.volume = 1f;
		audioSource.Play();
        if (fearful)
            ShakeCamera.instance.Intensity = 0.5f;
        else
            ShakeCamera.instance.Intensity = 0.1f;
        yield return new WaitForSeconds(1.3f);
        if (fearful) {
            //impatto con la testa sul sedile, forte scuotimento
            audioSource.PlayOneShot(bodyHit, 1f);
        }
        audioSource.PlayOneShot(bump, 1f);
        if (fearful)
            ShakeCamera.instance.Intensity = 1.5f;
        else
            ShakeCamera.instance.Intensity = 0.5f;

        userAnimator.SetTrigger("EGOBump");
        if (fearful) {
            float hitTime = 0.35f;
            yield return new WaitForSeconds(hitTime);
			goreFader.Reset(0.5f);
			goreFader.StartFadeUp(1);
            audioSource.PlayOneShot(heartBeats, 1f);
            yield return new WaitForSeconds(1.5f - hitTime);
			ShakeCamera.instance.Intensity = 0.05f;
			yield return new WaitForSeconds(2f);
        }
		ShakeCamera.instance.Intensity = 0.0f;
        FadeInOut.instance.FadeOut(1f);
        yield return new WaitForSeconds(1f);
		if(fearful)
		{
			goreFader.Reset(0.5f);
			goreFader.StartFadeDown(1);
		}
        if (ExplosionManager.instance)
        {
            ExplosionManager.instance.Reset();
        }
        ((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).BackInTime(FatalErrorCause.NoSeatBeltTaxi);
        userPassenger.isBracing = false;
        userAnimator.SetBool("Brace", false);
        userAnimator.Play("IdleSeatedStill");
        StartCoroutine(ResetSimulator());

	}

    //GAMEOVER
    private IEnumerator NoBraceGameOver()
	{
		//scuotimento fotocamera
        if (fearful)
            ShakeCamera.instance.Intensity = 0.5f;
        else
            ShakeCamera.instance.Intensity = 0.1f;
        // Impact comes after 0.5 s instead of 1.3 s, and no turbulence clip is started, so the
        // whole sequence takes 5.0 s when fearful and 1.5 s otherwise. The rest matches the
        // seat-belt sequences.
        yield return new WaitForSeconds(0.5f);
        if (fearful) { 
            //impatto con la testa sul sedile, forte scuotimento
            audioSource.PlayOneShot(bodyHit, 1f);
        }
        audioSource.PlayOneShot(bump, 1f);
        if (fearful)
            ShakeCamera.instance.Intensity = 1.5f;
        else
            ShakeCamera.instance.Intensity = 0.5f;

        userAnimator.SetTrigger("EGOBump");
        if (fearful) {
            float hitTime = 0.35f;
            yield return new WaitForSeconds(hitTime);
			goreFader.Reset(0.5f);
			goreFader.StartFadeUp(1);
            audioSource.PlayOneShot(heartBeats, 1f);
            yield return new WaitForSeconds(1.5f - hitTime);
			ShakeCamera.instance.Intensity = 0.05f;
			yield return new WaitForSeconds(2f);
        }
		ShakeCamera.instance.Intensity = 0.0f;
        FadeInOut.instance.FadeOut(1f);
        yield return new WaitForSeconds(1f);
		if(fearful)
		{
			goreFader.Reset(0.5f);
			goreFader.StartFadeDown(1);
		}
        if (ExplosionManager.instance)
        {
            ExplosionManager.instance.Reset();
        }
        ((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).BackInTime(FatalErrorCause.NoBrace);
        userPassenger.isBracing = false;
        userAnimator.SetBool("Brace", false);
        userAnimator.Play("IdleSeatedStill");
        StartCoroutine(ResetSimulator());

	}

    //GAMEOVER
    private IEnumerator WaterDoor()
	{
		// WaterDoor and WaterOnSeats set upValue to 2 before playing DrownEffect, while
		// WaterInAisle sets it to 2.5.
		DrownEffect.instance.upValue = 2f;
		DrownEffect.instance.Play();
        yield return new WaitForSeconds(1f);
        ShakeCamera.instance.Intensity = 0.08f;
        yield return new WaitForSeconds(0.5f);
        //animazione affogaaaaa
        userAnimator.SetTrigger("EGODrown");
        // When fearful, the drown sound plays 2.2 s after the animation trigger, and the wait
        // after the trigger totals 8 s (2.2 + 5.8). Otherwise, the wait is 3 s.
        if (fearful)
        {
            float drownTime = 2.2f;
            yield return new WaitForSeconds(drownTime);
            audioSource.PlayOneShot(drown, 1f);
            yield return new WaitForSeconds(8f - drownTime);
        }
        else {
            yield return new WaitForSeconds(3f);
        }
        //tendina
        FadeInOut.instance.FadeOut(1f);
		yield return new WaitForSeconds(1f);
		//metto la porta sul livello dell'acqua
		openedDoor.StartClosingFloorLevel();
		DrownEffect.instance.Reset();
		ShakeCamera.instance.Intensity = 0;
		userAnimator.Play("Idle");
		yield return new WaitForSeconds(0.1f);
        
        // The respawn point is a child named "InsideRespawnPlace" under the opened door, so each
        // door needs such a child. No BackInTime call is made for this cause.
        userGO.transform.position = openedDoor.transform.Find("InsideRespawnPlace").position;
        StartCoroutine(ResetSimulator());

	}

    //GAMEOVER
    private IEnumerator FireDoor()
	{
		// The whole sequence, including ResetSimulator, runs only for a door that is on the wings
		// and not at floor level.
		if(openedDoor.isOnWings && !openedDoor.isFloorLevel)
		{
			yield return new WaitForSeconds(1f);
			ShakeCamera.instance.Intensity = 0.02f;
			yield return new WaitForSeconds(1f);
            if (fearful) 
            {
                audioSource.PlayOneShot(explosion, 1f);
				yield return new WaitForSeconds(0.2f);
            }
			// The prefab is spawned at the user's position and activated through the Fire
			// component's own SetActive method. It is destroyed again once the screen is black.
			Fire myFire = ((GameObject) Instantiate(Resources.Load("Prefabs/GameOverFire"), userPassenger.transform.position, Quaternion.identity)).GetComponent<Fire>();
			myFire.SetActive(true);
			yield return new WaitForSeconds(0.5f);
			// Cross-fades into the seated fire-death state over 0.2 s instead of using a trigger,
			// so the transition does not depend on animator transitions.
			userAnimator.CrossFade("EvacGameSpecific.DeathFireSeated",0.2f);
            if (fearful) { 
                audioSource.PlayOneShot(painScream, 1f);
                yield return new WaitForSeconds(2.5f);
            }
            else { 
                yield return new WaitForSeconds(2.5f);
            }
			FadeInOut.instance.FadeOut(1f);
			yield return new WaitForSeconds(1f);
			Destroy(myFire.gameObject);
			ShakeCamera.instance.Intensity = 0;
			// Restores the pose that matches where the user was, seated or on the seat block,
			// before the scenario is rewound.
			if(userPassenger.isSeated)
				userAnimator.Play("Seated.IdleSeatedStill");
			else
				userAnimator.Play("OnSeatBlock.IdleOnSeatBlockStill");
			
			yield return new WaitForSeconds(0.2f);
			((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).BackInTime(FatalErrorCause.FireDoor);
			// Destroy takes effect at the end of the frame. The door model is then given a fixed
			// local pose and its open flag is cleared, so the retry starts with the door reset.
			Destroy(openedDoor.doorModel.GetComponent<Rigidbody>());
			Destroy(openedDoor.doorModel.GetComponent<NavMeshObstacle>());
			openedDoor.doorModel.transform.localPosition = new Vector3(1.81f,4.74f,2.41f);
			openedDoor.doorModel.transform.localRotation = Quaternion.Euler(0,270,0);
			openedDoor.open = false;
            StartCoroutine(ResetSimulator());

		}
	}

    //GAMEOVER
    private IEnumerator DebrisDoor()
	{
		// Runs only for a floor-level door. It casts the manager to SMFor777Incursion, so with any
		// other scenario type the cast throws InvalidCastException. The scrap animator's "Scrap"
		// flag is set here and cleared again after the fade.
		if(openedDoor.isFloorLevel)
		{
			yield return new WaitForSeconds(1f);
			((SMFor777Incursion)SimulationManager.simulationManagerInstance).scrap.GetComponent<Animator>().SetBool("Scrap", true);
			ShakeCamera.instance.Intensity = 0.08f;
			yield return new WaitForSeconds(0.5f);
            if (fearful) {
                audioSource.PlayOneShot(bodyHit, 1f);
				yield return new WaitForSeconds(0.5f);
				goreFader.Reset(0.5f);
				goreFader.StartFadeUp(1);
				yield return new WaitForSeconds(0.5f);
                audioSource.PlayOneShot(painScream, 1f);
            }
			userAnimator.SetTrigger("EGOSmoke");
			yield return new WaitForSeconds(1.2f);
			FadeInOut.instance.FadeOut(1f);
			yield return new WaitForSeconds(1f);
			if(fearful)
			{
				goreFader.Reset(0.5f);
				goreFader.StartFadeDown(1);
			}
			((SMFor777Incursion)SimulationManager.simulationManagerInstance).scrap.GetComponent<Animator>().SetBool("Scrap", false);
			openedDoor.StartClosingFloorLevel();
			ShakeCamera.instance.Intensity = 0;
			userAnimator.Play("Idle");
			yield return new WaitForSeconds(0.1f);
            // Unlike WaterDoor, this respawn copies both position and rotation from the door's
            // "InsideRespawnPlace" child. No BackInTime call is made for this cause.
            Transform insideRespawnPlaceTransform  = openedDoor.transform.Find("InsideRespawnPlace");

            userGO.transform.position = insideRespawnPlaceTransform.position;
            userGO.transform.rotation = insideRespawnPlaceTransform.rotation;

            StartCoroutine(ResetSimulator());

		}
	}
	//GAMEOVER
	private IEnumerator WaterInAisle()
	{
		// Timing: 1 s, then shake, then 1.5 s, then the drowning wait of 8 s when fearful or 3 s
		// otherwise, then a 1 s fade. That gives 11.5 s or 6.5 s before the reset. The user is not
		// moved and the scenario is not rewound.
		DrownEffect.instance.upValue = 2.5f;
		DrownEffect.instance.Play();
		yield return new WaitForSeconds(1f);
        ShakeCamera.instance.Intensity = 0.08f;
        yield return new WaitForSeconds(1.5f);
        //animazione affoghiamo
        userAnimator.SetTrigger("EGODrown");
        if (fearful) {
            float drownTime = 2.2f;
            yield return new WaitForSeconds(drownTime);
            audioSource.PlayOneShot(drown, 1f);
            yield return new WaitForSeconds(8f - drownTime);
        }
        else {
            yield return new WaitForSeconds(3f);
        }
        //tendina
        FadeInOut.instance.FadeOut(1f);
		yield return new WaitForSeconds(1f);
		DrownEffect.instance.Reset();
		ShakeCamera.instance.Intensity = 0;
		userAnimator.Play("Idle");
		yield return new WaitForSeconds(0.1f);

        StartCoroutine(ResetSimulator());

	}

    //GAMEOVER
    private IEnumerator BurstOnAisle()
	{
		// The position is saved before the death animation, because the death is played in place
		// and the user is put back here afterwards.
		Vector3 beforeKOPosition = userPassenger.transform.position;
		//fuoco&rumore
		ShakeCamera.instance.Intensity = 0.02f;
		userAnimator.SetBool("BentDown",false);
        if (fearful) {
            audioSource.PlayOneShot(explosion, 1f);
            yield return new WaitForSeconds(1f);
        }
		// Polls every 0.1 s until layer 0 reaches the state named "Idle", clearing BentDown on
		// each pass. There is no timeout, so an animator that never reaches Idle keeps the
		// sequence waiting.
		while(!userAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			userAnimator.SetBool("BentDown",false);
			yield return new WaitForSeconds(0.1f);
		}
		userAnimator.SetTrigger("EGOFire");
		Fire myFire = ((GameObject) Instantiate(Resources.Load("Prefabs/GameOverFire"), userPassenger.transform.position, Quaternion.identity)).GetComponent<Fire>();
		myFire.SetActive(true);
        if (fearful) { 
		    audioSource.PlayOneShot(painScream, 1f);
		    yield return new WaitForSeconds(2f);
        }
        else {
            yield return new WaitForSeconds(2f);
        }
		//tendina
		FadeInOut.instance.FadeOut(1f);
		yield return new WaitForSeconds(1f);
		Destroy(myFire.gameObject);
		ShakeCamera.instance.Intensity = 0;
		userAnimator.Play("Idle");
		yield return new WaitForSeconds(0.1f);
		// If the passenger data says the user was bent down, the animator is returned to that
		// posture, so the retry matches the pre-death stance.
		if(userPassenger.isBentDown)
		{
			userAnimator.SetBool("BentDown",true);
			yield return new WaitForSeconds(0.1f);
		}	
		// Restores the saved position first. The aisle check below may then replace only its x.
		userPassenger.transform.position = beforeKOPosition;
		yield return new WaitForSeconds(0.1f);
		//controllo percorso dove mi porta il giocatore
		if(userPassenger.currentAisles.Find(x => (x.aisleName == Aisle.AisleName.From1To2L || x.aisleName == Aisle.AisleName.From2To3L  || x.aisleName == Aisle.AisleName.From3To4L  || x.aisleName == Aisle.AisleName.From4To5L)) != null)
		{
			// Left aisle segments are checked first, then right ones, then wing segments. x snaps
			// to the x of From3To4L, From3To4R or WingsTo1, while y and z keep their saved values.
			// For example, with From1To2R and no left segment in currentAisles, x becomes
			// From3To4R's x. If no listed segment matches, the saved position stands.
			userPassenger.transform.position = new Vector3(GameObject.Find("From3To4L").transform.position.x,beforeKOPosition.y,beforeKOPosition.z);
		}
		else if(userPassenger.currentAisles.Find(x => (x.aisleName == Aisle.AisleName.From1To2R || x.aisleName == Aisle.AisleName.From2To3R  || x.aisleName == Aisle.AisleName.From3To4R  || x.aisleName == Aisle.AisleName.From4To5R)) != null)
		{
			userPassenger.transform.position = new Vector3(GameObject.Find("From3To4R").transform.position.x,beforeKOPosition.y,beforeKOPosition.z);
		}
		else if(userPassenger.currentAisles.Find(x => (x.aisleName == Aisle.AisleName.WingsTo1 || x.aisleName == Aisle.AisleName.WingsTo2) ) != null)
		{
			userPassenger.transform.position = new Vector3(GameObject.Find("WingsTo1").transform.position.x,beforeKOPosition.y,beforeKOPosition.z);
		}
        

        ((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).BackInTime(FatalErrorCause.BurstOnAisle);
        StartCoroutine(ResetSimulator());

	}

    //GAMEOVER
    private IEnumerator BurstBecauseOfLuggager()
	{
	
		//fuoco&rumore
		ShakeCamera.instance.Intensity = 0.02f;
		// Same fire sequence as BurstOnAisle, waiting for Idle with no timeout, but the user's
		// position is neither saved nor changed. Only the posture is restored before the rewind.
		userAnimator.SetBool("BentDown",false);
        if (fearful) {
            audioSource.PlayOneShot(explosion, 1f);
            yield return new WaitForSeconds(1f);
        }
        while (!userAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			userAnimator.SetBool("BentDown",false);
			yield return new WaitForSeconds(0.1f);
		}
		userAnimator.SetTrigger("EGOFire");
		Fire myFire = ((GameObject) Instantiate(Resources.Load("Prefabs/GameOverFire"), userPassenger.transform.position, Quaternion.identity)).GetComponent<Fire>();
		myFire.SetActive(true);
        if (fearful) {
            audioSource.PlayOneShot(painScream, 1f);
            yield return new WaitForSeconds(2f);
        }
        else {
            yield return new WaitForSeconds(2f);
        }
        //tendina
        FadeInOut.instance.FadeOut(1f);
		yield return new WaitForSeconds(1f);
		Destroy(myFire.gameObject);
		ShakeCamera.instance.Intensity = 0;
		userAnimator.Play("Idle");
		yield return new WaitForSeconds(0.1f);
		if(userPassenger.isBentDown)
		{
			userAnimator.SetBool("BentDown",true);
			yield return new WaitForSeconds(0.1f);
		}

        ((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).BackInTime(FatalErrorCause.BurstBecauseOfLuggager);
        StartCoroutine(ResetSimulator());

	}

    //GAMEOVER
    private IEnumerator BurstOnSeats()
	{
		//fuoco&rumore
		ShakeCamera.instance.Intensity = 0.02f;
		// The user stays seated: a 0.2 s pause, an extra 1 s for the explosion when fearful, then
		// the seated fire-death cross-fade and 2.5 s of fire, followed by a 1 s fade.
		yield return new WaitForSeconds(0.2f);
        if (fearful) {
            audioSource.PlayOneShot(explosion, 1f);
            yield return new WaitForSeconds(1f);
        }
        userAnimator.CrossFade("EvacGameSpecific.DeathFireSeated",0.2f);
		Fire myFire = ((GameObject) Instantiate(Resources.Load("Prefabs/GameOverFire"), userPassenger.transform.position, Quaternion.identity)).GetComponent<Fire>();
		myFire.SetActive(true);
        if (fearful) {
            audioSource.PlayOneShot(painScream, 1f);
            yield return new WaitForSeconds(2.5f);
        }
        else {
            yield return new WaitForSeconds(2.5f);
        }
        //tendina
        FadeInOut.instance.FadeOut(1f);
		yield return new WaitForSeconds(1f);
		Destroy(myFire.gameObject);
		ShakeCamera.instance.Intensity = 0;
		if(userPassenger.isSeated)
			userAnimator.Play("Seated.IdleSeatedStill");
		else
			userAnimator.Play("OnSeatBlock.IdleOnSeatBlockStill");
		
		yield return new WaitForSeconds(0.2f);
        ((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).BackInTime(FatalErrorCause.BurstOnSeats);
        StartCoroutine(ResetSimulator());
		
	}
	
	//GAMEOVER
	private IEnumerator SmokeGameOver()
	{
		//effetto fumo
		ShakeCamera.instance.Intensity = 0.02f;
		// Plays the smoke death in place: 0.2 s, the trigger, 2 s, then a 1 s fade. Neither the
		// position nor the scenario time is reset before ResetSimulator.
		yield return new WaitForSeconds(0.2f);
        userAnimator.SetTrigger("EGOSmoke");
        if (fearful) {
            audioSource.PlayOneShot(suffocation, 1f);
            yield return new WaitForSeconds(2f);
        }
        else {
            yield return new WaitForSeconds(2f);
        }
        FadeInOut.instance.FadeOut(1f);
		yield return new WaitForSeconds(1f);
		ShakeCamera.instance.Intensity = 0;
		userAnimator.Play("Idle");
		yield return new WaitForSeconds(0.1f);
		//reset 
		StartCoroutine(ResetSimulator());
	}
	
	//GAMEOVER
	private IEnumerator LongSmokeGameOver()
	{
		//effetto fumo
		ShakeCamera.instance.Intensity = 0.02f;
		// Unlike SmokeGameOver, it first waits for Idle (with no timeout), restores BentDown
		// afterwards and rewinds the scenario with BackInTime.
		while(!userAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			userAnimator.SetBool("BentDown",false);
			yield return new WaitForSeconds(0.1f);
		}
		userAnimator.SetTrigger("EGOSmoke");
        if (fearful) {
            audioSource.PlayOneShot(suffocation, 1f);
            yield return new WaitForSeconds(2f);
        }
        else {
            yield return new WaitForSeconds(2f);
        }
        FadeInOut.instance.FadeOut(1f);
		yield return new WaitForSeconds(1f);
		ShakeCamera.instance.Intensity = 0;
		userAnimator.Play("Idle");
		yield return new WaitForSeconds(0.1f);
		if(userPassenger.isBentDown)
		{
			userAnimator.SetBool("BentDown",true);
			yield return new WaitForSeconds(0.1f);
		}
        ((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).BackInTime(FatalErrorCause.LongInsideSmoke);
        //reset 
        StartCoroutine(ResetSimulator());
	}
	//GAMEOVER
	private IEnumerator NoOxygenMaskGameOver()
	{
		// Reuses the EGOBump trigger. Total before the reset is 0.2 + 1.5 + 1 + 0.1 = 2.8 s,
		// whether or not the user is fearful.
		ShakeCamera.instance.Intensity = 0.02f;
		yield return new WaitForSeconds(0.2f);
		userAnimator.SetTrigger("EGOBump");
        if (fearful) {
            audioSource.PlayOneShot(suffocation, 1f);
            yield return new WaitForSeconds(1.5f);
        }
        else {
            yield return new WaitForSeconds(1.5f);
        }
        FadeInOut.instance.FadeOut(1f);
		yield return new WaitForSeconds(1f);
		ShakeCamera.instance.Intensity = 0;
		userAnimator.Play("Idle");
		yield return new WaitForSeconds(0.1f);

        ((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).BackInTime(FatalErrorCause.NoOxygenMask);
        StartCoroutine(ResetSimulator());
		
	}

    //GAMEOVER
    private IEnumerator WaterOnSeats()
	{
		// Like WaterInAisle with upValue 2, but no animation trigger is set and the animator pose
		// is not reset afterwards. The user is not moved.
		DrownEffect.instance.upValue = 2f;
		DrownEffect.instance.Play();
		yield return new WaitForSeconds(1f);
        ShakeCamera.instance.Intensity = 0.08f;
        yield return new WaitForSeconds(1.5f);
        if (fearful) {
            float drownTime = 2.2f;
            yield return new WaitForSeconds(drownTime);
            audioSource.PlayOneShot(drown, 1f);
            yield return new WaitForSeconds(8f - drownTime);
        }
        else {
            yield return new WaitForSeconds(3f);
        }
        //tendina
        FadeInOut.instance.FadeOut(1f);
		yield return new WaitForSeconds(1f);
		DrownEffect.instance.Reset();
		ShakeCamera.instance.Intensity = 0;
		yield return new WaitForSeconds(0.1f);
        StartCoroutine(ResetSimulator());

	}

    //GAMEOVER
    private IEnumerator WaterSlip()
	{
        // When fearful, the splash plays 1.5 s after the slip trigger and the wait totals 7.5 s.
        // Otherwise it is 2 s. The user is then respawned outside the exit chosen earlier.
        ShakeCamera.instance.Intensity = 0.08f;
        userAnimator.SetTrigger("EGOSlip");
        if (fearful) {
            float timeSplsh = 1.5f;
            yield return new WaitForSeconds(timeSplsh);
            audioSource.PlayOneShot(splash, 1f);
            yield return new WaitForSeconds(7.5f - timeSplsh);
        }
        else {
            yield return new WaitForSeconds(2f);
        }

        FadeInOut.instance.FadeOut(1f);
        yield return new WaitForSeconds(1f);
		userAnimator.Play("Idle");
		yield return new WaitForSeconds(0.1f);

        // chosenExit must name an active object that has a child called "OutsideRespawnPlace";
        // otherwise Find returns null and this line throws.
        userGO.transform.position = GameObject.Find(userPassenger.chosenExit).transform.Find("OutsideRespawnPlace").position;

        ShakeCamera.instance.Intensity = 0;

        StartCoroutine(ResetSimulator());
	}

    //GAMEOVER
    private IEnumerator FallFromWings()
	{
        // When fearful, the blood and body-hit sound come 1 s into the slip, and the shake drops
        // to 0.05 a second later. Otherwise there is only a 1 s wait. The respawn uses the same
        // chosenExit point as WaterSlip, followed by BackInTime.
        ShakeCamera.instance.Intensity = 0.08f;
        userAnimator.SetTrigger("EGOSlip");
        if (fearful) {
            yield return new WaitForSeconds(1f);
			goreFader.Reset(0.5f);
			goreFader.StartFadeUp(1);
            audioSource.PlayOneShot(bodyHit, 1f);
			yield return new WaitForSeconds(1f);
            ShakeCamera.instance.Intensity = 0.05f;
        }
        else {
            yield return new WaitForSeconds(1f);
        }
        FadeInOut.instance.FadeOut(1f);
        yield return new WaitForSeconds(1f);
		if(fearful)
		{
			goreFader.Reset(0.5f);
			goreFader.StartFadeDown(1);
		}
		userAnimator.Play("Idle");
		yield return new WaitForSeconds(0.1f);
		userGO.transform.position = GameObject.Find(userPassenger.chosenExit).transform.Find("OutsideRespawnPlace").position;

        ShakeCamera.instance.Intensity = 0;
        ((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).BackInTime(FatalErrorCause.FallFromWings);
        StartCoroutine(ResetSimulator());
	}

    //GAMEOVER
    private IEnumerator HurtInUnsafeArea()
	{
		//fuoco&rumore
		ShakeCamera.instance.Intensity = 0.08f;
        // No fire prefab is spawned here; only the EGOFire trigger is set. Both branches wait 2 s
        // after the trigger, and the fearful branch adds a 1 s explosion lead-in before it.
        if (fearful) {
            audioSource.PlayOneShot(explosion, 1f);
            yield return new WaitForSeconds(1f);
			goreFader.Reset(0.5f);
			goreFader.StartFadeUp(1);
			audioSource.PlayOneShot(bodyHit, 1f);
        }
        userAnimator.SetTrigger("EGOFire");
        if (fearful) {
            yield return new WaitForSeconds(2f);
        }
        else {
            yield return new WaitForSeconds(2f);
        }
        //tendina
        FadeInOut.instance.FadeOut(1f);
		yield return new WaitForSeconds(1f);
		if(fearful)
		{
			goreFader.Reset(0.5f);
			goreFader.StartFadeDown(1);
		}
		ShakeCamera.instance.Intensity = 0;
		userAnimator.Play("Idle");
		yield return new WaitForSeconds(0.1f);

        ((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).BackInTime(FatalErrorCause.HurtInUnsafeArea);
        StartCoroutine(ResetSimulator());
	}
	
	//NOGAMEOVER
	private IEnumerator EarlyInflateLiveVest() {	
		// Not a death. It plays a voice clip through the scene's "2DSoundEvent" source, shows a
		// subtitle if enabled, waits 6 s, and then undoes the inflation behind a fade. The clip
		// path points to the English folder for every language, while the subtitle text follows
		// subtitleLanguage.
		AudioSource eventAudioSource = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
		eventAudioSource.loop = false;
		eventAudioSource.clip = ((AudioClip) Resources.Load("Sounds/EvacGameSounds/Shared/English/GP_InflateOutside"));
	    eventAudioSource.volume = 1f;
        eventAudioSource.Play();
        // Subtitles need both the manager's setting and a live SubtitleManager, checked with
        // Unity's object truthiness.
        if (SimulationManager.simulationManagerInstance.useSubtitles && SubtitleManager.subtitleManagerInstance)
        {
            if (SimulationManager.simulationManagerInstance.subtitleLanguage == ElevaidEnums.ElevaidSupportedLanguages.Italiano)
            {
                SubtitleManager.subtitleManagerInstance.StartNewSubtitle("No! Non dovevi gonfiarla adesso!\\nNon hai sentito? Bisogna gonfiarla solo quando si sta per uscire!");

            }
            else
            {
                SubtitleManager.subtitleManagerInstance.StartNewSubtitle("No! You have not to inflate it now!\\nHaven't you heard? You should inflate it only when leaving the aircraft!");

            }
        }
        yield return new WaitForSeconds(6f);
        //tendina
        FadeInOut.instance.FadeOut(1f);
		yield return new WaitForSeconds(1f);
		// Clears the inflated flag and sets blend shape 0 of the LifeVest mesh to weight 100, so
		// the next attempt starts with the vest in that shape.
		userPassenger.hasInflatedLiveVest = false;
		userPassenger.transform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/LifeVest").GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0,100);

		StartCoroutine(ResetSimulator());
		
	}
    /// <summary>
    /// Shows the tip, waits for a touch or a timeout, hides the tip, then hands control back and
    /// fades the scene in. From its start to the end of the fade-in takes at least about 5 s (3 + 1
    /// + 1) and at most about 9 s (3 + 4 + 1 + 1).
    /// </summary>
    private IEnumerator ResetSimulator() {

        visualizeMessage = true;
        // Cleared here, so a touch made before this point does not skip the message. A touch
        // during the next 3 s does set the flag again, and the loop below then exits on its first
        // pass.
        dismissErrorMessage = false;
		showMessageFader.Reset(1f);
        showMessageFader.StartFadeUp(1);

        yield return new WaitForSeconds(3f);

        touchToContinueText.enabled = true;
        float time1 = 0;
        // Sums frame time until 4 s have passed, or leaves as soon as a touch has set
        // dismissErrorMessage.
        while (time1 < 4f)
        {
            if (dismissErrorMessage)
                break;
            time1 += Time.deltaTime;
            yield return null;
        }
        showMessageFader.Reset(1f);
        showMessageFader.StartFadeDown(1);

        yield return new WaitForSeconds(1f);
        touchToContinueText.enabled = false;

        visualizeMessage = false;
        // Controls and the clock at speed 1 come back before FadeIn starts, so the user can act
        // while the scene is still fading in.
        userControls.EnableInteraction();
        SimulationManager.simulationManagerInstance.simulationClockSpeed = 1;
        FadeInOut.instance.FadeIn(1f);
        yield return new WaitForSeconds(1f);


    }

    /// <summary>
    /// Called every frame from Update. Message alpha follows showMessageFader while
    /// visualizeMessage is true and is 0 otherwise. The blood overlay is drawn whenever goreFader
    /// is above zero.
    /// </summary>
    private void DrawNewGUI() {
        if (visualizeMessage) {
            // The panel's alpha is capped at 0.85 so it never becomes fully opaque: a fader value
            // of 1 gives 0.85, and 0.5 gives 0.5. The text, image and prompt use the fader value
            // uncapped.
            textPanel.color = new Color(1f, 1f, 1f, Mathf.Min(showMessageFader.GetCosValue(), 0.85f));
            gameOverText.color = new Color(1f, 1f, 1f, showMessageFader.GetCosValue());
            gameOverText.text = actualString;
            gameOverImage.color = new Color(1f, 1f, 1f, showMessageFader.GetCosValue());
            gameOverImage.sprite = actualSprite;
            touchToContinueText.color = new Color(1f, 1f, 1f, showMessageFader.GetCosValue());
        }
        else {
            textPanel.color = new Color(1f, 1f, 1f, 0f);
            gameOverText.color = new Color(1f, 1f, 1f, 0f);
            gameOverImage.color = new Color(1f, 1f, 1f, 0f);
            touchToContinueText.color = new Color(1f, 1f, 1f, 0f);
        }

		// The pulse term a follows sin(Time.time × 5), repeating about every 1.26 s (2π / 5). For
		// example, sin = 1 gives a = 0.4, sin = 0 gives 0.2 and sin = −1 gives 0. With a fader
		// value of 1, the alpha therefore swings between 0.6 and 1.0.
		if (goreFader.GetValue() > 0)
		{
			float a = Mathf.Lerp(0, 0.4f, ((Mathf.Sin(Time.time * 5) + 1) * 0.5f));
			bloodPanel.color = new Color(1f, 1f, 1f, goreFader.GetCosValue() * 0.6f + a);
		}
		else
			bloodPanel.color = new Color(1f, 1f, 1f, 0f);
	} 
}
