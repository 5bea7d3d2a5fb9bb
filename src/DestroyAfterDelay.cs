/*
 * Main waits delay seconds, then destroys its whole GameObject.
 */
using System.Collections;
using UnityEngine;


public class DestroyAfterDelay : MonoBehaviour {
	public float delay = 0.0f;

	public IEnumerator Main() {
		yield return new WaitForSeconds(delay);
		Destroy(gameObject);
	}
}
