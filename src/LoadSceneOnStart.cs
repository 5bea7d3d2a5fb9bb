/*
 * Loads the scene named by sceneName as soon as this object starts.
 */
using UnityEngine;

[System.Serializable]
public class LoadSceneOnStart : MonoBehaviour
{
    public string sceneName = "Scene Name";

    // Use this for initialization
    void Start ()
    {
        Application.LoadLevel(sceneName);
    }

    public void Main () {}
}
