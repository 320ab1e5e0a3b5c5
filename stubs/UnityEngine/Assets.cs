// Stand-in for the engine's assets and media (textures, fonts, text, materials, animation, audio, Resources): data only, blank art, silent sound.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		// A 1x1 transparent PNG, what a blank texture encodes to.
		static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		byte[] image;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		// Keeps the bytes; a PNG also gives its size.
		public bool LoadImage(byte[] data)
		{
			image = data;
			if (data != null && data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			}
			return data != null;
		}

		public byte[] EncodeToPNG() { return image ?? BlankPng; }
		public Color[] GetPixels() { return new Color[width * height]; }
		public void SetPixels(Color[] colors) { }
	}

	public class Font : Object { }
	public class Shader : Object { }

	public class TextAsset : Object
	{
		public byte[] bytes = new byte[0];
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;

		public Material(Shader shader) { this.shader = shader; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material[] materials = new Material[0];
	}

	public class AnimationClip : Object
	{
		public float length;
	}

	// Animations are not played: Play succeeds at once and nothing stays playing.
	public class Animation : Behaviour
	{
		public AnimationClip clip = new AnimationClip();
		public bool isPlaying { get { return false; } }
		public bool Play(string animation) { return true; }
	}

	public class AudioClip : Object
	{
		public float length;
	}

	// Silent: a played clip counts as playing for its length.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		float endTime;
		public bool isPlaying { get { return Time.time < endTime; } }
		public void Play() { endTime = Time.time + (clip != null ? clip.length : 0); }
		public void Stop() { endTime = 0; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	// Files under <program folder>/Resources: text files load as TextAsset, images as Texture2D with
	// their bytes; missing art or another kind of file is a blank object of the asked type named after the path
	// (a missing text asset is null, as in the engine).
	public static class Resources
	{
		static readonly string[] TextExtensions = { ".txt", ".json", ".xml", ".csv", ".html", ".htm", ".yaml", ".bytes" };
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			string full = Path.Combine(Root, path);
			string dir = Path.GetDirectoryName(full);
			if (Directory.Exists(dir))
			{
				foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
				{
					if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(full))
						return FromFile(file, type);
				}
			}
			return type == typeof(TextAsset) ? null : Blank(type ?? typeof(Texture2D), Path.GetFileName(path));
		}

		public static Object[] LoadAll(string path, Type type)
		{
			List<Object> found = new List<Object>();
			string dir = Path.Combine(Root, path);
			if (Directory.Exists(dir))
			{
				foreach (string file in Directory.GetFiles(dir))
				{
					Object loaded = FromFile(file, type);
					if (type == null || type.IsInstanceOfType(loaded))
						found.Add(loaded);
				}
			}
			return found.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload) { }

		static Object FromFile(string file, Type type)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			string extension = Path.GetExtension(file).ToLowerInvariant();
			if (Array.IndexOf(TextExtensions, extension) >= 0 && (type == null || type.IsAssignableFrom(typeof(TextAsset))))
				return new TextAsset { name = name, bytes = File.ReadAllBytes(file) };
			if ((extension == ".png" || extension == ".jpg") && (type == null || type.IsAssignableFrom(typeof(Texture2D))))
			{
				Texture2D texture = new Texture2D(2, 2) { name = name };
				texture.LoadImage(File.ReadAllBytes(file));
				return texture;
			}
			return Blank(type ?? typeof(Texture2D), name);
		}

		static Object Blank(Type type, string name)
		{
			Object blank = type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Object) ? new Texture2D(2, 2) : (Object)Activator.CreateInstance(type);
			blank.name = name;
			return blank;
		}
	}
}
