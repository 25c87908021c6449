/*
 * Shows the confirm, progress and result screens for enchanting the item selected on an
 * ItemEnchantPage. Init only registers click and game-event handlers; the popup prefab is built on
 * the first Activate. A start click checks currency and cooldown, sends an item_upgrade request
 * and starts the try effect. The server reply arrives as an ItemUpgradeOutput event, and
 * RecieveEnchant stores its outcome in _upgradeResult. EnchantFx calls CheckRecieved at the end of
 * each try loop, which either loops again or plays the outcome effect, and then calls ShowResult,
 * which writes the caption and reveals OK.
 */
using UnityEngine;
using System;
using System.Xml;
using static ItemData;
// using CharData;
// using ShopData;

public class ItemEnchantResultPopup : MonoBehaviour {
    /// <summary>
    /// Signature for the optional callback that Deactivate runs once and then drops.
    /// </summary>
    public delegate void EndHandler();
    private bool _isActive;
    private ItemEnchantPage _enchantPage;
    private GameObject _resultPopup;
    private GameObject _resultSuccess;
    private GameObject _resultFail;
    
    private GameObject _tabGo;
    /// <summary>
    /// Set on the first Activate so the popup prefab is created only once per instance.
    /// </summary>
    private bool _init;

    private Item _itemData;
 
    /// <summary>
    /// True when any selected material carries protection; it picks the protected fail effect and
    /// caption and hides the failure warning.
    /// </summary>
    private bool _isProtected;
    /// <summary>
    /// Outcome of the current attempt: Invalid until the server reply is parsed, then Success, Fail
    /// or Destroy; Activate resets it for each attempt.
    /// </summary>
    public ItemEnchantPage.UpgradeResult _upgradeResult;

    private SkeletonAnimation _enchantAni;
    private EnchantFx _enchantFx;

    private EndHandler _endHandler;

    /// <summary>
    /// Only stores references and registers handlers; the UI is built later from the tab object on
    /// the first Activate, so the tab must still exist then.
    /// </summary>
    public void Init( GameObject tabGo, ItemEnchantPage enchantPage ) {
        _enchantPage = enchantPage;
        _tabGo = tabGo;
        Pj1._gameMgr.RegisterUiBtnOnClickHandler( this, OnClick );
        Pj1._gameMgr.RegisterGameEventHandler( this, OnGameEvent );
    }
    private void CreateEnchantPage() {
        // Adds the popup two layers above the tab and parents it under the tab with zero local
        // position and unit scale, then hides it and both result panels until an attempt finishes.
        _resultPopup = Util.AddUiPage( _tabGo.layer + 2, "UiPage/Popup/Popup_Enchant", true, true, true, true );
        Transform resultPopupTr = _resultPopup.transform;
        resultPopupTr.parent = _tabGo.transform;
        resultPopupTr.localPosition = Vector3.zero;
        resultPopupTr.localScale = Vector3.one;
        _resultPopup.SetActive( false );
        _resultSuccess = _resultPopup.transform.FindChild( "Result_Success" ).gameObject;
        _resultSuccess.SetActive( false );
        _resultFail = _resultPopup.transform.FindChild( "Result_Fail" ).gameObject;
        _resultFail.SetActive( false );

        _resultPopup.transform.FindChild( "Frame/Sprite_item").GetComponent<UISprite>().spriteName = "0";

        _enchantFx = _resultPopup.transform.FindChild( "EquipEnchant_Control" ).GetComponent<EnchantFx>();
        // The end of each try loop polls for the server result, and the end of an outcome effect
        // shows the result caption.
        _enchantFx._endTryHandler = CheckRecieved;
        _enchantFx._endResultHandler = ShowResult;
        // Moves the item frame and both result objects to the layer one above the popup so they
        // render over it.
        NGUITools.SetLayer( _enchantFx._itemFrameObj, _resultPopup.layer + 1 );
        NGUITools.SetLayer( _enchantFx._successUi, _resultPopup.layer + 1 );
        NGUITools.SetLayer( _enchantFx._failUi, _resultPopup.layer + 1 );

    }
    public void Uninit() {
        // Cancels any pending timer callbacks owned by this popup before the handlers and
        // references are dropped.
        TimeCbMgr.Clear( this );
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler( this );
        Pj1._gameMgr.UnregisterGameEventHandler( this );
        _isProtected = false;
        _itemData = null;
        _enchantAni = null;
        _enchantFx = null;
        _endHandler = null;
        _resultPopup = null;
        _resultSuccess = null;
        _resultFail = null;
    }
    public bool IsActive() {
        return _isActive;
    }
    public void Activate() {
        if( _init == false ) {
            _init = true;
            CreateEnchantPage();
        }
        _isActive = true;
        // Captures the selected item when the popup opens; later steps work on this reference, not
        // on whatever the page selects afterwards.
        _itemData = _enchantPage.SelectItem.GetItemData();
        _isProtected = false;

        // Protection applies if any non-null material slot has IsProtect; empty slots are skipped
        // and the first match ends the scan.
        for( int i=0; i<_enchantPage.GetMats().Length; i++ ) {
            if( _enchantPage.GetMats()[i] != null && _enchantPage.GetMats()[i].IsProtect == true ) {
                _isProtected = true;
                break;
            }
        }
        _endHandler = null;
        // Clears the previous attempt's result so the try loop keeps running until a new reply
        // arrives.
        _upgradeResult = ItemEnchantPage.UpgradeResult.Invalid;

        _resultPopup.transform.Find("Enchant_Start").gameObject.SetActive(true);

        string name = ItemUtil.GetStrValue( _itemData._code.ToString(), ItemUtil.DbAtrbBase.name );

        _resultPopup.transform.Find("Enchant_Start/Label_Confirm").GetComponent<UILabel>().text = string.Format( "{0} (+{1})\n{2}", ItemUtil.GetItemNameColor( _itemData._code, null ), _itemData._level, TableData.GetStr( "db_text_ui", "msg_enchant_confirm", "text" ) );

        UILabel probablity = _resultPopup.transform.Find("Enchant_Start/Label_Probability_Value").GetComponent<UILabel>();
        probablity.text = string.Format( "{0}%", _enchantPage.Probability );
        // Colours the chance: 85 and above blue, 75 to 84 white, 60 to 74 yellow, anything lower
        // red; e.g. 74 fails the > 74 test and is drawn yellow.
        if( _enchantPage.Probability >= 85 ) {
            probablity.color = new Color( 84.0f/255.0f, 168.0f/255.0f, 205.0f/255.0f );
        }
        else if( _enchantPage.Probability > 74 ) {
            probablity.color = Color.white;
        }
        else if( _enchantPage.Probability > 59 ) {
            probablity.color = Color.yellow;
        }
        else {
            probablity.color = Color.red;
        }

        // Resets the frame animator and position, then fills the icon, grade and slot sprites from
        // the item code and level.
        _enchantFx._itemFrameObj.GetComponent<Animator>().enabled = true;
        _enchantFx._itemFrameObj.transform.localPosition = new Vector3( 0, -40, 0 );   
        ItemUtil.SetItemIconFromCode( _resultPopup.transform.FindChild("Frame/Texture_Item").GetComponent<UITexture>(), _itemData._code.ToString() );
        _resultPopup.transform.FindChild("Frame/SpriteGrade").GetComponent<UISprite>().spriteName = ItemUtil.GetItemGradeSpriteName( _itemData._code, _itemData._level ); ;
        _resultPopup.transform.FindChild("Frame/Sprite_frame").GetComponent<UISprite>().spriteName = ItemUtil.GetItemGradeSlotName( _itemData._code );
        _resultPopup.transform.FindChild("Frame").gameObject.SetActive(true);

        // Crack, protected and OK visuals start hidden; OK appears only once ShowResult runs.
        _resultPopup.transform.FindChild( "Frame/Sprite_enchant_item_crack" ).gameObject.SetActive( false );
        _resultPopup.transform.FindChild( "Frame/Sprite_enchant_protected" ).gameObject.SetActive( false );
        _resultPopup.transform.FindChild( "Bn_OK" ).gameObject.SetActive( false );
        // The failure warning is hidden when a material protects the item or the chance is 100 or
        // more; e.g. a protected attempt at 40 still hides it.
        bool active = _isProtected == true || _enchantPage.Probability >= 100;
        _resultPopup.transform.Find("Enchant_Start/Label_Warning").gameObject.SetActive( !active );

        _resultPopup.SetActive(true);
        _enchantFx._confirmObj.SetActive(true);

        // Stays true while the popup is open; Deactivate sets it back to false.
        ShopBlacksmithPage.ImpossibleBack = true;
    }

    public void Deactivate() {
        // Hides every popup part and the shared message box, clears the caption and OK button, and
        // runs the end handler at most once before resetting ImpossibleBack.
        _isActive = false;
        _itemData = null;
        _resultFail.SetActive( false );
        _resultSuccess.SetActive( false );
        _resultPopup.SetActive( false );
        CommonUi._basicMsgBox.GetPageGo().SetActive( false );
        _resultPopup.transform.FindChild("Label_Caption").GetComponent<UILabel>().text = string.Empty;
        _resultPopup.transform.FindChild( "Bn_OK" ).gameObject.SetActive( false );
        if( _endHandler != null ) {
            _endHandler();
            _endHandler = null;
        }
        ShopBlacksmithPage.ImpossibleBack = false;
    }

    public void Update() {
        if( IsActive() == false ) {
            return;
        }
    }

    /// <summary>
    /// Consumes only ItemUpgradeOutput while open, returning true for it; any other event, or any
    /// event while closed, returns false.
    /// </summary>
    public bool OnGameEvent( Pj1.GameEvent gameEvent, object eventData ) {
        if( IsActive() == false ) {
            return false;
        }
        switch( gameEvent ) {
        case Pj1.GameEvent.ItemUpgradeOutput :
            RecieveEnchant( eventData as XmlDocument );
            return true;
        }
        return false;
    }
    public void OnClick( GameObject uiObj ) {
        if( IsActive() == false ) {
            return;
        }
        switch( uiObj.name ) {
        // OK hands _itemData back to the page before closing; after an unprotected failure
        // ShowResult has already set it to null.
        case "Bn_OK" :
            _enchantFx.Clear();   
            _enchantPage.RefreshAfterEnchant( _itemData );
            Deactivate();
            break;
        case "Bn_EnchantStart" :
            RequestEnchant();
            break;
        case "Bn_Cancel" :
            Deactivate();
            break;
        }
    }

    /// <summary>
    /// Plays the skeleton animation and schedules CheckOutput for its end, computed as the current
    /// time plus the animation's duration.
    /// </summary>
    public void PlayEnchantAnimation() {
        _resultPopup.transform.FindChild( "Frame/Animation_Enchant" ).gameObject.SetActive( true );
        _enchantAni = _resultPopup.transform.FindChild( "Frame/Animation_Enchant" ).GetComponent<SkeletonAnimation>();
        Ani.Play( _enchantAni, "animation" );
        TimeCbMgr.Add( new TimeCbData( CheckOutput, null, Time.time + Ani.GetDur( _enchantAni, "animation" ), this ) );
    }

    /// <summary>
    /// Timer callback: while no reply has arrived it replays the animation and try effect, so the
    /// loop repeats until _upgradeResult is set.
    /// </summary>
    public void CheckOutput( object param ) {
        if( _upgradeResult == ItemEnchantPage.UpgradeResult.Invalid ) {
            PlayEnchantAnimation();
            _enchantFx.PlayTryFx();
        }
        else {
            _enchantFx.PlaySuccessFx();
            ShowResult();
        }
    }

    /// <summary>
    /// Called by EnchantFx when a try effect ends. With no reply yet it restarts the try effect, so
    /// the loop continues until RecieveEnchant sets a result; with a reply it plays the outcome
    /// effect, whose end then calls ShowResult.
    /// </summary>
    public void CheckRecieved() {
        if( _upgradeResult != ItemEnchantPage.UpgradeResult.Invalid ) {
            switch( _upgradeResult ) {
            case ItemEnchantPage.UpgradeResult.Success :
                _enchantFx.PlaySuccessFx();
                Pj1._dailyQuestMgr.SuccessQuest(104);
                break;
            // Fail and Destroy share one effect, chosen only by whether the attempt was protected.
            case ItemEnchantPage.UpgradeResult.Fail :
            case ItemEnchantPage.UpgradeResult.Destroy :
                if( _isProtected == true ) {
                    _enchantFx.PlayFailProtectedFx();
                }
                else {
                    _enchantFx.PlayFailFx();
                }
                break;
            default :
                Util.Assert( false );
                break;
            }
        }
        else {
            _enchantFx.PlayTryFx();
        }
    }

    /// <summary>
    /// Builds the caption from the item name, level and a table text picked by outcome, shows the
    /// matching panel and reveals OK.
    /// </summary>
    public void ShowResult() {
        Pj1._dailyQuestMgr.SuccessQuest(103);
        string caption = null;
        string effectSoundPath = null;
        switch( _upgradeResult ) {
        case ItemEnchantPage.UpgradeResult.Success :
            caption = string.Format( "{0} (+{1})\n\n{2}", ItemUtil.GetItemNameColor( _itemData._code, null ), _itemData._level, TableData.GetStr( "db_text_ui", "msg_enchant_success", "text" ) );
            _resultSuccess.SetActive( true );
            break;
        case ItemEnchantPage.UpgradeResult.Fail :
        case ItemEnchantPage.UpgradeResult.Destroy :
            // Unprotected Fail or Destroy uses the destroy text and drops _itemData; a protected
            // one uses the fail text and resets protection.
            caption = string.Format( "{0} (+{1})\n\n{2}", ItemUtil.GetItemNameColor( _itemData._code, null ), _itemData._level, TableData.GetStr( "db_text_ui", "msg_enchant_destroy", "text" ) );
            if( _isProtected == true ) {
                caption = string.Format( "{0} (+{1})\n\n{2}", ItemUtil.GetItemNameColor( _itemData._code, null ), _itemData._level, TableData.GetStr( "db_text_ui", "msg_enchant_fail", "text" ) );
                _isProtected = false;
            }
            else {
                _itemData = null;
            }
            _resultFail.SetActive( true );
            break;
        default :
            Util.Assert( false );
            break;
        }
        _resultPopup.transform.FindChild("Label_Caption").GetComponent<UILabel>().text = caption;
        _resultPopup.transform.FindChild( "Bn_OK" ).gameObject.SetActive( true );
    }

    /// <summary>
    /// Checks silver, then gold, then the upgrade cooldown, showing a message box and stopping at
    /// the first shortfall; the request is sent only when all three pass.
    /// </summary>
    private void RequestEnchant() {
        if( GameData._userData._silver < _enchantPage.CostSilver ) {
            CommonUi._basicMsgBox.Activate( null, 13, null, null, null, BasicMsgBox.Icon.Silver, _enchantPage.CostSilver.ToString(), BasicMsgBox.Type.Basic );
            return;
        }
        if( GameData._userData._gold < _enchantPage.CostGold ) {
            CommonUi._basicMsgBox.Activate( null, 42, null, null, null, BasicMsgBox.Icon.Gold, _enchantPage.CostGold.ToString(), BasicMsgBox.Type.Basic );
            return;
        }
        // Blocks only when upgrades are disabled and the page still reports a positive cool time.
        if( GameData._itemData._itemUpgradeDisabled == true && _enchantPage.CoolTime > 0 ) {
            CommonUi._basicMsgBox.Activate( null, 8, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic );
            return;
        }


        // Sends the item, materials and both costs, then hides the start panel and starts the try
        // effect that polls for the reply.
        Pj1.RequestWww( "item_upgrade", Protocol.ItemUpgrade.MakeInput( _itemData, _enchantPage.GetMats(), _enchantPage.CostSilver, _enchantPage.CostGold ), false );
        _resultPopup.transform.Find("Enchant_Start").gameObject.SetActive(false);
        _enchantFx.PlayTryFx();
    }

    /// <summary>
    /// An upgraded item node means Success and an upgrade_failed destroy node means Destroy; a
    /// success reply with neither is Fail. A reply whose result is not "success" sets nothing and
    /// closes the popup.
    /// </summary>
    private void RecieveEnchant( XmlDocument outputDoc ) {
        XmlNode cmdNode = outputDoc.DocumentElement;
        string result = cmdNode["result"].FirstChild.Value;

        if( result == "success" ) {
            if( cmdNode.SelectSingleNode( "./item_upgrade/item" ) != null ) {
                // Each reply should set the result at most once; these asserts flag a reply
                // holding both an upgraded item and a destroyed one.
                Util.Assert( _upgradeResult == ItemEnchantPage.UpgradeResult.Invalid );
                _upgradeResult = ItemEnchantPage.UpgradeResult.Success;
            }
            if( cmdNode.SelectSingleNode( "./item_destroy/item[@type='upgrade_failed']" ) != null ) {
                Util.Assert( _upgradeResult == ItemEnchantPage.UpgradeResult.Invalid );
                _upgradeResult = ItemEnchantPage.UpgradeResult.Destroy;
            }
            // A success reply with neither node is a plain failure.
            if( _upgradeResult == ItemEnchantPage.UpgradeResult.Invalid ) {
                _upgradeResult = ItemEnchantPage.UpgradeResult.Fail;
            }
        }
        else {
            // Pending timers, effects and the skip touch panel are stopped first so no callback
            // acts on the closed popup.
            TimeCbMgr.Clear( this );
            _enchantFx.Clear();
            MostFrontTouchPanelForSkip.Off();
            Deactivate();
        }
    }
}
