/*
 * Asks the shared Jukebox to play the named track when this object starts.
 */
using UnityEngine;

[System.Serializable]
public class PlayMusicOnStart : MonoBehaviour
{
    public string trackName = "Theme";

    // Use this for initialization
    void Start ()
    {
        Jukebox.Instance().Play(trackName, true);
    }

    public void Main () {}
}
