/*
 * Builds and runs the temple pause menu. Init loads the page, finds the hidden reward template and
 * the two labels, and registers OnClick with the game manager. Activate shows the page and calls
 * ProcessInsertItemData, which clones the template once for each of six dungeon reward totals
 * above zero and sets each clone's sprite and "name xcount" text. SetActivePosition then lays the
 * clones out in a centred row, and ActivateCherryData shows them. The list of clones is the state
 * these steps share; Deactivate destroys and empties it, so the next Activate starts from an empty
 * row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class DgTemplePauseMenuUi : DgPauseMenuUiBase
{
    /// <summary>
    /// Root of the page returned by Util.AddUiPage; every other object here is found under it.
    /// </summary>
    public GameObject _pageUi;
    /// <summary>
    /// Template reward entry; it stays hidden, and clones copy its parent and local transform
    /// before they are laid out.
    /// </summary>
    GameObject		_cherryGo;
    GameObject		_norewardLabelGo;
    GameObject		_infoLabelGo;

    /// <summary>
    /// Clones made for the current activation, filled in the order of the reward checks and emptied
    /// in Deactivate and Uninit.
    /// </summary>
    List<GameObject> _activeCherrysGo = new List<GameObject> ();
    /// <summary>
    /// Distance along x between the centres of neighbouring clones, in the local units of the
    /// template's parent.
    /// </summary>
    float			_cherryObjectOffset = 208.0f;
	/// <summary>
	/// True when every reward total is zero; Activate then shows the no-reward label and hides the
	/// info label, and false does the reverse.
	/// </summary>
	bool            _noRewardLabelShow = true;

    #region INHERIT
    public override void Init()
    {
        _pageUi = Util.AddUiPage(19, "UiPage/UI_Daily_pause_menu", true, true, true, true);
		// The template is hidden at once so that only its clones ever appear on screen.
		_cherryGo = _pageUi.transform.FindChild("Anchor/Get_item_0").gameObject;
		_cherryGo.SetActive (false);
		// OnClick now receives button clicks until Uninit unregisters this object.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);

        _norewardLabelGo = _pageUi.transform.FindChild("Anchor/noreward_label").gameObject;
        _infoLabelGo = _pageUi.transform.FindChild("Anchor/Tx_back_info").gameObject;

        // The page stays hidden until Activate is called.
        _pageUi.SetActive(false);
    }

    public override void Uninit()
    {
        _isActive = false;
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		// The clones are not destroyed one by one here: they sit under the template's parent
		// inside the page, so destroying _pageUi removes them with it.
		_activeCherrysGo.Clear ();
        UnityEngine.Object.Destroy(_pageUi);
        _pageUi           = null;
    }

    public override void Activate()
    {
        _isActive = true;
        _pageUi.SetActive(true);

        // This must run before the two labels are toggled below, because it sets the flag they
        // read.
        ProcessInsertItemData();

        _norewardLabelGo.SetActive(_noRewardLabelShow);
        _infoLabelGo.SetActive(!_noRewardLabelShow);
    }

    void ProcessInsertItemData()
    {
        // The flag is reset on every call, so an activation where all totals are zero shows the
        // no-reward label even if the previous one showed rewards.
        _noRewardLabelShow = true;
        
        // Each of the six blocks repeats the same steps for one reward type string; the block
        // order sets the list order, so with all six present the int entry is first and gets the
        // largest x.
        if (GameData._dungeonData._totalcherryIntCount > 0)
        {
            _noRewardLabelShow = false;
            string cherryType = "int";
            // The clone is made with no parent; SetActivePosition moves it under the template's
            // parent afterwards.
            GameObject cherryGo = Util.CreateGameObject(_cherryGo, null, true);
			UISprite itemSprite = cherryGo.transform.FindChild("Item/Sprite_Cherry").GetComponent<UISprite>();
			itemSprite.spriteName = CherryUtil.GetCherrySpriteName(cherryType);
            _activeCherrysGo.Add(cherryGo);
			UILabel itemLabel = cherryGo.transform.FindChild("Item_info/Label_Value").GetComponent<UILabel>();
			// The text is the reward name, a line break, then the count, such as the name followed
			// by "x3" when the total is 3.
			itemLabel.text = string.Format("{0}\nx{1}" , CherryUtil.GetCherryName(cherryType), GameData._dungeonData._totalcherryIntCount);
        }
        
        if (GameData._dungeonData._totalcherryStrCount > 0)
        {
            _noRewardLabelShow = false;
            string cherryType = "str";
            GameObject cherryGo = Util.CreateGameObject(_cherryGo, null, true);
			UISprite itemSprite = cherryGo.transform.FindChild("Item/Sprite_Cherry").GetComponent<UISprite>();
			itemSprite.spriteName = CherryUtil.GetCherrySpriteName(cherryType);
            _activeCherrysGo.Add(cherryGo);
			UILabel itemLabel = cherryGo.transform.FindChild("Item_info/Label_Value").GetComponent<UILabel>();
			itemLabel.text = string.Format("{0}\nx{1}" , CherryUtil.GetCherryName(cherryType), GameData._dungeonData._totalcherryStrCount);
        }
       
        if (GameData._dungeonData._totalcherrySpdCount > 0 )
        {
            _noRewardLabelShow = false;
            string cherryType = "spd";
            GameObject cherryGo = Util.CreateGameObject(_cherryGo, null, true);
			UISprite itemSprite = cherryGo.transform.FindChild("Item/Sprite_Cherry").GetComponent<UISprite>();
			itemSprite.spriteName = CherryUtil.GetCherrySpriteName(cherryType);
            _activeCherrysGo.Add(cherryGo);
			UILabel itemLabel = cherryGo.transform.FindChild("Item_info/Label_Value").GetComponent<UILabel>();
			itemLabel.text = string.Format("{0}\nx{1}" , CherryUtil.GetCherryName(cherryType), GameData._dungeonData._totalcherrySpdCount);
        }
       
        if (GameData._dungeonData._totalcherrySprCount > 0 )
        {
            _noRewardLabelShow = false;
            string cherryType = "spr";
            GameObject cherryGo = Util.CreateGameObject(_cherryGo, null, true);
			UISprite itemSprite = cherryGo.transform.FindChild("Item/Sprite_Cherry").GetComponent<UISprite>();
			itemSprite.spriteName = CherryUtil.GetCherrySpriteName(cherryType);
            _activeCherrysGo.Add(cherryGo);
			UILabel itemLabel = cherryGo.transform.FindChild("Item_info/Label_Value").GetComponent<UILabel>();
			itemLabel.text = string.Format("{0}\nx{1}" , CherryUtil.GetCherryName(cherryType), GameData._dungeonData._totalcherrySprCount);
        }
        
        if (GameData._dungeonData._totalcherryVitCount > 0)
        {
            _noRewardLabelShow = false;
            string cherryType = "vit";
            GameObject cherryGo = Util.CreateGameObject(_cherryGo, null, true);
			UISprite itemSprite = cherryGo.transform.FindChild("Item/Sprite_Cherry").GetComponent<UISprite>();
			itemSprite.spriteName = CherryUtil.GetCherrySpriteName(cherryType);
            _activeCherrysGo.Add(cherryGo);
			UILabel itemLabel = cherryGo.transform.FindChild("Item_info/Label_Value").GetComponent<UILabel>();
			itemLabel.text = string.Format("{0}\nx{1}" , CherryUtil.GetCherryName(cherryType), GameData._dungeonData._totalcherryVitCount);
        }
        
        if (GameData._dungeonData._totalcherryExp1Count > 0 )
        {
            _noRewardLabelShow = false;
            string cherryType = "exp";
            GameObject cherryGo = Util.CreateGameObject(_cherryGo, null, true);
			UISprite itemSprite = cherryGo.transform.FindChild("Item/Sprite_Cherry").GetComponent<UISprite>();
			itemSprite.spriteName = CherryUtil.GetCherrySpriteName(cherryType);
            _activeCherrysGo.Add(cherryGo);
			UILabel itemLabel = cherryGo.transform.FindChild("Item_info/Label_Value").GetComponent<UILabel>();
			itemLabel.text = string.Format("{0}\nx{1}" , CherryUtil.GetCherryName(cherryType), GameData._dungeonData._totalcherryExp1Count);
        }
        
        // Layout has to finish before ActivateCherryData, so that no clone is seen at the
        // template's position.
        SetActivePosition();

        ActivateCherryData();
    }

    /// <summary>
    /// Moves every clone under the template's parent, gives it the template's local transform,
    /// hides it, and then sets only its x so the row is centred on x = 0.
    /// </summary>
    void SetActivePosition()
    {
        // use prefab to fake parent transform
        for (int i = 0; i < _activeCherrysGo.Count; ++i)
        {
            // Reparenting first makes the local values copied next relative to the same parent as
            // the template's.
            _activeCherrysGo[i].transform.parent = _cherryGo.transform.parent;
            _activeCherrysGo[i].transform.localPosition = _cherryGo.transform.localPosition;
            _activeCherrysGo[i].transform.localRotation = _cherryGo.transform.localRotation;
            _activeCherrysGo[i].transform.localScale = _cherryGo.transform.localScale;
            // Clones stay hidden here; ActivateCherryData shows them once every x is set.
            _activeCherrysGo[i].SetActive(false);
        }
        // re-arrangement the position
        switch (_activeCherrysGo.Count)
        {
        // Spacing is always _cherryObjectOffset and the row is symmetric about 0, with y and z
        // kept from the template. Odd counts put one clone at 0, and even counts start half an
        // offset out; for example, four clones get x = 312, 104, -104 and -312.
        case 1:
            _activeCherrysGo[0].transform.localPosition = new Vector3(0.0f, _activeCherrysGo[0].transform.localPosition.y, _activeCherrysGo[0].transform.localPosition.z);
            break;
        case 2:
            _activeCherrysGo[0].transform.localPosition = new Vector3(_cherryObjectOffset * 0.5f, _activeCherrysGo[0].transform.localPosition.y, _activeCherrysGo[0].transform.localPosition.z);
            _activeCherrysGo[1].transform.localPosition = new Vector3(-_cherryObjectOffset * 0.5f, _activeCherrysGo[1].transform.localPosition.y, _activeCherrysGo[1].transform.localPosition.z);
            break;
        case 3:
            _activeCherrysGo[0].transform.localPosition = new Vector3(_cherryObjectOffset, _activeCherrysGo[0].transform.localPosition.y, _activeCherrysGo[0].transform.localPosition.z);
            _activeCherrysGo[1].transform.localPosition = new Vector3(0.0f, _activeCherrysGo[1].transform.localPosition.y, _activeCherrysGo[1].transform.localPosition.z);
            _activeCherrysGo[2].transform.localPosition = new Vector3(-_cherryObjectOffset, _activeCherrysGo[2].transform.localPosition.y, _activeCherrysGo[2].transform.localPosition.z);
            break;
        case 4:
            _activeCherrysGo[0].transform.localPosition = new Vector3(_cherryObjectOffset * 0.5f + _cherryObjectOffset, _activeCherrysGo[0].transform.localPosition.y, _activeCherrysGo[0].transform.localPosition.z);
            _activeCherrysGo[1].transform.localPosition = new Vector3(_cherryObjectOffset * 0.5f, _activeCherrysGo[1].transform.localPosition.y, _activeCherrysGo[1].transform.localPosition.z);
            _activeCherrysGo[2].transform.localPosition = new Vector3(-_cherryObjectOffset * 0.5f, _activeCherrysGo[2].transform.localPosition.y, _activeCherrysGo[2].transform.localPosition.z);
            _activeCherrysGo[3].transform.localPosition = new Vector3(-_cherryObjectOffset * 0.5f - _cherryObjectOffset, _activeCherrysGo[3].transform.localPosition.y, _activeCherrysGo[3].transform.localPosition.z);
            break;
        case 5:
            _activeCherrysGo[0].transform.localPosition = new Vector3(_cherryObjectOffset * 2.0f, _activeCherrysGo[0].transform.localPosition.y, _activeCherrysGo[0].transform.localPosition.z);
            _activeCherrysGo[1].transform.localPosition = new Vector3(_cherryObjectOffset, _activeCherrysGo[1].transform.localPosition.y, _activeCherrysGo[1].transform.localPosition.z);
            _activeCherrysGo[2].transform.localPosition = new Vector3(0f, _activeCherrysGo[2].transform.localPosition.y, _activeCherrysGo[2].transform.localPosition.z);
            _activeCherrysGo[3].transform.localPosition = new Vector3(-_cherryObjectOffset, _activeCherrysGo[3].transform.localPosition.y, _activeCherrysGo[3].transform.localPosition.z);
            _activeCherrysGo[4].transform.localPosition = new Vector3(-_cherryObjectOffset * 2.0f, _activeCherrysGo[4].transform.localPosition.y, _activeCherrysGo[4].transform.localPosition.z);
            break;
        case 6:
            _activeCherrysGo[0].transform.localPosition = new Vector3(_cherryObjectOffset * 0.5f + _cherryObjectOffset * 2.0f, _activeCherrysGo[0].transform.localPosition.y, _activeCherrysGo[0].transform.localPosition.z);
            _activeCherrysGo[1].transform.localPosition = new Vector3(_cherryObjectOffset * 0.5f + _cherryObjectOffset, _activeCherrysGo[1].transform.localPosition.y, _activeCherrysGo[1].transform.localPosition.z);
            _activeCherrysGo[2].transform.localPosition = new Vector3(_cherryObjectOffset * 0.5f, _activeCherrysGo[2].transform.localPosition.y, _activeCherrysGo[2].transform.localPosition.z);
            _activeCherrysGo[3].transform.localPosition = new Vector3(-_cherryObjectOffset * 0.5f, _activeCherrysGo[3].transform.localPosition.y, _activeCherrysGo[3].transform.localPosition.z);
            _activeCherrysGo[4].transform.localPosition = new Vector3(-_cherryObjectOffset * 0.5f - _cherryObjectOffset, _activeCherrysGo[4].transform.localPosition.y, _activeCherrysGo[4].transform.localPosition.z);
            _activeCherrysGo[5].transform.localPosition = new Vector3(-_cherryObjectOffset * 0.5f - _cherryObjectOffset * 2.0f, _activeCherrysGo[5].transform.localPosition.y, _activeCherrysGo[5].transform.localPosition.z);
            break;
        // At most six clones can exist, one per reward check, so this case only occurs with zero
        // clones, where there is nothing to place.
        default :
            break;
        }
    }

    void ActivateCherryData()
    {
        // Every clone is shown in one pass, after all positions are set.
        for (int i = 0; i < _activeCherrysGo.Count; ++i)
        {
            _activeCherrysGo[i].SetActive(true);
        }
    }

    public override void Deactivate()
    {
        _isActive = false;
        // Hiding the page also makes OnClick ignore further clicks until the next Activate.
        _pageUi.SetActive(false);

        for (int i = 0; i < _activeCherrysGo.Count; ++i)
        {
            // Object.Destroy takes effect at the end of the frame; the list is cleared right
            // after, so the next Activate builds a new row.
            UnityEngine.Object.Destroy(_activeCherrysGo[i]);
        }
        _activeCherrysGo.Clear();
    }
    #endregion

    #region EVENT_HANDLER
    public void OnClick(GameObject uiObj)
    {
        // The page is checked first, so the buttons act only while the menu is shown in the
        // hierarchy.
        if (!_pageUi.activeInHierarchy)
        {
            return;
        }
        
        switch(uiObj.name)
        {
            case "Bn_continue":
                // Continue closes the menu and removes the reward clones.
                Deactivate();
                break;
            case "Bn_back":
                // Back asks the current stage to switch to the camp stage with "EpisodePage" as
                // its argument; this menu is not deactivated here.
                Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "EpisodePage");
                break;
        }
    }
    #endregion
}
