using System;
using System.Xml.Serialization;

namespace Schemas {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class MandatoryDataType {
		
		private string seatMapNameField;
		
		private int passengerNumberField;
		
		private int cabinCrewNumberField;
		
		private AircraftModelType aircraftModelField;
		
		private int postImpactRotationField;
		
		public string SeatMapName {
			get {
				return this.seatMapNameField;
			}
			set {
				this.seatMapNameField = value;
			}
		}
		
		public int PassengerNumber {
			get {
				return this.passengerNumberField;
			}
			set {
				this.passengerNumberField = value;
			}
		}
		
		public int CabinCrewNumber {
			get {
				return this.cabinCrewNumberField;
			}
			set {
				this.cabinCrewNumberField = value;
			}
		}
		
		public AircraftModelType AircraftModel {
			get {
				return this.aircraftModelField;
			}
			set {
				this.aircraftModelField = value;
			}
		}
		
		public int PostImpactRotation {
			get {
				return this.postImpactRotationField;
			}
			set {
				this.postImpactRotationField = value;
			}
		}
	}
}
