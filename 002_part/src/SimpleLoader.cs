/*
 * Loads the named scene once, either when Load is called or, with anyKeyActivated set, on the
 * first frame any key is held. The flag stops repeated load requests on later frames.
 */
using UnityEngine;

public class SimpleLoader : MonoBehaviour
{
    public string sceneToLoad;
    public bool anyKeyActivated;

    bool loaded;

    public void Load()
    {
        if (loaded) return;
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneToLoad);
        loaded = true;
    }


    void Update()
    {
        if (anyKeyActivated && Input.anyKey)
        {
            Load();
        }
    }
}
