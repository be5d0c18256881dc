/// <summary>
/// Audio output device: headphones or speaker.
/// </summary>
public enum PlaybackDevice { Headphones, Speaker }
