/*
 * Every frame, after the Update calls, points the object straight down, overriding any rotation it
 * gets from its parent.
 */
using UnityEngine;

[System.Serializable]
public class LookDown : MonoBehaviour
{
    private Quaternion rot;
    private Transform myTransform;

    void Start ()
    {
        rot = Quaternion.Euler(90, 0, 0);
        myTransform = transform;
    }

    void LateUpdate ()
    {   
        myTransform.rotation = rot;
    }

    public void Main () {}
}
