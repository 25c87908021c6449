/*
 * Lazily creates one shared instance that reports the current screen size in pixels through
 * Unity's Screen.
 */
using UnityEngine;

/// <summary>
/// Values of the running device.
/// </summary>
public class GlobalVariables
{
	static GlobalVariables _instance;

	public static GlobalVariables Instance
	{
		get
		{
			if (_instance == null)
				_instance = new GlobalVariables();
			return _instance;
		}
	}

	/// <summary>
	/// Read from Screen on each call, so values follow resolution or orientation changes.
	/// </summary>
	public int RendererWidth { get { return Screen.width; } }
	public int RendererHeight { get { return Screen.height; } }
}
