/*
 * Runs an endless loop of lightning strikes from this object's position. Each strike waits a
 * random interval, points the tagged directional light along this object's rotation, and flickers
 * the light color, camera glow, background tint and terrain lightmap every frame for a short time.
 * Every changed value is restored after each flash. Thunder plays as a separate delayed coroutine,
 * and both its clips and its delay depend on how far the camera is. Start must find the light,
 * camera glow and terrain before the loop begins, and the loop assumes they stay valid.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ThunderEffectData
{
    public AudioClip clip;
    public float volume;
    public float delay;

    public ThunderEffectData (AudioClip clip, float volume, float delay)
    {
        this.clip = clip;
        this.volume = volume;
        this.delay = delay;
    }
}

[System.Serializable]
public class LightningAndThunder : MonoBehaviour
{
    public Rangef frequency = new Rangef(6.0f, 18.0f);
    public Rangef eventLength = new Rangef(0.08f, 0.35f);
    public float doubleEventChance = 0.33f;
    public Rangef doubleEventInterval = new Rangef(0.2f, 0.4f);
    public Rangef closeThunderDelay = new Rangef(0.50f, 1.50f);
    public Rangef farThunderDelay = new Rangef(3.00f, 6.00f);
    public Rangef glowIntensity = new Rangef(0.50f, 0.80f);
    /// <summary>
    /// Camera distance above which far clips, far delay and far volume replace the close ones.
    /// </summary>
    public float farSoundEffectDistanceThreshold = 2800.0f;
    public Rangef farSoundEffectVolume = new Rangef(0.50f, 1.00f);
    public AudioClip[] farSoundEffects;
    public Rangef closeSoundEffectVolume = new Rangef(0.80f, 1.00f);
    public AudioClip[] closeSoundEffects;
    public Rangef effectPitch = new Rangef(0.80f, 1.20f);
    public Color skyTintColor = Color.white;
    public Texture2D lightningLightmap;

    private Light directionalLight = null;
    private CustomGlowEffect customGlowEffect;
    private float savedIntensity;
    private Camera mainCamera;
    private Texture savedMap;

    void Start ()
    {
        var go = GameObject.FindWithTag("DirectionalLight");
        // Without the light the loop would fail on its first strike, so the component disables
        // itself instead.
        if (!go) {
            Debug.LogError("Couldn't find directional light tagged DirectionalLight.");
            enabled = false;
            return;
        }

        directionalLight = go.light;
        customGlowEffect = (CustomGlowEffect)Camera.main.GetComponent(typeof(CustomGlowEffect));
        // Base glow intensity, restored after each flash.
        savedIntensity = customGlowEffect.glowIntensity;
        mainCamera = Camera.main;
        // Original terrain lightmap. It is put back after every flash and on quit.
        savedMap = Terrain.activeTerrain.terrainData.lightmap;
        StartCoroutine("LightningThunderLoop");
    }

    IEnumerator LightningThunderLoop ()
    {
    	while (true) {
    		yield return new WaitForSeconds(frequency.random);
    		
    		var intensity = Random.value; // Used to blend between several rangefs by this factor.
    		
    		// note these five are  temps for saving and restoring original values that are
    		// changed during effect play.
    		var savedRotation = directionalLight.transform.rotation;
    		// The light is aimed along this object's rotation so the flash seems to come from the
    		// strike.
    		directionalLight.transform.rotation = transform.rotation;
    		var savedLightColor = directionalLight.color;
    		var savedCameraBackgroundColor = mainCamera.backgroundColor;
    		var cameraDistanceToSource = Vector3.Distance(mainCamera.transform.position, transform.position);
    		
    		var clipSet = closeSoundEffects;
    		var thunderDelay = closeThunderDelay.random;
    		// The same intensity factor also sets the flash length below, so volume and flash
    		// length vary together.
    		var newVolume = closeSoundEffectVolume.Lerp(intensity);
    		// Example: a camera 3000 units away is past the 2800 threshold, so a far clip plays
    		// after 3 to 6 seconds. At exactly 2800 units the close set is kept.
    		if (cameraDistanceToSource > farSoundEffectDistanceThreshold) {
    			clipSet = farSoundEffects;
    			thunderDelay = farThunderDelay.random;
    			newVolume = farSoundEffectVolume.Lerp(intensity);
    		}
    		
    		// The integer Random.Range excludes its upper bound, so the index runs from 0 to
    		// Length - 1.
    		var clip = clipSet[Random.Range(0, clipSet.Length)];
    		// Thunder runs in its own coroutine so its delay does not hold up the flash.
    		StartCoroutine("ThunderEffect", new ThunderEffectData(clip, newVolume, thunderDelay));
    		
    		// Decided once per strike. It allows at most one extra flash, because the flag is
    		// cleared before the second pass.
    		var isDoubleEvent = Random.value < doubleEventChance;
    		while(true) {
    			var length = eventLength.Lerp(intensity);
    			// Flickers once per frame until the frame times add up to the flash length.
    			while(length > 0.0f) {
    				length -= Time.deltaTime;
    				// Fluctuate light color of directional light between x0.3 to x1.3
    				directionalLight.color = savedLightColor * Random.Range(0.3f, 1.3f);
    				customGlowEffect.glowIntensity = glowIntensity.random;
    				mainCamera.backgroundColor = Color.Lerp(savedCameraBackgroundColor, skyTintColor, Random.value);
    				
    				// A coin flip each frame switches between the lightning lightmap and the
    				// original one.
    				if(Random.value > 0.5f)
    					Terrain.activeTerrain.terrainData.lightmap = lightningLightmap;
    				else
    					Terrain.activeTerrain.terrainData.lightmap = (Texture2D)savedMap;
    				yield return null;
    			}
    			
    			// Restores everything between the two flashes of a double event, so the scene goes
    			// dark in the gap.
    			directionalLight.transform.rotation = savedRotation;
    			directionalLight.color = savedLightColor;
    			customGlowEffect.glowIntensity = savedIntensity;
    			mainCamera.backgroundColor = savedCameraBackgroundColor;
    			Terrain.activeTerrain.terrainData.lightmap = (Texture2D)savedMap;
    			
    			if(isDoubleEvent) {
    				isDoubleEvent = false;
    				yield return new WaitForSeconds(doubleEventInterval.random);
    				// The rotation was restored above, so it is aimed again for the second flash.
    				// The saved values still hold the pre-strike state.
    				directionalLight.transform.rotation = transform.rotation;
    			} else
    				break; //no double event so continue...
    		}
    	}
    }

    IEnumerator ThunderEffect (ThunderEffectData data)
    {
        yield return new WaitForSeconds(data.delay);

        AudioSourcex.PlayClipAtPosition(data.clip, transform.position, data.volume, effectPitch.random);
    }

    void OnApplicationQuit ()
    {
        // Puts back the original lightmap so the terrain is not left on the lightning lightmap if
        // play stops during a flash.
        Terrain.activeTerrain.terrainData.lightmap = (Texture2D)savedMap;
    }

    public void Main () {}
}
