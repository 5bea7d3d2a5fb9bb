/*
 * Blends the scene's look from the current render settings to a target EnvironmentData when an
 * object carrying ZoneBoss enters this trigger. Start caches the light tagged DirectionalLight and
 * the main camera's CustomGlowEffect, and Transition relies on both. Transition snapshots the
 * current skybox, fog, ambient, light and glow values, then builds a temporary skybox material
 * holding both texture sets. Over transitionLength seconds it interpolates every value once per
 * frame, swaps which GameObjects are active partway through, and finally installs the target
 * skybox.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// Target look a zone switches to; each field mirrors a RenderSettings value, the directional
/// light, or the glow effect's tint.
/// </summary>
[System.Serializable]
public class EnvironmentData {
	//Skybox
	public Material skybox;
	
	//Lighting
	public Color fogColor;
	public float fogDensity;
	public Color ambientLight;
	
	//Directional Light
	public Color directionalLightColor;
	public Vector3 directionalLightEulerRotation;
	
	//Color Correction
	public Color glowTint;
}


public class Environment : MonoBehaviour {
	public EnvironmentData environment;
	public GameObject[] objectsToEnable;
	public GameObject[] objectsToDisable;
	/// <summary>
	/// Fraction of the transition, 0 to 1, past which the active-object swap happens; with the
	/// defaults the swap comes about 5 seconds into the 10.
	/// </summary>
	public float enableDisableThreshold = 0.5f;
	public float transitionLength = 10.0f;
	public Shader skyboxBlendedShader;
	
	/// <summary>
	/// True for the whole Transition coroutine, so re-entering the trigger mid-blend does not start
	/// a second one.
	/// </summary>
	private bool transitioning = false;
	private Light directionalLight;
	private CustomGlowEffect customGlowEffect;


	public void Start() {
		GameObject light = GameObject.FindWithTag("DirectionalLight");
		if(!light) {
			Debug.LogError("Couldn't find directional light tagged DirectionalLight.");
			// Without the light the transition cannot run, so the component turns itself off.
			enabled = false;
		} else {
			directionalLight = light.light;
			customGlowEffect = (CustomGlowEffect)Camera.main.GetComponent(typeof(CustomGlowEffect));
		}
	}


	public void OnTriggerEnter(Collider other) {
		ZoneBoss player = (ZoneBoss)other.GetComponent(typeof(ZoneBoss));
		if(player && !transitioning) {
			StartCoroutine("Transition");
		}
	}


	public IEnumerator Transition() {
		transitioning = true;
		EnvironmentData oldEnv = new EnvironmentData();
		oldEnv.skybox = RenderSettings.skybox;
		oldEnv.fogColor = RenderSettings.fogColor;
		oldEnv.fogDensity = RenderSettings.fogDensity;
		oldEnv.ambientLight = RenderSettings.ambientLight;
		oldEnv.directionalLightColor = directionalLight.color;
		oldEnv.directionalLightEulerRotation = directionalLight.transform.eulerAngles;
		oldEnv.glowTint = customGlowEffect.glowTint;

		Material blendedSkybox = new Material(skyboxBlendedShader);
		// The tint and the six face textures are read from the old skybox, so that material must
		// define _Tint and every face property.
		Color tint = oldEnv.skybox.GetColor("_Tint");
		blendedSkybox.SetColor("_Tint", tint);
		// _Blend starts at 1 and falls to 0 over the loop; the target faces sit in the plain slots
		// and the old faces in the slots ending in 2.
		blendedSkybox.SetFloat("_Blend", 1);
		blendedSkybox.SetTexture("_FrontTex", environment.skybox.GetTexture("_FrontTex"));
		blendedSkybox.SetTexture("_BackTex", environment.skybox.GetTexture("_BackTex"));
		blendedSkybox.SetTexture("_LeftTex", environment.skybox.GetTexture("_LeftTex"));
		blendedSkybox.SetTexture("_RightTex", environment.skybox.GetTexture("_RightTex"));
		blendedSkybox.SetTexture("_UpTex", environment.skybox.GetTexture("_UpTex"));
		blendedSkybox.SetTexture("_DownTex", environment.skybox.GetTexture("_DownTex"));
		blendedSkybox.SetTexture("_FrontTex2", oldEnv.skybox.GetTexture("_FrontTex"));
		blendedSkybox.SetTexture("_BackTex2", oldEnv.skybox.GetTexture("_BackTex"));
		blendedSkybox.SetTexture("_LeftTex2", oldEnv.skybox.GetTexture("_LeftTex"));
		blendedSkybox.SetTexture("_RightTex2", oldEnv.skybox.GetTexture("_RightTex"));
		blendedSkybox.SetTexture("_UpTex2", oldEnv.skybox.GetTexture("_UpTex"));
		blendedSkybox.SetTexture("_DownTex2", oldEnv.skybox.GetTexture("_DownTex"));
		RenderSettings.skybox = blendedSkybox;
		
		float timer = 0;
		// Copied once, so editing the field while a transition runs does not change its length.
		float transitionLength = this.transitionLength;
		float percent = 0;
		bool enableDisableSwapped = false;
		Quaternion oldDirectionalLightRotation = Quaternion.Euler(oldEnv.directionalLightEulerRotation);
		Quaternion directionalLightRotation = Quaternion.Euler(environment.directionalLightEulerRotation);
		
		while(timer < transitionLength) {
			timer += Time.deltaTime;
			// Clamped so the last frame lands exactly on the target values; for example, length 10
			// and timer 10.02 give percent 1.
			percent = Mathf.Clamp01(timer/transitionLength);
			
			blendedSkybox.SetFloat("_Blend", 1-percent);
			blendedSkybox.SetColor("_Tint", Colorx.Slerp(tint, environment.skybox.GetColor("_Tint"), percent));
			RenderSettings.fogColor = Colorx.Slerp(oldEnv.fogColor, environment.fogColor, percent);
			RenderSettings.fogDensity = Mathfx.Hermite(oldEnv.fogDensity, environment.fogDensity, percent);
			RenderSettings.ambientLight = Colorx.Slerp(oldEnv.ambientLight, environment.ambientLight, percent);
			directionalLight.color = Colorx.Slerp(oldEnv.directionalLightColor, environment.directionalLightColor, percent);
			// The rotation is eased through Hermite rather than following percent linearly.
			directionalLight.transform.rotation = Quaternion.Slerp(oldDirectionalLightRotation, directionalLightRotation, Mathfx.Hermite(0, 1, percent));
			
			customGlowEffect.glowTint = Colorx.Slerp(oldEnv.glowTint, environment.glowTint, percent);

			if(!enableDisableSwapped && percent > enableDisableThreshold) {
				enableDisableSwapped = true;
				// Runs once per transition; SetActiveRecursively also toggles every child.
				foreach(GameObject go in objectsToEnable) {
					go.SetActiveRecursively(true);
				}
				foreach(GameObject go in objectsToDisable) {
					go.SetActiveRecursively(false);
				}
			}
			
			yield return null;
		}

		//Clean up
		RenderSettings.skybox = environment.skybox;
		// The temporary material is destroyed only after the real target skybox has replaced it.
		Destroy(blendedSkybox);
		transitioning = false;
	}
	
	
	public void Main() {}
}
