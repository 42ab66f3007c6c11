using System;
using System.Xml.Serialization;

namespace Schemas {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(CoordinatePositionType))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(PlaceholderPositionType))]
	public abstract class PositionType {
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class CoordinatePositionType : PositionType {
		
		private double xField;
		
		private double yField;
		
		private double zField;
		
		public double X {
			get {
				return this.xField;
			}
			set {
				this.xField = value;
			}
		}
		
		public double Y {
			get {
				return this.yField;
			}
			set {
				this.yField = value;
			}
		}
		
		public double Z {
			get {
				return this.zField;
			}
			set {
				this.zField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class PlaceholderPositionType : PositionType {
		
		private string placeholderNameField;
		
		public string PlaceholderName {
			get {
				return this.placeholderNameField;
			}
			set {
				this.placeholderNameField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/EmergencyScenario.xsd")]
	public class Vector3Type {
		
		private double xField;
		
		private double yField;
		
		private double zField;
		
		public double X {
			get {
				return this.xField;
			}
			set {
				this.xField = value;
			}
		}
		
		public double Y {
			get {
				return this.yField;
			}
			set {
				this.yField = value;
			}
		}
		
		public double Z {
			get {
				return this.zField;
			}
			set {
				this.zField = value;
			}
		}
	}
}
