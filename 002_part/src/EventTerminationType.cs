/// <summary>
/// How an event ends: immediately, after a time, or on completion.
/// </summary>
public enum EventTerminationType { Immediate, Timed, WaitForCompletion }
