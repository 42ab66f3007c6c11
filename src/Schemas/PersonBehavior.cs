using System.Xml.Serialization;

namespace Schemas
{
/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.5420")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/PersonBehavior.xsd")]
[System.Xml.Serialization.XmlRootAttribute("PersonBehavior", Namespace="http://tempuri.org/PersonBehavior.xsd", IsNullable=false)]
public partial class PersonBehaviorType {
    
    private string nameField;

    private string targetField;

    private HealthConditionType healthConditionField;

    private bool healthConditionFieldSpecified;

    private BooleanConditionType booleanConditionField;
    
    /// <remarks/>
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    /// <remarks/>
    public string Target {
        get {
            return this.targetField;
        }
        set {
            this.targetField = value;
        }
    }
    
    /// <remarks/>
    public HealthConditionType HealthCondition {
        get {
            return this.healthConditionField;
        }
        set {
            this.healthConditionField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool HealthConditionSpecified {
        get {
            return this.healthConditionFieldSpecified;
        }
        set {
            this.healthConditionFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    public BooleanConditionType BooleanCondition {
        get {
            return this.booleanConditionField;
        }
        set {
            this.booleanConditionField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.5420")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/PersonBehavior.xsd")]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(OrBooleanConditionType))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AtomicBooleanConditionType))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AndBooleanConditionType))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(NotBooleanConditionType))]
public abstract partial class BooleanConditionType {
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.5420")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/PersonBehavior.xsd")]
public partial class NotBooleanConditionType : BooleanConditionType {
    
    private BooleanConditionType booleanConditionField;
    
    /// <remarks/>
    public BooleanConditionType BooleanCondition {
        get {
            return this.booleanConditionField;
        }
        set {
            this.booleanConditionField = value;
        }
    }
}
}
