using System;
using System.Xml.Serialization;

namespace Schemas {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class AudioTrackType {
		
		private PlaceholderPositionType sourceField;
		
		private AudioEventType[] audioEventField;
		
		public PlaceholderPositionType Source {
			get {
				return this.sourceField;
			}
			set {
				this.sourceField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("AudioEvent")]
		public AudioEventType[] AudioEvent {
			get {
				return this.audioEventField;
			}
			set {
				this.audioEventField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class AudioEventType {
		
		private System.DateTime timeStampField;
		
		private string resourceNameField;
		
		private bool loopField;
		
		private double volumeField;
		
		private string subtitleField;
		
		private string italianSubtitleField;
		
		public System.DateTime TimeStamp {
			get {
				return this.timeStampField;
			}
			set {
				this.timeStampField = value;
			}
		}
		
		public string ResourceName {
			get {
				return this.resourceNameField;
			}
			set {
				this.resourceNameField = value;
			}
		}
		
		public bool Loop {
			get {
				return this.loopField;
			}
			set {
				this.loopField = value;
			}
		}
		
		public double Volume {
			get {
				return this.volumeField;
			}
			set {
				this.volumeField = value;
			}
		}
		
		public string Subtitle {
			get {
				return this.subtitleField;
			}
			set {
				this.subtitleField = value;
			}
		}
		
		public string ItalianSubtitle {
			get {
				return this.italianSubtitleField;
			}
			set {
				this.italianSubtitleField = value;
			}
		}
	}
}
