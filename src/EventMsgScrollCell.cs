/*
 * Wraps one instantiated list item that shows a chat event inside a vertical scroll view. Init
 * creates the item object under the view's scroll_view_item_parent. Set fills the item's label
 * from a ChatEvent and reports the cell's size to VerticalScrollCell, and Uninit destroys the
 * item.
 */
using UnityEngine;


public class EventMsgScrollCell : VerticalScrollCell
{
	public const float KGap = 20f;

	public GameObject _verItemGo;

	public ChatMgr.ChatEvent _chatEvent;

	public void Init(GameObject scrollView, GameObject addCellItem)
	{
		Util.Assert(scrollView.transform.Find("scroll_view_item_parent") != null);
		_verItemGo = Util.AddUiObj(scrollView.transform.Find("scroll_view_item_parent").gameObject, addCellItem, true);
	}

	public void Set(ChatMgr.ChatEvent chatEvent)
	{
		_chatEvent = chatEvent;

		string msg = ChatUtil.ComposeChatEventLabelStr(chatEvent);

		_verItemGo.name = string.Format("EventMsg_{0}", _chatEvent.eventId);

		UILabel label = _verItemGo.transform.Find("Label").GetComponent<UILabel>();
		label.text = msg;

		Vector3 colSize = _verItemGo.GetComponent<BoxCollider>().size;
		// The collider's height grows to the label height plus KGap. The reported height is the
		// label height alone, and the gap goes into Gap, set to KGap on every axis.
		colSize.y = label.height + KGap;
		_verItemGo.GetComponent<BoxCollider>().size = colSize;
	
		this.width = _verItemGo.GetComponent<BoxCollider>().size.x;
		this.height = label.height;
		this.Gap = Vector3.one * KGap;

		_verItemGo.SetActive(true);
	}

	public override void Uninit()
	{
		GameObject.Destroy(_verItemGo);
		_verItemGo = null;
	}

	public override void Update () {
		base.Update();
	}

	public override void LateUpdate () {
		base.LateUpdate();
	}

	public override GameObject GetGameObject() { return _verItemGo; }

}
