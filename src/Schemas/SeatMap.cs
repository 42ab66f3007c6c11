using System;
using System.Xml.Serialization;

namespace Schemas {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlRootAttribute("SeatMap", Namespace="http://tempuri.org/SeatMap.xsd", IsNullable=false)]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/SeatMap.xsd")]
	public class SeatMapType {
		
		private SeatRowSetType[] seatRowSetsField;
		
		private OverwingExitType[] overwingExitsField;
		
		[System.Xml.Serialization.XmlArrayItemAttribute("SeatRowSet", IsNullable=false)]
		public SeatRowSetType[] SeatRowSets {
			get {
				return this.seatRowSetsField;
			}
			set {
				this.seatRowSetsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute("OverwingExit", IsNullable=false)]
		public OverwingExitType[] OverwingExits {
			get {
				return this.overwingExitsField;
			}
			set {
				this.overwingExitsField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/SeatMap.xsd")]
	public class SeatRowSetType {
		
		private int fromRowField;
		
		private int toRowField;
		
		private SeatClassType seatClassField;
		
		private SeatRowConfigurationType seatRowConfigurationField;
		
		public int FromRow {
			get {
				return this.fromRowField;
			}
			set {
				this.fromRowField = value;
			}
		}
		
		public int ToRow {
			get {
				return this.toRowField;
			}
			set {
				this.toRowField = value;
			}
		}
		
		public SeatClassType SeatClass {
			get {
				return this.seatClassField;
			}
			set {
				this.seatClassField = value;
			}
		}
		
		public SeatRowConfigurationType SeatRowConfiguration {
			get {
				return this.seatRowConfigurationField;
			}
			set {
				this.seatRowConfigurationField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/SeatMap.xsd")]
	public class SeatRowConfigurationType {
		
		private SeatIdentifiersType[] leftSeatBlockField;
		
		private SeatIdentifiersType[] centralSeatBlockField;
		
		private SeatIdentifiersType[] rightSeatBlockField;
		
		[System.Xml.Serialization.XmlArrayItemAttribute("SeatIdentifiers", IsNullable=false)]
		public SeatIdentifiersType[] LeftSeatBlock {
			get {
				return this.leftSeatBlockField;
			}
			set {
				this.leftSeatBlockField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute("SeatIdentifiers", IsNullable=false)]
		public SeatIdentifiersType[] CentralSeatBlock {
			get {
				return this.centralSeatBlockField;
			}
			set {
				this.centralSeatBlockField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute("SeatIdentifiers", IsNullable=false)]
		public SeatIdentifiersType[] RightSeatBlock {
			get {
				return this.rightSeatBlockField;
			}
			set {
				this.rightSeatBlockField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/SeatMap.xsd")]
	public class SeatIdentifiersType {
		
		private string placeHolderPrefixField;
		
		private SeatColumnType seatColumnField;
		
		public string PlaceHolderPrefix {
			get {
				return this.placeHolderPrefixField;
			}
			set {
				this.placeHolderPrefixField = value;
			}
		}
		
		public SeatColumnType SeatColumn {
			get {
				return this.seatColumnField;
			}
			set {
				this.seatColumnField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/SeatMap.xsd")]
	public class OverwingExitType {
		
		private string nameField;
		
		private int rowField;
		
		private SeatColumnBlockType seatColumnBlockField;
		
		public string Name {
			get {
				return this.nameField;
			}
			set {
				this.nameField = value;
			}
		}
		
		public int Row {
			get {
				return this.rowField;
			}
			set {
				this.rowField = value;
			}
		}
		
		public SeatColumnBlockType SeatColumnBlock {
			get {
				return this.seatColumnBlockField;
			}
			set {
				this.seatColumnBlockField = value;
			}
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/SeatMap.xsd")]
	public enum SeatClassType {
		
		First,
		
		Business,
		
		Economy,
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/SeatMap.xsd")]
	public enum SeatColumnBlockType {
		
		Left,
		
		Central,
		
		Right,
	}
}
