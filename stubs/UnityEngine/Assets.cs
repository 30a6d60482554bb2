// Stand-in for the Unity engine: textures, sprites, animators, audio and loading from the Resources folder.
// Nothing is drawn or heard: a texture keeps its size, and audio prints the clip it would play.
using System;
using System.IO;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear }

	public enum TextureWrapMode { Clamp }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }

		public void SetPixels(Color[] colors)
		{
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			return new Color[blockWidth * blockHeight];
		}

		public void Apply()
		{
		}

		// Takes the size from the PNG header; the pixels stay blank.
		public bool LoadImage(byte[] data)
		{
			if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
			{
				return false;
			}
			width = ReadBigEndian(data, 16);
			height = ReadBigEndian(data, 20);
			return true;
		}

		static int ReadBigEndian(byte[] data, int offset)
		{
			return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture };
		}
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite { get; set; }
		public bool enabled { get; set; } = true;
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public class Material : Object
	{
	}

	public class Animator : Behaviour
	{
		System.Collections.Generic.Dictionary<string, int> _integers = new System.Collections.Generic.Dictionary<string, int>();

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public int GetInteger(string name)
		{
			int value;
			_integers.TryGetValue(name, out value);
			return value;
		}

		public void SetInteger(string name, int value)
		{
			_integers[name] = value;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }

		// What would be heard is printed; nothing is, with the volume at zero.
		public void Play()
		{
			Print("[music] ", clip);
		}

		public void PlayOneShot(AudioClip in_clip)
		{
			Print("[sound] ", in_clip);
		}

		static void Print(string in_kind, AudioClip in_clip)
		{
			if (AudioListener.volume > 0f)
			{
				Console.WriteLine(in_kind + (in_clip is null ? "(none)" : in_clip.name));
			}
		}
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
	}

	/// <summary>Downloads are not made here: a request finishes at once, with no clip.</summary>
	public class WWW
	{
		public WWW(string url)
		{
		}

		public AudioClip audioClip { get { return null; } }
		public bool isDone { get { return true; } }
	}

	public static class Resources
	{
		/// <summary>The project's Resources folder: src/Assets/Resources above the running program, unless set.</summary>
		public static string folder = FindFolder();

		// As in Unity, the path has no extension; the file's extension tells what kind of asset it is.
		public static T Load<T>(string path) where T : Object
		{
			string directory = Path.Combine(folder, Path.GetDirectoryName(path));
			string stem = Path.GetFileName(path);
			if (!Directory.Exists(directory))
			{
				return null;
			}
			foreach (string file in Directory.GetFiles(directory, stem + ".*"))
			{
				string extension = Path.GetExtension(file).ToLowerInvariant();
				bool isImage = extension == ".png" || extension == ".jpg";
				bool isAudio = extension == ".wav" || extension == ".ogg" || extension == ".mp3";
				Object asset = null;
				if (typeof(T) == typeof(Texture2D) && isImage)
				{
					Texture2D texture = new Texture2D(0, 0);
					texture.LoadImage(File.ReadAllBytes(file));
					asset = texture;
				}
				else if (typeof(T) == typeof(AudioClip) && isAudio)
				{
					asset = new AudioClip();
				}
				else if (typeof(T) == typeof(TextAsset) && !isImage && !isAudio)
				{
					asset = new TextAsset { text = File.ReadAllText(file) };
				}
				if (!(asset is null))
				{
					asset.name = stem;
					return (T)asset;
				}
			}
			return null;
		}

		public static void UnloadUnusedAssets()
		{
		}

		static string FindFolder()
		{
			for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "src", "Assets", "Resources");
				if (Directory.Exists(candidate))
				{
					return candidate;
				}
			}
			return "Resources";
		}
	}
}
