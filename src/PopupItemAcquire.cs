/*
 * Shows an item-prize panel. Active clones a hidden sample slot into one slot per prize, under a
 * container picked by the prize count. It then either draws the icons at once for fixed items or
 * starts a timed reveal icon whose callback is Draw. Draw fills each icon from the prize at the
 * same index, shows the OK button and raises _okButtonActiveCallBack. Update must run each frame
 * while the panel is active, so the reveal icon can advance and reach Draw. Deactive releases the
 * icons and hides the panel.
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

public class PopupItemAcquire
{
    public delegate void OkButtonActiveCallBack();
    
    private bool _isActive = false;

    private GameObject _go;
    private GameObject _sampleGo;
    private GameObject _btn_Ok;
    /// <summary>
    /// Created in Init with Draw as its callback after 1.5 seconds; OnClick's Skip jumps its timer
    /// to the end.
    /// </summary>
    private RandomAcquireDefaultIcon _randomDefault_Icon;

    private List<CommonPrize> _prizeList = new List<CommonPrize>();
    private List<MessagePrizeItemIcon> _prizeIconList = new List<MessagePrizeItemIcon>();

    public OkButtonActiveCallBack _okButtonActiveCallBack;

    public void Init(GameObject go)
    {
        _go = go;
        _go.SetActive(false);

        _sampleGo = _go.transform.Find("Prize/slot_sample").gameObject; 
        _sampleGo.SetActive(false);

        _btn_Ok = _go.transform.Find("button/Bn_Ok").gameObject;
        _btn_Ok.SetActive(false);

        _randomDefault_Icon = new RandomAcquireDefaultIcon();
        _randomDefault_Icon.Init(_go.transform.Find("Prize/Random_Default").gameObject, Draw, 1.5f);
    }

    public void Uninit()
    {
        for (int i = 0; i < _prizeIconList.Count; i++)
        {
            _prizeIconList[i].Uninit();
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

        _prizeList = prizeList;

        for (int i = 0; i < prizeList.Count; i++)
        {
            // For 3 prizes this yields Prize/slot_3/slot_001 through slot_003, so the prefab needs
            // a slot_N group for every prize count it can receive.
            var path = string.Format("Prize/slot_{0}/slot_{1:D3}", prizeList.Count, i+1);

            var slot = _go.transform.Find(path).gameObject;
            var go = Util.AddChild(slot, _sampleGo, true);

            var icon = new MessagePrizeItemIcon();
            icon.Init(go);
            _prizeIconList.Add(icon);
        }

        _btn_Ok.SetActive(false);
        _go.SetActive(_isActive);

        // Only Item_Fixed draws immediately; any other type waits for the reveal icon's Update
        // loop to call Draw.
        if (popupType == PopupMessagePrizeAcquire.PopupType.Item_Fixed)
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
        _prizeList.Clear();
        for (int i = 0; i < _prizeIconList.Count; i++)
        {
            _prizeIconList[i].Uninit();
        }
        _prizeIconList.Clear();
        _go.SetActive(_isActive);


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
        _randomDefault_Icon.Update();
    }

    public void Draw()
    {
        for (int i = 0; i < _prizeIconList.Count; i++)
        {
            // Icon i shows prize i, because Active fills both lists in the same order.
            _prizeIconList[i].Active(_prizeList[i]);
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
            case "Bn_OutRange" :
                if (_randomDefault_Icon.IsActive())
                {
                    _randomDefault_Icon.Skip();
                }
                break;
        }
    }
}
