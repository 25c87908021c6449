/*
 * Each instance is one row of an incoming friend request list. It reads its entry from Friend's
 * FRIEND_REQ store by Index and shows the PvP tier, a hero thumbnail, level and name, and last
 * login. Init creates the row and registers OnClick with the game manager, which passes every
 * click to every registered cell. The cell acts only on buttons inside the row named after its
 * Index. Accepting or denying starts the row's Animator and removes the request locally.
 * LateUpdate samples the animation length, and Update adds up frame time and calls Uninit when it
 * is exceeded. Uninit unregisters, destroys the row and may notify _onDelteHandler.
 */
using System;
using UnityEngine;

public class FriendReqListScrollCell : VerticalScrollCell
{
    /// <summary>
    /// Called from Uninit only when the accumulated time is greater than the sampled animation
    /// length. With both at 0, 0 &gt; 0 is false and it is skipped.
    /// </summary>
    public FriendReqListScrollCell.OnDeleteHandler _onDelteHandler;
    private FriendReqListScrollCell.OnClickHandler _onClickHandler;
    private int _friendReqIndex = -1;
    private GameObject _verItemGo;
    private Animator _ani;
    private float _aniTime;
    private float _deltaTime;

    public int GetFriendReqIndex()
    {
        return this._friendReqIndex;
    }

    /// <summary>
    /// The null check lets Index be set before Init creates the row. Init applies the name
    /// afterwards.
    /// </summary>
    public override int Index
    {
        get
        {
            return base.Index;
        }
        set
        {
            base.Index = value;
            if (this._verItemGo != null)
            {
                this._verItemGo.name = this.Index.ToString();
            }
        }
    }

    public override object Data
    {
        get
        {
            return (Friend.FriendData)base.Data;
        }
        set
        {
            base.Data = value;
        }
    }

    public void Init(GameObject scrollView, GameObject addCellItem, Friend.FriendData friendData, FriendReqListScrollCell.OnClickHandler clickHandler)
    {
        this._onClickHandler = clickHandler;
        this.Data = friendData;
        // If the scroll view has no "scroll_view_item_parent" child, the row is added directly
        // under the scroll view.
        if (scrollView.transform.Find("scroll_view_item_parent") != null)
        {
            this._verItemGo = Util.AddUiObj(scrollView.transform.Find("scroll_view_item_parent").gameObject, addCellItem, true);
        }
        else
        {
            this._verItemGo = Util.AddUiObj(scrollView, addCellItem, true);
        }
        // Covers an Index set before Init, when the setter had no row to rename.
        if (this.Index != -1)
        {
            this._verItemGo.name = this.Index.ToString();
        }
        this.width = this._verItemGo.GetComponent<BoxCollider>().size.x;
        this.height = this._verItemGo.GetComponent<BoxCollider>().size.y;
        this.Gap = Vector3.one * 8f;
        this._ani = this._verItemGo.transform.Find("friends_ani").GetComponent<Animator>();
        this.ReflashData();
        this._verItemGo.SetActive(true);
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(this.OnClick));
    }

    /// <summary>
    /// Reads only the FRIEND_REQ store. This list has no time-gated buttons, so no button state is
    /// set here.
    /// </summary>
    private void ReflashData()
    {
        if (this.Index == -1)
        {
            return;
        }
        Friend.FriendData friendData = Friend.GetFriendData(this.Index, Friend.FRIEND_TYPE.FRIEND_REQ);
        UISprite pvpClassSprite = this._verItemGo.transform.Find("friends_ani/Sprite_PvpClass").GetComponent<UISprite>();
        string spriteName = string.Format("pvpClass_{0:D3}", friendData._adv_pvp_tier);
        pvpClassSprite.spriteName = spriteName;
        UITexture profileTexture = this._verItemGo.transform.Find("friends_ani/Sprite_Profile").GetComponent<UITexture>();
        string textureName = string.Format("thumb{0}", Util.GetThreeFiguresHeroPersonCodeStr(friendData._person_code.ToString(), true));
        Util.SetHeroThumb(profileTexture, textureName, friendData._clothes_index, UIDrawCall.Clipping.AlphaClip);
        Rect uvRect = profileTexture.uvRect;
        uvRect.y = 0.35f;
        uvRect.height = 0.65f;
        profileTexture.uvRect = uvRect;
        string nameText = string.Format("Lv{0}. {1}", friendData._level, friendData._sid);
        this._verItemGo.transform.Find("friends_ani/Label_Name").GetComponent<UILabel>().text = nameText;
        this._verItemGo.transform.Find("friends_ani/Label_ConnectTime").GetComponent<UILabel>().text = string.Format(TableData.GetStr("db_text_ui", "text_recent_login", "nameText"), Util.GetTimeString(friendData._last_login_date));
    }

    public override void Uninit()
    {
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        this._onClickHandler = null;
        // Marking the cell deleted here makes any click that arrives after teardown return early
        // in OnClick.
        this._isDelete = true;
        UnityEngine.Object.Destroy(this._verItemGo);
        this._verItemGo = null;
        if (this._onDelteHandler != null && this._deltaTime > this._aniTime)
        {
            this._onDelteHandler(this);
        }
        this._onDelteHandler = null;
    }

    public override void Update()
    {
        base.Update();
        // _aniTime turns positive only after LateUpdate samples an enabled Animator, as after
        // Accept, Deny or Ignore.
        if (this._ani != null && this._aniTime > 0f)
        {
            this._deltaTime += Time.deltaTime;
            if (this._deltaTime > this._aniTime)
            {
                this.Uninit();
            }
        }
    }

    public override void LateUpdate()
    {
        base.LateUpdate();
        if (this._ani != null && this._ani.enabled)
        {
            this._aniTime = this._ani.GetCurrentAnimatorStateInfo(0).length;
        }
    }

    public override GameObject GetGameObject()
    {
        return this._verItemGo;
    }

    public void OnClick(GameObject uiObj)
    {
        if (this.Index == -1)
        {
            return;
        }
        if (this._isDelete)
        {
            return;
        }
        if (uiObj == null)
        {
            return;
        }
        // The clicked button's grandparent must be this row, named after Index, so buttons must
        // sit at row/friends_ani/button.
        if (uiObj.transform.parent.parent.name != this.Index.ToString())
        {
            return;
        }
        Friend.FriendData friendData = Friend.GetFriendData(this.Index, Friend.FRIEND_TYPE.FRIEND_REQ);
        // The request may already be gone from the store, for example after a deletion shifted it;
        // then the click is dropped.
        if (friendData == null)
        {
            return;
        }
        string name = uiObj.name;
        switch (name)
        {
            case "Bn_Accept":
                // Accepting is refused at the cap. With count 50 and maximum 50, message box 24 is
                // shown and nothing is sent. This path does not change _curFriendCount.
                if (Friend._curFriendCount >= Friend._maxFriendCount)
                {
                    CommonUi._basicMsgBox.Activate(null, 24, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
                }
                else
                {
                    Pj1.RequestWww("friend_accept", Protocol.FriendAccept.MakeInput(friendData._nid), true);
                    this._isDelete = true;
                    // Any exception from enabling the Animator is swallowed, so the local removal
                    // below still runs.
                    try
                    {
                        if (this._ani != null)
                        {
                            this._ani.enabled = true;
                        }
                    }
                    catch
                    {
                    }
                    Friend.DeleteFriend(this.Index, Friend.FRIEND_TYPE.FRIEND_REQ);
                }
                break;
            case "Bn_Deny":
            case "Bn_Ignore":
                // Deny and Ignore send the same server request and take the same local removal
                // path.
                Pj1.RequestWww("friend_deny", Protocol.FriendDeny.MakeInput(friendData._nid), true);
                this._isDelete = true;
                try
                {
                    if (this._ani != null)
                    {
                        this._ani.enabled = true;
                    }
                }
                catch
                {
                }
                Friend.DeleteFriend(this.Index, Friend.FRIEND_TYPE.FRIEND_REQ);
                break;
            case "Bn_UnitInfo":
                // The row is null after Uninit, so the tooltip is not opened for a torn-down cell.
                if (!(this._verItemGo != null) || friendData == null)
                {
                    return;
                }
                CommonTooltip commonTooltip = new CommonTooltip();
                commonTooltip.Init(this._verItemGo.transform.parent.parent.parent.parent.parent.Find("Tooltips").gameObject, CommonUi._tooltipRightPos, true, false);
                commonTooltip.SetFrame(new CommonUnit(), friendData._nid, friendData._sid, friendData._level.ToString(), false, false, true);
                break;
        }
    }

    public delegate void OnClickHandler();

    public delegate void OnDeleteHandler(VerticalScrollCell cell);
}
