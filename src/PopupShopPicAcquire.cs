/*
 * Shows shop-pack hero pictures one per step in a single slot, by cloning a sample that carries an
 * Fx_GradePicOpenUi effect. Active hands the effect the pack kind, the current prize's hero code
 * and Draw as its completion callback, then advances _index. Draw only reveals the OK button and
 * notifies the host. The host steps through the list with ActiveContinue while IsContinue holds,
 * and Deactive destroys the clone and resets _index.
 */
using static ItemData;
using System;
using System.Collections.Generic;
// using GameDefine;
using System.Xml.Serialization;
using SmoothMoves;
using System.Linq;
// using NanoMiko;
using UnityEngine;

public class PopupShopPicAcquire
{
    public delegate void OkButtonActiveCallBack();
    
    private bool _isActive = false;
    
    private GameObject _go;
    private GameObject _sampleGo;
    private GameObject _btn_Ok;
    /// <summary>
    /// The current clone of the sample; it is destroyed before each new clone and in Deactive and
    /// Uninit.
    /// </summary>
    private GameObject _iconGo;
    private Fx_GradePicOpenUi _randomDefault_Icon;

    private CommonPrize.CommonType _popupType = CommonPrize.CommonType.Pic_Normal;
    private List<CommonPrize> _prizeList = new List<CommonPrize>();

    /// <summary>
    /// Index of the next prize to show; after Active it equals the number of prizes shown.
    /// </summary>
    private int _index = 0;
    public OkButtonActiveCallBack _okButtonActiveCallBack;

    public void Init(GameObject go)
    {
        _go = go;
        _go.SetActive(false);

        _sampleGo = _go.transform.Find("Prize/slot_sample").gameObject; 
        _sampleGo.SetActive(false);

        _btn_Ok = _go.transform.Find("button/Bn_Ok").gameObject;
        _btn_Ok.SetActive(false);
    }

    public void Uninit()
    {
        _prizeList.Clear();

        if(_iconGo != null)
        {
            GameObject.Destroy(_iconGo);
        }
        _randomDefault_Icon = null;

        _btn_Ok = null;
        _sampleGo = null;
        _go = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public bool IsContinue
    {
        get
        {
            bool result = false;
            if (_index < _prizeList.Count)
            {
                result = true;
            }

            return result;
        }
    }

    public void Active(CommonPrize.CommonType popupType, List<CommonPrize> prizeList)
    {
        _isActive = true;
        _popupType = popupType;
        _prizeList = prizeList;
        
        if(_iconGo != null)
        {
            GameObject.Destroy(_iconGo);
        }
        _randomDefault_Icon = null;

        var path = string.Format("Prize/slot_1/slot_001");
        
        var slot = _go.transform.Find(path).gameObject;
        _iconGo = Util.AddChild(slot, _sampleGo, true);
        _randomDefault_Icon = _iconGo.transform.Find("Fx_HeroPicOpenUi").GetComponent<Fx_GradePicOpenUi>();

        _randomDefault_Icon._callBack = Draw;
        _randomDefault_Icon._packType = _popupType;
        // Reads _index before the increment below, so the first Active uses prize 0; an empty list
        // throws here.
        _randomDefault_Icon._heroCode = _prizeList[_index].GetParam(CommonPrize.ParamType.code);

        _btn_Ok.SetActive(false);
        _go.SetActive(_isActive);

        // The clone is enabled last, after the effect has its callback, pack kind and hero code.
        _iconGo.SetActive(true);

        _index++;
    }

    public void ActiveContinue()
    {
        Active(_popupType, _prizeList);
    }

    public void Deactive()
    {
        _isActive = false;
        _index = 0;
        if(_iconGo != null)
        {
            GameObject.Destroy(_iconGo);
        }
        _randomDefault_Icon = null;

        _prizeList.Clear();
        _go.SetActive(_isActive);
    }

    public void Update()
    {
    }

    public void Draw()
    {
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
            case "Bn_OutRange" :
                // Bn_OutRange fast-forwards the opening effect while it is still active in the
                // hierarchy.
                if (_randomDefault_Icon.gameObject.activeInHierarchy)
                {
                    _randomDefault_Icon.Skip();
                }
                break;
        }
    }
}
