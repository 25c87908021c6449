/*
 * Popup that plays the polish result sequence for an item: a hammer effect, the result panel, a
 * light sweep over one or two option lines, then a completion step. The prefab is created on the
 * first Active and parented under the tab object given to Init. Active queues delayed callbacks
 * under a key unique to that run, blocks the blacksmith page's close button through ImpossibleBack
 * and raises a skip touch panel. Deactive clears those callbacks, releases the block and hides the
 * popup. Uninit drops references and resets _init, so the next Active builds the page again.
 */
using System;
using UnityEngine;
using ItemType = ItemData.Type;

public class ItemPolishResultPopup
{
    string _fxKey;
    bool _isActive;

    GameObject _go;
    GameObject _fxItemPolishGo;
    GameObject _fxLabelLightGo;
    GameObject _tabGo;
    bool _init;
    
    CommonItem _resultItem;

    /// <summary>
    /// Static counter shared by every popup instance; appending it to the effect key gives each
    /// Active run its own callback key.
    /// </summary>
    static int _intanceFxId = 0;

    public void Init(GameObject go)
    {
        // Only the parent tab is stored here; the prefab is built on the first Active.
        _tabGo = go;        
    }

    void CreatePolishPage()
    {
        // Placed on a layer two above the tab, and both effects go one layer above the popup.
        _go = Util.AddUiPage(_tabGo.layer + 2, "UiPage/Popup/Popup_Polish");
        // After reparenting, local position and scale are reset so the popup sits at the tab's
        // origin at unit scale.
        _go.transform.parent = _tabGo.transform;
        _go.transform.localPosition = Vector3.zero;
        _go.transform.localScale = Vector3.one;
        _go.SetActive(false);

        _fxItemPolishGo = _go.transform.Find("Fx_ItemPolish").gameObject;
        _fxItemPolishGo.SetActive(false);
        NGUITools.SetLayer(_fxItemPolishGo, _go.layer + 1);
        _fxLabelLightGo = _go.transform.Find("Fx_ItemPolish_LabelLight").gameObject;
        _fxLabelLightGo.SetActive(false);
        NGUITools.SetLayer(_fxLabelLightGo, _go.layer + 1);

        // Selecting the result slot opens an item tooltip through OnSelectItem.
        CommonItem.CreatedItem(_go.transform.Find("Item_Icon/ItemSlot_0").gameObject, out _resultItem, OnSelectItem);
    }

    public void Uninit()
    {
        _fxKey = null;
        if (_resultItem != null)
        {
            _resultItem.Uninit();
            _resultItem = null;
        }
        _fxItemPolishGo = null;
        _fxLabelLightGo = null;
        _go = null;
        _init = false;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    /// 연성
    /// </summary>
    public void Active(ItemData.Item item)
    {
        // The first call builds the prefab. _init is set false again by Uninit, so the prefab is
        // rebuilt after that.
        if (false == _init)
        {
            _init = true;
            CreatePolishPage();
        }

        _isActive = true;

        // Resets the popup: both option lines, the result UI and the effects are hidden, so the
        // queued steps can reveal them one by one.
        _resultItem.SetItem(item, true);
        CommonUi.SetItemTooltipInfo(_go.transform.Find("Result_Icon"), item, 0, null, "[ffffff]");
        _go.transform.Find("Result_Icon/Polishing/Option_0").gameObject.SetActive(false);
        _go.transform.Find("Result_Icon/Polishing/Option_1").gameObject.SetActive(false);
        SetShowResultUi(false);
        _fxItemPolishGo.SetActive(false);
        _fxLabelLightGo.SetActive(false);

        _go.SetActive(true);
        // The key uses the counter's current value, which is incremented after play. The next run
        // gets a fresh key, while Deactive still clears this one through _fxKey.
        _fxKey = string.Format("Fx_Polish_Result_{0}", _intanceFxId);
        Pj1._gameMgr.FxCallbackAdd(_fxKey, new FxCallBack(0.5f, PolishFxStep1));
        Pj1._gameMgr.FxCallbackAdd(_fxKey, new FxCallBack(2.35f, PolishFxStep2));
        Pj1._gameMgr.FxCallbackAdd(_fxKey, new FxCallBack(0.5f, PolishOptionFxStep1));
        Pj1._gameMgr.FxCallbackAdd(_fxKey, new FxCallBack(0.4f, PolishOptionFxStep2));
        // The Option_1 light and reveal are queued only when the item has exactly two polish
        // entries; for any other count only Option_0 is revealed.
        if (2 == item.GetPolish().Count)
        {
            Pj1._gameMgr.FxCallbackAdd(_fxKey, new FxCallBack(0.5f, PolishOptionFxStep3));
            Pj1._gameMgr.FxCallbackAdd(_fxKey, new FxCallBack(0.4f, PolishOptionFxStep4));
        }
        Pj1._gameMgr.FxCallbackAdd(_fxKey, new FxCallBack(2.0f, CompleteFxStep));
        Pj1._gameMgr.FxCallbackPlay(_fxKey);
        _intanceFxId++;

        // The close button stays blocked until Deactive; the skip panel is switched off in
        // CompleteFxStep.
        ShopBlacksmithPage.ImpossibleBack = true;
        MostFrontTouchPanelForSkip.On();
    }

    public void Deactive()
    {
        _isActive = false;
        // Clears the callbacks queued under this run's key.
        Pj1._gameMgr.FxCallbackClear(_fxKey, true);

        _resultItem.SetItemData(null);
        _fxItemPolishGo.SetActive(false);

        _go.SetActive(false);
        CommonUi.TooltipClear();

        ShopBlacksmithPage.ImpossibleBack = false;
    }

    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        bool res = false;
        return res;
    }

    public void OnClick(GameObject uiObj)
    {
        if (false == IsActive())
        {
            return;
        }

        switch (uiObj.name)
        {
        case "Bn_Polish_Ok":
            Deactive();
            break;
        }
    }

    void OnSelectItem(CommonItem selectItem)
    {
        CommonTooltip tooltip = new CommonTooltip();
        // The tooltip is built under the Tooltips child of the popup's grandparent, so the tab
        // hierarchy must provide that child.
        tooltip.Init(_go.transform.parent.parent.Find("Tooltips").gameObject, CommonUi._tooltipCenterPos);
        tooltip.SetFrameItemInfo(new CommonItemInfo(), selectItem.GetItemData());
    }

    /// <summary>
    /// The OK button, title and result icon are toggled together: hidden by Active and shown by
    /// PolishFxStep2.
    /// </summary>
    void SetShowResultUi(bool act)
    {
        _go.transform.Find("Bn_Polish_Ok").gameObject.SetActive(act);
        _go.transform.Find("Label_Title").gameObject.SetActive(act);
        _go.transform.Find("Result_Icon").gameObject.SetActive(act);
    }

    void PolishFxStep1()
    {
        Pj1._soundMgr.AddSound("sfx_enchant_hammer3");
        _fxItemPolishGo.SetActive(true);
    }

    void PolishFxStep2()
    {
        Pj1._soundMgr.AddSound("evm_satisfied");
        SetShowResultUi(true);
    }

    /// <summary>
    /// Moves the light effect onto the option line, then restarts it by switching it off and on.
    /// </summary>
    void PolishOptionFxStep1()
    {
        Vector3 pos = _go.transform.Find("Result_Icon/Polishing/Option_0").position;
        _fxLabelLightGo.transform.position = pos;
        _fxLabelLightGo.SetActive(false);
        _fxLabelLightGo.SetActive(true);
    }

    void PolishOptionFxStep2()
    {
        _go.transform.Find("Result_Icon/Polishing/Option_0").gameObject.SetActive(true);
    }

    void PolishOptionFxStep3()
    {
        Vector3 pos = _go.transform.Find("Result_Icon/Polishing/Option_1").position;
        _fxLabelLightGo.transform.position = pos;
        _fxLabelLightGo.SetActive(false);
        _fxLabelLightGo.SetActive(true);
    }

    void PolishOptionFxStep4()
    {
        _go.transform.Find("Result_Icon/Polishing/Option_1").gameObject.SetActive(true);
    }

    /// <summary>
    /// The final step hides both effects and removes the skip panel raised in Active. The close
    /// block stays until Deactive.
    /// </summary>
    void CompleteFxStep()
    {
        _fxItemPolishGo.SetActive(false);
        _fxLabelLightGo.SetActive(false);
        MostFrontTouchPanelForSkip.Off();
    }
}
