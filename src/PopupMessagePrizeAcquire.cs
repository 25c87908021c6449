/*
 * Hosts one prize-acquire popup page and sends each prize list to one of five sub-popups (goods,
 * item, hero picture, shop picture, card), chosen by the prize kind set through SetPopupType. Init
 * builds the page and every sub-popup, links each sub-popup's OK-ready callback to OkButtonActive
 * and registers OnClick with the game manager; Uninit undoes all of this. SetPopupType must be
 * called before Active, because Popup_Type is recomputed from it on every read. A click on Bn_Ok
 * either advances a multi-step picture sub-popup or closes everything through Deactive, which runs
 * the caller's end callback last.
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

public class PopupMessagePrizeAcquire
{
    public delegate void CallBack();

    /// <summary>
    /// Display categories that Popup_Type derives from CommonPrize.CommonType; the item and
    /// hero-picture sub-popups use the _Fixed/_Ran split to choose between drawing at once and
    /// playing a reveal first.
    /// </summary>
    public enum PopupType
    {
        Goods_Fixed,
        Goods_Ran,
        Item_Fixed,
        Item_Ran,
        HeroPic_Fixed,
        HeroPic_Ran,
        GradePic_Fixed,
        ShopPic,
        Card_Fixed,
    }

    private CallBack _end_CallBack;

    private bool _isActive = false;

    private GameObject _go;
    private GameObject _tooltipsGo;
 
    private PopupGoodsAcquire _popupGoodsAcquire;
    private PopupCardAcquire _popupCardAcquire;
    private PopupItemAcquire _popupItemAcquire;
    private PopupPictureAcquire _popupPictureAcquire;
    private PopupShopPicAcquire _popupShopPicAcquire;

    private CommonPrize.CommonType _popupType;
    public void SetPopupType(CommonPrize.CommonType type)
    {
        _popupType = type;
    }

    public PopupType Popup_Type
    {
        get 
        {
            // Falls back to Goods_Fixed when no branch matches, so any unlisted kind goes to the
            // goods sub-popup.
            PopupType type = PopupType.Goods_Fixed;

            if(_popupType == CommonPrize.CommonType.Item_Fixed)
            {
                type = PopupType.Item_Fixed;
            }
            else if(_popupType >= CommonPrize.CommonType.Item_Ran &&
                    _popupType <= CommonPrize.CommonType.Item_신물장신구)
            {            
                // The range tests rely on the declaration order of CommonPrize.CommonType: every
                // value from Item_Ran up to the end value of the range maps here.
                type = PopupType.Item_Ran;
            }
            else if(_popupType == CommonPrize.CommonType.Pic_Fixed)
            {
                type = PopupType.HeroPic_Fixed;
            }
            else if(_popupType == CommonPrize.CommonType.Pic_Ran ||
                   (_popupType >= CommonPrize.CommonType.Pic_E &&
                    _popupType <= CommonPrize.CommonType.Pic_S))
            {
                // Pic_E through Pic_S are also matched as a contiguous range, like the grade range
                // below.
                type = PopupType.HeroPic_Ran;
            }
            else if(_popupType == CommonPrize.CommonType.Pic_Normal || 
                    _popupType == CommonPrize.CommonType.Pic_Advanced)
            {
                type = PopupType.ShopPic;
            }
            else if(_popupType >= CommonPrize.CommonType.GradePic_GradeE &&
                    _popupType <= CommonPrize.CommonType.GradePic_GradeS)
            {
                type = PopupType.GradePic_Fixed;
            }
            else if(_popupType == CommonPrize.CommonType.Cherry_Ran)
            {
                type = PopupType.Goods_Ran;
            }
            else if(_popupType == CommonPrize.CommonType.Card)
            {
                type = PopupType.Card_Fixed;
            }

            return type; 
        }
    }

    public void Init()
    {
        // Loaded once here and kept hidden until Active shows it.
        _go = Util.AddUiPage(20, "UiPage/UI_Popup_PrizeAcquire", true);
        _go.SetActive(false);

        _tooltipsGo =  _go.transform.Find("Anchor/tooltips").gameObject;
        // The tooltip root stays enabled so that item tooltips opened from OnClick can attach
        // under it.
        _tooltipsGo.SetActive(true);

        _popupGoodsAcquire = new PopupGoodsAcquire();
        _popupGoodsAcquire.Init(_go.transform.Find("Anchor/Popup_Goods").gameObject);
        _popupGoodsAcquire._okButtonActiveCallBack = OkButtonActive;

        _popupItemAcquire = new PopupItemAcquire();
        _popupItemAcquire.Init(_go.transform.Find("Anchor/Popup_Item").gameObject);
        _popupItemAcquire._okButtonActiveCallBack = OkButtonActive;
	    
        _popupPictureAcquire = new PopupPictureAcquire();
        _popupPictureAcquire.Init(_go.transform.Find("Anchor/Popup_HeroPic").gameObject);
        _popupPictureAcquire._okButtonActiveCallBack = OkButtonActive;
	
        _popupShopPicAcquire = new PopupShopPicAcquire();
        _popupShopPicAcquire.Init(_go.transform.Find("Anchor/Popup_ShopPic").gameObject);
        _popupShopPicAcquire._okButtonActiveCallBack = OkButtonActive;

        _popupCardAcquire = new PopupCardAcquire();
        _popupCardAcquire.Init(_go.transform.Find("Anchor/Popup_card").gameObject);
        _popupCardAcquire._okButtonActiveCallBack = OkButtonActive;
        
        // OnClick receives the registered UI button clicks; Uninit unregisters before the page is
        // destroyed.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
    }

    public void Uninit()
    {
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

        _end_CallBack = null;

        _popupItemAcquire.Uninit();
        _popupItemAcquire = null;

        _popupGoodsAcquire.Uninit();
        _popupGoodsAcquire = null;

        _popupPictureAcquire.Uninit();
        _popupPictureAcquire = null;

        _popupShopPicAcquire.Uninit();
        _popupShopPicAcquire = null;

        _popupCardAcquire.Uninit();
        _popupCardAcquire = null;

        _tooltipsGo = null;
        GameObject.Destroy(_go);
        _go = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void SetLayer(int layer)
    {
        NGUITools.SetLayer(_go, layer);
    }
    
    public void Active(List<CommonPrize> prizeList, CallBack end_CallBack)
    {
        _isActive = true;
        _end_CallBack = end_CallBack;
        _go.SetActive(_isActive);
        
        // Popup_Type is evaluated again for each comparison; the chain picks exactly one
        // sub-popup.
        if (Popup_Type == PopupType.Item_Fixed || Popup_Type == PopupType.Item_Ran)
        {
            _popupItemAcquire.Active(Popup_Type, prizeList);
        }
        else if(Popup_Type == PopupType.HeroPic_Fixed || Popup_Type == PopupType.HeroPic_Ran)
        {
            _popupPictureAcquire.Active(Popup_Type, prizeList);
        }
        else if(Popup_Type == PopupType.GradePic_Fixed)
        {
            _popupPictureAcquire.Active(Popup_Type, prizeList);
        }
        else if(Popup_Type == PopupType.ShopPic)
        {
            // The shop sub-popup gets the raw CommonType rather than the mapped category, because
            // it needs the exact pack kind.
            _popupShopPicAcquire.Active(_popupType, prizeList);
        }
        else if(Popup_Type == PopupType.Card_Fixed)
        {
            _popupCardAcquire.Active(prizeList);
        }
        else
        {
            // Covers Goods_Fixed and Goods_Ran, plus the fallback for unmapped kinds.
            _popupGoodsAcquire.Active(Popup_Type, prizeList);
        }
    }

    /// <summary>
    /// Shared by all five sub-popups: when one of them shows its OK button, a paused tutorial
    /// resumes.
    /// </summary>
    public void OkButtonActive()
    {
        if(Pj1._tutorialMgr != null)
        {
            Pj1._tutorialMgr.SetPause(false);
        }
    }

    public void Deactive()
    {
        _isActive = false;
        _go.SetActive(_isActive);

        // Every sub-popup is checked, so whichever one Active started gets shut down.
        if (_popupGoodsAcquire.IsActive())
        {
            _popupGoodsAcquire.Deactive();
        }

        if (_popupItemAcquire.IsActive())
        {
            _popupItemAcquire.Deactive();
        }

        if (_popupPictureAcquire.IsActive())
        {
            _popupPictureAcquire.Deactive();
        }

        if (_popupShopPicAcquire.IsActive())
        {
            _popupShopPicAcquire.Deactive();
        }

        if (_popupCardAcquire.IsActive()) 
        {
            _popupCardAcquire.Deactive();
        }
        
        // Runs after all sub-popups are hidden, so the caller sees the popup fully closed.
        if (_end_CallBack != null)
        {
            _end_CallBack();
        }
    }

    public void Update()
    {
        if (!IsActive())
        {
            return;
        }

        // The shop-picture sub-popup is left out here; its Update does nothing.
        _popupGoodsAcquire.Update();
        _popupItemAcquire.Update();
        _popupPictureAcquire.Update();
        _popupCardAcquire.Update();
    }

    public void OnClick(GameObject uiObj)
    {
        if (!IsActive())
        {
            return;
        }

        switch (uiObj.name)
        {
            case "Bn_Ok" :
                
                // A picture sub-popup with prizes left shows the next one instead of closing. With
                // three hero pictures, the first two OK clicks advance and the third closes.
                if (_popupPictureAcquire.IsActive() && _popupPictureAcquire.IsContinue)
                {
                    _popupPictureAcquire.ActiveContinue();
                }
                else if(_popupShopPicAcquire.IsActive() && _popupShopPicAcquire.IsContinue)
                {
                    _popupShopPicAcquire.ActiveContinue();
                }
                else
                {
                    Deactive();
                }
                break;

            default :
                // Expects names of the form Item_<id>. The first five characters are dropped and
                // the rest is parsed as an unsigned integer, so Item_1042 opens the tooltip for
                // item 1042; text that does not parse makes Convert throw.
                if (uiObj.name.Contains("Item"))
                {
                    uint id = System.Convert.ToUInt32(uiObj.name.Substring("Item_".Length));
                    ItemData.Item item = new Item(id, 0);

                    CommonTooltip tip = new CommonTooltip();
                    tip.Init(_tooltipsGo, CommonUi._tooltipCenterPos, true, false);
                    tip.SetFrameItemInfo(new CommonItemInfo(), item, null, null, null, null, null, null, null, null, null);
                }
                break;
        }
        // Every click is also forwarded to each sub-popup; the item and picture sub-popups ignore
        // it unless they are active, and they act only on Bn_OutRange.
        _popupGoodsAcquire.OnClick(uiObj);
        _popupItemAcquire.OnClick(uiObj);
        _popupPictureAcquire.OnClick(uiObj);
        _popupShopPicAcquire.OnClick(uiObj);
        _popupCardAcquire.OnClick(uiObj);
    }
}
