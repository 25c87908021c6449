using UnityEngine;

/// <summary>
/// Recycled cell of the blacksmith item grid: a copy of the list's slot sample holding one
/// CommonItem, whose selection is reported to the handler set on the cell.
/// </summary>
public class BlacksmithItemListCell : VerticalScrollCell
{
	GameObject _go;
	CommonItem _item;

	public void Init(GameObject sampleGo, GameObject parentGo)
	{
		// Cell size and gap match the grid step of BlacksmithItemListView (100 + 10).
		width = 100f;
		height = 100f;
		Gap = new Vector3(10f, 10f, 0f);

		_go = Util.AddChild(parentGo, sampleGo, true);
		// CommonItem.LinkInit expects a slot named ItemSlot_<n>.
		_go.name = string.Format("ItemSlot_{0}", Index);
		_go.SetActive(true);

		CommonItem.CreatedItem(_go, out _item, null);
	}

	public override void Uninit()
	{
		base.Uninit();

		_item.Uninit();
		_item = null;

		Object.Destroy(_go);
		_go = null;
	}

	public override void Active()
	{
		base.Active();
		_go.SetActive(true);
	}

	public override void Deactive()
	{
		base.Deactive();
		_go.SetActive(false);
	}

	public override GameObject GetGameObject()
	{
		return _go;
	}

	public void SetItem(ItemData.Item itemData, bool active_equipLabel = true, int heroLevel = 0)
	{
		_item.SetItem(itemData, active_equipLabel, heroLevel);
	}

	public void SetSelectHandler(CommonItem.OnSelectEventHandler onSelectEventHandler)
	{
		_item._onSelectEventHandler = onSelectEventHandler;
	}
}
