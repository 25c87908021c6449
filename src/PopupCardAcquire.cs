/*
 * Shows a list of card prizes. Active clones the slot sample once per prize, wraps each clone in a
 * MessagePrizeCardIcon and calls Draw. Draw activates each icon with its prize, shows the OK
 * button and fires _okButtonActiveCallBack. Deactive and Uninit release the icons and clear both
 * lists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 쪽지 수령 팝업 (카드)
/// </summary>
public class PopupCardAcquire
{
    private bool _isActive;

    private GameObject _go;
    private GameObject _sampleGo;
    private GameObject _btnOk;


    public OkButtonActiveCallBack _okButtonActiveCallBack;
    public delegate void OkButtonActiveCallBack();

    private PopupMessagePrizeAcquire.PopupType _popType = PopupMessagePrizeAcquire.PopupType.Card_Fixed;
    private List<CommonPrize> _prizeList = new List<CommonPrize>();
    private List<MessagePrizeCardIcon> _prizeIconList = new List<MessagePrizeCardIcon>();


    public void Init(GameObject go)
    {
        _go = go;
        _go.SetActive(false);

        _sampleGo = _go.transform.Find("Prize/slot_sample").gameObject;

        _btnOk = _go.transform.Find("button/Bn_Ok").gameObject;
        _btnOk.SetActive(false);
    }

    public void Uninit()
    {
        for (int index = 0; index < _prizeIconList.Count; ++index)
        {
            _prizeIconList[index].Uninit();
        }

        _prizeIconList.Clear();

        _prizeList.Clear();
        
        _btnOk = null;

        _sampleGo = null;

        _go = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }
    
    public void Active(List<CommonPrize> prizeList)
    {
        _isActive = true;
		// Keeps the caller's list itself, not a copy, so the Clear in Deactive and Uninit also
		// empties that list.
		_prizeList = prizeList;

		for (int index = 0; index < prizeList.Count; ++index)
		{
			// The path has a fixed slot number, so every clone is added under
			// "Prize/slot_1/slot_001".
			string path = string.Format("Prize/slot_1/slot_{0:D3}", 1);
			GameObject skillGO = _go.transform.Find(path).gameObject;
			GameObject go = Util.AddChild(skillGO, _sampleGo, true);
            MessagePrizeCardIcon icon = new MessagePrizeCardIcon();
            icon.Init(go);
            _prizeIconList.Add(icon);
		}
        
        _btnOk.SetActive(false);

        _go.SetActive(_isActive);
        Draw();
    }

    public void Deactive()
    {
        _isActive = false;

		//리스트와 정보 초기화
		_prizeList.Clear();
		for (int index = 0; index < _prizeIconList.Count; ++index)
		{
			_prizeIconList[index].Uninit();
		}
		_prizeIconList.Clear();

		_go.SetActive(_isActive);
    }

    public void Update()
    {
        if (!IsActive())
        {
            return;
        }
    }

	public void Draw()
	{
        
		for (int index = 0; index < _prizeIconList.Count; ++index)
		{
			// Icons and prizes are parallel lists filled in the same loop of Active, so index i
			// pairs icon i with prize i.
			_prizeIconList[index].Active(_prizeList[index]);
		}

		_btnOk.SetActive(true);

        if (_okButtonActiveCallBack != null)
        {
            _okButtonActiveCallBack();
        }
	}

	public void OnClick(GameObject uiObj)
    {
        if (!IsActive())
        {
            return;
        }
    }
}
