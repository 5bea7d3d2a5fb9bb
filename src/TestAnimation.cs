/*
 * Each unit pairs a key with a clip and its playback settings. Start registers every clip on the
 * Animation component under its own name and configures its state. Update crossfades to a unit's
 * clip when that unit's key is pressed.
 */
using UnityEngine;
using System;

[Serializable]
public class TestAnimationUnit {
	
	public String keyName = "space";

	public AnimationClip clip;
	
	public float speedModifier = 1.0f;
	public float fadeInLength = 0.0f;
	
	public float weight = 1.0f;
	public WrapMode wrapMode = WrapMode.Default;
	public int layer = 0;
	public AnimationBlendMode blendMode = AnimationBlendMode.Blend;
	
}

[Serializable]
[RequireComponent(typeof(Animation))]
public class TestAnimation : MonoBehaviour {
	
	public TestAnimationUnit[] units = new TestAnimationUnit[1];
	
	public void Start() {
		for (var i = 0; i < units.Length; i++) {
			// Clips are keyed by name, so units sharing a clip name configure the same state, and
			// the later unit's settings win.
			animation.AddClip(units[i].clip, units[i].clip.name);
			var state = animation[units[i].clip.name];
			state.speed = units[i].speedModifier;
			state.weight = units[i].weight;
			state.wrapMode = units[i].wrapMode;
			state.layer = units[i].layer;
			state.blendMode = units[i].blendMode;
		}
	}
	
	public void Update() {
		for (var i = 0; i < units.Length; i++)
			if (Input.GetKeyDown(units[i].keyName))
				animation.CrossFade(units[i].clip.name, units[i].fadeInLength);
	}
	
}
