/*
 * Serializable testimony records: the active actor, seen and must-be-seen flags, and lists pairing
 * an actor ID with a schedule index for elements and witness timelines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TestimonyData
{
    [HideInInspector]
    public string activeActorID;
    public bool hasBeenSeen;
    public bool mustBeSeen = true;
    public List<TestimonyDataElement> elements = new List<TestimonyDataElement>();
    public List<TestimonyDataElement> witnessTimelines = new List<TestimonyDataElement>();
}

[Serializable]
public class TestimonyDataElement
{
    public string actorID;
    public int scheduleIndex;
    public bool visibleInUI;
}
