/*
 * Runs the sanctum view: a stack of rings reflecting an actor's sanctum evidence, a ring rotation,
 * and a reveal where unlocked evidence shatters its rings and shows an evidence banner.
 * OnEnterSanctum lays out rings from the array end downward, shattered first, then unlocked, then
 * locked, and starts UpdateSanctum at the first unlocked ring. UpdateSanctum shatters rings per
 * unlocked evidence, marks it shattered, adds its knowledge and finally offers the leave button.
 * Show and Hide drive the animator's FadeIn and FadeOut bools and start or stop RotateRings;
 * Initialize must run first.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using I2.Loc;

public class UI_SanctumPanel : MonoBehaviour
{
	[System.Serializable]
	public struct Ring
	{
		public float speed;
		public SpriteRenderer image;
		public SpriteRenderer background;
		public SanctumScatter scatter;
	}

	public float delayBeforeShatter = 1f;
	public float delayAfterEvidenceBanner = 1f;
	public float evidenceFadeSpeed = 1f;
	public GameObject blockingBG;
	public GameObject camObj;
	public Animator anim;
	public GameObject background;
	public GameObject circuitParent;
	public GameObject ringsFront;
	public GameObject ringsBack;
	public GameObject transitions;
	public GameObject portraitparent;
	public SpriteRenderer portrait;
	public GameObject evidencePanel;
	public GameObject leaveButton;
	public GameObject leaveButtonVFX;
	public TextMeshProUGUI evidenceTextMesh;
	public Ring[] rings;

	private Coroutine updateRoutine;
	private Coroutine updateRoutineRings;
    private InterrogationController ic;

	public void Initialize(GameManager gm, UIManager uiManager)
	{
		for (int i = 0; i < rings.Length; i++)
		{
			// The scatter is found under each ring image, inactive children included, and written
			// straight into the array element because Ring is a struct.
			rings[i].scatter = rings[i].image.gameObject.GetComponentInChildren<SanctumScatter>(true);
			rings[i].scatter.Initialize();
		}

        ic = gm.interrogationController;
		// Leaves every part hidden and both coroutines stopped, so Show and OnEnterSanctum start
		// with nothing running.
		ReinitilizeData();
	}

	public void ReinitilizeData()
	{
		blockingBG.SetActive(false);
		background.SetActive(false);
		circuitParent.SetActive(false);
		ringsFront.SetActive(false);
		ringsBack.SetActive(false);
		transitions.SetActive(false);
		portraitparent.SetActive(false);
		DisableLeaveButtons();

		camObj.SetActive(false);
		if (updateRoutine != null)
			StopCoroutine(updateRoutine);
		updateRoutine = null;
		if (updateRoutineRings != null)
			StopCoroutine(updateRoutineRings);
		updateRoutineRings = null;
		anim.gameObject.SetActive(false);
	}

	public void OnEnterSanctum(RecordableActor actor, KnowledgeController kc, bool isExorcism = false)
	{
		blockingBG.SetActive(true);
		anim.gameObject.SetActive(true);
		portrait.sprite = isExorcism ? actor.exorcismDefualtPortrait : actor.sanctumDefaultPortrait;

		leaveButton.GetComponent<RectTransform>().anchoredPosition = actor.portraits.sanctumExitGlowOffset;
		leaveButtonVFX.GetComponent<RectTransform>().anchoredPosition = actor.portraits.sanctumExitGlowOffset;

		int shatteredRingCount = 0;
        int unlockedRingCount = 0;
        int lockedRingCount = 0;
		// sanctumRings is a ring count per evidence; each evidence adds its count to exactly one
		// of the three totals.
		for (int i = 0; i < actor.sanctumEvidence.Length; i++)
		{
			if (actor.sanctumEvidence[i].sanctumRingShattered)
			{
				shatteredRingCount += (int)actor.sanctumEvidence[i].sanctumRings;
			}
			else if (actor.sanctumEvidence[i].sanctumRoomUnlocked)
			{
				unlockedRingCount += (int)actor.sanctumEvidence[i].sanctumRings;
			}
            else
            {
                lockedRingCount += (int)actor.sanctumEvidence[i].sanctumRings;
            }
		}

		// Example: 6 rings, evidence shattered with 2, unlocked with 1, locked with 2. Indices 5
		// and 4 are hidden, 3 is assembled and becomes startScatterIndex, 2 and 1 are assembled
		// with scatter inactive, 0 is untouched. The totals must not exceed rings.Length or the
		// index drops below zero.
		int ringArrayIndex = rings.Length - 1;
		while (shatteredRingCount > 0)
		{
			rings[ringArrayIndex].image.enabled = false;

			if (rings[ringArrayIndex].background)
				rings[ringArrayIndex].background.enabled = false;

			rings[ringArrayIndex].scatter.gameObject.SetActive(false);
			shatteredRingCount--;
			ringArrayIndex--;
		}

		int startScatterIndex = ringArrayIndex;
		while (unlockedRingCount > 0)
		{
			rings[ringArrayIndex].scatter.Assemble(rings[ringArrayIndex].background);
			unlockedRingCount--;
			ringArrayIndex--;
		}

        while(lockedRingCount > 0)
        {
            rings[ringArrayIndex].image.enabled = true;
            if (rings[ringArrayIndex].background != null)
                rings[ringArrayIndex].background.enabled = true;
            rings[ringArrayIndex].scatter.gameObject.SetActive(false);
            rings[ringArrayIndex].scatter.Assemble(rings[ringArrayIndex].background);
            rings[ringArrayIndex].scatter.gameObject.SetActive(false);
            lockedRingCount--;
            ringArrayIndex--;
        }

		// isExorcism is passed as locked, which keeps the leave button hidden at the end.
		updateRoutine = StartCoroutine(UpdateSanctum(startScatterIndex, actor, kc, isExorcism));
	}

	IEnumerator UpdateSanctum(int startShatterIndex, RecordableActor actor, KnowledgeController kc, bool locked = false)
	{
		int currentRingIndex = startShatterIndex;

		// Each unlocked, unshattered evidence consumes the next sanctumRings indices below the
		// previous one, matching the block assembled in OnEnterSanctum.
		for (int i = 0; i < actor.sanctumEvidence.Length; i++)
		{
			if (actor.sanctumEvidence[i].sanctumRingShattered == false && actor.sanctumEvidence[i].sanctumRoomUnlocked)
			{
				EvidenceController ec = actor.sanctumEvidence[i];

				yield return new WaitForSeconds(delayBeforeShatter);

				int startIndex = currentRingIndex;
				for (int j = 0; j < actor.sanctumEvidence[i].sanctumRings; j++)
				{
					rings[currentRingIndex].image.enabled = false;
					rings[currentRingIndex].scatter.gameObject.SetActive(true);
					rings[currentRingIndex].scatter.Scatter(rings[currentRingIndex].background);
					currentRingIndex--;
				}

				// Waits for every ring of this evidence to finish shattering; marking it shattered
				// makes later entries skip it.
				yield return new WaitUntil(() => AllRingsShatteringComplete(startIndex, (int)actor.sanctumEvidence[i].sanctumRings));
				ec.sanctumRingShattered = true;

				CanvasGroup evidenceCG = evidencePanel.GetComponent<CanvasGroup>();
				evidenceCG.alpha = 0f;
				evidencePanel.SetActive(true);
				// Uses the first knowledge entry's id under the current level's key prefix,
				// falling back to its data name when the translation is empty.
				string translatedName = LocalizationManager.GetTranslation(GameManager.CurrentLevelName + "/KNOWLEDGE_NAME_" + ec.knowledgeDataContainers[0].data.id);
				evidenceTextMesh.text = string.IsNullOrEmpty(translatedName) ? ec.knowledgeDataContainers[0].data.name : translatedName;
				// Alpha rises by evidenceFadeSpeed per second, so the default 1 takes about one
				// second in and one out.
				while (evidenceCG.alpha < 1f)
				{
					evidenceCG.alpha += evidenceFadeSpeed * Time.deltaTime;
					yield return null;
				}

				yield return new WaitForSeconds(delayAfterEvidenceBanner);

				// The evidence is examined and its knowledge added while the banner is fully
				// shown, before it fades out.
				ec.OnExamine();
				kc.AddKnowledgeList(ec.GetKnowledgeIDs(), null, false, true);

				while (evidenceCG.alpha > 0f)
				{
					evidenceCG.alpha -= evidenceFadeSpeed * Time.deltaTime;
					yield return null;
				}
				evidencePanel.SetActive(false);
			}
		}

		yield return new WaitForSeconds(1f);

		if (!locked)
		{
			leaveButton.SetActive(true);
			leaveButtonVFX.SetActive(true);
		}

		blockingBG.SetActive(false);
		updateRoutine = null;
	}

	/// <summary>
	/// Checks length rings counting down; startIndex 3 and length 2 checks indices 3 and 2.
	/// </summary>
	private bool AllRingsShatteringComplete(int startIndex, int length)
	{
		for (int i = 0; i < length; i++)
		{
			if (!rings[startIndex - i].scatter.IsShatterComplete())
			{
				return false;
			}
		}
		return true;
	}

	public void Show()
	{
		camObj.SetActive(true);
		background.SetActive(true);
		circuitParent.SetActive(true);
		ringsFront.SetActive(true);
		ringsBack.SetActive(true);
		transitions.SetActive(true);
		portraitparent.SetActive(true);

		anim.SetBool("FadeOut", false);
		anim.SetBool("FadeIn", true);

		if (updateRoutineRings != null)
			StopCoroutine(updateRoutineRings);

		updateRoutineRings = StartCoroutine(RotateRings());
	}

	public void Hide()
	{
		anim.SetBool("FadeIn", false);
		anim.SetBool("FadeOut", true);
		// DelayedHide disables the objects only after SactumPanel_Off has played to its end.
		StartCoroutine(DelayedHide());
	}

	public bool IsVisible()
	{
		// camObj stays on until DelayedHide ends, so this remains true during the fade out.
		return camObj.activeSelf;
	}

	public bool HasFadedOut()
	{
		return AnimIsOver("SactumPanel_Off");
	}

	public bool HasFadedIn()
	{
		return AnimIsOver("SactumPanel_On");
	}

    public void LeaveSanctum() {
        DisableLeaveButtons();
		ic.OnleaveSanctum();
	}

	public void DisableLeaveButtons()
	{
		leaveButtonVFX.SetActive(false);
		leaveButton.SetActive(false);
    }

	IEnumerator DelayedHide()
	{
		yield return new WaitUntil(() => AnimIsOver("SactumPanel_Off"));

		background.SetActive(false);
		circuitParent.SetActive(false);
		ringsFront.SetActive(false);
		ringsBack.SetActive(false);
		transitions.SetActive(false);
		portraitparent.SetActive(false);

		camObj.SetActive(false);

		if (updateRoutineRings != null)
			StopCoroutine(updateRoutineRings);
		updateRoutineRings = null;
		anim.gameObject.SetActive(false);
	}

	IEnumerator RotateRings()
	{
		while (true)
		{
			for (int i = 0; i < rings.Length; i++)
			{
				// Ring i turns (rings.Length - i) times its speed in degrees per second about z;
				// e.g. 4 rings at speed 10 give ring 0 40 and ring 3 10 degrees per second.
				rings[i].image.transform.Rotate(Vector3.forward, (rings.Length - i) * rings[i].speed * Time.deltaTime);
			}

			yield return null;
		}
	}

	private bool AnimIsOver(string state)
	{
		if (anim.GetCurrentAnimatorStateInfo(0).IsName(state))
		{
			return anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
		}

		return false;
	}
}
