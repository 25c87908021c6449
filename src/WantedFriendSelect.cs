/*
 * Runs a popup in which the player picks a helper for a raid team, from either a friend list or a
 * recommended list. Init caches the tab buttons and a VerticalScroll. Active shows the popup and
 * opens the friend tab through ButtonManager, which toggles the On/Off button pairs and sends a
 * web request. The reply comes back through OnGameEvent as an XmlDocument. It is parsed into
 * Helper records, filtered against ids already chosen, sorted by HelperSort and turned into
 * WantedFriendListCell rows, whose clicks OnClickCellHandler forwards to the handler given in
 * Init.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class WantedFriendSelect
{
    /// <summary>
    /// Set in Init. OnClickCellHandler invokes it only when the event args are exactly
    /// WantedCellArgs; a null handler means row picks are dropped.
    /// </summary>
    public EventHandler onClickHandler = null;

    /// <summary>
    /// Gates both OnGameEvent and OnClick. Active sets it and Deactive clears it.
    /// </summary>
    private bool _isActive = false;
    private GameObject _go = null;
    /// <summary>
    /// The four tab buttons form two On/Off pairs. ButtonManager decides which button of each pair
    /// is visible.
    /// </summary>
    private GameObject _btn_Friend_On = null;
    private GameObject _btn_Friend_Off = null;
    private GameObject _btn_Mercenery_On = null;
    private GameObject _btn_Mercenery_Off = null;
    private GameObject _noFriends_Notice;
    private VerticalScroll _friendScroll = null;
    /// <summary>
    /// Holds the same list object that was passed to Active, not a copy. Null means no row is
    /// filtered out.
    /// </summary>
    private List<int> _selectedIdList = null;

    public void Init( GameObject go, EventHandler handler = null )
    {
        _go = go;
        _go.SetActive( false );
        // NGUITools.SetLayer applies the new layer to the popup and all of its children, one above
        // the object's current layer.
        NGUITools.SetLayer( _go, _go.layer + 1 );
        onClickHandler = handler;

        _btn_Friend_On = _go.transform.Find( "Tab_Bn/Bn_Friend_On" ).gameObject;
        _btn_Friend_Off = _go.transform.Find( "Tab_Bn/Bn_Friend_Off" ).gameObject;
        _btn_Mercenery_On = _go.transform.Find( "Tab_Bn/Bn_Mercenery_On" ).gameObject;
        _btn_Mercenery_Off = _go.transform.Find( "Tab_Bn/Bn_Mercenery_Off" ).gameObject;

        _friendScroll = new VerticalScroll();
        _friendScroll.Init( _go.transform.Find( "Tab_FriendsList/FriendsList/Scroll_View" ).gameObject );

        // The notice is looked up under the scroll's own object, so VerticalScroll.Init must run
        // before this line.
        _noFriends_Notice = _friendScroll.GetScrollGo().transform.Find( "scroll_view_item_parent/Label_Notice" ).gameObject;
    }

    public void Uninit()
    {
        onClickHandler = null;
        if( _selectedIdList != null )
        {
            // Clear empties the caller's list in place, because the field refers to the list
            // handed to Active.
            _selectedIdList.Clear();
        }
        _noFriends_Notice = null;
        _btn_Friend_On = null;
        _btn_Friend_Off = null;
        _btn_Mercenery_On = null;
        _btn_Mercenery_Off = null;

        // _friendScroll is not null-checked, so Uninit must only follow a completed Init.
        _friendScroll.Uninit();
        _friendScroll = null;

        _go = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    /// The popup is made active before ButtonManager runs. ButtonManager tests activeInHierarchy,
    /// which stays false while the popup object is inactive, so reversing these steps would send no
    /// request.
    /// </summary>
    public void Active( List<int> selectedIdList = null )
    {
        _isActive = true;
        _selectedIdList = selectedIdList;
        _go.SetActive( true );

        ButtonManager( _btn_Friend_Off );
    }

    public void Deactive()
    {
        _isActive = false;
        // Rows are removed here, so the next Active shows an empty list until the server replies.
        _friendScroll.ClearItem();
        CommonUi.TooltipClear();
        CommonUi._layerOffset = 0;
        _go.SetActive( false );
    }

    public bool OnGameEvent( Pj1.GameEvent gameEvent, object eventData )
    {
        if( !IsActive() )
        {
            return false;
        }

        switch( gameEvent )
        {
            case (Pj1.GameEvent.AnimationTimeSecPass):
                // Each animation tick refreshes the cooldown display of every row. The cast
                // assumes every scroll item is a WantedFriendListCell.
                for( var i = 0; i < _friendScroll.GetScrollDataCount(); i++ )
                {
                    WantedFriendListCell cell = _friendScroll.GetScrollData( i ) as WantedFriendListCell;
                    cell.UpdateCoolTime();
                }
                return true;
            case (Pj1.GameEvent.RaidFriendListOutput):
                // The reply payload is cast to XmlDocument. Any other payload type becomes null
                // and fails inside the parser.
                RecieveRaidFriendList( eventData as XmlDocument );
                return true;
            case (Pj1.GameEvent.RaidMerceneryListOutput):
                RecieveRaidMerceneryList( eventData as XmlDocument );
                return true;
        }

        // Unhandled events return false so the caller can treat them as not consumed.
        return false;
    }

    public void OnClick( GameObject uiObj )
    {
        if( !IsActive() )
        {
            return;
        }

        switch( uiObj.name )
        {
            case ("Bn_Friend_Off"):
            case ("Bn_Mercenery_Off"):
                ButtonManager( uiObj );
                break;
            case ("Bn_Cancel"):
            case ("Bn_FriendClose"):
                Deactive();
                break;
        }

        // Every click is also offered to each row. If Deactive ran just above, the rows are
        // already cleared and this loop does nothing.
        for( var i = 0; i < _friendScroll.GetScrollDataCount(); i++ )
        {
            WantedFriendListCell cell = _friendScroll.GetScrollData( i ) as WantedFriendListCell;
            cell.OnClick( uiObj );
        }
    }

    /// <summary>
    /// Example: clicking Bn_Mercenery_Off hides Friend_On, shows Friend_Off, shows Mercenery_On and
    /// hides Mercenery_Off, so the mercenary list is requested. An object matching neither Off
    /// button hides both On buttons and sends no request.
    /// </summary>
    public void ButtonManager( GameObject uiObj )
    {
        _btn_Friend_On.SetActive( uiObj == _btn_Friend_Off );
        _btn_Friend_Off.SetActive( uiObj != _btn_Friend_Off );
        _btn_Mercenery_On.SetActive( uiObj == _btn_Mercenery_Off );
        _btn_Mercenery_Off.SetActive( uiObj != _btn_Mercenery_Off );

        if( _btn_Friend_On.activeInHierarchy )
        {
            ActiveFriendList();
        }
        else if( _btn_Mercenery_On.activeInHierarchy )
        {
            ActiveMerceneryList();
        }
    }

    private void ActiveFriendList()
    {
        // Old rows are removed before the request so they don't mix with the rows from the new
        // reply.
        _friendScroll.ClearItem();
        RequestRaidFriendList();
    }

    private void ActiveMerceneryList()
    {
        _friendScroll.ClearItem();
        RequestRaidMerceneryList();
    }

    private void RequestRaidFriendList()
    {
        // The server's answer returns as RaidFriendListOutput and is handled in OnGameEvent.
        Pj1.RequestWww( "raid_friend_list", Protocol.RaidFriendList.MakeInput() );
    }

    private void RequestRaidMerceneryList()
    {
        Pj1.RequestWww( "raid_friend_recommend_list", Protocol.RaidMerceneryList.MakeInput() );
    }

    /// <summary>
    /// A missing attribute makes .Value throw NullReferenceException, and non-numeric text makes
    /// Convert throw FormatException. Either one stops the list from being built.
    /// </summary>
    public void RecieveRaidFriendList( XmlDocument outputDoc )
    {
        List<Helper> helperList = new List<Helper>();

        XmlNode responseNode = outputDoc.DocumentElement;
        XmlNodeList userNodeList = responseNode.SelectNodes( "raid_friend_list/friend" );

        foreach( XmlNode userNode in userNodeList )
        {
            // Helpers already placed in the team are skipped, so a player can't be picked twice.
            if( IsSelected( Convert.ToInt32( userNode.Attributes["nid"].Value ) ) )
            {
                continue;
            }

            Helper helper = new Helper();
            helper.Name = userNode.Attributes["sid"].Value;
            helper.ID = Convert.ToInt32( userNode.Attributes["nid"].Value );
            helper.Code = Convert.ToInt32( userNode.Attributes["person_code"].Value );
            helper.Level = Convert.ToInt32( userNode.Attributes["level"].Value );
            helper.UnitLevel = Convert.ToInt32( userNode.Attributes["team_level"].Value );
            helper.LastLogin = Convert.ToInt64( userNode.Attributes["last_login_date"].Value );
            helper.Cooltime = Convert.ToDouble( userNode.Attributes["cooltime"].Value );
            helper.ClothesIndex = Convert.ToInt32( userNode.Attributes["skin_code"].Value );
            helper.AdvPvPTier = Convert.ToInt32( userNode.Attributes["league"].Value );
            helper.IsFriend = true;
            helperList.Add( helper );
        }

        // Helpers are sorted before any cells are built, so the rows appear in HelperSort order.
        helperList.Sort( new HelperSort() );

        for( var i = 0; i < helperList.Count; i++ )
        {
            WantedFriendListCell cell = new WantedFriendListCell();
            // Every row starts from the same Friend_Sample template, and its clicks route back
            // through OnClickCellHandler.
            cell.Init( _go.transform.Find( "Tab_FriendsList/FriendsList/Scroll_View/scroll_view_item_parent/Friend_Sample" ).gameObject, new EventHandler( OnClickCellHandler ) );
            cell.Name = helperList[i].Name;
            cell.Id = helperList[i].ID;
            cell.Code = helperList[i].Code;
            cell.Level = helperList[i].Level;
            cell.UnitLevel = helperList[i].UnitLevel;
            cell.Date = helperList[i].Cooltime;
            cell.IsFriend = helperList[i].IsFriend;
            cell.ClothesIndex = helperList[i].ClothesIndex;
            cell.AdvPvPTier = helperList[i].AdvPvPTier;
            cell.ThumbCreate();
            cell.Active();
            _friendScroll.AddItem( cell );
        }

        // Repositioning depends on the raw node count, so it still runs when every friend was
        // filtered out.
        if( userNodeList.Count > 0 )
        {
            _friendScroll.Repositioning();
        }

        // The notice appears only when no row remains, which includes the case where every friend
        // was already selected.
        _noFriends_Notice.SetActive( _friendScroll.GetScrollDataCount() == 0 );
    }

    /// <summary>
    /// Parses the recommended list the same way as RecieveRaidFriendList, but reads no cooltime.
    /// IsFriend keeps its default of false.
    /// </summary>
    public void RecieveRaidMerceneryList( XmlDocument outputDoc )
    {
        List<Helper> helperList = new List<Helper>();

        XmlNode responseNode = outputDoc.DocumentElement;
        XmlNodeList userNodeList = responseNode.SelectNodes( "raid_friend_recommend_list/friend" );

        foreach( XmlNode userNode in userNodeList )
        {
            if( IsSelected( Convert.ToInt32( userNode.Attributes["nid"].Value ) ) )
            {
                continue;
            }

            Helper helper = new Helper();
            helper.Name = userNode.Attributes["sid"].Value;
            helper.ID = Convert.ToInt32( userNode.Attributes["nid"].Value );
            helper.Code = Convert.ToInt32( userNode.Attributes["person_code"].Value );
            helper.Level = Convert.ToInt32( userNode.Attributes["level"].Value );
            helper.UnitLevel = Convert.ToInt32( userNode.Attributes["team_level"].Value );
            helper.LastLogin = Convert.ToInt64( userNode.Attributes["last_login_date"].Value );
            helper.ClothesIndex = Convert.ToInt32( userNode.Attributes["skin_code"].Value );
            helper.AdvPvPTier = Convert.ToInt32( userNode.Attributes["league"].Value );
            helperList.Add( helper );
        }

        helperList.Sort( new HelperSort() );

        for( var i = 0; i < helperList.Count; i++ )
        {
            WantedFriendListCell cell = new WantedFriendListCell();
            cell.Init( _go.transform.Find( "Tab_FriendsList/FriendsList/Scroll_View/scroll_view_item_parent/Friend_Sample" ).gameObject, new EventHandler( OnClickCellHandler ) );
            cell.Name = helperList[i].Name;
            cell.Id = helperList[i].ID;
            cell.Code = helperList[i].Code;
            cell.Level = helperList[i].Level;
            cell.UnitLevel = helperList[i].UnitLevel;
            cell.ClothesIndex = helperList[i].ClothesIndex;
            cell.AdvPvPTier = helperList[i].AdvPvPTier;
            cell.ThumbCreate();
            _friendScroll.AddItem( cell );
        }

        if( userNodeList.Count > 0 )
        {
            _friendScroll.Repositioning();
        }

        // The notice stays hidden on this tab whatever the row count.
        _noFriends_Notice.SetActive( false );
    }

    /// <summary>
    /// A linear scan over the chosen ids. A null list reports nothing as selected.
    /// </summary>
    private bool IsSelected( int id )
    {
        bool selected = false;

        if( _selectedIdList != null )
        {
            for( int i = 0; i < _selectedIdList.Count; i++ )
            {
                if( _selectedIdList[i] == id ) { selected = true; break; }
            }
        }

        return selected;
    }

    private void OnClickCellHandler( object sender, EventArgs e )
    {
        // The type test is an exact match, so subclasses of WantedCellArgs are not forwarded.
        if( e.GetType() == typeof( WantedCellArgs ) )
        {
            if( onClickHandler != null )
            {
                onClickHandler( sender, ( WantedCellArgs )e );
            }
        }
    }

    /// <summary>
    /// A parsed row held only long enough to be sorted and copied into a cell.
    /// </summary>
    private class Helper
    {
        public string Name { get; set; }
        public int ID { get; set; }
        public int Code { get; set; }
        public int Level { get; set; }
        public int UnitLevel { get; set; }
        public double Cooltime { get; set; }
        public long LastLogin { get; set; }
        public bool IsFriend { get; set; }
        public int ClothesIndex { get; set; }
        public int AdvPvPTier { get; set; }
    }

    /// <summary>
    /// Orders by UnitLevel descending, then Level descending, then larger LastLogin first, then
    /// Name ascending. Example: A (UnitLevel 10, Level 30) and B (UnitLevel 10, Level 25) tie on
    /// UnitLevel. -(30.CompareTo(25)) gives -1, so A comes first.
    /// </summary>
    private class HelperSort : IComparer<Helper>
    {
        int IComparer<Helper>.Compare( Helper h1, Helper h2 )
        {
            int result = 0;

            result = -h1.UnitLevel.CompareTo( h2.UnitLevel );
            if( result == 0 )
            {
                result = -h1.Level.CompareTo( h2.Level );
                if( result == 0 )
                {
                    result = -h1.LastLogin.CompareTo( h2.LastLogin );
                    if( result == 0 )
                    {
                        result = h1.Name.CompareTo( h2.Name );
                    }
                }
            }

            return result;
        }
    }

}
