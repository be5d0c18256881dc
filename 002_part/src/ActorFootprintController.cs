/*
 * Spawns left and right footprint objects at the actor's foot positions, angled off the parent's
 * heading, and groups them under one shared parent that carries an EvidenceController. Init must
 * run first, because it creates that parent and controller and registers the controller with the
 * LevelController. When a footprint evidence container is assigned, each spawned print's
 * EvidenceExamineTrigger is bound to that controller, so the prints act as examinable evidence.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorFootprintController : MonoBehaviour
{
    public bool allowSpawning = true;

    public float footprintAngleOffset = 15.0f;
    public List<Footprint> footprints = new List<Footprint>();
    [SerializeField] GameObject leftFootstepPrefab;
    [SerializeField] GameObject rightFootstepPrefab; 
    [SerializeField] Transform leftFoot;
    [SerializeField] Transform rightFoot;
    [SerializeField] float footprintDuration = 2f;
    [SerializeField] KnowledgeDataContainer footprintEvidenceContainer; 

    public bool clearFootPrints;

    EvidenceController ec; 
    Transform footprintParent;

    /// <summary>
    /// Computed on each access as a new list holding only footprints whose GameObject is active, so
    /// disabled prints in the pool are left out.
    /// </summary>
    public List<Footprint> ActiveFootprints => footprints.FindAll(f => f._object.activeSelf);
    
    public void Init(LevelController lc)
    {
        // The parent and its EvidenceController are created only once, but each call still adds ec
        // to the level's list.
        if (footprintParent == null)
        {
            footprintParent = new GameObject(transform.parent.name + " Footprints").transform;
            ec = footprintParent.gameObject.AddComponent<EvidenceController>();

            if (footprintEvidenceContainer)
            {
                ec.displayName = footprintEvidenceContainer.data.name;
                ec.name = footprintEvidenceContainer.data.id;

                ec.knowledgeDataContainers.Add(footprintEvidenceContainer);
                ec.Init();
            }
        }

        lc.evidenceControllers.Add(ec);
    }

    public void OnSpawnFootprints(bool isRightFoot) 
    {
        if (!allowSpawning) return;

        GameObject newFootprint = Instantiate(
            isRightFoot ? 
            rightFootstepPrefab : 
            leftFootstepPrefab);
        footprints.Add(new Footprint(newFootprint, footprintDuration));

        // Right prints turn clockwise by the offset and left ones counter-clockwise. With parent
        // yaw 90 and offset 15, a right print gets 105 and a left one gets 75.
        float newFootprintAngle = transform.parent.localEulerAngles.y + 
            footprintAngleOffset * (isRightFoot ? 1 : -1);

        // If the matching foot Transform is unassigned, the print keeps the position it was
        // instantiated at.
        if (leftFoot && !isRightFoot)
        {
            newFootprint.transform.position = leftFoot.position; 
        }
        else if (rightFoot && isRightFoot)
        {
            newFootprint.transform.position = rightFoot.position; 
        }

        // An X rotation of 90 lays the print flat on the ground.
        newFootprint.transform.localEulerAngles = new Vector3(90, newFootprintAngle , 0);
        newFootprint.transform.parent = footprintParent;

        if (footprintEvidenceContainer)
        {
            // With an evidence container set, each footstep prefab needs an EvidenceExamineTrigger
            // component.
            EvidenceExamineTrigger trigger = newFootprint.GetComponent<EvidenceExamineTrigger>();
            trigger.Init(ec);
            ec.examineTriggers.Add(trigger);
        }
    }

    void Update()
    {
    }

    public void ClearFootprints()
    {
        for (int i = 0; i < footprints.Count; i++)
        {
            Destroy(footprints[i]._object);
        }

        footprints.Clear();
    }

    public void GenerateFootprintPool(int poolSize)
    {
        // Spawns from the current count up to poolSize, alternating by index. Starting empty with
        // a size of 4 gives left, right, left, right.
        for (int i = footprints.Count; i < poolSize; i++)
        {
            OnSpawnFootprints(i % 2 == 1);
        }
    }
}
