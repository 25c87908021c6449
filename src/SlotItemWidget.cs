using UnityEngine;

/// <summary>
/// One item or card slot: icon, grade frame, an unused mark and a selection highlight, over a
/// slot object of the page's prefab.
/// </summary>
public class SlotItemWidget
{
	public ItemData.Item _itemData;

	Transform _slotTr;
	GameObject _selectGo;

	/// <summary>
	/// btnName renames the slot so its clicks carry it (e.g. slot_item_3); selectGo is the
	/// highlight object, the slot's Sprite_Select child when null.
	/// </summary>
	public void Init(Transform slotTr, string btnName = null, GameObject selectGo = null)
	{
		_slotTr = slotTr;
		if (btnName != null)
			_slotTr.gameObject.name = btnName;

		_selectGo = (selectGo != null) ? selectGo : _slotTr.Find("Sprite_Select").gameObject;
		_selectGo.SetActive(false);
	}

	public void Uninit()
	{
		ItemUtil.UnloadItemIcon(_slotTr.Find("Texture_Icon").GetComponent<UITexture>());
		_itemData = null;
		_selectGo = null;
		_slotTr = null;
	}

	public void SetVisible(bool visible)
	{
		_slotTr.gameObject.SetActive(visible);
	}

	public void SetSelection(bool select)
	{
		_selectGo.SetActive(select);
	}

	/// <summary>
	/// A null item empties the slot; isUnUse marks a slot that holds nothing on this page.
	/// </summary>
	public void SetItem(ItemData.Item itemData, bool isUnUse = false)
	{
		_itemData = itemData;
		_selectGo.SetActive(false);
		_slotTr.Find("Sprite_UnUse").gameObject.SetActive(isUnUse);

		bool isCard = itemData != null && itemData._itemCategory == ItemData.Item.ItemCategory.Card;
		bool isItem = itemData != null && !isCard;

		UISprite cardSprite = _slotTr.Find("Sprite_Card").GetComponent<UISprite>();
		cardSprite.gameObject.SetActive(isCard);
		if (isCard)
			cardSprite.spriteName = CardUtil.GetCardSpriteName(itemData._code);

		UITexture icon = _slotTr.Find("Texture_Icon").GetComponent<UITexture>();
		UISprite grade = _slotTr.Find("Sprite_Grade").GetComponent<UISprite>();
		icon.gameObject.SetActive(isItem);
		grade.gameObject.SetActive(isItem);
		if (isItem)
		{
			ItemUtil.SetItemIconFromCode(icon, itemData._code.ToString());
			grade.spriteName = ItemUtil.GetItemGradeSpriteName(itemData._code, itemData._level);
		}
		else
		{
			ItemUtil.UnloadItemIcon(icon);
		}
	}
}
