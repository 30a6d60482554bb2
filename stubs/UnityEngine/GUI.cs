// Stand-in for the Unity engine: the immediate-mode GUI and the camera. Nothing is rendered: each frame's
// labels, boxes and textures are recorded with their rectangles, for whoever plays the game to show.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle();
		public GUIStyle box = new GUIStyle();
	}

	/// <summary>One thing drawn in a frame: a label or box with its text, or a texture.</summary>
	public class GUIDrawing
	{
		public Rect rect;
		public string text;
		public Texture texture;
	}

	public static class GUI
	{
		static List<GUIDrawing> _frame = new List<GUIDrawing>();

		public static int depth { get; set; }
		public static GUISkin skin { get; set; }
		public static Color color { get; set; } = Color.white;

		/// <summary>What the last frame drew, in the order it was drawn.</summary>
		public static List<GUIDrawing> drawings { get { return _frame; } }

		public static void Box(Rect position, string text)
		{
			_frame.Add(new GUIDrawing { rect = position, text = text });
		}

		public static void Box(Rect position, string text, string style)
		{
			Box(position, text);
		}

		public static void Label(Rect position, string text)
		{
			_frame.Add(new GUIDrawing { rect = position, text = text });
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			_frame.Add(new GUIDrawing { rect = position, texture = image });
		}

		internal static void BeginFrame()
		{
			_frame = new List<GUIDrawing>();
		}
	}

	public class Camera : Behaviour
	{
		public Rect rect { get; set; }
		public float orthographicSize { get; set; }
		public Color backgroundColor { get; set; }

		// As in Unity: the first enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject gameObject in Engine.objects)
				{
					Camera camera = gameObject.GetComponent<Camera>();
					if (gameObject.tag == "MainCamera" && !(camera is null) && camera.enabled && gameObject.activeInHierarchy)
					{
						return camera;
					}
				}
				return null;
			}
		}
	}
}
