/// <summary>
/// Conditions on dialogue: always, a contradiction triggered, or knowledge found.
/// </summary>
public enum DialogueConditionType { Always, ContradictionTriggered, KnowledgeFound }
