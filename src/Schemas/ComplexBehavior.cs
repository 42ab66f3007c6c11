using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Schemas
{
/// <remarks/>
[GeneratedCodeAttribute("xsd", "2.0.50727.5420")]
[System.SerializableAttribute]
[System.Diagnostics.DebuggerStepThroughAttribute]
[XmlTypeAttribute(Namespace="http://tempuri.org/ComplexBehavior.xsd")]
public partial class ChoiceType {
    
    private BooleanConditionType booleanConditionField;

    private PersonBehaviorType subBehaviorField;
    
    /// <remarks/>
    public BooleanConditionType BooleanCondition {
        get {
            return this.booleanConditionField;
        }
        set {
            this.booleanConditionField = value;
        }
    }
    
    /// <remarks/>
    public PersonBehaviorType SubBehavior {
        get {
            return this.subBehaviorField;
        }
        set {
            this.subBehaviorField = value;
        }
    }
}

/// <remarks/>
[GeneratedCodeAttribute("xsd", "2.0.50727.5420")]
[System.SerializableAttribute]
[System.Diagnostics.DebuggerStepThroughAttribute]
[XmlTypeAttribute(Namespace="http://tempuri.org/ComplexBehavior.xsd")]
[XmlRootAttribute("ComplexBehavior", Namespace="http://tempuri.org/ComplexBehavior.xsd", IsNullable=false)]
[XmlIncludeAttribute(typeof(SequenceBehaviorType))]
[XmlIncludeAttribute(typeof(ChoiceBehaviorType))]
public abstract partial class ComplexBehaviorType {
    
    private string nameField;
    
    /// <remarks/>
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
}

/// <remarks/>
[GeneratedCodeAttribute("xsd", "2.0.50727.5420")]
[System.SerializableAttribute]
[System.Diagnostics.DebuggerStepThroughAttribute]
[XmlTypeAttribute(Namespace="http://tempuri.org/ComplexBehavior.xsd")]
public partial class StepType {
    
    private BooleanConditionType booleanConditionField;
    
    private PersonBehaviorType subBehaviorField;
    
    private bool repeatableField;
    
    public StepType() {
        this.repeatableField = false;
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
    
    /// <remarks/>
    public PersonBehaviorType SubBehavior {
        get {
            return this.subBehaviorField;
        }
        set {
            this.subBehaviorField = value;
        }
    }
    
    /// <remarks/>
    [XmlAttributeAttribute]
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool repeatable {
        get {
            return this.repeatableField;
        }
        set {
            this.repeatableField = value;
        }
    }
}

/// <remarks/>
[GeneratedCodeAttribute("xsd", "2.0.50727.5420")]
[System.SerializableAttribute]
[System.Diagnostics.DebuggerStepThroughAttribute]
[XmlTypeAttribute(Namespace="http://tempuri.org/ComplexBehavior.xsd")]
public partial class ChoiceBehaviorType : ComplexBehaviorType {
    
    private ChoiceType[] choiceField;
    
    /// <remarks/>
    [XmlElementAttribute("Choice")]
    public ChoiceType[] Choice {
        get {
            return this.choiceField;
        }
        set {
            this.choiceField = value;
        }
    }
}

/// <remarks/>
[GeneratedCodeAttribute("xsd", "2.0.50727.5420")]
[System.SerializableAttribute]
[System.Diagnostics.DebuggerStepThroughAttribute]
[XmlTypeAttribute(Namespace="http://tempuri.org/ComplexBehavior.xsd")]
public partial class SequenceBehaviorType : ComplexBehaviorType {
    
    private StepType[] stepField;
    
    /// <remarks/>
    [XmlElementAttribute("Step")]
    public StepType[] Step {
        get {
            return this.stepField;
        }
        set {
            this.stepField = value;
        }
    }
}
}
