using System;

/// <summary>
/// A level's own data, set in its scene: the message shown when the level starts and the central
/// time line's snapshot times.
/// </summary>
[Serializable]
public class LevelData
{
    public string startTitle;
    public string startDescription;
    public CentralTimelineData centralTimelineData = new CentralTimelineData();
}
