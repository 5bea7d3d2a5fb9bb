/*
 * When run as a coroutine, it waits delay seconds and then stops this object's particle emitter
 * from emitting.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class StopEmittingAfterDelay : MonoBehaviour {
	
	public float delay = 0.1f;
	
	
	public IEnumerator Main() {
		yield return new WaitForSeconds(delay);
		particleEmitter.emit = false;
	}
	
}
