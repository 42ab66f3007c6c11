namespace Schemas {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/PersonBehavior.xsd")]
    public enum HealthConditionType {
        
        Healthy,
        
        Dead,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/PersonBehavior.xsd")]
    public enum AtomicBooleanConditionNameType {
        
        AlwaysTrue,
        
        DoorIsOpen,
        
        DoorIsOpenable,
        
        DoorIsOpening,
        
        DoorIsFloorLevel,
        
        ExitIsForward,
        
        ExitIsOnLeft,
        
        ExitIsOnRight,
        
        ExitIsOnWings,
        
        PersonIsFacedTowardsFront,
        
        PersonIsOnCentralSeats,
        
        PersonIsOnCentralSeatsCloserToLeft,
        
        PersonIsOnCentralSeatsCloserToRight,
        
        PersonIsOnLeftSeats,
        
        PersonIsOnRightSeats,
        
        PersonIsOnSeatBlock,
        
        PersonSeated,
        
        SeatBeltFastened,
        
        SeatIsOnTargetOverwingBlock,
        
        SeatOnLeftExists,
        
        SeatOnRightExists,
        
        SeatTowardsTargetExists,
        
        SlideIsDeployed,
        
        EvacuationIsOnWater,
        
        PersonHasLifeVest,
        
        PersonIsBracing,
        
        PersonHasInflatedLifeVest,
    }
}
