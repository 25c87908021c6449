/*
 * Shows database-initialisation progress from Pj1._gameMgr on a slider and a percentage label.
 * Init caches the widgets, Start begins the init, and Update polls the value each frame, hiding
 * the slider once the game manager reports that init is done.
 */
using UnityEngine;

public class LoadingMgr
{
	public bool IsEnd()
	{
		return Pj1._gameMgr.IsInit();
	}

	public void Init(GameObject page)
	{	
		_pageUi = page;
		_loadingSlider = _pageUi.GetComponent<UISlider>();
		UiUtil.SetUiLayer(_loadingSlider.gameObject.transform, _pageUi.layer + 1);
		_loadingSlider.gameObject.SetActive(false);
		_loadingLabel = _loadingSlider.transform.FindChild("Label_Count").GetComponent<UILabel>();

	}

	public void Start()
	{
		_loadingLabel.text = "Loading...";
		_loadingSlider.gameObject.SetActive(true);
		Pj1._gameMgr.StartInit();
	}

	public void Update()
	{
		_loadingSlider.value = Pj1._gameMgr.GetInitValue();
		// The slider value runs from 0 to 1 and the cast truncates, so 0.456 shows as 45%.
		int count = (int)(_loadingSlider.value * 100);
		_loadingLabel.text = "Database Loading : " + count.ToString() + "%";
		if(IsEnd())
		{
			_loadingSlider.gameObject.SetActive(false);
		}
	}

	GameObject _pageUi = null;
	UISlider _loadingSlider = null;
    UILabel _loadingLabel = null;
}
