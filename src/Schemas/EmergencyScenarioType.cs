using System;
using System.Xml.Serialization;

namespace Schemas {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlRootAttribute("EmergencyScenario", Namespace="http://tempuri.org/EmergencyScenario.xsd", IsNullable=false)]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class EmergencyScenarioType {
		
		private StaticDataType staticDataField;
		
		private DynamicDataType dynamicDataField;
		
		public StaticDataType StaticData {
			get {
				return this.staticDataField;
			}
			set {
				this.staticDataField = value;
			}
		}
		
		public DynamicDataType DynamicData {
			get {
				return this.dynamicDataField;
			}
			set {
				this.dynamicDataField = value;
			}
		}
	}
}
