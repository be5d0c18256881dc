/// <summary>
/// Kinds of knowledge: none, physical, psychological, character, or daemon.
/// </summary>
public enum KnowledgeType { None, Physical, Psychological, Character, Daemon }
