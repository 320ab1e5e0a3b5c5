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

	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
	}

	public class AnimationClip : Object
	{
		public float length;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

		public void AddEvent(AnimationEvent evt)
		{
			events.Add(evt);
			events.Sort((x, y) => x.time.CompareTo(y.time));
		}
	}

	// Nothing is drawn: Play(name) runs the named clip's clock, and each of its events is sent to the object
	// (SendMessage of its functionName) once the clip's time passes the event's time. A name never added plays nothing;
	// playing the clip that already plays goes on without rewinding.
	public class Animation : Behaviour
	{
		static readonly List<Animation> running = new List<Animation>();
		Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		AnimationClip playing;
		float started;
		int fired;

		public AnimationClip clip = new AnimationClip();

		public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }

		public bool Play(string animation)
		{
			AnimationClip next;
			if (!clips.TryGetValue(animation, out next))
				return false;
			if (playing == next)
				return true;
			playing = next;
			started = Time.time;
			fired = 0;
			if (!running.Contains(this))
				running.Add(this);
			return true;
		}

		// Each frame, after LateUpdate: the events now due, in time order; the clip ends once its length has passed.
		internal static void Step()
		{
			foreach (Animation a in running.ToArray())
			{
				AnimationClip c = a.playing;
				float t = Time.time - a.started;
				while (!a.destroyed && c != null && a.playing == c && a.fired < c.events.Count && c.events[a.fired].time <= t)
					a.gameObject.SendMessage(c.events[a.fired++].functionName);
				if (a.destroyed || a.playing == null)
					running.Remove(a);
				else if (a.playing == c && t >= c.length && a.fired >= c.events.Count)
				{
					a.playing = null;
					running.Remove(a);
				}
			}
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	// Silent: a played clip counts as playing for its length.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float endTime;
		public bool isPlaying { get { return Time.time < endTime; } }
		public void Play() { endTime = Time.time + (clip != null ? clip.length : 0); }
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
