/// <summary>
/// Kinds of notification banner for case notes, links, evidence and psychology.
/// </summary>
public enum NotificationBannerType { NewCaseNote, UpdatedCaseNote, NewLink, NewEvidenceBanner, NewPsychologyBanner }
