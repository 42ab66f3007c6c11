using System;
using System.Xml.Serialization;

namespace Schemas {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class StaticDataType {
		
		private MandatoryDataType mandatoryDataField;
		
		private MetaDataType metaDataField;
		
		public MandatoryDataType MandatoryData {
			get {
				return this.mandatoryDataField;
			}
			set {
				this.mandatoryDataField = value;
			}
		}
		
		public MetaDataType MetaData {
			get {
				return this.metaDataField;
			}
			set {
				this.metaDataField = value;
			}
		}
	}
}
