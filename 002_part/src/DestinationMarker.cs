using UnityEngine;

/// <summary>
/// Destination marker for actors.
/// </summary>
public class DestinationMarker : MonoBehaviour, IEnterable {

    // Actor
    [SerializeField]
    private GameObject actor;

    /// <summary>
    /// Detaching at wake lets the marker stay at a fixed world point instead of moving with its
    /// parent.
    /// </summary>
    private void Awake() {
        // Parent to nothing for now.
        transform.parent = null;
    }

    /// <summary>
    /// Let this object know its previous.
    /// </summary>
    /// <param name="go"></param>
    public void OnEnter(GameObject go) {
        // Only the assigned actor arriving hides the marker; other objects entering have no
        // effect.
        if(actor == go) {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Let this object know its previous.
    /// </summary>
    /// <param name="go"></param>
    public void OnExit(GameObject go) {
    }
}
