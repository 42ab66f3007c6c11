// Choices of the simulation and the device. Each keeps the values 0, 1, 2... in declaration
// order, because LevelSelectionMenu casts a grid index back to the enum.
namespace ElevaidEnums {
	public enum CameraAndControlMode { Auto_Camera_Control, First_Person_Passive, First_Person_Active, First_Person_Active_Plus_Overview }

	// Any value but FromBeginning starts the scenario at its last flight phase, the impact.
	public enum FlightPhasesToSimulate { FromBeginning, FromImpact }

	public enum OutputDevice { DesktopMonitor, MobileDisplay, OculusRift, SonyHMD }

	public enum InputDevice { MouseAndKeyboard, XboxController }

	public enum ElevaidSupportedLanguages { English, Italiano }
}
