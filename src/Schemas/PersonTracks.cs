using System;
using System.Xml.Serialization;

namespace Schemas {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class PassengerTrackType {
		
		private string[] tagField;
		
		private QualityType qualityField;
		
		private GenderType genderField;
		
		private AgeRangeType ageRangeField;
		
		private SeatType initialSeatField;
		
		private PersonBehaviorEventType[] personBehaviorEventField;
		
		[System.Xml.Serialization.XmlElementAttribute("Tag")]
		public string[] Tag {
			get {
				return this.tagField;
			}
			set {
				this.tagField = value;
			}
		}
		
		public QualityType Quality {
			get {
				return this.qualityField;
			}
			set {
				this.qualityField = value;
			}
		}
		
		public GenderType Gender {
			get {
				return this.genderField;
			}
			set {
				this.genderField = value;
			}
		}
		
		public AgeRangeType AgeRange {
			get {
				return this.ageRangeField;
			}
			set {
				this.ageRangeField = value;
			}
		}
		
		public SeatType InitialSeat {
			get {
				return this.initialSeatField;
			}
			set {
				this.initialSeatField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("PersonBehaviorEvent")]
		public PersonBehaviorEventType[] PersonBehaviorEvent {
			get {
				return this.personBehaviorEventField;
			}
			set {
				this.personBehaviorEventField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class CrewTrackType {
		
		private string[] tagField;
		
		private GenderType genderField;
		
		private PositionType initialPositionField;
		
		private PersonBehaviorEventType[] personBehaviorEventField;
		
		[System.Xml.Serialization.XmlElementAttribute("Tag")]
		public string[] Tag {
			get {
				return this.tagField;
			}
			set {
				this.tagField = value;
			}
		}
		
		public GenderType Gender {
			get {
				return this.genderField;
			}
			set {
				this.genderField = value;
			}
		}
		
		public PositionType InitialPosition {
			get {
				return this.initialPositionField;
			}
			set {
				this.initialPositionField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("PersonBehaviorEvent")]
		public PersonBehaviorEventType[] PersonBehaviorEvent {
			get {
				return this.personBehaviorEventField;
			}
			set {
				this.personBehaviorEventField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class SeatType {
		
		private int rowField;
		
		private SeatColumnType columnField;
		
		public int Row {
			get {
				return this.rowField;
			}
			set {
				this.rowField = value;
			}
		}
		
		public SeatColumnType Column {
			get {
				return this.columnField;
			}
			set {
				this.columnField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class PersonBehaviorEventType {
		
		private System.DateTime timeStampField;
		
		private PersonBehaviorType behaviorField;
		
		public System.DateTime TimeStamp {
			get {
				return this.timeStampField;
			}
			set {
				this.timeStampField = value;
			}
		}
		
		public PersonBehaviorType Behavior {
			get {
				return this.behaviorField;
			}
			set {
				this.behaviorField = value;
			}
		}
	}
}
