/// <summary>
/// Timeline markers: current, target, and a span's start and end.
/// </summary>
public enum TimeMarker { Current, Target, SpanStart, SpanEnd }
