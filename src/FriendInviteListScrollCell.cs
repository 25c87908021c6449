/*
 * Builds the rows of a vertical scroll list. Each row shows either a Facebook login button or a
 * friend entry with a platform badge, a name, an invite button and a profile picture. Init places
 * one row prefab under the scroll view and takes its size from the prefab's BoxCollider. The
 * static Set fills any row object from a FriendsInvite.CellData. The private overload switches
 * child objects by cell type and sends a message to the game manager asking for the profile image,
 * which SetProfileImage installs later. Uninit detaches the picture and destroys the row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class FriendInviteListScrollCell : VerticalScrollCell
{
    public GameObject _verItemGo;

    /// <summary>
    /// The numeric values pick the branch in Set; any value other than these two takes the HIVE
    /// branch.
    /// </summary>
    public enum Type
    {
        FacebookLogin = 0,
        FacebookFriend = 1
    }


    public FriendInviteListScrollCell()
    {
    }

    public void Init(GameObject scrollView, GameObject addCellItem)
    {
        // Init needs a child named "scroll_view_item_parent". Without it, Find returns null and
        // the next line throws.
        Util.Assert(scrollView.transform.Find("scroll_view_item_parent") != null, string.Empty);
        this._verItemGo = Util.AddUiObj(scrollView.transform.Find("scroll_view_item_parent").gameObject, addCellItem, true);

        // The row size comes from the prefab's BoxCollider, so the prefab must have one or
        // GetComponent returns null and this throws.
        this.width = this._verItemGo.GetComponent<BoxCollider>().size.x;
        this.height = this._verItemGo.GetComponent<BoxCollider>().size.y;

        this.Gap = Vector3.one * 8f;

        this._verItemGo.SetActive(true);
    }

    public override void Uninit()
    {
        // The profile texture is set to null before the row is destroyed, so the UITexture no
        // longer holds the image.
        UITexture profileTexture = this._verItemGo.transform.Find("FriendInfo/friends_ani/Sprite_Profile").GetComponent<UITexture>();

        if (profileTexture.mainTexture != null)
        {
            profileTexture.mainTexture = null;
        }
        UnityEngine.Object.Destroy(this._verItemGo);
        this._verItemGo = null;
    }

    /// <summary>
    /// Static, so it can fill any row GameObject. It records that row in cellData._go before
    /// filling it.
    /// </summary>
    public static void Set(GameObject itemGo, int cellDataIdx, FriendsInvite.CellData cellData)
    {
        cellData._go = itemGo;

        Set(itemGo, cellDataIdx, cellData._cellType, cellData._goName, cellData._infoDict);

        // The invite button is shown only when the dictionary exists, has "invite_available" and
        // that value is true. A missing dictionary or key hides it. A non-bool value makes the
        // cast throw.
        if (cellData._infoDict != null && cellData._infoDict.ContainsKey("invite_available") && (bool)cellData._infoDict["invite_available"])
        {
            itemGo.transform.Find("FriendInfo/friends_ani/Bn_invite").gameObject.SetActive(true);
        }
        else
        {
            itemGo.transform.Find("FriendInfo/friends_ani/Bn_invite").gameObject.SetActive(false);
        }
    }

    private static void Set(GameObject itemGo, int cellDataIdx, Type cellType, string cellName, Dictionary<string, object> infoDict)
    {
        itemGo.name = cellName;
        Transform itemTr = itemGo.transform;
        // Login rows show only the login button and return early, so no name is set and no image
        // is requested.
        if (cellType == Type.FacebookLogin)
        {
            itemTr.Find("Bn_FACEBOOK_Login").gameObject.SetActive(true);
            itemTr.Find("FriendInfo").gameObject.SetActive(false);
            return;
        }
        itemTr.Find("Bn_FACEBOOK_Login").gameObject.SetActive(false);
        itemTr.Find("FriendInfo").gameObject.SetActive(true);
        // All three profile sprites are hidden first. Exactly one placeholder badge is then shown
        // until SetProfileImage replaces it with the real picture.
        itemTr.Find("FriendInfo/friends_ani/Sprite_Profile_facebook").gameObject.SetActive(false);
        itemTr.Find("FriendInfo/friends_ani/Sprite_Profile_hive").gameObject.SetActive(false);
        itemTr.Find("FriendInfo/friends_ani/Sprite_Profile").gameObject.SetActive(false);
        if (cellType == Type.FacebookFriend)
        {
            itemTr.Find("FriendInfo/friends_ani/Sprite_Profile_facebook").gameObject.SetActive(true);
            itemTr.Find("FriendInfo/friends_ani/Label_flatform").GetComponent<UILabel>().text = "Facebook";
        }
        else
        {
            itemTr.Find("FriendInfo/friends_ani/Sprite_Profile_hive").gameObject.SetActive(true);
            itemTr.Find("FriendInfo/friends_ani/Label_flatform").GetComponent<UILabel>().text = "HIVE";
        }
        if (infoDict != null)
        {
            // The dictionary indexer throws if "nickName" is absent. The "as string" gives null
            // when the value is not a string.
            itemTr.Find("FriendInfo/friends_ani/Label_Name").GetComponent<UILabel>().text = infoDict["nickName"] as string;
        }
        // The request is sent for every non-login row, even with a null dictionary. The row index
        // travels as the message argument.
        Pj1._gameMgr.gameObject.SendMessage("RequestSnsFriendProfileImage", cellDataIdx);
    }

    /// <summary>
    /// Hides both platform badges and shows the real picture in Sprite_Profile. The UV rect is
    /// reset to the full 0..1 square so the whole image is visible.
    /// </summary>
    public static void SetProfileImage(Transform cellTr, Texture2D profileImage)
    {
        cellTr.Find("FriendInfo/friends_ani/Sprite_Profile_facebook").gameObject.SetActive(false);
        cellTr.Find("FriendInfo/friends_ani/Sprite_Profile_hive").gameObject.SetActive(false);
        cellTr.Find("FriendInfo/friends_ani/Sprite_Profile").gameObject.SetActive(true);
        UITexture profileTexture = cellTr.Find("FriendInfo/friends_ani/Sprite_Profile").GetComponent<UITexture>();
        if (profileTexture.mainTexture != null)
        {
            profileTexture.mainTexture = null;
        }
        profileTexture.mainTexture = profileImage;
        // Rect is a struct, so it is copied, edited and assigned back; editing
        // profileTexture.uvRect directly would not stick.
        Rect uvRect = profileTexture.uvRect;
        uvRect.x = 0f;
        uvRect.y = 0f;
        uvRect.width = 1f;
        uvRect.height = 1f;
        profileTexture.uvRect = uvRect;
    }

    public override void Update()
    {
        base.Update();
    }

    public override void LateUpdate()
    {
        base.LateUpdate();
    }

    public override GameObject GetGameObject()
    {
        return this._verItemGo;
    }
}
