using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Debug dumps written to a file in the persistent data folder.
/// </summary>
public static class DebugFileLog
{
	// Appends the time and the managed heap size to DebugMemory.log.
	public static void DebugMemory()
	{
		string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} managed heap {1} bytes{2}", DateTime.Now, GC.GetTotalMemory(false), Environment.NewLine);
		File.AppendAllText(Path.Combine(Application.persistentDataPath, "DebugMemory.log"), line);
	}
}
