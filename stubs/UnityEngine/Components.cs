// Stand-in for the Unity engine's plain components and assets: cameras, lights, render settings,
// materials, textures, meshes, GUI elements, animation and WWW. Nothing is drawn; state is kept so
// the game's code runs and its results can be read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public Color backgroundColor;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		Vector3 lastPosition;
		public Vector3 velocity { get; private set; }
		public static Camera main => (Camera)World.Live(typeof(Camera)).FirstOrDefault(c => c.tag == "MainCamera" && ((Camera)c).enabled);
		internal void Track()
		{
			var p = transform.position;
			velocity = World.frame > 1 && Time.deltaTime > 0 ? (p - lastPosition) / Time.deltaTime : Vector3.zero;
			lastPosition = p;
		}
		internal override void CopyFrom(Component source, Func<object, object> map)
		{
			base.CopyFrom(source, map);
			var s = (Camera)source;
			fieldOfView = s.fieldOfView; backgroundColor = s.backgroundColor; clearFlags = s.clearFlags; targetTexture = s.targetTexture;
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		internal override void CopyFrom(Component source, Func<object, object> map) { base.CopyFrom(source, map); color = ((Light)source).color; }
	}

	public static class RenderSettings
	{
		public static Color fogColor, ambientLight;
		public static float fogDensity;
		public static Material skybox;
	}

	public class Shader : Object
	{
		/// <summary>
		/// This always gives true, unlike Unity, which reports whether the shader can run on the
		/// hardware.
		/// </summary>
		public bool isSupported => true;
		/// <summary>
		/// In this stub, any name gives a new shader, even one that doesn't exist; Unity returns
		/// null for a shader it can't find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		static int Wrap(int v, int n) => ((v % n) + n) % n;
		/// <summary>
		/// This stub always wraps coordinates (x = -1 on a 4-wide texture reads column 3), while
		/// Unity wraps or clamps according to the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) => pixels[Wrap(y, height) * width + Wrap(x, width)];
		public void SetPixel(int x, int y, Color c) => pixels[Wrap(y, height) * width + Wrap(x, width)] = c;
		/// <summary>
		/// This does nothing here, because SetPixel already writes into the array that GetPixel
		/// reads; Unity uploads the pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public bool isPowerOfTwo;
		public int depth;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public class Material : Object
	{
		public Shader shader;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; objName = shader?.name ?? ""; }
		public Material(Material source) { shader = source.shader; objName = source.name; values = new Dictionary<string, object>(source.values); }
		T Get<T>(string key, T fallback) => values.TryGetValue(key, out var v) ? (T)v : fallback;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public Vector2 mainTextureScale { get => Get("_MainTex/scale", new Vector2(1, 1)); set => SetTextureScale("_MainTex", value); }
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetColor(string name, Color value) => values[name] = value;
		public float GetFloat(string name) => Get(name, 0f);
		public void SetFloat(string name, float value) => values[name] = value;
		public Texture GetTexture(string name) => Get<Texture>(name, null);
		public void SetTexture(string name, Texture value) => values[name] = value;
		public Vector2 GetTextureOffset(string name) => Get(name + "/offset", Vector2.zero);
		public void SetTextureOffset(string name, Vector2 value) => values[name + "/offset"] = value;
		public void SetTextureScale(string name, Vector2 value) => values[name + "/scale"] = value;
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])value.Clone(); }
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public int vertexCount => verts.Length;
		public Bounds bounds { get; private set; }
		public void Clear() { verts = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(); return; }
			Vector3 min = verts[0], max = verts[0];
			foreach (var v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
		internal Mesh Copy() => new Mesh { objName = name, verts = verts, normals = normals, uv = uv, colors = colors, triangles = triangles, bounds = bounds };
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		bool own;
		// Like the engine, the first read of mesh gives this filter its own copy.
		public Mesh mesh
		{
			get { if (!own) { sharedMesh = sharedMesh != null ? sharedMesh.Copy() : new Mesh(); own = true; } return sharedMesh; }
			set { sharedMesh = value; own = true; }
		}
		internal override void CopyFrom(Component source, Func<object, object> map) => sharedMesh = ((MeshFilter)source).sharedMesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool own;
		public Material material
		{
			get { if (!own && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); own = true; } return sharedMaterial; }
			set { sharedMaterial = value; own = true; }
		}
		internal override void CopyFrom(Component source, Func<object, object> map) => sharedMaterial = ((Renderer)source).sharedMaterial;
	}

	public class MeshRenderer : Renderer { }

	public class GUIElement : Behaviour { }

	// Placed by transform.position in viewport units (0..1, y up), as the engine does.
	public class GUIText : GUIElement
	{
		public string text = "";
		public Material material;
		public Vector2 pixelOffset;
		internal override void CopyFrom(Component source, Func<object, object> map)
		{
			base.CopyFrom(source, map);
			var s = (GUIText)source;
			text = s.text; material = s.material; pixelOffset = s.pixelOffset;
		}
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
		internal Rect ScreenRect
		{
			get
			{
				var p = transform.position;
				return new Rect(p.x * Screen.width + pixelInset.x, (1 - p.y) * Screen.height - pixelInset.y - pixelInset.height, pixelInset.width, pixelInset.height);
			}
		}
		internal override void CopyFrom(Component source, Func<object, object> map)
		{
			base.CopyFrom(source, map);
			var s = (GUITexture)source;
			texture = s.texture; color = s.color; pixelInset = s.pixelInset;
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimationBlendMode { Blend, Additive }

	public class AnimationClip : Object
	{
		public float length = 1;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public WrapMode wrapMode;
		public float speed = 1, weight, time;
		public int layer;
		public bool enabled;
		public AnimationBlendMode blendMode;
		public float length => clip != null ? clip.length : 0;
		public float normalizedTime => length > 0 ? time / length : 0;
		internal float fadeTarget = -1, fadeSpeed;
		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		public WrapMode wrapMode;
		public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : null;
		public void AddClip(AnimationClip clip, string newName)
		{
			states[newName] = new AnimationState { name = newName, clip = clip };
			if (this.clip == null) this.clip = clip;
		}
		public bool isPlaying => states.Values.Any(s => s.enabled);
		public bool IsPlaying(string name) => this[name]?.enabled == true;
		public bool Play() => clip != null && Play(clip.name);
		// Plays the state alone on its layer, as the engine's default play mode does.
		public bool Play(string name)
		{
			var s = this[name];
			if (s == null) { Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!"); return false; }
			foreach (var o in states.Values.Where(o => o != s && o.layer == s.layer)) { o.enabled = false; o.weight = 0; }
			// This always rewinds the state to time 0, whereas Unity does not rewind an animation
			// that is already playing.
			s.enabled = true; s.weight = 1; s.time = 0; s.fadeTarget = -1;
			return true;
		}
		public void CrossFade(string name) => CrossFade(name, 0.3f);
		public void CrossFade(string name, float fadeLength)
		{
			var s = this[name];
			if (s == null) { Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!"); return; }
			float rate = fadeLength > 0 ? 1 / fadeLength : float.PositiveInfinity;
			foreach (var o in states.Values.Where(o => o != s && o.layer == s.layer && o.enabled)) { o.fadeTarget = 0; o.fadeSpeed = rate; }
			if (!s.enabled) { s.enabled = true; s.time = 0; s.weight = 0; }
			s.fadeTarget = 1; s.fadeSpeed = rate;
		}
		public void Stop() { foreach (var s in states.Values) { s.enabled = false; s.time = 0; } }
		internal void Tick(float dt)
		{
			foreach (var s in states.Values.Where(s => s.enabled))
			{
				s.time += dt * s.speed;
				if (s.fadeTarget >= 0)
				{
					s.weight = s.weight < s.fadeTarget ? Math.Min(s.fadeTarget, s.weight + s.fadeSpeed * dt) : Math.Max(s.fadeTarget, s.weight - s.fadeSpeed * dt);
					if (s.weight == s.fadeTarget) { if (s.fadeTarget == 0) s.enabled = false; s.fadeTarget = -1; }
				}
				var mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if (s.time >= s.length && (mode == WrapMode.Default || mode == WrapMode.Once)) { s.enabled = false; s.time = 0; }
			}
		}
		internal override void CopyFrom(Component source, Func<object, object> map)
		{
			base.CopyFrom(source, map);
			var s = (Animation)source;
			clip = s.clip; wrapMode = s.wrapMode;
			states = s.states.ToDictionary(p => p.Key, p => p.Value.Copy());
		}
	}

	// A real HTTP GET; the setting WWW_HOSTS (host=127.0.0.1:port,...) points named hosts at this machine.
	public class WWW
	{
		public string url;
		Task<string> request;
		string failure;
		public WWW(string url)
		{
			this.url = url;
			var uri = new UriBuilder(url);
			foreach (var entry in (System.Environment.GetEnvironmentVariable("WWW_HOSTS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				var pair = entry.Split('=');
				if (pair.Length == 2 && pair[0].Trim() == uri.Host)
				{
					var target = pair[1].Trim().Split(':');
					uri.Host = target[0];
					if (target.Length > 1) uri.Port = int.Parse(target[1]);
				}
			}
			request = Fetch(uri.Uri);
		}
		async Task<string> Fetch(Uri uri)
		{
			try
			{
				using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
				var response = await client.GetAsync(uri).ConfigureAwait(false);
				var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) failure = ((int)response.StatusCode) + " " + response.ReasonPhrase;
				return body;
			}
			catch (Exception e) { failure = e.Message; return ""; }
		}
		public bool isDone => request.IsCompleted;
		public string data => isDone ? request.Result : "";
		public string text => data;
		public string error => isDone ? failure : null;
		public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
	}
}
