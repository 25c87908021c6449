/*
 * Shows goods, stat and stone prizes in a layout chosen by how many there are. Active clones the
 * slot sample into one slot per prize. For Goods_Fixed it draws at once; otherwise it starts a
 * RandomAcquireDefaultIcon, which Update advances and which was given Draw as its callback in
 * Init. Draw activates each icon with its prize, shows the OK button and fires
 * _okButtonActiveCallBack. A Bn_OutRange click skips the running default icon.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 쪽지 수령 팝업 (재화 & 스탯 & 연마석)
/// </summary>
public class PopupGoodsAcquire
{
    private bool _isActive;

    private GameObject _go;
    private GameObject _sampleGo;
    private GameObject _btn_Ok;


    public OkButtonActiveCallBack _okButtonActiveCallBack;
    public delegate void OkButtonActiveCallBack();

    private List<CommonPrize> _prizeList = new List<CommonPrize>();
    private List<MessagePrizeGoodsIcon> _prizeIconList = new List<MessagePrizeGoodsIcon>();

    private RandomAcquireDefaultIcon _randomDefault_Icon;


    public void Init(GameObject go)
    {
        _go = go;
        _go.SetActive(false);

        _sampleGo = _go.transform.Find("Prize/slot_sample").gameObject;
        _sampleGo.SetActive(false);

        _btn_Ok = _go.transform.Find("button/Bn_Ok").gameObject;
        _btn_Ok.SetActive(false);

        _randomDefault_Icon = new RandomAcquireDefaultIcon();
        // Passes Draw as the default icon's callback, so the prizes appear through it whenever the
        // popup is not Goods_Fixed.
        _randomDefault_Icon.Init(_go.transform.Find("Prize/Random_Default").gameObject, Draw, 1.5f);
    }

    public void Uninit()
    {
        for (int index = 0; index < _prizeIconList.Count; ++index)
        {
            _prizeIconList[index].Uninit();
        }

        _prizeIconList.Clear();

        _prizeList.Clear();

        _randomDefault_Icon.Uninit();
        _randomDefault_Icon = null;

        _btn_Ok = null;

        _sampleGo = null;

        _go = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }
    
    public void Active(PopupMessagePrizeAcquire.PopupType popupType, List<CommonPrize> prizeList)
    {
        _isActive = true;
		// Stores the caller's list itself, not a copy, so the Clear in Deactive and Uninit also
		// empties that list.
		_prizeList = prizeList;

		for (int index = 0; index < prizeList.Count; ++index)
		{
			// The slot group is picked by prize count and the slot by position, e.g. two prizes go
			// to slot_2/slot_001 and slot_2/slot_002. The layout therefore needs a slot_N group
			// for every count used.
			string path = string.Format("Prize/slot_{0}/slot_{1:D3}", prizeList.Count, index + 1);
			GameObject skillGO = _go.transform.Find(path).gameObject;
			GameObject go = Util.AddChild(skillGO, _sampleGo, true);
            MessagePrizeGoodsIcon icon = new MessagePrizeGoodsIcon();
            icon.Init(go);
            _prizeIconList.Add(icon);
		}

        _btn_Ok.SetActive(false);
		_go.SetActive(_isActive);

        if (popupType == PopupMessagePrizeAcquire.PopupType.Goods_Fixed)
        {
            Draw();
        }
        else
        {
            _randomDefault_Icon.Active();
        }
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

        // Stops the default icon only when it is still active.
        if (_randomDefault_Icon.IsActive())
        {
            _randomDefault_Icon.Deactive();
        }
    }

    public void Update()
    {
        if (!IsActive())
        {
            return;
        }

        // Advances the default icon on each Update while the popup is active.
        _randomDefault_Icon.Update();
    }

	public void Draw()
	{
        
		for (int index = 0; index < _prizeIconList.Count; ++index)
		{
			_prizeIconList[index].Active(_prizeList[index]);
		}

		_btn_Ok.SetActive(true);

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

        switch (uiObj.name)
        {
            case "Bn_OutRange":
            {
                // Skip is ignored unless the default icon is running.
                if (_randomDefault_Icon.IsActive())
                {
                    _randomDefault_Icon.Skip();
                }
            }
            break;
        }
    }
}
