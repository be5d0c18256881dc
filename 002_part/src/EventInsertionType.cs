/// <summary>
/// Where an event is inserted: first or last.
/// </summary>
public enum EventInsertionType { First, Last }
