/// <summary>
/// Ways to paste a schedule: by content, time, same length, exact time, or exact time with
/// snapshot.
/// </summary>
public enum SchedulePasteMode { ContentOnly, TimeOnly, SameLength, ExactTime, ExactTimeAndSnapshot }
