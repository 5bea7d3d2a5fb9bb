/*
 * Shows a flickering motion-lines overlay and zooms the car camera while at least one caller holds
 * it active. Activate and Deactivate are reference counted, so overlapping boosts keep the effect
 * on until the last one ends. Instance finds the scene's copy and caches it.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(GUITexture))]
public class MotionLines : MonoBehaviour
{
    public Texture[] textures;
    public float flickerInterval = 0.1f; // Texture changes every 0.1s

    private int refCount = 0;
    private bool flickering = false;

    public static MotionLines _instance;

    public void Activate ()
    {
        refCount++;
        if (!flickering) {
            StartCoroutine("Flicker");
            CarCamera.Instance().ZoomTo("Boost");
            guiTexture.enabled = true;
            flickering = true;
        }
    }

    public void Deactivate ()
    {
        refCount--;
        // The clamp stops extra Deactivate calls from pushing the count below zero, which would
        // otherwise need extra Activate calls before the effect showed again.
        if (refCount < 0)
            refCount = 0;
        if (refCount == 0) {
            StopCoroutine("Flicker");
            CarCamera.Instance().ZoomTo("Default");
            guiTexture.enabled = false;
            flickering = false;
        }
    }

    System.Collections.IEnumerator Flicker ()
    {
        var index = 0;
        while(true) {
            // The index advances before use, so with several textures the first one shown is
            // textures[1]. Null entries keep the previous texture.
            index = (index + 1) % textures.Length;
            if(textures[index] != null)
                guiTexture.texture = textures[index];

            yield return new WaitForSeconds(flickerInterval);
        }
    }

    public static MotionLines Instance ()
    {
        if (!_instance) {
            _instance = (MotionLines)FindObjectOfType(typeof(MotionLines));
            if (!_instance)
                Debug.LogError ("There must be one MotionLines script in the scene.");
        }
        return _instance;
    }

    void OnApplicationQuit ()
    {
        // Clears the cached static so no stale reference outlives the session.
        _instance = null;
    }

    public void Main () {}
}
