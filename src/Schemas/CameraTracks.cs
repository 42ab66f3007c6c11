using System;
using System.Xml.Serialization;

namespace Schemas {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class CameraTracksType {
		
		private CameraShakeTrackType cameraShakeTrackField;
		
		public CameraShakeTrackType CameraShakeTrack {
			get {
				return this.cameraShakeTrackField;
			}
			set {
				this.cameraShakeTrackField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class CameraShakeTrackType {
		
		private CameraShakeEventType[] cameraShakeEventField;
		
		[System.Xml.Serialization.XmlElementAttribute("CameraShakeEvent")]
		public CameraShakeEventType[] CameraShakeEvent {
			get {
				return this.cameraShakeEventField;
			}
			set {
				this.cameraShakeEventField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class CameraShakeEventType {
		
		private System.DateTime timeStampField;
		
		private double intensityField;
		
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
	}
}
