// Stand-in of the Unity engine: cameras, renderers, materials, textures, sprites, lights and gizmos, holding values only (nothing is drawn).
using System;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1
	}
}

namespace UnityEngine
{
	public class Shader : Object
	{
	}

	public class Material : Object
	{
		// The renderer that made this copy through Renderer.material, so that it copies only once.
		[NonSerialized] internal Renderer owner;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = string.Empty;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public int renderQueue { get; set; } = 2000;

		/// <summary>Nothing reads vector properties here, so they are not kept.</summary>
		public void SetVector(string name, Vector4 value)
		{
		}

		/// <summary>Copies the properties (colour, render queue), not the shader.</summary>
		public void CopyPropertiesFromMaterial(Material mat)
		{
			color = mat.color;
			renderQueue = mat.renderQueue;
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Nothing is drawn, so there are no pixels to copy.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public sealed class Mesh : Object
	{
	}

	public sealed class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite();
		}
	}

	public class Renderer : Component
	{
		[SerializeField] private Material[] m_Materials = new Material[0];

		[field: SerializeField] public bool enabled { get; set; } = true;
		[field: SerializeField] public bool receiveShadows { get; set; } = true;
		[field: SerializeField] public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

		// The array is replaced, never written into, so a copied renderer never shares a change.
		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				Material[] changed = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
				changed[0] = value;
				m_Materials = changed;
			}
		}

		/// <summary>This renderer's own copy of its first material, made on first read as in Unity.</summary>
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0 || m_Materials[0] == null)
					return null;
				Material own = Own(m_Materials[0]);
				if (own != m_Materials[0])
					sharedMaterial = own;
				return own;
			}
			set
			{
				sharedMaterial = value;
			}
		}

		/// <summary>This renderer's own copies of its materials.</summary>
		public Material[] materials
		{
			get
			{
				Material[] own = new Material[m_Materials.Length];
				for (int i = 0; i < m_Materials.Length; i++)
					own[i] = m_Materials[i] != null ? Own(m_Materials[i]) : null;
				m_Materials = own;
				return (Material[])own.Clone();
			}
			set
			{
				m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
			}
		}

		private Material Own(Material mat)
		{
			if (mat.owner == this)
				return mat;
			Material copy = new Material(mat);
			copy.name = mat.name + " (Instance)";
			copy.owner = this;
			return copy;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class TrailRenderer : Renderer
	{
		[field: SerializeField] public float time { get; set; } = 5f;
	}

	public sealed class Light : Behaviour
	{
		[field: SerializeField] public Color color { get; set; } = Color.white;
		[field: SerializeField] public float intensity { get; set; } = 1f;
	}

	public sealed class Camera : Behaviour
	{
		[field: SerializeField] public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		[field: SerializeField] public int cullingMask { get; set; } = -1;
		[field: SerializeField] public float orthographicSize { get; set; } = 5f;
		[field: SerializeField] public RenderTexture targetTexture { get; set; }

		/// <summary>The first enabled camera named "MainCamera" or "Main Camera", else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera camera in FindObjectsOfType<Camera>())
				{
					if (!camera.enabled)
						continue;
					if (camera.name == "MainCamera" || camera.name == "Main Camera")
						return camera;
					if (first == null)
						first = camera;
				}
				return first;
			}
		}

		/// <summary>Nothing is drawn.</summary>
		public void Render()
		{
		}

		/// <summary>An orthographic view: the screen's height spans twice orthographicSize; z is the distance along the camera's forward.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unitsPerPixel = Screen.height > 0 ? 2f * orthographicSize / Screen.height : 0f;
			Vector3 local = new Vector3((position.x - Screen.width * 0.5f) * unitsPerPixel, (position.y - Screen.height * 0.5f) * unitsPerPixel, position.z);
			return transform.position + transform.rotation * local;
		}

		internal Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float pixelsPerUnit = orthographicSize > 0f ? Screen.height / (2f * orthographicSize) : 0f;
			return new Vector3(local.x * pixelsPerUnit + Screen.width * 0.5f, local.y * pixelsPerUnit + Screen.height * 0.5f, local.z);
		}
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}
	}
}
