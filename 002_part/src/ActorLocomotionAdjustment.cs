/// <summary>
/// Locomotion adjustments for an actor; None is the only value.
/// </summary>
public enum ActorLocomotionAdjustment { None }
