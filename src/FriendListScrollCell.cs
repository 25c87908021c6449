/*
 * Each instance is one row of a friend list. It reads its friend from Friend's FRIEND store by
 * Index and shows the PvP tier, a hero thumbnail, level and name, last login, and one of the Take,
 * Send or Time buttons. Init creates the row and registers OnClick with the game manager, which
 * passes every UI click to every registered cell. Each cell reacts only when the button belongs to
 * the row named after its Index. Deleting a friend enables the row's Animator. LateUpdate then
 * samples the current animation length, and Update adds up frame time and calls Uninit once that
 * length is passed. Uninit unregisters the click handler, destroys the row and may notify
 * _onDelteHandler.
 */
using System;
using UnityEngine;

public class FriendListScrollCell : VerticalScrollCell
{
    /// <summary>
    /// Uninit invokes this only when the accumulated time has passed the sampled animation length.
    /// An Uninit called before any delete animation, with both values at 0, skips it because 0 &gt;
    /// 0 is false.
    /// </summary>
    public FriendListScrollCell.OnDeleteHandler _onDelteHandler;
    private FriendListScrollCell.OnClickHandler _onClickHandler;
    private int _friendIndex = -1;
    private GameObject _verItemGo;
    private GameObject _btnGet;
    private GameObject _btnThrow;
    private GameObject _label_ThrowTime;
    private GameObject _btnTake;
    private GameObject _btnSend;
    private GameObject _btnTime;
    private Animator _ani;
    private float _aniTime;
    private float _deltaTime;

    public int GetFriendIndex()
    {
        return this._friendIndex;
    }

    /// <summary>
    /// The setter renames the row to the index text, which OnClick compares against. It
    /// dereferences _verItemGo, so Index may only be set once the row exists.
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
            this._verItemGo.name = this.Index.ToString();
        }
    }

    public override object Data
    {
        get
        {
            // The cast throws InvalidCastException if Data holds anything other than a
            // Friend.FriendData.
            return (Friend.FriendData)base.Data;
        }
        set
        {
            base.Data = value;
        }
    }

    public void Init(GameObject scrollView, GameObject addCellItem, Friend.FriendData friendData, FriendListScrollCell.OnClickHandler clickHandler)
    {
        this._onClickHandler = clickHandler;
        this.Data = friendData;
        this._verItemGo = Util.AddUiObj(scrollView.transform.Find("scroll_view_item_parent").gameObject, addCellItem, true);
        this._btnTake = this._verItemGo.transform.Find("friends_ani/Bn_Take").gameObject;
        this._btnSend = this._verItemGo.transform.Find("friends_ani/Bn_Send").gameObject;
        this._btnTime = this._verItemGo.transform.Find("friends_ani/Bn_Time").gameObject;
        this.width = this._verItemGo.GetComponent<BoxCollider>().size.x;
        this.height = this._verItemGo.GetComponent<BoxCollider>().size.y;
        this.Gap = Vector3.one * 8f;
        // Index is the friend's position in the FRIEND store. A value of -1 makes both ReflashData
        // and OnClick do nothing.
        this.Index = Friend.GetFriendIndex(friendData, Friend.FRIEND_TYPE.FRIEND);
        this._ani = this._verItemGo.transform.Find("friends_ani").GetComponent<Animator>();
        this.ReflashData();
        this._verItemGo.SetActive(true);
        // This registration is removed again in Uninit.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(this.OnClick));
    }

    public override void ReflashData()
    {
        if (this.Index == -1)
        {
            return;
        }
        Friend.FriendData friendData = Friend.GetFriendData(this.Index, Friend.FRIEND_TYPE.FRIEND);
        UISprite pvpClassSprite = this._verItemGo.transform.Find("friends_ani/Sprite_PvpClass").GetComponent<UISprite>();
        // D3 pads the tier to three digits, so tier 7 gives "pvpClass_007".
        string spriteName = string.Format("pvpClass_{0:D3}", friendData._adv_pvp_tier);
        pvpClassSprite.spriteName = spriteName;
        UITexture profileTexture = this._verItemGo.transform.Find("friends_ani/Sprite_Profile").GetComponent<UITexture>();
        string textureName = string.Format("thumb{0}", Util.GetThreeFiguresHeroPersonCodeStr(friendData._person_code.ToString(), true));
        Util.SetHeroThumb(profileTexture, textureName, friendData._clothes_index, UIDrawCall.Clipping.AlphaClip);
        Rect uvRect = profileTexture.uvRect;
        // The thumbnail is cropped to the V range 0.35..1.0, i.e. the top 65% of the image.
        uvRect.y = 0.35f;
        uvRect.height = 0.65f;
        profileTexture.uvRect = uvRect;
        string nameText = string.Format("Lv{0}. {1}", friendData._level, friendData._sid);
        this._verItemGo.transform.Find("friends_ani/Label_Name").GetComponent<UILabel>().text = nameText;
        this._verItemGo.transform.Find("friends_ani/Label_ConnectTime").GetComponent<UILabel>().text = string.Format(TableData.GetStr("db_text_ui", "text_recent_login", "nameText"), Util.GetTimeString(friendData._last_login_date));
        // Sending reopens 86400 seconds, one day, after the last send. A last send at 1000 gives
        // 87400.
        int sendOpenTime = Convert.ToInt32(friendData._last_point_send) + 86400;
        TimeSpan remainingTimeSpan = Util.GetRemainingTimeSpan(sendOpenTime);
        // A received point takes priority. Take is shown whatever the send timer says, and the
        // timer is only checked when nothing is waiting to be taken.
        if (friendData._has_received_point)
        {
            this._btnTake.SetActive(true);
            this._btnSend.SetActive(false);
            this._btnTime.SetActive(false);
            return;
        }
        // A positive remaining time means the one-day wait is still running, so the Time button
        // shows the countdown instead of Send.
        if (remainingTimeSpan.TotalSeconds > 0.0)
        {
            this._btnTake.SetActive(false);
            this._btnSend.SetActive(false);
            this._btnTime.SetActive(true);
            string remainingTimeText = Util.GetRemainingTime(sendOpenTime.ToString());
            this._btnTime.transform.Find("Label").GetComponent<UILabel>().text = remainingTimeText;
            return;
        }
        this._btnTake.SetActive(false);
        this._btnSend.SetActive(true);
        this._btnTime.SetActive(false);
    }

    public override void Uninit()
    {
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        this._onClickHandler = null;
        UnityEngine.Object.Destroy(this._verItemGo);
        this._verItemGo = null;
        // The delete callback only fires after the delete animation has run its full sampled
        // length.
        if (this._onDelteHandler != null && this._deltaTime > this._aniTime)
        {
            this._onDelteHandler(this);
        }
        this._onDelteHandler = null;
    }

    public override void Update()
    {
        base.Update();
        // _aniTime becomes positive only once LateUpdate has sampled an enabled Animator, as
        // happens after Bn_Delete.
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
            // Reads the length of the current state on layer 0 each frame the Animator is enabled.
            this._aniTime = this._ani.GetCurrentAnimatorStateInfo(0).length;
        }
    }

    public override GameObject GetGameObject()
    {
        return this._verItemGo;
    }

    public void OnClick(GameObject uiObj)
    {
        // Once a delete has started, further clicks on this row are ignored.
        if (this._isDelete)
        {
            return;
        }
        if (this.Index == -1)
        {
            return;
        }
        // Every registered cell receives every click. Only the cell whose row name equals the name
        // of the button's grandparent reacts, so buttons must sit two levels below the row
        // (row/friends_ani/button).
        if (uiObj.transform.parent.parent.name != this.Index.ToString())
        {
            return;
        }
        string name = uiObj.name;
        switch (name)
        {
            case "Bn_Delete":
                // The server request, local removal and count decrement happen at once. The row
                // itself disappears later, when Update sees the enabled animation finish.
                Pj1.RequestWww("friend_break", Protocol.FriendBreak.MakeInput(Friend.GetFriendData(this.Index, Friend.FRIEND_TYPE.FRIEND)._nid), true);
                this._isDelete = true;
                this._ani.enabled = true;
                Friend.DeleteFriend(this.Index, Friend.FRIEND_TYPE.FRIEND);
                Friend._curFriendCount--;
                break;
            case "Bn_Send":
            case "Bn_Give":
                Pj1.RequestWww("friend_point_give", Protocol.FriendPointGive.MakeInput(Friend.GetFriendData(this.Index, Friend.FRIEND_TYPE.FRIEND)._nid), true);
                break;
            case "Bn_Take":
                // After the request, the received flag is cleared and the row refreshed, so Take
                // gives way to Send or Time. The owner's handler is then notified.
                Pj1.RequestWww("friend_point_take", Protocol.FriendPointTake.MakeInput(Friend.GetFriendData(this.Index, Friend.FRIEND_TYPE.FRIEND)._nid), true);
                Friend.GetFriendData(this.Index, Friend.FRIEND_TYPE.FRIEND)._has_received_point = false;
                this.ReflashData();
                this._onClickHandler();
                break;
            case "Bn_UnitInfo":
                {
                    Friend.FriendData friendData = Friend.GetFriendData(this.Index, Friend.FRIEND_TYPE.FRIEND);
                    CommonTooltip commonTooltip = new CommonTooltip();
                    // The tooltip is placed under a "Tooltips" object found five levels above the
                    // row.
                    commonTooltip.Init(this._verItemGo.transform.parent.parent.parent.parent.parent.Find("Tooltips").gameObject, CommonUi._tooltipRightPos, true, false);
                    commonTooltip.SetFrame(new CommonUnit(), friendData._nid, friendData._sid, friendData._level.ToString(), false, false, true);
                    break;
                }
        }
    }

    public delegate void OnClickHandler();

    public delegate void OnDeleteHandler(VerticalScrollCell cell);
}
