using UnityEngine;

/// <summary>
/// A touch panel in front of all UI, up while an effect plays (enchant, extract, polish, hero
/// call) so no touch reaches the buttons under it until the effect turns it off.
/// </summary>
public static class MostFrontTouchPanelForSkip
{
	private static GameObject _panelGo;

	public static void Init()
	{
		_panelGo = new GameObject("MostFrontTouchPanelForSkip");
		// The collider takes the touch; nothing answers it.
		_panelGo.AddComponent<BoxCollider>();
		_panelGo.SetActive(false);
	}

	public static void Uninit()
	{
		if (_panelGo != null)
		{
			Object.Destroy(_panelGo);
			_panelGo = null;
		}
	}

	public static void On()
	{
		if (_panelGo != null)
		{
			_panelGo.SetActive(true);
		}
	}

	public static void Off()
	{
		if (_panelGo != null)
		{
			_panelGo.SetActive(false);
		}
	}
}
