/*
 * Manages reusable UI item-slot widgets. Each CommonItem owns a cloned item GameObject holding
 * sprites, a texture and labels, and places it under a slot object whose name starts with
 * "ItemSlot_". Instances come from a static pool (_commonItemBufferList) whose idle objects sit
 * hidden under a shared "ItemBuffer" parent. PreInit builds an object, LinkInit moves it into a
 * slot, and SetItem fills it; Uninit then either returns it to the pool or destroys it, depending
 * on _singleCreate. Clicks arrive through a handler registered with Pj1._gameMgr and drive
 * selection state and the callbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using static ItemData;

/// <summary>
/// One slot widget. The sprite, texture and label fields are found in PreInit or FullInit, so one
/// of those must run before SetItem, DepthReadjustments or any other method that changes the
/// visuals.
/// </summary>
public class CommonItem
{
    public delegate void OnClickEventHandler();
    public delegate void OnClickEventHandler_StrReference(string selPartStr = null);
    /// <summary>
    /// Receives the ArrayList passed to the creation call and is invoked only after every slot
    /// under the parent has been linked.
    /// </summary>
    public delegate void OnCreateItemFuntor(ArrayList arrayList);
    public delegate void OnSelectEventHandler(CommonItem selectItem);

    public CommonItem.OnClickEventHandler _onClickEventHandler;
    public CommonItem.OnClickEventHandler_StrReference _onClickEventHandler_StrReference;
    public CommonItem.OnSelectEventHandler _onSelectEventHandler;
	/// <summary>
	/// Pool position, copied from _commonItemInstanceId when the pool creates the item; items built
	/// with new outside the pool keep -1.
	/// </summary>
	public int _createIndex = -1;
	/// <summary>
	/// When true, the item is not owned by the pool, and Uninit destroys its object instead of
	/// parking it in the buffer.
	/// </summary>
	public bool _singleCreate = false;

    /// <summary>
    /// The cloned prefab. While idle it is a hidden child of _commonItemBufferParent; while in use
    /// it is a child of its slot.
    /// </summary>
    private GameObject _itemGo;
	/// <summary>
	/// _childItemGo and _childEmptyGo are always set to opposite active states by SetItem, so
	/// exactly one of the filled or empty looks shows.
	/// </summary>
	private GameObject _childItemGo;
	private GameObject _childEmptyGo;
	private ItemData.Item _itemData;
    /// <summary>
    /// Only the uint overload of SetItem sets this to a nonzero value; IsEmpty needs both this to
    /// be zero and _itemData to be null.
    /// </summary>
    private uint _itemCode = 0;
    private int _level = 0;
	private bool _isActive = false;
    /// <summary>
    /// Key returned by Pj1._fxMgr.PlayFx; -1 means no effect is being tracked.
    /// </summary>
    private int activeFx_key = -1;
	private bool _isSelected = false;
    /// <summary>
    /// Gate checked by OnClick; DonSelete and CanSelect keep it in step with the root BoxCollider.
    /// </summary>
    private bool _canSelecte = true;
	/// <summary>
	/// When false, OnClick changes no selection state and raises no callbacks.
	/// </summary>
	public bool _senseSelection = true;
	public bool _isNewPopup = false;		// 특별한 아이템 팝업창. ItemCompoundPopup에서 사용함.

	private UISprite sprt_Slot;
    private UISprite sprt_Item;
    private UISprite sprt_Grade;
    private UISprite sprt_Frame;
    private UISprite sprt_upBg;
    private UISprite sprt_Select;
    private UISprite sprt_level;
	private UISprite sprt_lock;
	private UISprite sprt_Up;
	private UISprite sprt_Down;
	private UISprite sprt_Empty;
	private UISprite sprt_frameLight;
	
	private UITexture txur_Item;
	
	private UILabel lbl_Level;
	private UILabel lbl_ReqLevel;

	/// <summary>
	/// Counter that supplies the next _createIndex and the "Item_N" name. CreateCommonItemBuffer
	/// resets it, and each pool growth in GetEmptyCommonItemData advances it.
	/// </summary>
	private static int _commonItemInstanceId = 0;
	public static GameObject _commonItemBufferParent = null;
	/// <summary>
	/// Pool entries; _use marks an entry that has been handed out and not yet returned by
	/// MoveEmptyObject or ClearCommonItemIndex.
	/// </summary>
	public static List<CommonItemListData> _commonItemBufferList = new List<CommonItemListData>();
	
	public class CommonItemListData
	{
		public bool _use = false;
		public CommonItem _commonItem = null;
	}

	/// <summary>
	/// Threshold for large slot parents: above this child count the waiting popup shows, and the
	/// coroutine yields once every 50 children.
	/// </summary>
	private static int kMaxCreateCount = 50;

	/// <summary>
	/// Rebuilds the pool with count hidden items. PreInit runs before the counter increments, so
	/// for count 3 the objects are named Item_0, Item_1 and Item_2 and their _createIndex values
	/// match.
	/// </summary>
	public static void CreateCommonItemBuffer(int count)
	{
		_commonItemInstanceId = 0;

		// Tearing down first matters. The old parent is destroyed here, so creating the new parent
		// before this call would get it destroyed as well.
		DestoryCommonItemBuffer();
		
		_commonItemBufferParent = new GameObject("ItemBuffer");

		for (int i = 0; i < count; ++i)
        {
			CommonItemListData data = new CommonItemListData();
			data._commonItem = new CommonItem();
			data._commonItem.PreInit();
			data._commonItem._createIndex = _commonItemInstanceId;
			
			_commonItemBufferList.Add(data);
			
			++_commonItemInstanceId;
        }
    }

	/// <summary>
	/// Calls LinkUninit on each entry, which unregisters its click handler and destroys its object.
	/// It then empties the list and destroys the buffer parent. Unity destroys objects at the end
	/// of the frame, so they still exist until then.
	/// </summary>
	public static void DestoryCommonItemBuffer()
    {
		for(int i = 0; i < _commonItemBufferList.Count; ++i)
		{
			if(null != _commonItemBufferList[i]._commonItem)
			{
				_commonItemBufferList[i]._commonItem.LinkUninit();
				_commonItemBufferList[i]._commonItem = null;
			}
		}
		
		_commonItemBufferList.Clear();
		
		// destroy
		if(null != _commonItemBufferParent)
		{
  			UnityEngine.Object.Destroy(_commonItemBufferParent);
		}
    }
			
	/// <summary>
	/// First-fit lookup. The first entry not in use is marked used and returned; if none is free,
	/// the pool grows by one new entry that is already marked used. For example, with three entries
	/// all in use, a fourth item gets _createIndex 3.
	/// </summary>
	public static CommonItem GetEmptyCommonItemData()
	{
		if(null == _commonItemBufferParent)
		{
			_commonItemBufferParent = new GameObject("ItemBuffer");
		}
		
		for(int i = 0; i < _commonItemBufferList.Count; ++i)
		{
			if(false == _commonItemBufferList[i]._use)
			{
				// Unity's overloaded null check also treats an object destroyed along with its
				// former slot as null, so PreInit rebuilds a fresh object for the entry.
				if(null == _commonItemBufferList[i]._commonItem._itemGo)
				{
					_commonItemBufferList[i]._commonItem.PreInit();
				}
				
				_commonItemBufferList[i]._use = true;

				return _commonItemBufferList[i]._commonItem;
			}
		}
		
		CommonItemListData data = new CommonItemListData();
		data._commonItem = new CommonItem();
		data._commonItem.PreInit();
		data._commonItem._createIndex = _commonItemInstanceId;
		data._use = true;
		
		_commonItemBufferList.Add(data);
		
		++_commonItemInstanceId;
		
		return data._commonItem;
	}
	
	/// <summary>
	/// Returns the pool entry whose object is obj: the object moves back under the buffer, is
	/// hidden, and is marked free. Callbacks and data are kept. Objects not found in the pool, such
	/// as single-created items, are left untouched, and only the first match is handled.
	/// </summary>
	public static void MoveEmptyObject(GameObject obj)
	{
		if(null == obj) return;
		for(int i = 0; i < _commonItemBufferList.Count; ++i)
		{
			if(_commonItemBufferList[i]._commonItem._itemGo == obj)
			{
				if(null != _commonItemBufferParent)
				{
					_commonItemBufferList[i]._commonItem._itemGo.transform.parent = _commonItemBufferParent.transform;
				}
				
				_commonItemBufferList[i]._commonItem._itemGo.SetActive(false);
				
				_commonItemBufferList[i]._use = false;
				
				break;
			}
		}
	}

	/// <summary>
	/// Marks every entry free and resets its flags and callbacks. Objects are neither moved nor
	/// hidden, so they stay under their current slots until they are linked again.
	/// </summary>
	public static void ClearCommonItemIndex()
	{
		for(int i = 0; i < _commonItemBufferList.Count; ++i)
		{
			_commonItemBufferList[i]._use = false;
			_commonItemBufferList[i]._commonItem.ClearData();
		}
	}

	/// <summary>
	/// Resets callbacks and state flags only. _itemData, the GameObject, the cached components and
	/// the visuals are left as they are.
	/// </summary>
	public void ClearData()
	{
		_onClickEventHandler = null;
		_onClickEventHandler_StrReference = null;
		_onSelectEventHandler = null;
		_itemCode = 0;
		_level = 0;
		_isActive = false;
		_isSelected = false;
		_canSelecte = true;
		_senseSelection = true;
		_isNewPopup = false;		
	}
	
	/// <summary>
	/// Clones CommonUi._item under the buffer parent and caches its children by path. A missing
	/// path in the prefab makes FindChild return null, and the GetComponent call after it then
	/// throws. The object is reset to the empty look, hidden, and registered for clicks.
	/// </summary>
	public void PreInit()
	{
		if(null == _commonItemBufferParent)
		{
			_commonItemBufferParent = new GameObject("ItemBuffer");
		}
		
		_itemGo = Util.AddUiObj(_commonItemBufferParent, CommonUi._item);
		_itemGo.name = string.Format("Item_{0}", _commonItemInstanceId);
		// Tag and layer are copied from the current parent so the clone matches the container it
		// sits in.
		_itemGo.tag = _commonItemBufferParent.tag;
		_itemGo.transform.parent = _commonItemBufferParent.transform;
		_itemGo.transform.position = _commonItemBufferParent.transform.position;
		
		UiUtil.SetUiLayer(_itemGo.transform, _itemGo.transform.parent.gameObject.layer);
		
		this._childItemGo = _itemGo.transform.FindChild("Item").gameObject;
		this._childEmptyGo = _itemGo.transform.FindChild("Empty").gameObject;

        sprt_Item = _itemGo.transform.FindChild("Item/Sprite_Item").GetComponent<UISprite>();
        sprt_Grade = _itemGo.transform.FindChild("Item/Sprite_Grade").GetComponent<UISprite>();
        sprt_Frame = _itemGo.transform.FindChild("Item/Sprite_Slot").GetComponent<UISprite>();
        sprt_upBg = _itemGo.transform.FindChild("Item/Sprite_Upgrade_Bg").GetComponent<UISprite>();
        sprt_Select = _itemGo.transform.FindChild("Item/Sprite_Select").GetComponent<UISprite>();
        sprt_level = _itemGo.transform.FindChild("Item/Sprite_Level").GetComponent<UISprite>();
        sprt_lock = _itemGo.transform.FindChild("Item/Sprite_Lock").GetComponent<UISprite>();
		sprt_Up = _itemGo.transform.FindChild("Item/Sprite_Up").GetComponent<UISprite>();
		sprt_Down = _itemGo.transform.FindChild("Item/Sprite_Down").GetComponent<UISprite>();
		
		sprt_Empty = _itemGo.transform.FindChild("Empty/Sprite_Empty").GetComponent<UISprite>();
		
        sprt_frameLight = _itemGo.transform.FindChild("Item/Sprite_SlotLight_001").GetComponent<UISprite>();
		
        txur_Item = _itemGo.transform.FindChild("Item/Texture_Item").GetComponent<UITexture>();
        lbl_Level = _itemGo.transform.FindChild("Item/Label_Level").GetComponent<UILabel>();
        lbl_ReqLevel = _itemGo.transform.FindChild("Item/Label_ReqLevel").GetComponent<UILabel>();
		
        // Empty appearance: lock hidden, icon unloaded, grade sprite "0", level labels hidden.
        sprt_lock.gameObject.SetActive(false);
		ItemUtil.UnloadItemIcon(this.txur_Item);
        sprt_Grade.spriteName = "0";
        sprt_upBg.gameObject.SetActive(false);
        lbl_Level.gameObject.SetActive(false);
        lbl_ReqLevel.gameObject.SetActive(false);
		
		_itemGo.SetActive(false);
		
		// The registration is keyed by this instance. LinkUninit and FullInit remove it with
		// UnregisterUiBtnOnClickHandler.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}
	
    /// <summary>
    /// Moves this item's object into posSlot and resets it to an empty, selectable, active state.
    /// It does nothing if either the object or the slot is null. The slot name must start with
    /// "ItemSlot_", because the prefix length is cut off to build the item name.
    /// </summary>
    public void LinkInit(GameObject posSlot)
    {
		if(null == this._itemGo)
		{
			return;			
		}

		if(null == posSlot)
		{
			return;
		}

		this._itemGo.SetActive(true);

		this._itemGo.tag = posSlot.tag;
		// For example, slot "ItemSlot_12" yields item name "Item_12". A slot name shorter than the
		// prefix makes Substring throw.
		this._itemGo.name = string.Format("Item_{0}", posSlot.name.Substring("ItemSlot_".Length));
        this._itemGo.transform.parent = posSlot.transform;
        this._itemGo.transform.position = posSlot.transform.position;
        UiUtil.SetUiLayer(this._itemGo.transform, this._itemGo.transform.parent.gameObject.layer);
		
		this._childItemGo = _itemGo.transform.FindChild("Item").gameObject;
		this._childEmptyGo = _itemGo.transform.FindChild("Empty").gameObject;
		
        posSlot.SetActive(true);
		// The slot's own sprite is hidden because the item's frame is drawn instead. Its depth and
		// width are still read by DepthReadjustments.
		sprt_Slot = posSlot.GetComponent<UISprite>();
		if(null != sprt_Slot)
		{
        	sprt_Slot.enabled = false;
		}
		
        sprt_lock.gameObject.SetActive(false);

        // Selection and selectability are reset because a reused pooled item may carry state from
        // its previous slot.
        DeselectedItem();
        CanSelect();

        SetItem(null);
		DepthReadjustments(_itemGo, posSlot);

		// Hides both the up and down arrows.
		SetItemPower(false);		
		_itemGo.SetActive(true);
		
		// Sets _isActive so OnClick responds, and makes the slot itself active.
		Active();
    }
	
	/// <summary>
	/// Builds a fresh object directly into posSlot without the pool. Any previous object is
	/// unregistered and destroyed first, and the click handler is registered again at the end.
	/// Unlike LinkInit, it does not reset selection or selectability.
	/// </summary>
	public void FullInit(GameObject posSlot)
	{
		if(null != this._itemGo)
		{
			this._itemGo.SetActive(true);
			Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
			UnityEngine.Object.Destroy(this._itemGo);
		}
		
		// Cloned under the slot's parent, then reparented to the slot on the following lines.
		this._itemGo = Util.AddUiObj(posSlot.transform.parent.gameObject, CommonUi._item);
		this._itemGo.name = string.Format("Item_{0}", _commonItemInstanceId);
		this._itemGo.tag = posSlot.tag;
        this._itemGo.transform.parent = posSlot.transform;
        this._itemGo.transform.position = posSlot.transform.position;
        UiUtil.SetUiLayer(this._itemGo.transform, this._itemGo.transform.parent.gameObject.layer);
        
		this._childItemGo = _itemGo.transform.FindChild("Item").gameObject;
		this._childEmptyGo = _itemGo.transform.FindChild("Empty").gameObject;
		
        sprt_Slot = posSlot.GetComponent<UISprite>();
        sprt_Slot.enabled = false;
		
        sprt_Item = _itemGo.transform.FindChild("Item/Sprite_Item").GetComponent<UISprite>();
        sprt_Grade = _itemGo.transform.FindChild("Item/Sprite_Grade").GetComponent<UISprite>();
        sprt_Frame = _itemGo.transform.FindChild("Item/Sprite_Slot").GetComponent<UISprite>();
        sprt_upBg = _itemGo.transform.FindChild("Item/Sprite_Upgrade_Bg").GetComponent<UISprite>();
        sprt_Select = _itemGo.transform.FindChild("Item/Sprite_Select").GetComponent<UISprite>();
        sprt_level = _itemGo.transform.FindChild("Item/Sprite_Level").GetComponent<UISprite>();
        sprt_lock = _itemGo.transform.FindChild("Item/Sprite_Lock").GetComponent<UISprite>();
        sprt_Up = _itemGo.transform.FindChild("Item/Sprite_Up").GetComponent<UISprite>();
        sprt_Down = _itemGo.transform.FindChild("Item/Sprite_Down").GetComponent<UISprite>();
		
        sprt_Empty = _itemGo.transform.FindChild("Empty/Sprite_Empty").GetComponent<UISprite>();
		
        sprt_frameLight = _itemGo.transform.FindChild("Item/Sprite_SlotLight_001").GetComponent<UISprite>();
        txur_Item = _itemGo.transform.FindChild("Item/Texture_Item").GetComponent<UITexture>();

        lbl_Level = _itemGo.transform.FindChild("Item/Label_Level").GetComponent<UILabel>();
        lbl_ReqLevel = _itemGo.transform.FindChild("Item/Label_ReqLevel").GetComponent<UILabel>();
		
        sprt_lock.gameObject.SetActive(false);

        SetItem(null);
		DepthReadjustments(_itemGo, posSlot);

		_itemGo.SetActive(true);
		
		Active();
		
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}	
	
    /// <summary>
    /// Single-created items are destroyed and lose their flag. Pooled items are returned with
    /// MoveEmptyObject, which keeps their data and callbacks until ClearData runs.
    /// </summary>
    public void Uninit()
    {
		if(_singleCreate)
		{
			LinkUninit();
			
			_singleCreate = false;
		}
		else
		{
			MoveEmptyObject(_itemGo);
		}
    }
	
	/// <summary>
	/// Drops every reference and destroys the object. Until PreInit runs again, methods that touch
	/// sprites or labels throw a NullReferenceException.
	/// </summary>
	public void LinkUninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

		this.sprt_Slot = null;
		this.sprt_Item = null;
		this.sprt_Grade = null;
		this.sprt_Frame = null;
		this.sprt_upBg = null;
		this.sprt_Select = null;
		this.sprt_level = null;
		this.sprt_lock = null;
		this.sprt_Up = null;
		this.sprt_Down = null;
		this.sprt_Empty = null;
		this.sprt_frameLight = null;
		this.txur_Item = null;
		this.lbl_Level = null;
		this.lbl_ReqLevel = null;
		
		_onSelectEventHandler = null;
		_onClickEventHandler = null;
		_onClickEventHandler_StrReference = null;
		
		this._childItemGo = null;
		this._childEmptyGo = null;
			
		if(null != _itemGo)
		{
			UnityEngine.Object.Destroy(_itemGo);
		}
		
		_itemGo = null;
		
		_itemData = null;
	}

    /// <summary>
    /// Builds one non-pooled item for slotGo. _singleCreate makes Uninit destroy it.
    /// </summary>
    public static void CreatedItem(GameObject slotGo, out CommonItem item, CommonItem.OnSelectEventHandler onSelectEventHandler)
    {
        CommonItem itemSlot = new CommonItem();
        itemSlot.PreInit();
        itemSlot.LinkInit(slotGo);
		
        itemSlot._onSelectEventHandler = onSelectEventHandler;

        item = itemSlot;
		
		item._singleCreate = true;
    }
	
	/// <summary>
	/// Any pooled item already sitting in slotGo is returned to the pool first, so the first-fit
	/// lookup can hand back that same item. Children named "Item_" that are not in the pool stay in
	/// place.
	/// </summary>
	public static void CreatedLinkItem(GameObject slotGo, out CommonItem item, CommonItem.OnSelectEventHandler onSelectEventHandler)
    {
		CommonItem itemSlot = null;
		for(int i = 0; i < slotGo.transform.childCount; ++i)
		{
	        if (slotGo.transform.GetChild(i).name.StartsWith("Item_"))
	        {
				MoveEmptyObject(slotGo.transform.GetChild(i).gameObject);
			}
		}
		
		if(null == itemSlot)
		{			
			itemSlot = GetEmptyCommonItemData();
		}
		
        itemSlot.LinkInit(slotGo);
		
        itemSlot._onSelectEventHandler = onSelectEventHandler;

        item = itemSlot;
    }

	/// <summary>
	/// Only clears itemList and packages the arguments. It adds nothing itself; the list is filled
	/// by the receiver of the "StartCreateItem" message sent to the game manager's object.
	/// </summary>
	public static void CreatedBufferItem(GameObject slotParent, List<CommonItem> itemList, CommonItem.OnClickEventHandler onClickEventHandler, CommonItem.OnSelectEventHandler onSelectEventHandler, CommonItem.OnCreateItemFuntor onCreateItemFuntor = null, ArrayList arrayList = null)
	{
        itemList.Clear();

        SendItemData data = new SendItemData();
        data.slotParent = slotParent;
        data.itemList = itemList;
        data.onClickEventHandler = onClickEventHandler;
        data.onSelectEventHandler = onSelectEventHandler;
        data.onCreateItemFuntor = onCreateItemFuntor;
        data.arrayList = arrayList;

        Pj1._gameMgr.gameObject.SendMessage("StartCreateItem", data);
	}

    /// <summary>
    /// Bundles the arguments because SendMessage passes a single object.
    /// </summary>
    public class SendItemData
    {
        public GameObject slotParent;
        public List<CommonItem> itemList;
        public CommonItem.OnClickEventHandler onClickEventHandler;
        public CommonItem.OnSelectEventHandler onSelectEventHandler;
        public CommonItem.OnCreateItemFuntor onCreateItemFuntor;
        public ArrayList arrayList;
    }

    /// <summary>
    /// Coroutine form of the buffered creation. It shows the waiting popup for parents with more
    /// than 50 children, waits 0.05 seconds, then links a pooled item into each "ItemSlot_" child.
    /// The callback runs only after every child has been processed.
    /// </summary>
    public static IEnumerator CreatedItem(SendItemData data)
    {
        if(data.slotParent.transform.childCount > kMaxCreateCount)
            CommonUi._waitingPopup.SetActive(true);

        yield return new WaitForSeconds(0.05f);

        for (int i = 0; i < data.slotParent.transform.childCount; ++i)
        {
            if (data.slotParent.transform.GetChild(i).name.StartsWith("ItemSlot_"))
            {
                CommonItem itemSlot = null;

                for (int j = 0; j < data.slotParent.transform.GetChild(i).childCount; ++j)
                {
                    if (data.slotParent.transform.GetChild(i).GetChild(j).name.StartsWith("Item_"))
                    {
                        MoveEmptyObject(data.slotParent.transform.GetChild(i).GetChild(j).gameObject);
                    }
                }

                if (null == itemSlot)
                {
                    itemSlot = GetEmptyCommonItemData();
                }

                itemSlot.LinkInit(data.slotParent.transform.GetChild(i).gameObject);
                itemSlot._onClickEventHandler = data.onClickEventHandler;
                itemSlot._onSelectEventHandler = data.onSelectEventHandler;

                data.itemList.Add(itemSlot);
            }

            // The index counts all children, not only slots. For 120 children it yields after i =
            // 0, 50 and 100, so the work runs in four chunks: child 0, children 1 to 50, children
            // 51 to 100, and children 101 to 119.
            if(0 == i % kMaxCreateCount)
                yield return null;
        }
        if (data.onCreateItemFuntor != null)
        {
            data.onCreateItemFuntor(data.arrayList);
        }
        if(data.slotParent.transform.childCount > kMaxCreateCount)
            CommonUi._waitingPopup.SetActive(false);
    }
	
	/// <summary>
	/// Synchronous pooled version keyed by the slot suffix, for example "ItemSlot_7" gives key "7".
	/// The dictionary is not cleared, and Dictionary.Add throws ArgumentException on a key that
	/// already exists, including one from two slots with the same suffix.
	/// </summary>
	public static void CreatedBufferItem(GameObject slotParent, Dictionary<string, CommonItem> itemList, CommonItem.OnClickEventHandler onClickEventHandler, CommonItem.OnSelectEventHandler onSelectEventHandler)
    {
        for (int i = 0; i < slotParent.transform.childCount; ++i)
        {
            if (slotParent.transform.GetChild(i).name.StartsWith("ItemSlot_"))
            {
                string code = slotParent.transform.GetChild(i).name.Substring("ItemSlot_".Length);

                CommonItem item = null;
				
				for(int j = 0; j < slotParent.transform.GetChild(i).childCount; ++j)
				{
			        if (slotParent.transform.GetChild(i).GetChild(j).name.StartsWith("Item_"))
			        {
						MoveEmptyObject(slotParent.transform.GetChild(i).GetChild(j).gameObject);
					}
				}

                if (null == item)
                {					
					item = GetEmptyCommonItemData();
                }
				
				item.LinkInit(slotParent.transform.GetChild(i).gameObject);
				item._onClickEventHandler = onClickEventHandler;
				item._onSelectEventHandler = onSelectEventHandler;

                itemList.Add(code, item);
				
				slotParent.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }

	/// <summary>
    /// slotParent 이하에서 ItemSlot을 서치하고 ItemSlot prefab을 생성한다.
    /// </summary>    
	public static void CreatedItem(GameObject slotParent, List<CommonItem> itemList, CommonItem.OnClickEventHandler onClickEventHandler, CommonItem.OnSelectEventHandler onSelectEventHandler)
	{
        for (int i = 0; i < slotParent.transform.childCount; ++i)
        {
            if (slotParent.transform.GetChild(i).name.StartsWith("ItemSlot_"))
            {
                CommonItem item = new CommonItem();
                item.PreInit();
                item.LinkInit(slotParent.transform.GetChild(i).gameObject);
				item._onClickEventHandler = onClickEventHandler;
				item._onSelectEventHandler = onSelectEventHandler;

                itemList.Add(item);
				
				item._singleCreate = true;
				
				slotParent.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
	
	/// <summary>
    /// 이하에서 clone prefab을 생성한다.
    /// </summary>    
	public static void CreatedDirectItem(GameObject slotParent, List<CommonItem> itemList, CommonItem.OnClickEventHandler onClickEventHandler, CommonItem.OnSelectEventHandler onSelectEventHandler, CommonItem.OnCreateItemFuntor onCreateItemFuntor, ArrayList arrayList)
	{
        for (int i = 0; i < slotParent.transform.childCount; ++i)
        {
            if (slotParent.transform.GetChild(i).name.StartsWith("ItemSlot_"))
            {
                // These items are not pooled. They are marked _singleCreate, so Uninit destroys
                // them.
                CommonItem item = new CommonItem();
                item._singleCreate = true;
                item.PreInit();
                item.LinkInit(slotParent.transform.GetChild(i).gameObject);
				item._onClickEventHandler = onClickEventHandler;
				item._onSelectEventHandler = onSelectEventHandler;

                itemList.Add(item);
				
				slotParent.transform.GetChild(i).gameObject.SetActive(true);
            }
        }

		// Runs synchronously after all slots are linked, unlike the message-based
		// CreatedBufferItem.
		if(null != onCreateItemFuntor)
		{
			onCreateItemFuntor(arrayList);
		}
    }	

    /// <summary>
    /// depth 재조정
    /// </summary>    
    private void DepthReadjustments(GameObject item, GameObject slot)
	{	 
        // All layers are set relative to the slot depth. For slot depth 10, fDepth is 13, giving:
        // grade 11, icon and texture 12, empty 13, upgrade background 14, frame 15, frame light
        // 16, level sprite 17, select and labels 18, lock 19.
        int fDepth = (sprt_Slot.depth + 3);

        sprt_Item.depth = fDepth - 1;
        sprt_Grade.depth = fDepth - 2;
        sprt_Frame.depth = fDepth + 2;
        sprt_upBg.depth = fDepth + 1;
        sprt_Select.depth = fDepth + 5;
        sprt_level.depth = fDepth + 4;
		
		sprt_Empty.depth = fDepth;
		
        sprt_frameLight.depth = sprt_Frame.depth + 1;
        sprt_lock.depth = sprt_Select.depth + 1;

        this.txur_Item.depth = sprt_Item.depth;
        lbl_Level.depth = fDepth + 5;
        lbl_ReqLevel.depth = fDepth + 5;
		
		_childItemGo.transform.FindChild("Level_Max/Label_MaxLevel_Text").GetComponent<UILabel>().depth = this.lbl_ReqLevel.depth;
		_childItemGo.transform.FindChild("Level_Max/Sprite_MaxLevel_bg").GetComponent<UISprite>().depth = this.sprt_level.depth;
		        
        // Scales the item so its frame fills the slot. For example, a slot 80 wide with a frame
        // 100 wide gives a uniform scale of 0.8.
        float scale = (float)sprt_Slot.width / (float)sprt_Frame.width;

        _itemGo.transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// item 셋팅
    /// </summary> 
	public void SetItem(ItemData.Item itemData = null, bool active_equipLabel = true, int heroLevel = 0)
	{
		_itemData = itemData;
		_itemCode = 0;

        if (null != itemData)
        {
			_itemGo.SetActive(true);

			// A locked item shows the generic icon for its type instead of its own icon. The type
			// attribute must parse as an integer.
			if(null != itemData && itemData._isLocked)
			{
				string type = ItemUtil.GetStrValue(itemData._code.ToString(), ItemUtil.DbAtrbBase.type);
				
				string iconName = ItemUtil.GetItemSpriteNameAsType(System.Convert.ToInt32(type));
				
				Util.SetItemIcon(txur_Item, iconName, UIDrawCall.Clipping.AlphaClip);
			}
			else
			{
	            ItemUtil.SetItemIconFromCode(this.txur_Item, itemData._code.ToString());
			}
			
			
			// Code 0 skips the grade, frame, color and light setup, so those keep their previous
			// values.
			if(itemData._code != 0)
			{
	            this.sprt_Grade.spriteName = ItemUtil.GetItemGradeSpriteName(itemData._code, itemData._level);
				this.sprt_Grade.alpha = 1;
	            this.sprt_Frame.spriteName = ItemUtil.GetItemGradeSlotName(itemData._code);
				this.sprt_Frame.alpha = 1;
	            
				ItemUtil.SetItemTxurColor(this.txur_Item, itemData._code);
				
				int g = ItemUtil.GetIntValue(itemData._code.ToString(), ItemUtil.DbAtrbBase.grade);
	            ItemUtil.SetItemFrameLight(this.sprt_frameLight, g);
			}

            if (itemData._level > 0 && itemData._level < 13)
            {
                this.lbl_Level.text = string.Format("{0}", itemData._level);
            }

            ItemUtil.SetItemLvBg(this.sprt_level, itemData._level);

            lbl_Level.gameObject.SetActive(itemData._level > 0 && itemData._level < 13);
            sprt_upBg.gameObject.SetActive(itemData._level > 0 && itemData._level < 13);
            sprt_level.gameObject.SetActive(itemData._level > 0 && itemData._level < 13);
            this._childItemGo.transform.Find("Level_Max").gameObject.SetActive(itemData._level >= 13);

            int reqLevel = ItemUtil.GetIntValue(this._itemData._code.ToString(), ItemUtil.DbAtrbBase.reqLv);

            this.lbl_ReqLevel.text = string.Format("Lv {0}", reqLevel);
			
			// A heroLevel of 0 means no comparison. For example, hero 5 against required 10 turns
			// red, while hero 0 stays white.
			if(heroLevel > 0 && heroLevel < reqLevel)
			{
				this.lbl_ReqLevel.color = Color.red;
			}
			else
			{
				this.lbl_ReqLevel.color = Color.white;
			}
			
            this.lbl_ReqLevel.gameObject.SetActive(true);
        }
        else
        {
			ItemUtil.UnloadItemIcon(this.txur_Item);
		 
            this.sprt_Grade.spriteName = "0";
            this.sprt_upBg.gameObject.SetActive(false);
            lbl_Level.gameObject.SetActive(false);
            lbl_ReqLevel.gameObject.SetActive(false);
        }
		
		_childItemGo.SetActive(null != itemData);
		_childEmptyGo.SetActive(null == itemData);
	}
	
	/// <summary>
	/// Overload taking a code. It always stores a new Item, even for code 0, so IsEmpty returns
	/// false after SetItem(0u) because _itemData is not null.
	/// </summary>
	public void SetItem(uint itemCode = 0, bool active_equipLabel = true, int level = 0, int heroLevel = 0)
   	{
		_itemCode = itemCode;
		_level = level;
		
		_itemData = new Item();
		_itemData._code = _itemCode;
		_itemData._level = _level;
		
        if (0 != _itemCode)
        {
			_itemGo.SetActive(true);
			
            ItemUtil.SetItemIconFromCode(this.txur_Item, itemCode.ToString());
			
            this.sprt_Grade.spriteName = ItemUtil.GetItemGradeSpriteName(itemCode, level);
			this.sprt_Grade.alpha = 1;
            this.sprt_Frame.spriteName = ItemUtil.GetItemGradeSlotName(itemCode);
			this.sprt_Frame.alpha = 1;
			
			ItemUtil.SetItemTxurColor(this.txur_Item, itemCode);
			
			int g = ItemUtil.GetIntValue(itemCode.ToString(), ItemUtil.DbAtrbBase.grade);
            ItemUtil.SetItemFrameLight(this.sprt_frameLight, g);
						
            int reqLevel = ItemUtil.GetIntValue(this._itemData._code.ToString(), ItemUtil.DbAtrbBase.reqLv);

            this.lbl_ReqLevel.text = string.Format("Lv {0}", reqLevel);
			
			if(heroLevel > 0 && heroLevel < reqLevel)
			{
				this.lbl_ReqLevel.color = Color.red;
			}
			else
			{
				this.lbl_ReqLevel.color = Color.white;
			}
			
            if (_itemData._level > 0 && _itemData._level < 13)
            {
                this.lbl_Level.text = string.Format("{0}", _itemData._level);
            }

            ItemUtil.SetItemLvBg(this.sprt_level, _itemData._level);

            lbl_Level.gameObject.SetActive(_itemData._level > 0 && _itemData._level < 13);
            sprt_upBg.gameObject.SetActive(_itemData._level > 0 && _itemData._level < 13);
            sprt_level.gameObject.SetActive(_itemData._level > 0 && _itemData._level < 13);
            this._childItemGo.transform.Find("Level_Max").gameObject.SetActive(_itemData._level >= 13);
            lbl_ReqLevel.gameObject.SetActive(true);
        }
        else
        {
			ItemUtil.UnloadItemIcon(this.txur_Item);
					 		
            this.sprt_Grade.spriteName = "0";
            this.sprt_upBg.gameObject.SetActive(false);
            lbl_Level.gameObject.SetActive(false);
            lbl_ReqLevel.gameObject.SetActive(false);
        }
		
		_childItemGo.SetActive(0 != itemCode);
		_childEmptyGo.SetActive(0 == itemCode);
    }

	/// <summary>
    /// parent 위치 변경만
    /// </summary>    
    public void SetPos(Vector3 pos)
    {
        // Moves the parent, which is the slot while the item is linked, not the item object
        // itself.
        _itemGo.transform.parent.localPosition = pos;
    }
	
	/// <summary>
    /// scrollView 적용
    /// </summary>    
	public void AddDragScrollView(UIScrollView scrollView)
	{
		// Reuses an existing UIDragScrollView so repeated calls do not stack components.
		UIDragScrollView dragScrollView = this._itemGo.GetComponent<UIDragScrollView>();
		
		if(null == dragScrollView)
		{
			this._itemGo.AddComponent<UIDragScrollView>().scrollView = scrollView;
		}
		else
		{
			dragScrollView.scrollView = scrollView;
		}
	}
	
	public void RemoveDragScrollView()
	{
		if(null != _itemGo)
		{
			UIDragScrollView dragScrollView = this._itemGo.GetComponent<UIDragScrollView>();
			
			if(null != dragScrollView)
			{
				UnityEngine.Object.Destroy(dragScrollView);
			}
		}
	}

	/// <summary>
    /// 컨트롤 가능?
    /// </summary> 
	public bool IsActive()
	{
		return _isActive;
	}
	
	/// <summary>
	/// True only when no data object is set and the code is 0. SetItem(null) satisfies this; either
	/// SetItem overload with real data does not.
	/// </summary>
	public bool IsEmpty()
    {
		return null == _itemData && 0 == _itemCode;
	}

	/// <summary>
	/// Active and Deactive also toggle the parent, so Deactive hides the whole slot. OnClick
	/// ignores clicks while the item is inactive.
	/// </summary>
	public void Active()
	{
		_isActive = true;
		
		if(null != _itemGo && null != _itemGo.transform.parent)
		{
			_itemGo.transform.parent.gameObject.SetActive(true);
		}
	}

	public void Deactive()
	{
		_isActive = false;
		
		if(null != _itemGo && null != _itemGo.transform.parent)
		{
			_itemGo.transform.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
    /// 선택된 상태인지 확인
    /// </summary>
	public bool IsSelected()
	{
		return _isSelected;
	}

	// 가방이 꽉찬상태
	public void OverStack(bool over)
	{
	    // Shows or hides the lock sprite over the item.
	    this.sprt_lock.gameObject.SetActive(over);       
	}

	/// <summary>
    /// 요구 레벨 보이게
    /// </summary>
	public void ShowReqLevel(int heroLevel = 0)
	{
        // Reads the required level from _itemData's code when it is set, otherwise from _itemCode.
        int reqLevel = 0;
		
		if(null != _itemData)
		{
	        reqLevel = ItemUtil.GetIntValue(this._itemData._code.ToString(), ItemUtil.DbAtrbBase.reqLv);
		}
		else
		{
	        reqLevel = ItemUtil.GetIntValue(this._itemCode.ToString(), ItemUtil.DbAtrbBase.reqLv);
		}

        this.lbl_ReqLevel.text = string.Format("Lv {0}", reqLevel);
		
		// Unlike SetItem, there is no heroLevel > 0 guard, so the default 0 shows red whenever
		// reqLevel is above 0.
		if(heroLevel < reqLevel)
		{
			this.lbl_ReqLevel.color = Color.red;
		}
		else
		{
			this.lbl_ReqLevel.color = Color.white;
		}
		
        this.lbl_ReqLevel.gameObject.SetActive(true);
	}

	/// <summary>
    /// 요구 레벨 감추기
    /// </summary>
	public void HideReqLevel()
	{
        lbl_ReqLevel.gameObject.SetActive(false);		
	}

    /// <summary>
    /// Clears the flag and disables the root BoxCollider together, so clicks are blocked at both
    /// levels. The prefab root must carry a BoxCollider, or GetComponent returns null and this
    /// throws.
    /// </summary>
    public void DonSelete()
    {
        _canSelecte = false;
        _itemGo.GetComponent<BoxCollider>().enabled = false;
    }

    public void CanSelect()
    {
        _canSelecte = true;
        _itemGo.GetComponent<BoxCollider>().enabled = true;
    }

    public void SetItemData(ItemData.Item item)
    {
        this._itemData = item;
    }
	
	public ItemData.Item GetItemData()
	{
		return _itemData;
	}
	
	public GameObject GetItemObject()
	{
		return _itemGo;
	}
	
	/// <summary>
	/// True shows the up arrow and hides the down arrow; false hides both. ShowPowerItemPoint
	/// toggles only the down arrow.
	/// </summary>
	public void SetItemPower(bool active)
	{
		if(active)
		{
			sprt_Up.gameObject.SetActive(true);
			sprt_Down.gameObject.SetActive(false);
		}
		else
		{
			sprt_Up.gameObject.SetActive(false);
			sprt_Down.gameObject.SetActive(false);
		}
	}
	
	public void ShowPowerItemPoint(bool active)
	{
		if(active)
		{
			sprt_Down.gameObject.SetActive(true);
		}
		else
		{
			sprt_Down.gameObject.SetActive(false);
		}
	}
	
	public GameObject GetItemSlotObject()
	{
		// Returns the slot while the item is linked, and the buffer parent while it sits in the
		// pool.
		return _itemGo.transform.parent.gameObject;
	}
	
	public void DifferentClass()
	{
		// Dims the item for a non-matching class. SameClass restores the alphas but not the arrows
		// hidden here.
		lbl_ReqLevel.alpha = 0.25f;
        txur_Item.alpha = 0.25f;
		sprt_Grade.alpha = 0.15f;
		SetItemPower(false);
	}
	
	public void SameClass()
	{
		lbl_ReqLevel.alpha = 1;
        txur_Item.alpha = 1;	
		sprt_Grade.alpha = 1;
	}


    /// <summary>
    /// 버튼 눌렸을때
    /// </summary>
    private void OnClick(GameObject obj)
	{
		// Receives clicks on other objects too. A click elsewhere deselects this item without
		// callbacks. A click on this item toggles it: selecting fires the select and then the
		// click callbacks through SelectedItem, while deselecting fires only the select callback.
		if(!IsActive())
		{
			return;
		}
		
		if(!this._canSelecte)
		{
			return;
		}

        if (this._senseSelection)
        {
            if (obj != _itemGo)
            {
                DeselectedItem();
            }
            else
            {
				// 선택 안된 상태에서 누르면
				if(!_isSelected)
				{
				    SelectedItem();
				}
				// 선택 된 상태에서 누르면, 선택 풀림.
				else
				{				
					DeselectedItem();
	
					if (_onSelectEventHandler != null)
					{
			            _onSelectEventHandler(this);
					}
				}
            }
        } 
    }
	
	/// <summary>
	/// Passing isEvent false marks the item selected and shows the highlight without raising
	/// callbacks. When callbacks are raised, the select handler runs before the click handler.
	/// </summary>
	public void SelectedItem(bool isEvent = true)
	{
		_isSelected = true;
        sprt_Select.gameObject.SetActive(true);    
        
		if(!isEvent)
		{
			return;
		}

		if (_onSelectEventHandler != null)
		{
            _onSelectEventHandler(this);
		}
		if (_onClickEventHandler != null)
		{
			_onClickEventHandler();
		}
	}

    public void DeselectedItem()
    {
		// The flag is cleared even when no object exists. Only the highlight sprite depends on the
		// object, and no callback is ever raised here.
		_isSelected = false;
		if(null == _itemGo)
		{
			return;
		}
		
       	sprt_Select.gameObject.SetActive(false);
	}	
	
	//////////////////////////////////
	// 재료를 아이템으로 변경하는 이펙트
	public void ActiveFx(FxMgr.FeedBackFunc feedbackFunc = null)
	{
		// Stores the key of the effect played at the item's position so ClearActiveFx can destroy
		// it.
		activeFx_key = Pj1._fxMgr.PlayFx("Effect/Fx_ItemActive", _itemGo.transform.position, 1.5f, feedbackFunc, true);
	}
	
	public void ClearActiveFx()
	{
		// Destroys the tracked effect only when a key is held, then resets the key to -1 so a
		// second call does nothing.
		if(-1 != activeFx_key)
		{
			Pj1._fxMgr.DestroyFx(activeFx_key);
		}
		
		activeFx_key = -1;
	}
}
