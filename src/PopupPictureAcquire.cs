/*
 * Shows hero-picture prizes one at a time in a single slot. Each Active call rebuilds the slot
 * icon and advances _index to the next prize. For HeroPic_Fixed and GradePic_Fixed it then draws
 * at once; for other types it sets up the grade-aware reveal icon, whose timed callback is Draw.
 * The host calls ActiveContinue while IsContinue is true to step through the list, and Deactive
 * resets _index to zero so the next batch starts from the first prize.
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

public class PopupPictureAcquire
{
    public delegate void OkButtonActiveCallBack();
    
    private bool _isActive = false;
    
    private GameObject _go;
    private GameObject _sampleGo;
    /// <summary>
    /// Created in Init with Draw as its callback after 1.5 seconds.
    /// </summary>
    private GameObject _btn_Ok;
    private RandomHeroPicDefaultIcon _randomDefault_Icon;

    private PopupMessagePrizeAcquire.PopupType _popupType = PopupMessagePrizeAcquire.PopupType.HeroPic_Fixed;
    private List<CommonPrize> _prizeList = new List<CommonPrize>();
    private List<MessagePrizeHeroPicIcon> _prizeIconList = new List<MessagePrizeHeroPicIcon>();

    /// <summary>
    /// Count of prizes shown so far; the prize on screen is at _index - 1.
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

        _randomDefault_Icon = new RandomHeroPicDefaultIcon();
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

    public bool IsContinue
    {
        get
        {
            bool result = false;
            // True while prizes remain. With two prizes, _index is 1 after the first Active, so
            // this is true; after the second Active it is 2, so this is false.
            if (_index < _prizeList.Count)
            {
                result = true;
            }

            return result;
        }
    }

    public void Active(PopupMessagePrizeAcquire.PopupType popupType, List<CommonPrize> prizeList)
    {
        _isActive = true;
        _popupType = popupType;
        _prizeList = prizeList;

        // The earlier icon is released so that only one icon sits in slot_001 after each Active.
        for (int i = 0; i < _prizeIconList.Count; i++)
        {
            _prizeIconList[i].Uninit();
        }
        _prizeIconList.Clear();

        var path = string.Format("Prize/slot_1/slot_001");
        
        var slot = _go.transform.Find(path).gameObject;
        var go = Util.AddChild(slot, _sampleGo, true);
        
        var icon = new MessagePrizeHeroPicIcon();
        icon.Init(go);
        _prizeIconList.Add(icon);

        _btn_Ok.SetActive(false);
        _go.SetActive(_isActive);

        // Incremented before drawing, so Draw and the grade lookup below both read prize _index -
        // 1.
        _index++;

        if (popupType == PopupMessagePrizeAcquire.PopupType.HeroPic_Fixed)
        {
            Draw();
        }
        else if(popupType == PopupMessagePrizeAcquire.PopupType.GradePic_Fixed)
        {
            Draw();
        }
        else
        {
            // A prize code of 0 leaves grade at -1, which makes the reveal icon show its generic
            // random sprite instead of a grade badge.
            int grade = -1;
            if(prizeList[_index-1].GetParam(CommonPrize.ParamType.code) != 0)
            {
                grade = Util.GetHeroGrade(prizeList[_index -1].GetParam(CommonPrize.ParamType.code));
            }

            _randomDefault_Icon.Draw(grade);
            _randomDefault_Icon.Active();
        }
    }

    public void ActiveContinue()
    {
        Active(_popupType, _prizeList);
    }

    public void Deactive()
    {
        _isActive = false;
        _index = 0;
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
            // Each icon (there is one after Active) shows the current prize, not prize i.
            _prizeIconList[i].Active(_prizeList[_index - 1]);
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
                // Bn_OutRange while the reveal is playing jumps it to its end.
                if (_randomDefault_Icon.IsActive())
                {
                    _randomDefault_Icon.Skip();
                }
                break;
        }
    }
}
