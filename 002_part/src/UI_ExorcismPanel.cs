/*
 * Drives the exorcism effect overlay: OnInit instantiates a camera distortion animator and effect
 * sets A, B and C from prefabs, and coroutines step them through animator triggers. Phase A
 * methods play the intro and wait for the red-turn animation; phase B methods reveal the daemon on
 * success and play the exorcised outro. Progress is exposed through three flags that other code
 * polls. Every wait uses AnimIsOver, so each step depends on the named layer-0 state being reached
 * and played to its end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class UI_ExorcismPanel : MonoBehaviour
{
	public GameObject camPrefab;
	public GameObject effectAPrefab;
	public GameObject effectBPrefab;
	public GameObject effectCPrefab;
	private Animator cam;
	private Animator effectsA;
	private Animator effectsB;
	private Animator effectsC;
	public Animator adaPortrait;

	public float distortionEffectDuration = 1f;

	private bool transitionFadeIn;
	private bool openDaemonology;
	private bool readyForOutro;

	private RecordableActor actor;

	/// <summary>
	/// Must run before the other methods, since every sequence uses the instances made here; a
	/// repeat call destroys the earlier instances first and clears all three flags.
	/// </summary>
	public void OnInit()
	{
		if (cam)
			Destroy(cam.gameObject);
		if (effectsA)
			Destroy(effectsA.gameObject);
		if (effectsB)
			Destroy(effectsB.gameObject);
		if (effectsC)
			Destroy(effectsC.gameObject);

		cam = Instantiate(camPrefab, transform).GetComponent<Animator>();
		effectsA = Instantiate(effectAPrefab, transform).GetComponent<Animator>();
		effectsB = Instantiate(effectBPrefab, transform).GetComponent<Animator>();
		effectsC = Instantiate(effectCPrefab, transform).GetComponent<Animator>();

		transitionFadeIn = readyForOutro = openDaemonology = false;

		cam.gameObject.SetActive(false);
		effectsA.gameObject.SetActive(false);
		effectsB.gameObject.SetActive(false);
		effectsC.gameObject.SetActive(false);
		// The Show bool is cleared only while the portrait is active, then the object is
		// deactivated.
		if (adaPortrait.gameObject.activeSelf)
			adaPortrait.SetBool("Show", false);
		adaPortrait.gameObject.SetActive(false);
	}

	#region External Check
	public bool HasStartTransitionFadedIn()
	{
		return transitionFadeIn;
	}

	public bool OpenDaemonology()
	{
		return openDaemonology;
	}

	public bool ReadyForOutro()
	{
		return readyForOutro;
	}
	#endregion

	#region Phase A
	/// <summary>
	/// The actor is kept because OnExorcismSuccess later reuses its portrait for effect C.
	/// </summary>
	public void OnEnterExorcism(RecordableActor actor)
	{
		this.actor = actor;
		ExorcismEffectA effectSequence = effectsA.GetComponent<ExorcismEffectA>();
		effectSequence.portrait.sprite = actor.exorcismDefualtPortrait;
		effectSequence.portrait_flat.sprite = actor.exorcismFlatPortrait;
		effectSequence.portraitGlowTransform.localPosition = actor.portraits.exorcismGlowOffset;
		StartCoroutine(PlaySequenceA1());
	}

	/// <summary>
	/// PlaySequenceA2 waits for TurnRed to finish and only then sets the flag returned by
	/// OpenDaemonology.
	/// </summary>
	public void OnEnterDaemonology()
	{
		StartCoroutine(PlaySequenceA2());
	}
	#endregion

	#region Phase B
	public void OnExorcismSuccess(DaemonActor daemon)
	{
		// Sprites are assigned before PlaySequenceB1 activates effect B, so the reveal shows this
		// daemon.
		ExorcismEffectB bSequence = effectsB.GetComponent<ExorcismEffectB>();
		bSequence.daemonFull.sprite = daemon.sprite;
		bSequence.daemonBlurred_glow.sprite = daemon.sprite_blurred;
		bSequence.daemonBlurred_shadow.sprite = daemon.sprite;
		bSequence.dameon1A.sprite = daemon.sprite_1A;
		bSequence.dameon1B.sprite = daemon.sprite_1B;
		bSequence.dameon1C.sprite = daemon.sprite_1C;

		ExorcismEffectC cSequence = effectsC.GetComponent<ExorcismEffectC>();
		cSequence.portrait.sprite = actor.exorcismDefualtPortrait;

		StartCoroutine(PlaySequenceB1());
	}

	public void OnExorcismFail()
	{
		cam.SetTrigger("Distortion");
	}

	public void OnExorcismEnded()
	{
		adaPortrait.SetBool("Show", false);

		StartCoroutine(PlaySequenceB2());
	}

	public void OnExitExorcism()
	{
		adaPortrait.SetBool("Show", false);
		effectsC.gameObject.SetActive(false);
		cam.gameObject.SetActive(false);
	}
	#endregion

	#region Sequences
	IEnumerator PlaySequenceA1()
	{
		transitionFadeIn = true;
		cam.gameObject.SetActive(true);
		effectsA.gameObject.SetActive(true);

		effectsA.SetTrigger("1YellowDisk");

		cam.SetTrigger("Distortion");

		yield return new WaitForSeconds(distortionEffectDuration);

		effectsA.SetTrigger("2TurnRed");

		yield return new WaitUntil(() => AnimIsOver("ExorcismEffects A TurnRed", effectsA));

		adaPortrait.gameObject.SetActive(true);
		adaPortrait.SetBool("Show", true);
	}

	IEnumerator PlaySequenceA2()
	{
		yield return new WaitUntil(() => AnimIsOver("ExorcismEffects A TurnRed", effectsA));
		openDaemonology = true;
	}

	IEnumerator PlaySequenceB1()
	{
		effectsA.SetTrigger("3EinSophEyes");

		// Effect B is activated while A fades out, and A is disabled only once its FadeOut state
		// has finished.
		yield return new WaitUntil(() => AnimIsOver("ExorcismEffects A EinSophEyes", effectsA));

		effectsA.SetTrigger("4FadeOut");
		effectsB.gameObject.SetActive(true);

		yield return new WaitUntil(() => AnimIsOver("ExorcismEffects A FadeOut", effectsA));

		effectsA.gameObject.SetActive(false);

		effectsB.SetTrigger("2DaemonReveal");
		cam.SetTrigger("Distortion");

		yield return new WaitUntil(() => AnimIsOver("DaemonReveal", effectsB));

		effectsB.SetTrigger("3CenterCamera");

		yield return new WaitUntil(() => AnimIsOver("CenterCamera", effectsB));

		// B1 leaves the camera shifted; PlaySequenceB2 triggers CenterCamera again before the
		// exorcised animation.
		effectsB.SetTrigger("3ShiftedCamera");
		cam.SetTrigger("Distortion");
	}

	IEnumerator PlaySequenceB2()
	{
		effectsB.SetTrigger("3CenterCamera");
		cam.SetTrigger("Distortion");

		yield return new WaitUntil(() => AnimIsOver("CenterCamera", effectsB));

		effectsB.SetTrigger("4DaemonExorcised");

		yield return new WaitUntil(() => AnimIsOver("DaemonExorcised", effectsB));

		effectsB.SetTrigger("5FadeOut");
		effectsC.gameObject.SetActive(true);

		adaPortrait.SetBool("Show", true);
		// Set last, so code polling ReadyForOutro sees the fade-out trigger and portrait already
		// started.
		readyForOutro = true;
	}
	#endregion

	/// <summary>
	/// True only when layer 0 is in the named state and its normalizedTime has reached 1, e.g. 1.0
	/// after one full play; before the animator enters that state this returns false and WaitUntil
	/// keeps polling.
	/// </summary>
	private bool AnimIsOver(string state, Animator anim)
	{
		if (anim.GetCurrentAnimatorStateInfo(0).IsName(state))
		{
			return anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
		}

		return false;
	}
}
