namespace Schemas {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/PersonBehavior.xsd")]
    public class OrBooleanConditionType : BooleanConditionType {
        
        private BooleanConditionType[] booleanConditionField;
        
        [System.Xml.Serialization.XmlElementAttribute("BooleanCondition")]
        public BooleanConditionType[] BooleanCondition {
            get {
                return this.booleanConditionField;
            }
            set {
                this.booleanConditionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/PersonBehavior.xsd")]
    public class AndBooleanConditionType : BooleanConditionType {
        
        private BooleanConditionType[] booleanConditionField;
        
        [System.Xml.Serialization.XmlElementAttribute("BooleanCondition")]
        public BooleanConditionType[] BooleanCondition {
            get {
                return this.booleanConditionField;
            }
            set {
                this.booleanConditionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/PersonBehavior.xsd")]
    public class AtomicBooleanConditionType : BooleanConditionType {
        
        private AtomicBooleanConditionNameType nameField;
        
        public AtomicBooleanConditionNameType Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
}
