/// <summary>
/// RoomController uses In/Out (RoofController: In hides the roof, Out shows it); RoofController.fadeType uses Fade/Instant.
/// </summary>
public enum FadeType { In, Out, Fade, Instant }
