/// <summary>
/// The mode the timelines are in; only Recording records, every other state replays.
/// </summary>
public enum TimelineState { Inactive, Active, Paused, Recording, Replaying, Editing, Interrogation }
