// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode: no touch device; a key is down on the frames the Player holds it (Press).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// each held key: its first and last frame down
		internal static readonly Dictionary<KeyCode, (int first, int last)> keys = new Dictionary<KeyCode, (int, int)>();

		/// <summary>Not Unity API: the Player holds key down for the next frames frames (at least one); it is up on the frame after.</summary>
		public static void Press(KeyCode key, int frames) => keys[key] = (Time.frameCount + 1, Time.frameCount + Math.Max(1, frames));

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition => Vector3.zero;
		public static Touch[] touches => new Touch[0];
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
		public static bool GetKey(KeyCode key) => keys.TryGetValue(key, out var k) && Time.frameCount >= k.first && Time.frameCount <= k.last;
		public static bool GetKeyDown(KeyCode key) => keys.TryGetValue(key, out var k) && Time.frameCount == k.first;
		public static bool GetKeyDown(string name) => Enum.TryParse(name, true, out KeyCode key) && GetKeyDown(key);
		public static bool GetKeyUp(KeyCode key) => keys.TryGetValue(key, out var k) && Time.frameCount == k.last + 1;
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		Escape = 27, A = 97, C = 99, D = 100, E = 101, F = 102, G = 103, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116,
		U = 117, W = 119, X = 120, Y = 121, Z = 122, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
	}
}
