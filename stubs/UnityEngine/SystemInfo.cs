// Stand-in for UnityEngine.SystemInfo, Handheld, FullScreenMovieControlMode and RuntimePlatform.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		static string id;
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id != null) return id;
				string file = Path.Combine(Application.persistentDataPath, "DeviceId.txt");
				if (File.Exists(file)) return id = File.ReadAllText(file).Trim();
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(file, id = Guid.NewGuid().ToString("N"));
				return id;
			}
		}
		public static string deviceModel => "PC " + RuntimeInformation.ProcessArchitecture;
		public static string operatingSystem => RuntimeInformation.OSDescription;
	}

	public static class Handheld
	{
		/// <summary>
		/// Only logs the path, where Unity plays the movie; Vibrate below does nothing, where Unity
		/// vibrates the device.
		/// </summary>
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) => Debug.Log("PlayFullScreenMovie " + path);
		public static void Vibrate() { }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public enum RuntimePlatform { OSXEditor = 0, IPhonePlayer = 8, Android = 11 }
}
