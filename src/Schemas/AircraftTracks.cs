using System;
using System.Xml.Serialization;

namespace Schemas {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class AircraftTracksType {
		
		private DoorStatusTrackType[] doorStatusTrackField;
		
		private SlideStatusTrackType[] slideStatusTrackField;
		
		private WaterTrackType[] waterTrackField;
		
		private SmokeTrackType[] smokeTrackField;
		
		private FireTrackType[] fireTrackField;
		
		[System.Xml.Serialization.XmlElementAttribute("DoorStatusTrack")]
		public DoorStatusTrackType[] DoorStatusTrack {
			get {
				return this.doorStatusTrackField;
			}
			set {
				this.doorStatusTrackField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("SlideStatusTrack")]
		public SlideStatusTrackType[] SlideStatusTrack {
			get {
				return this.slideStatusTrackField;
			}
			set {
				this.slideStatusTrackField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("WaterTrack")]
		public WaterTrackType[] WaterTrack {
			get {
				return this.waterTrackField;
			}
			set {
				this.waterTrackField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("SmokeTrack")]
		public SmokeTrackType[] SmokeTrack {
			get {
				return this.smokeTrackField;
			}
			set {
				this.smokeTrackField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("FireTrack")]
		public FireTrackType[] FireTrack {
			get {
				return this.fireTrackField;
			}
			set {
				this.fireTrackField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class DoorStatusTrackType {
		
		private string exitNameField;
		
		private DoorStatusEventType[] doorStatusEventField;
		
		public string ExitName {
			get {
				return this.exitNameField;
			}
			set {
				this.exitNameField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("DoorStatusEvent")]
		public DoorStatusEventType[] DoorStatusEvent {
			get {
				return this.doorStatusEventField;
			}
			set {
				this.doorStatusEventField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class DoorStatusEventType {
		
		private System.DateTime timeStampField;
		
		private bool openableField;
		
		public System.DateTime TimeStamp {
			get {
				return this.timeStampField;
			}
			set {
				this.timeStampField = value;
			}
		}
		
		public bool Openable {
			get {
				return this.openableField;
			}
			set {
				this.openableField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class SlideStatusTrackType {
		
		private string exitNameField;
		
		private SlideStatusEventType[] slideStatusEventField;
		
		public string ExitName {
			get {
				return this.exitNameField;
			}
			set {
				this.exitNameField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("SlideStatusEvent")]
		public SlideStatusEventType[] SlideStatusEvent {
			get {
				return this.slideStatusEventField;
			}
			set {
				this.slideStatusEventField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class SlideStatusEventType {
		
		private System.DateTime timeStampField;
		
		private bool deployableField;
		
		public System.DateTime TimeStamp {
			get {
				return this.timeStampField;
			}
			set {
				this.timeStampField = value;
			}
		}
		
		public bool Deployable {
			get {
				return this.deployableField;
			}
			set {
				this.deployableField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class WaterTrackType {
		
		private WaterKindType waterKindField;
		
		private WaterEventType[] waterEventField;
		
		public WaterKindType WaterKind {
			get {
				return this.waterKindField;
			}
			set {
				this.waterKindField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("WaterEvent")]
		public WaterEventType[] WaterEvent {
			get {
				return this.waterEventField;
			}
			set {
				this.waterEventField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class WaterEventType {
		
		private System.DateTime timeStampField;
		
		private double intensityField;
		
		private double lengthField;
		
		private PositionType positionField;
		
		private Vector3Type rotationField;
		
		public System.DateTime TimeStamp {
			get {
				return this.timeStampField;
			}
			set {
				this.timeStampField = value;
			}
		}
		
		public double Intensity {
			get {
				return this.intensityField;
			}
			set {
				this.intensityField = value;
			}
		}
		
		public double Length {
			get {
				return this.lengthField;
			}
			set {
				this.lengthField = value;
			}
		}
		
		public PositionType Position {
			get {
				return this.positionField;
			}
			set {
				this.positionField = value;
			}
		}
		
		public Vector3Type Rotation {
			get {
				return this.rotationField;
			}
			set {
				this.rotationField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class SmokeTrackType {
		
		private SmokeKindType smokeKindField;
		
		private SmokeEventType[] smokeEventField;
		
		public SmokeKindType SmokeKind {
			get {
				return this.smokeKindField;
			}
			set {
				this.smokeKindField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("SmokeEvent")]
		public SmokeEventType[] SmokeEvent {
			get {
				return this.smokeEventField;
			}
			set {
				this.smokeEventField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class SmokeEventType {
		
		private System.DateTime timeStampField;
		
		private double densityField;
		
		private Vector3Type sizeField;
		
		private PositionType positionField;
		
		public System.DateTime TimeStamp {
			get {
				return this.timeStampField;
			}
			set {
				this.timeStampField = value;
			}
		}
		
		public double Density {
			get {
				return this.densityField;
			}
			set {
				this.densityField = value;
			}
		}
		
		public Vector3Type Size {
			get {
				return this.sizeField;
			}
			set {
				this.sizeField = value;
			}
		}
		
		public PositionType Position {
			get {
				return this.positionField;
			}
			set {
				this.positionField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class FireTrackType {
		
		private FireEventType[] fireEventField;
		
		[System.Xml.Serialization.XmlElementAttribute("FireEvent")]
		public FireEventType[] FireEvent {
			get {
				return this.fireEventField;
			}
			set {
				this.fireEventField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class FireEventType {
		
		private System.DateTime timeStampField;
		
		private Vector3Type sizeField;
		
		private PositionType positionField;
		
		public System.DateTime TimeStamp {
			get {
				return this.timeStampField;
			}
			set {
				this.timeStampField = value;
			}
		}
		
		public Vector3Type Size {
			get {
				return this.sizeField;
			}
			set {
				this.sizeField = value;
			}
		}
		
		public PositionType Position {
			get {
				return this.positionField;
			}
			set {
				this.positionField = value;
			}
		}
	}
}
