/*
 * Shows a reward summary page after a dungeon clear, with one entry for each cherry kind whose
 * total count in the dungeon data is above zero. Init loads the page and a hidden template entry,
 * then hides the page. Activate hides the dungeon UI, clones the template for each nonzero kind,
 * lays the clones out in a centred row and keeps them hidden. The owner must call Update every
 * frame so that the entries appear one second after Activate. A click on the camp button while
 * active sets the public _deactivate flag, which other code is left to read.
 */
using System.Collections.Generic;
using UnityEngine;

public class DgTempleMapClear
{
    /// <summary>
    /// Page root created in Init and destroyed in Uninit. The entry clones are reparented under it,
    /// so they are destroyed with it as descendants.
    /// </summary>
    private GameObject _pageUi;
    /// <summary>
    /// Hidden template entry. Every shown entry is a clone of it and takes its parent and local
    /// transform.
    /// </summary>
    private GameObject _cherryGo;
    private bool _isActive = false;
    /// <summary>
    /// Entry clones in creation order (int, str, spd, spr, vit, exp). Index 0 is placed at the
    /// positive-x end of the row.
    /// </summary>
    private List<GameObject> _activeCherrysGo = new List<GameObject>();
    /// <summary>
    /// Horizontal spacing in local units between neighbouring entries in the row.
    /// </summary>
    private float _cherryObjectOffset = 208.0f;
    /// <summary>
    /// Set by Activate. While it is true, Update counts time toward revealing the entries.
    /// </summary>
    private bool _updateDelay = false;
    /// <summary>
    /// Seconds counted since Activate. It is reset to zero when the reveal fires.
    /// </summary>
    private float _titleTimer = 0.0f;
    /// <summary>
    /// Delay in seconds before the entries are shown.
    /// </summary>
    private float _titleTime = 1.0f;
    /// <summary>
    /// Set to true only by a camp button click. This class never reads it or resets it.
    /// </summary>
    public bool _deactivate = false;

    /// <summary>
    /// Must run before Activate, because the cloning and layout rely on _pageUi and _cherryGo found
    /// here.
    /// </summary>
    public void Init()
    {
        _pageUi = Util.AddUiPage(10, "UiPage/UI_Daily_Reward_Finish", true, true, true, true);

        _cherryGo = _pageUi.transform.FindChild("Anchor/RewardPage/box_reward/Get_item_0").gameObject;
        _cherryGo.SetActive(false);

        var itemGO = _cherryGo.transform.FindChild("Item/Get_Item_E").gameObject;
        // Moves the template's item effect onto the layer one above the page's own layer.
        NGUITools.SetLayer(itemGO, _pageUi.layer + 1);

        var clearImgGo = _pageUi.transform.FindChild("Anchor/RewardPage/Result_Clear");
        Util.SetLayer(clearImgGo, 11);

        // The page stays hidden until Activate shows it.
        _pageUi.SetActive(false);
    }

    public void Uninit()
    {
        _isActive = false;

        // This only empties the list. The clones themselves go when _pageUi is destroyed below,
        // since SetActivePosition parented them under it.
        _activeCherrysGo.Clear();

        Object.Destroy(_pageUi);
        _pageUi = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void Activate()
    {
        // DungeonUi Visible false
        Pj1._dungeon._dungeonUi._pageUi.SetActive(false);

        _isActive = true;
        _pageUi.SetActive(true);

        // Starts the delay that Update uses before revealing the entries built on the next line.
        _updateDelay = true;
        // Entries are built now, but SetActivePosition leaves them inactive. They appear only when
        // the delay runs out.
        this.ProcessCherryInput();

        // OnClick receives clicks only after this registration. Deactivate removes it.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
    }

    /// <summary>
    /// Clears the active flag and stops click delivery. It does not hide the page or restore the
    /// dungeon UI.
    /// </summary>
    public void Deactivate()
    {
        _isActive = false;
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
    }

    public void Update()
    {
        // Nothing happens until Activate sets the flag. After the reveal the flag stays false, so
        // the timer runs once per activation.
        if (_updateDelay)
        {
            _titleTimer += Time.deltaTime;
            // Example: at 60 frames per second deltaTime is about 0.0167, so the 1.0 threshold is
            // reached after about 60 frames.
            if (_titleTimer >= _titleTime)
            {
                _titleTimer = 0.0f;
                _updateDelay = false;
                ActivateCherryData();
            }
        }
    }

    /// <summary>
    /// Builds one entry for each kind whose count is above zero. A zero or negative count gets no
    /// entry, so the list ends with 0 to 6 clones. The order of the blocks sets the list order and
    /// therefore each entry's place in the row.
    /// </summary>
    private void ProcessCherryInput()
    {
        if (GameData._dungeonData._totalcherryIntCount > 0)
        {
            string cherryKind = "int";
            // The clone is created without a parent. SetActivePosition later reparents it beside
            // the template.
            GameObject cherryGo = Util.CreateGameObject(_cherryGo, null);

            var spr = cherryGo.transform.FindChild("Item/Sprite_Cherry").GetComponent<UISprite>();
            spr.spriteName = CherryUtil.GetCherrySpriteName(cherryKind);
            _activeCherrysGo.Add(cherryGo);

            // The label shows the kind name, a newline, then "x" and the count. For example, a
            // count of 3 gives the name followed by "\nx3".
            cherryGo.transform.FindChild("Item_info/Label_Value").GetComponent<UILabel>().text
                = string.Format("{0}\nx{1}",CherryUtil.GetCherryName(cherryKind), GameData._dungeonData._totalcherryIntCount);
        }

        if (GameData._dungeonData._totalcherryStrCount > 0)
        {
            string cherryKind = "str";
            GameObject cherryGo = Util.CreateGameObject(_cherryGo, null);

            var spr = cherryGo.transform.FindChild("Item/Sprite_Cherry").GetComponent<UISprite>();
            spr.spriteName = CherryUtil.GetCherrySpriteName(cherryKind);
            _activeCherrysGo.Add(cherryGo);

            cherryGo.transform.FindChild("Item_info/Label_Value").GetComponent<UILabel>().text
                = string.Format("{0}\nx{1}", CherryUtil.GetCherryName(cherryKind), GameData._dungeonData._totalcherryStrCount);
        }

        if (GameData._dungeonData._totalcherrySpdCount > 0)
        {
            string cherryKind = "spd";
            GameObject cherryGo = Util.CreateGameObject(_cherryGo, null);

            var spr = cherryGo.transform.FindChild("Item/Sprite_Cherry").GetComponent<UISprite>();
            spr.spriteName = CherryUtil.GetCherrySpriteName(cherryKind);
            _activeCherrysGo.Add(cherryGo);

            cherryGo.transform.FindChild("Item_info/Label_Value").GetComponent<UILabel>().text
                = string.Format("{0}\nx{1}", CherryUtil.GetCherryName(cherryKind), GameData._dungeonData._totalcherrySpdCount);
        }

        if (GameData._dungeonData._totalcherrySprCount > 0)
        {
            string cherryKind = "spr";
            GameObject cherryGo = Util.CreateGameObject(_cherryGo, null);

            var spr = cherryGo.transform.FindChild("Item/Sprite_Cherry").GetComponent<UISprite>();
            spr.spriteName = CherryUtil.GetCherrySpriteName(cherryKind);
            _activeCherrysGo.Add(cherryGo);

            cherryGo.transform.FindChild("Item_info/Label_Value").GetComponent<UILabel>().text
                = string.Format("{0}\nx{1}", CherryUtil.GetCherryName(cherryKind), GameData._dungeonData._totalcherrySprCount);
        }
        if (GameData._dungeonData._totalcherryVitCount > 0)
        {
            string cherryKind = "vit";
            GameObject cherryGo = Util.CreateGameObject(_cherryGo, null);

            var spr = cherryGo.transform.FindChild("Item/Sprite_Cherry").GetComponent<UISprite>();
            spr.spriteName = CherryUtil.GetCherrySpriteName(cherryKind);
            _activeCherrysGo.Add(cherryGo);

            cherryGo.transform.FindChild("Item_info/Label_Value").GetComponent<UILabel>().text
                = string.Format("{0}\nx{1}", CherryUtil.GetCherryName(cherryKind), GameData._dungeonData._totalcherryVitCount);
        }

        // This entry reads the Exp1 count but uses the kind key "exp" for its sprite and name.
        if (GameData._dungeonData._totalcherryExp1Count > 0)
        {
            string cherryKind = "exp";
            GameObject cherryGo = Util.CreateGameObject(_cherryGo, null);

            var spr = cherryGo.transform.FindChild("Item/Sprite_Cherry").GetComponent<UISprite>();
            spr.spriteName = CherryUtil.GetCherrySpriteName(cherryKind);
            _activeCherrysGo.Add(cherryGo);

            cherryGo.transform.FindChild("Item_info/Label_Value").GetComponent<UILabel>().text
                = string.Format("{0}\nx{1}", CherryUtil.GetCherryName(cherryKind), GameData._dungeonData._totalcherryExp1Count);
        }

        // Layout must run after every clone is added, because the positions depend on the final
        // count.
        this.SetActivePosition();
    }

    /// <summary>
    /// Shows every built entry. Update calls it once the delay has passed.
    /// </summary>
    private void ActivateCherryData()
    {
        for (int i = 0; i < _activeCherrysGo.Count; ++i)
        {
            _activeCherrysGo[i].SetActive(true);
        }
    }

    /// <summary>
    /// Gives each clone the template's parent and local position, rotation and scale, and hides it.
    /// It then sets only x, so the row is centred on 0 with _cherryObjectOffset spacing, while y
    /// and z stay as the template's.
    /// </summary>
    private void SetActivePosition()
    {
        for (int i = 0; i < _activeCherrysGo.Count; ++i)
        {
            _activeCherrysGo[i].transform.parent = _cherryGo.transform.parent;
            _activeCherrysGo[i].transform.localPosition = _cherryGo.transform.localPosition;
            _activeCherrysGo[i].transform.localRotation = _cherryGo.transform.localRotation;
            _activeCherrysGo[i].transform.localScale = _cherryGo.transform.localScale;

            _activeCherrysGo[i].SetActive(false);
        }

        // With spacing 208: 1 entry sits at 0; 2 at 104 and -104; 3 at 208, 0, -208; 4 at 312,
        // 104, -104, -312; 5 from 416 to -416 in steps of 208; 6 from 520 to -520 in steps of 208.
        // A count of 0 matches no case, so nothing moves.
        switch (_activeCherrysGo.Count)
        {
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
                _activeCherrysGo[0].transform.localPosition = new Vector3((_cherryObjectOffset * 0.5f) + _cherryObjectOffset, _activeCherrysGo[0].transform.localPosition.y, _activeCherrysGo[0].transform.localPosition.z);
                _activeCherrysGo[1].transform.localPosition = new Vector3(_cherryObjectOffset * 0.5f, _activeCherrysGo[1].transform.localPosition.y, _activeCherrysGo[1].transform.localPosition.z);
                _activeCherrysGo[2].transform.localPosition = new Vector3(-_cherryObjectOffset * 0.5f, _activeCherrysGo[2].transform.localPosition.y, _activeCherrysGo[2].transform.localPosition.z);
                _activeCherrysGo[3].transform.localPosition = new Vector3(-(_cherryObjectOffset * 0.5f) - _cherryObjectOffset, _activeCherrysGo[3].transform.localPosition.y, _activeCherrysGo[3].transform.localPosition.z);
                break;
            case 5:
                _activeCherrysGo[0].transform.localPosition = new Vector3(_cherryObjectOffset * 2.0f, _activeCherrysGo[0].transform.localPosition.y, _activeCherrysGo[0].transform.localPosition.z);
                _activeCherrysGo[1].transform.localPosition = new Vector3(_cherryObjectOffset, _activeCherrysGo[1].transform.localPosition.y, _activeCherrysGo[1].transform.localPosition.z);
                _activeCherrysGo[2].transform.localPosition = new Vector3(0.0f, _activeCherrysGo[2].transform.localPosition.y, _activeCherrysGo[2].transform.localPosition.z);
                _activeCherrysGo[3].transform.localPosition = new Vector3(-_cherryObjectOffset, _activeCherrysGo[3].transform.localPosition.y, _activeCherrysGo[3].transform.localPosition.z);
                _activeCherrysGo[4].transform.localPosition = new Vector3(-_cherryObjectOffset * 2.0f, _activeCherrysGo[4].transform.localPosition.y, _activeCherrysGo[4].transform.localPosition.z);
                break;
            case 6:
                _activeCherrysGo[0].transform.localPosition = new Vector3((_cherryObjectOffset * 0.5f) + _cherryObjectOffset * 2.0f, _activeCherrysGo[0].transform.localPosition.y, _activeCherrysGo[0].transform.localPosition.z);
                _activeCherrysGo[1].transform.localPosition = new Vector3((_cherryObjectOffset * 0.5f) + _cherryObjectOffset, _activeCherrysGo[1].transform.localPosition.y, _activeCherrysGo[1].transform.localPosition.z);
                _activeCherrysGo[2].transform.localPosition = new Vector3(_cherryObjectOffset * 0.5f, _activeCherrysGo[2].transform.localPosition.y, _activeCherrysGo[2].transform.localPosition.z);
                _activeCherrysGo[3].transform.localPosition = new Vector3(-_cherryObjectOffset * 0.5f, _activeCherrysGo[3].transform.localPosition.y, _activeCherrysGo[3].transform.localPosition.z);
                _activeCherrysGo[4].transform.localPosition = new Vector3(-(_cherryObjectOffset * 0.5f) - _cherryObjectOffset, _activeCherrysGo[4].transform.localPosition.y, _activeCherrysGo[4].transform.localPosition.z);
                _activeCherrysGo[5].transform.localPosition = new Vector3(-(_cherryObjectOffset * 0.5f) - _cherryObjectOffset * 2.0f, _activeCherrysGo[5].transform.localPosition.y, _activeCherrysGo[5].transform.localPosition.z);
                break;
        }

    }

    /// <summary>
    /// Ignores clicks while inactive. Matching is by the clicked object's name, and only "Image
    /// Button_camp" has any effect.
    /// </summary>
    public void OnClick(GameObject uiObj)
    {
        if (!_isActive)
        {
            return;
        }

        switch (uiObj.name)
        {
            case "Image Button_camp":
                _deactivate = true;
                break;
        }
    }

}
