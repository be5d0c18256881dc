/*
 * Runs the splash screen. After half a second it enables the splash and logo animators and starts
 * accepting input. From then on, if anyKeyActivated is set, any key shows the black screen, waits
 * for the end of the frame, asks the GameManager to load the base scenes and destroys the splash
 * canvas.
 */
using System.Collections;
using UnityEngine;

public class Splash : MonoBehaviour
{
    [SerializeField] private GameObject blackScreen;
    [SerializeField] private GameObject splashCanvas;
    [SerializeField] private GameManager gm;
    [SerializeField] private Animator splashScreens;
    [SerializeField] private Animator fenlenoLogo;
    public bool anyKeyActivated;

    private bool loadMain;
    private bool isAwake;

    void Awake()
    {
        StartCoroutine(DelayedAwake());
    }

    IEnumerator DelayedAwake()
    {
        // Input is ignored until this delay passes, because Update checks isAwake.
        yield return new WaitForSeconds(0.5f);
        isAwake = true;
        splashScreens.enabled = fenlenoLogo.enabled = true;
    }

    void LoadMain()
    {
        // Guards against starting the load again while a key stays held over several frames.
        if (loadMain) return;
        loadMain = true;
        StartCoroutine(_LoadMain());
    }

    IEnumerator _LoadMain()
    {
        blackScreen.SetActive(true);
        // Waiting until the end of the frame lets the black screen be drawn before the scene load
        // begins.
        yield return new WaitForEndOfFrame();

        gm.LoadBaseScenes();
        splashCanvas.SetActive(false);
        Destroy(splashCanvas);
    }

    void Update()
    {
        if (isAwake && anyKeyActivated && Input.anyKey)
        {
            LoadMain();
        }
    }
}
