using System;
using System.Xml.Serialization;

namespace Schemas {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class DynamicDataType {
		
		private SettingTracksType settingTracksField;
		
		private CameraTracksType cameraTracksField;
		
		private PassengerTrackType[] passengersTracksField;
		
		private CrewTrackType[] crewTracksField;
		
		private AircraftTracksType aircraftTracksField;
		
		private AudioTrackType[] audioTracksField;
		
		public SettingTracksType SettingTracks {
			get {
				return this.settingTracksField;
			}
			set {
				this.settingTracksField = value;
			}
		}
		
		public CameraTracksType CameraTracks {
			get {
				return this.cameraTracksField;
			}
			set {
				this.cameraTracksField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute("PassengerTrack", IsNullable=false)]
		public PassengerTrackType[] PassengersTracks {
			get {
				return this.passengersTracksField;
			}
			set {
				this.passengersTracksField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute("CrewTrack", IsNullable=false)]
		public CrewTrackType[] CrewTracks {
			get {
				return this.crewTracksField;
			}
			set {
				this.crewTracksField = value;
			}
		}
		
		public AircraftTracksType AircraftTracks {
			get {
				return this.aircraftTracksField;
			}
			set {
				this.aircraftTracksField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute("AudioTrack", IsNullable=false)]
		public AudioTrackType[] AudioTracks {
			get {
				return this.audioTracksField;
			}
			set {
				this.audioTracksField = value;
			}
		}
	}
}
