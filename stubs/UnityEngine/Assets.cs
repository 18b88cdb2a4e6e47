// Stand-in for UnityEngine (Unity engine API): textures, materials, fonts, cameras, colliders, physics, asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32, RGBA32 }
	public enum FilterMode { Point, Bilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FontStyle { Normal, Bold }
	public enum CameraClearFlags { Depth, Nothing }

	public class Texture : Object
	{
		internal int w, h;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width; h = height;
		}

		/// <summary>Takes the size from a PNG or JPEG header; false (size unchanged) for other data.</summary>
		public bool LoadImage(byte[] data)
		{
			int width, height;
			if (!ImageSize(data, out width, out height)) return false;
			w = width; h = height;
			// No pixels are decoded, unlike Unity, which fills the texture with the image.
			pixels = null;
			return true;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= w || y >= h) return;
			if (pixels == null) pixels = new Color[w * h];
			pixels[y * w + x] = color;
		}
		/// <summary>
		/// Does nothing here, unlike Unity, which uploads the pixels.
		/// </summary>
		public void Apply() { }

		internal static bool ImageSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte m = d[i + 1];
					if (m == 0xFF) { i++; continue; }
					if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
					int len = (d[i + 2] << 8) | d[i + 3];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						height = (d[i + 5] << 8) | d[i + 6];
						width = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class Shader : Object { }

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; } = -1;
	}

	public class Font : Object { }

	public class Renderer : Component
	{
		public Material material { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Collider collider { get { return null; } }
	}

	public static class Physics
	{
		/// <summary>There is no physics scene: nothing is hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { w = width; h = height; }
	}

	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags { get; set; }
		public float depth { get; set; }
		public RenderTexture targetTexture { get; set; }
		/// <summary>Nothing is drawn here: the target keeps its size and no pixels.</summary>
		public void Render() { }
		/// <summary>
		/// The ray starts at the screen point and points along +z, unlike Unity, which projects it
		/// through the camera.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(position, new Vector3(0, 0, 1)); }
	}

	/// <summary>A zip archive of named assets (Unity's own bundle format can't be read here).</summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

		internal static AssetBundle FromBytes(byte[] data)
		{
			var bundle = new AssetBundle();
			try
			{
				using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.Length == 0 && e.FullName.EndsWith("/")) continue;
						using (var s = e.Open()) using (var m = new MemoryStream()) { s.CopyTo(m); bundle.entries[e.FullName] = m.ToArray(); }
					}
			}
			catch (InvalidDataException) { return null; }
			return bundle;
		}

		/// <summary>
		/// The argument is ignored: only the entries are dropped, while Unity with true also
		/// destroys loaded objects.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { entries.Clear(); }

		public Object LoadAsset(string name, Type type)
		{
			foreach (var pair in entries)
			{
				string file = Path.GetFileName(pair.Key);
				if (!string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)) continue;
				string ext = Path.GetExtension(file).ToLowerInvariant();
				bool image = ext == ".png" || ext == ".jpg" || ext == ".jpeg";
				if (typeof(Texture).IsAssignableFrom(type) && image)
				{
					var tex = new Texture2D(0, 0);
					tex.LoadImage(pair.Value);
					tex.name = name;
					return tex;
				}
				if (type == typeof(TextAsset)) return new TextAsset(name, pair.Value);
			}
			// Any GameObject name gives a placeholder, even one not in the bundle, unlike Unity,
			// which gives null.
			return type == typeof(GameObject) ? new GameObject(name, true) { isPlaceholder = true } : null;   // a prefab: a placeholder
		}
	}
}
