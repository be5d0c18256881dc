using System.Collections;
using UnityEngine;

/// <summary>
/// A sanctum ring cut into pieces, the children of this object. Scatter sends the pieces outward
/// from the ring's centre, turning and shrinking, and hides the ring's background once they are
/// gone; Assemble shows the background and brings the pieces back into the ring. On an inactive
/// object both take effect at once.
/// </summary>
public class SanctumScatter : MonoBehaviour
{
    [SerializeField] private float duration = 1f;
    [SerializeField] private float distance = 2f;
    [SerializeField] private float spin = 180f;

    private Transform[] pieces;
    private Vector3[] positions;
    private Quaternion[] rotations;
    private Vector3[] scales;
    // 0 is the whole ring, 1 the scattered pieces
    private float progress;
    private bool shatterComplete;
    private Coroutine routine;

    public void Initialize()
    {
        pieces = new Transform[transform.childCount];
        positions = new Vector3[pieces.Length];
        rotations = new Quaternion[pieces.Length];
        scales = new Vector3[pieces.Length];
        for (int i = 0; i < pieces.Length; i++)
        {
            pieces[i] = transform.GetChild(i);
            positions[i] = pieces[i].localPosition;
            rotations[i] = pieces[i].localRotation;
            scales[i] = pieces[i].localScale;
        }
        progress = 0f;
    }

    public void Scatter(SpriteRenderer background)
    {
        MoveTo(1f, background);
    }

    public void Assemble(SpriteRenderer background)
    {
        if (background) background.enabled = true;
        MoveTo(0f, null);
    }

    public bool IsShatterComplete()
    {
        return shatterComplete;
    }

    private void MoveTo(float target, SpriteRenderer hideAtEnd)
    {
        if (routine != null) StopCoroutine(routine);
        routine = null;
        shatterComplete = false;

        if (gameObject.activeInHierarchy)
        {
            routine = StartCoroutine(Move(target, hideAtEnd));
        }
        else
        {
            SetProgress(target);
            OnMoved(target, hideAtEnd);
        }
    }

    private IEnumerator Move(float target, SpriteRenderer hideAtEnd)
    {
        while (progress != target)
        {
            float step = Time.deltaTime / duration;
            SetProgress(Mathf.Clamp01(progress + (target > progress ? step : -step)));
            yield return null;
        }
        routine = null;
        OnMoved(target, hideAtEnd);
    }

    private void OnMoved(float target, SpriteRenderer hideAtEnd)
    {
        if (hideAtEnd) hideAtEnd.enabled = false;
        shatterComplete = target == 1f;
    }

    private void SetProgress(float t)
    {
        progress = t;
        for (int i = 0; i < pieces.Length; i++)
        {
            Vector3 outward = positions[i] == Vector3.zero ? Vector3.up : positions[i].normalized;
            pieces[i].localPosition = positions[i] + outward * (distance * t);
            pieces[i].localRotation = rotations[i] * Quaternion.Euler(0f, 0f, spin * t);
            pieces[i].localScale = scales[i] * (1f - t);
        }
    }
}
