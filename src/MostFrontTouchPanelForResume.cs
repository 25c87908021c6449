using UnityEngine;

/// <summary>
/// A touch panel in front of all UI, raised when the app comes back from the background during a
/// dungeon or battle: the game stands still until the panel is touched.
/// </summary>
public static class MostFrontTouchPanelForResume
{
	private class TouchCatcher : MonoBehaviour
	{
		void OnClick()
		{
			Off();
		}
	}

	private static GameObject _panelGo;
	private static float _timeScale = 1f;

	public static void Init()
	{
		_panelGo = new GameObject("MostFrontTouchPanelForResume");
		_panelGo.AddComponent<BoxCollider>();
		_panelGo.AddComponent<TouchCatcher>();
		_panelGo.SetActive(false);
	}

	public static void Uninit()
	{
		if (_panelGo != null)
		{
			Off();
			Object.Destroy(_panelGo);
			_panelGo = null;
		}
	}

	public static void On()
	{
		if (_panelGo == null || _panelGo.activeSelf)
		{
			return;
		}
		_timeScale = Time.timeScale;
		Time.timeScale = 0f;
		_panelGo.SetActive(true);
	}

	public static void Off()
	{
		if (_panelGo == null || !_panelGo.activeSelf)
		{
			return;
		}
		_panelGo.SetActive(false);
		Time.timeScale = _timeScale;
	}

	/// <summary>
	/// Keeps the game stopped while the panel is up, whatever else sets the time scale.
	/// </summary>
	public static void Update()
	{
		if (_panelGo != null && _panelGo.activeSelf)
		{
			Time.timeScale = 0f;
		}
	}
}
