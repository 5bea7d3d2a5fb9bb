// Stand-in for the Unity engine's audio and particles: AudioSource plays for its clip's length
// over pitch and prints each play; ParticleEmitter keeps particles whose energy runs down.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1;
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, maxVolume = 1, pitch = 1, rolloffFactor = 1;
		public bool loop, playOnAwake = true;
		bool playing;
		float started;
		/// <summary>
		/// In this stub, playing is worked out from the clock, while Unity reports actual playback.
		/// A 2-second clip at pitch 2 counts as playing for 1 second after Play, and a looping one
		/// counts as playing until Stop.
		/// </summary>
		public bool isPlaying =>
			playing && clip != null && (loop || Time.realtimeSinceStartup - started < clip.length / Math.Max(Math.Abs(pitch), 1e-3f));
		public void Play()
		{
			playing = true;
			started = Time.realtimeSinceStartup;
			// This only prints a line; unlike Unity, it makes no sound.
			Host.Print("sound " + (clip != null ? clip.name : "(none)") + " volume " + volume.ToString("0.##") + " pitch " + pitch.ToString("0.##") + (loop ? " loop" : ""));
		}
		public void Stop() => playing = false;
		internal override void CopyFrom(Component source, Func<object, object> map)
		{
			base.CopyFrom(source, map);
			var s = (AudioSource)source;
			clip = s.clip; volume = s.volume; maxVolume = s.maxVolume; pitch = s.pitch; rolloffFactor = s.rolloffFactor; loop = s.loop; playOnAwake = s.playOnAwake;
		}
	}

	public struct Particle
	{
		public Vector3 position, velocity;
		public float energy, size;
		public Color color;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true, enabled = true;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 1, maxEnergy = 1, minEmission = 10, maxEmission = 10;
		public Vector3 worldVelocity, localVelocity, rndVelocity;
		List<Particle> live = new List<Particle>();
		float owed;

		public int particleCount => live.Count;
		public Particle[] particles { get => live.ToArray(); set => live = value.ToList(); }

		public void Emit() => Emit((int)Math.Round(Random.Range(minEmission, maxEmission)));
		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
			{
				float energy = Random.Range(minEnergy, maxEnergy);
				var v = worldVelocity + transform.TransformDirection(localVelocity) + Vector3.Scale(Random.insideUnitSphere, rndVelocity);
				Emit(transform.position, v, Random.Range(minSize, maxSize), energy, Color.white);
			}
		}
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) =>
			live.Add(new Particle { position = pos, velocity = velocity, size = size, energy = energy, color = color });

		// Each frame particles move, lose energy and go when it is spent; while emit is on, new ones come.
		internal void Tick(float dt)
		{
			for (int i = live.Count - 1; i >= 0; i--)
			{
				var p = live[i];
				p.energy -= dt;
				p.position += p.velocity * dt;
				if (p.energy <= 0) live.RemoveAt(i); else live[i] = p;
			}
			if (!emit || !enabled || dt <= 0) return;
			owed += Random.Range(minEmission, maxEmission) * dt;
			int n = (int)owed;
			owed -= n;
			Emit(n);
		}

		internal override void CopyFrom(Component source, Func<object, object> map)
		{
			var s = (ParticleEmitter)source;
			emit = s.emit; enabled = s.enabled; minSize = s.minSize; maxSize = s.maxSize;
			minEnergy = s.minEnergy; maxEnergy = s.maxEnergy; minEmission = s.minEmission; maxEmission = s.maxEmission;
			worldVelocity = s.worldVelocity; localVelocity = s.localVelocity; rndVelocity = s.rndVelocity;
		}
	}
}
