using System;
using System.Xml.Serialization;

namespace Schemas {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class SettingTracksType {
		
		private FlightPhaseTrackType flightPhaseTrackField;
		
		private AltitudeTrackType altitudeTrackField;
		
		private SpeedTrackType speedTrackField;
		
		private PlaceTrackType placeTrackField;
		
		public FlightPhaseTrackType FlightPhaseTrack {
			get {
				return this.flightPhaseTrackField;
			}
			set {
				this.flightPhaseTrackField = value;
			}
		}
		
		public AltitudeTrackType AltitudeTrack {
			get {
				return this.altitudeTrackField;
			}
			set {
				this.altitudeTrackField = value;
			}
		}
		
		public SpeedTrackType SpeedTrack {
			get {
				return this.speedTrackField;
			}
			set {
				this.speedTrackField = value;
			}
		}
		
		public PlaceTrackType PlaceTrack {
			get {
				return this.placeTrackField;
			}
			set {
				this.placeTrackField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class FlightPhaseTrackType {
		
		private FlightPhaseEventType[] flightPhaseEventField;
		
		[System.Xml.Serialization.XmlElementAttribute("FlightPhaseEvent")]
		public FlightPhaseEventType[] FlightPhaseEvent {
			get {
				return this.flightPhaseEventField;
			}
			set {
				this.flightPhaseEventField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class FlightPhaseEventType {
		
		private System.DateTime timeStampField;
		
		private FlightPhaseType flightPhaseField;
		
		public System.DateTime TimeStamp {
			get {
				return this.timeStampField;
			}
			set {
				this.timeStampField = value;
			}
		}
		
		public FlightPhaseType FlightPhase {
			get {
				return this.flightPhaseField;
			}
			set {
				this.flightPhaseField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class AltitudeTrackType {
		
		private AltitudeEventType[] altitudeEventField;
		
		[System.Xml.Serialization.XmlElementAttribute("AltitudeEvent")]
		public AltitudeEventType[] AltitudeEvent {
			get {
				return this.altitudeEventField;
			}
			set {
				this.altitudeEventField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class AltitudeEventType {
		
		private System.DateTime timeStampField;
		
		private double altitudeField;
		
		public System.DateTime TimeStamp {
			get {
				return this.timeStampField;
			}
			set {
				this.timeStampField = value;
			}
		}
		
		public double Altitude {
			get {
				return this.altitudeField;
			}
			set {
				this.altitudeField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class SpeedTrackType {
		
		private SpeedEventType[] speedEventField;
		
		[System.Xml.Serialization.XmlElementAttribute("SpeedEvent")]
		public SpeedEventType[] SpeedEvent {
			get {
				return this.speedEventField;
			}
			set {
				this.speedEventField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class SpeedEventType {
		
		private System.DateTime timeStampField;
		
		private double speedField;
		
		public System.DateTime TimeStamp {
			get {
				return this.timeStampField;
			}
			set {
				this.timeStampField = value;
			}
		}
		
		public double Speed {
			get {
				return this.speedField;
			}
			set {
				this.speedField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class PlaceTrackType {
		
		private PlaceEventType[] placeEventField;
		
		[System.Xml.Serialization.XmlElementAttribute("PlaceEvent")]
		public PlaceEventType[] PlaceEvent {
			get {
				return this.placeEventField;
			}
			set {
				this.placeEventField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class PlaceEventType {
		
		private System.DateTime timeStampField;
		
		private PlaceType placeField;
		
		public System.DateTime TimeStamp {
			get {
				return this.timeStampField;
			}
			set {
				this.timeStampField = value;
			}
		}
		
		public PlaceType Place {
			get {
				return this.placeField;
			}
			set {
				this.placeField = value;
			}
		}
	}
}
