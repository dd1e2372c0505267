// Stand-in for Unity's drawing, sound, animation, particle and physics types: they keep their values and draw, play or
// detect nothing. Texture2D.EncodeToPNG writes a real blank PNG; a Rigidbody moves by its velocity in the fixed step.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Camera : Behaviour
	{
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
				{
					if (c.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					if (((Camera)o).enabled)
					{
						list.Add((Camera)o);
					}
				}
				return list.ToArray();
			}
		}
		/// <summary>
		/// Render draws nothing in this stub, unlike Unity, which renders the camera's view.
		/// </summary>
		public void Render() { }
		/// <summary>
		/// The screen point is ignored here: the ray always starts at the camera and points along
		/// its forward axis, whereas Unity casts through the given pixel.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(transform.position, transform.forward); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}
		// Like Unity, reading material(s) gives this renderer its own copies.
		bool m_ownsMaterials;
		public Material[] materials
		{
			get
			{
				if (!m_ownsMaterials)
				{
					m_ownsMaterials = true;
					sharedMaterials = Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m));
				}
				return sharedMaterials;
			}
			set { sharedMaterials = value; m_ownsMaterials = true; }
		}
		public Material material
		{
			get
			{
				if (sharedMaterials.Length == 0)
				{
					sharedMaterials = new[] { new Material("") };
				}
				return materials[0];
			}
			set { materials = new[] { value }; }
		}
		/// <summary>
		/// These bounds are built from the transform's position and scale, not from a mesh as in
		/// Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }
	public class Mesh : Object { }
	public class AnimationClip : Object { public float length; }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		/// <summary>
		/// An unknown name gets a new cached Shader here, so this never returns null, unlike Unity,
		/// which returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!s_shaders.TryGetValue(name, out Shader s))
			{
				s_shaders[name] = s = new Shader { name = name };
			}
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		public Shader shader;
		public int renderQueue = 2000;

		Material() { }
		public Material(string contents) { shader = Shader.Find(contents ?? ""); }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_colors = new Dictionary<string, Color>(source.m_colors);
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Texture GetTexture(string name) { return m_textures.TryGetValue(name, out Texture t) ? t : null; }
		public void SetTexture(string name, Texture t) { m_textures[name] = t; }
		public Color GetColor(string name) { return m_colors.TryGetValue(name, out Color c) ? c : Color.white; }
		public void SetColor(string name, Color c) { m_colors[name] = c; }
		/// <summary>
		/// SetPass activates nothing in this stub and always reports success.
		/// </summary>
		public bool SetPass(int pass) { return true; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }
		Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}
		/// <summary>
		/// ReadPixels and Apply do nothing here, so the pixels never change; in Unity ReadPixels
		/// copies from the active render target.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		// A valid PNG of this size, all black (RGB24) or transparent (other formats).
		public byte[] EncodeToPNG()
		{
			bool rgb = format == TextureFormat.RGB24 || format == TextureFormat.RGB565;
			int w = Math.Max(1, width), h = Math.Max(1, height), rowLength = 1 + w * (rgb ? 3 : 4);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			Put(header, 0, (uint)w);
			Put(header, 4, (uint)h);
			header[8] = 8;
			header[9] = (byte)(rgb ? 2 : 6);
			Chunk(png, "IHDR", header);
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[rowLength];
				for (int y = 0; y < h; y++)
				{
					z.Write(row, 0, row.Length);
				}
			}
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Put(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] buf = new byte[12 + data.Length];
			Put(buf, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++)
			{
				buf[4 + i] = (byte)type[i];
			}
			Array.Copy(data, 0, buf, 8, data.Length);
			Put(buf, 8 + data.Length, Crc32(buf, 4, 4 + data.Length));
			s.Write(buf, 0, buf.Length);
		}

		static uint[] s_crcTable;
		internal static uint Crc32(byte[] data, int offset, int count)
		{
			if (s_crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					table[n] = c;
				}
				s_crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++)
			{
				crc = s_crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFFu;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		RenderTexture() : this(256, 256, 24) { }
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}

	public static class GL
	{
		public const int QUADS = 7, LINES = 1;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Color(Color c) { }
		public static void LoadOrtho() { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		bool m_playing;
		public bool isPlaying { get { return m_playing; } }
		/// <summary>
		/// Play only sets a flag here, so isPlaying stays true until Stop or Pause, even for a clip
		/// that does not loop; in Unity it turns false when such a clip ends.
		/// </summary>
		public void Play() { m_playing = true; }
		public void Stop() { m_playing = false; }
		public void Pause() { m_playing = false; }
	}

	public struct AnimatorStateInfo
	{
		internal int m_nameHash;
		public int nameHash { get { return m_nameHash; } }
	}

	public class Animator : Behaviour
	{
		Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
		[SerializeField] int m_stateHash;
		public static int StringToHash(string name) { return (int)Texture2D.Crc32(System.Text.Encoding.UTF8.GetBytes(name), 0, System.Text.Encoding.UTF8.GetByteCount(name)); }
		public void SetBool(string name, bool value) { m_bools[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_bools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { return m_bools.TryGetValue(id, out bool v) && v; }
		public void Play(string stateName) { m_stateHash = StringToHash(stateName); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_nameHash = m_stateHash }; }
	}

	public class ParticleSystem : Component
	{
		public float startRotation;
		bool m_playing;
		public bool isPlaying { get { return m_playing; } }
		public void Play() { m_playing = true; }
		public void Stop() { m_playing = false; }
		/// <summary>
		/// IsAlive here only mirrors the playing flag, whereas Unity keeps a stopped system alive
		/// while its particles remain.
		/// </summary>
		public bool IsAlive() { return m_playing; }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float d = 2f * radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
			}
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public Collision() { }
		internal Collision(Collider other, GameObject otherObject, Vector3 point, Vector3 normal)
		{
			collider = other;
			gameObject = otherObject;
			contacts = new[] { new ContactPoint { point = point, normal = normal, otherCollider = other } };
		}
		public Collider collider { get; private set; }
		public GameObject gameObject { get; private set; }
		public Transform transform { get { return gameObject != null ? gameObject.transform : null; } }
		public Rigidbody rigidbody { get { return gameObject != null ? gameObject.GetComponent<Rigidbody>() : null; } }
		public ContactPoint[] contacts { get; private set; } = new ContactPoint[0];
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool isKinematic, useGravity = true;
		public RigidbodyConstraints constraints;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// Velocity changes at once here, while Unity applies added forces during the next physics
		/// step.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Force: velocity += force / m * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / m; break;
				default: velocity += force; break;
			}
		}
		/// <summary>
		/// The position is ignored in this stub, so no torque results, unlike Unity.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }

		// The fixed step: position follows velocity, slowed by drag. Nothing collides.
		internal void Integrate(float dt)
		{
			if (isKinematic)
			{
				return;
			}
			velocity *= Math.Max(0f, 1f - drag * dt);
			angularVelocity *= Math.Max(0f, 1f - angularDrag * dt);
			Vector3 v = velocity;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			if (v != Vector3.zero)
			{
				transform.position += v * dt;
			}
		}
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		/// <summary>
		/// Every Raycast overload in this stub returns false with an empty hit, since no physics
		/// world exists.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { hit = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { hit = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { hit = new RaycastHit(); return false; }
	}
}
