/*
 * Provides one row of a scrolling friend list. Init clones the given template beside it, sizes the
 * cell from the clone's BoxCollider and shows it. Property setters redraw the labels and the tier
 * sprite as values arrive. UpdateCoolTime swaps the join button for a countdown while time remains
 * on Date. A join click packs the cell's values into WantedCellArgs and raises onClcikHandler, and
 * an info click opens a unit tooltip.
 */
using UnityEngine;
using System;

/// <summary>
/// Filled from the cell's properties of the same meaning when its join button is clicked.
/// </summary>
public class WantedCellArgs : System.EventArgs {
    public bool isFriend { get; set; }
    public int id { get; set; }
    public int level { get; set; }
    public int unitLv { get; set; }
    public int code { get; set; }
    public string name { get; set; }
    public int clothesIndex { get; set; }
    public int advPvPTier { get; set; }
}

public class WantedFriendListCell : VerticalScrollCell {
    public System.EventHandler onClcikHandler;
    private GameObject _go;

    private string _userName = string.Empty;
    private bool _isFriend = false;
    private int _id = 0;
    private int _unitLevel = 0;
    private int _userLevel = 0;
    private int _thumbCode = 0;
    private int _clothes_index = 0;
    private int _advPvPTier = 0;
    private double _date;

    //---------------------------------------------
    public void Init(GameObject go, EventHandler handler = null) {
        // The clone is added under the template's parent, so the template must have one; width and
        // height come from the clone's collider.
        _go = Util.AddUiObj(go.transform.parent.gameObject, go);
        onClcikHandler = handler;
        width = _go.GetComponent<BoxCollider>().size.x;
        height = _go.GetComponent<BoxCollider>().size.y;

        // Active calls UpdateCoolTime, which reads Date; at this point Date still holds its
        // default, because Init sets no values.
        Active();
    }
    public override void Uninit() {
        onClcikHandler = null;
        _userName = null;
        GameObject.Destroy(_go);
        _go = null;
    }

    //-----------------------------------------------
    public override void Active() {
        base.Active();
        _go.SetActive(true);
        UpdateCoolTime();
    }
    public override void Deactive() {
        base.Deactive();
        _go.SetActive(false);
    }
    //-------------------
    public override GameObject GetGameObject() {
        return _go;
    }

    //[friendList]
    public void OnClick(GameObject uiObj) {
        // Every cell can receive the same click. Matching the name and then comparing against this
        // cell's own child keeps another row's Bn_Join or Bn_Unit_Info from acting here.
        if(IsActive() == false) return;

        switch(uiObj.name) {
            case "Bn_Join": {
                    if(uiObj != _go.transform.Find("Bn_Join").gameObject) {
                        return;
                    }

                    // With no handler set, a join click does nothing.
                    if(null != onClcikHandler) {
                        WantedCellArgs args = new WantedCellArgs();
                        args.id = Id;
                        args.level = Level;
                        args.unitLv = UnitLevel;
                        args.name = Name;
                        args.code = Code;
                        args.clothesIndex = ClothesIndex;
                        args.advPvPTier = AdvPvPTier;
                        args.isFriend = IsFriend;
                        onClcikHandler.Invoke(this, args);
                    }
                    break;
                }
            case "Bn_Unit_Info": {
                    if(uiObj != _go.transform.Find("Bn_Unit_Info").gameObject) {
                        return;
                    }

                    // Existing tooltips are cleared and the layer offset set to 1 before the unit
                    // tooltip is built on the shared tooltip object.
                    CommonUi.TooltipClear();
                    CommonUi._layerOffset = 1;

                    CommonTooltip tooltip = new CommonTooltip();
                    tooltip.Init(Wanted._wanted._tooltipGo, CommonUi._tooltipCenterPos, true, false);
                    tooltip.SetFrame(new CommonUnit(), Id.ToString(), Name, Level.ToString(), false, false, true);
                    break;
                }
        }
    }

    public bool IsFriend {
        get { return _isFriend; }
        set { _isFriend = value; }
    }

    public int Id {
        get { return _id; }
        set { _id = value; }
    }

    /// <summary>
    /// UnitLevel, Level, Name and AdvPvPTier redraw the cell when set, so they need _go and must
    /// come after Init; Id, Code, ClothesIndex and IsFriend only store values.
    /// </summary>
    public int UnitLevel {
        get { return _unitLevel; }
        set {
            _unitLevel = value;
            _go.transform.Find("Label_Unit_Lv").GetComponent<UILabel>().text = string.Format("{0} : Lv{1}", TextMacro.TextUI.Text_부대레벨, _unitLevel);
        }
    }

    public int Level {
        get { return _userLevel; }
        set {
            _userLevel = value;
            ViewLevelName();
        }
    }

    public int Code {
        get { return _thumbCode; }
        set {
            _thumbCode = value;
        }
    }

    public int ClothesIndex {
        get { return _clothes_index; }
        set {
            _clothes_index = value;
        }
    }
    public int AdvPvPTier {
        get { return _advPvPTier; }
        set {
            _advPvPTier = value;
            DrawAdvPvPTier();
        }
    }

    /// <summary>
    /// Needs Code and ClothesIndex set first. The uv rect shows the upper part of the texture: y
    /// 0.35 with height 0.65 spans 0.35 to 1.0.
    /// </summary>
    public void ThumbCreate() {
        UITexture sprite = _go.transform.Find("Sprite_Profile").GetComponent<UITexture>();
        Util.SetHeroThumb(sprite, (uint)_thumbCode, _clothes_index, true, UIDrawCall.Clipping.AlphaClip);
        Rect rect = sprite.uvRect;
        rect.y = 0.35f;
        rect.height = 0.65f;
        sprite.uvRect = rect;
    }

    public string Name {
        get { return _userName; }
        set {
            _userName = value;
            ViewLevelName();
        }
    }

    public double Date {
        get {
            return _date;
        }
        set {
            _date = value;
        }
    }



    /// <summary>
    /// Date is passed as text. A null result means no countdown, so Bn_Join shows and Bn_Time
    /// hides; any string is written to Bn_Time's label, and then the join button hides.
    /// </summary>
    public void UpdateCoolTime() {
        string time = Util.GetRemainingTime(Date.ToString());
        bool isCountDown = !(time == null);
        if(isCountDown == true) {
            _go.transform.Find("Bn_Time/Label").GetComponent<UILabel>().text = time;
        }
        _go.transform.Find("Bn_Join").gameObject.SetActive(!isCountDown);
        _go.transform.Find("Bn_Time").gameObject.SetActive(isCountDown);
    }

    void ViewLevelName() {
        // Level and Name both redraw this label; Level 12 with Name X gives "Lv12 X".
        _go.transform.Find("Label_Name").GetComponent<UILabel>().text = string.Format("Lv{0} {1}", Level, Name);
    }
    void DrawAdvPvPTier() {
        // The tier is zero-padded to three digits, so tier 7 selects pvpClass_007.
        _go.transform.Find("Sprite_PvpClass").GetComponent<UISprite>().spriteName = string.Format("pvpClass_{0:D3}", AdvPvPTier);
    }
}
