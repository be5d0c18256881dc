/// <summary>
/// How an event passes on: immediately, after a delay, or on input.
/// </summary>
public enum EventTransitionType { Immediate, AfterDelay, WaitForInput }
