/*
 * Shows a dice selection page and records which die the player taps. Activate shows the page and
 * registers OnClick for button clicks. A tap on a dice_ button or the cancel button stores the
 * result and deactivates the page. The caller then reads the result once through
 * GetDiceIndexClear.
 */
using UnityEngine;

public class DgCardFreeDiceUi
{
	private GameObject	_cardFreeDiceGo;

	private bool 		_isActive = false;
	public bool isActive()
	{
		return _isActive;
	}

	private int			_selectDiceIndex = -1;
	/// <summary>
	/// Returns -1 when no die was chosen or the page was cancelled, then resets to -1 so each
	/// choice is read only once.
	/// </summary>
	public int GetDiceIndexClear()
	{
		int ret = _selectDiceIndex;
		_selectDiceIndex = -1;
		return ret;
	}

	// ----------------------------------------

	public void Init()
	{
		_cardFreeDiceGo = Util.AddUiPage(10, "UiPage/UI_Dungeon_CardFreeDice", true, true, true, true);	
		_cardFreeDiceGo.SetActive(false);
	}
	
	public void Activate()
	{
		_isActive 		  = true;
		_selectDiceIndex  = -1;
		
		_cardFreeDiceGo.SetActive(true);
		
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}

	public void Deactivate()
	{
		_isActive  = false;
	
		_cardFreeDiceGo.SetActive(false);
		
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
	}

	public void	Update()
	{
	}

	public void Uninit()
	{
		if(_isActive)
		{
			_isActive = false;
			Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		}

		UnityEngine.Object.Destroy(_cardFreeDiceGo);
		_cardFreeDiceGo = null;
	}
	
	public void OnClick(GameObject uiObj)
	{
		switch(uiObj.gameObject.name)
		{
		case "Bn_Cancle":
			_selectDiceIndex = -1;
			Deactivate();
			break;

		default:
			if(uiObj.gameObject.name.StartsWith("dice_"))
			{
				// The index is the name suffix after dice_, so a button named dice_3 yields 3.
				_selectDiceIndex = System.Convert.ToInt32(uiObj.gameObject.name.Substring("dice_".Length));
				Deactivate();
			}
			break;
		}
	}
}
