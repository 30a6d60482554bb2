// Stand-in for the Unity engine: keyboard and touch input, set by whoever plays the game before each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		LeftShift, L, P, O, K, H, S, W, A, D,
		DownArrow, UpArrow, LeftArrow, RightArrow, Return, Space, Tab, Escape
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> _down = new HashSet<KeyCode>();
		static HashSet<KeyCode> _up = new HashSet<KeyCode>();
		static List<Touch> _touches = new List<Touch>();

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }

		public static int touchCount { get { return _touches.Count; } }
		public static Touch GetTouch(int index) { return _touches[index]; }

		/// <summary>Presses or releases a key for the next frame.</summary>
		public static void SetKey(KeyCode key, bool isDown)
		{
			if (isDown && held.Add(key))
			{
				_down.Add(key);
			}
			else if (!isDown && held.Remove(key))
			{
				_up.Add(key);
			}
		}

		/// <summary>Puts a touch on the screen for the next frame, in Unity's coordinates (origin bottom left).</summary>
		public static void AddTouch(Vector2 position, TouchPhase phase)
		{
			_touches.Add(new Touch { position = position, phase = phase });
		}

		internal static void EndFrame()
		{
			_down.Clear();
			_up.Clear();
			_touches.Clear();
		}
	}
}
