using UnityEngine;

public class ItemPrizeIcon : ResultPrizeIcon
{
	/// <summary>
	/// Param1 holds the item code, used both as a string key and as a uint.
	/// </summary>
	public override void Draw(CommonPrize prize)
	{
		GameObject gameObject = this._go.transform.Find("unlock_Item").gameObject;
		UITexture component = gameObject.transform.Find("Sprite").GetComponent<UITexture>();
		UISprite component2 = gameObject.transform.Find("Sprite_grade").GetComponent<UISprite>();
		UILabel component3 = gameObject.transform.Find("Label_down").GetComponent<UILabel>();
		gameObject.SetActive(true);
		ItemUtil.SetItemIconFromCode(component, prize.Param1.ToString());
		component2.spriteName = ItemUtil.GetItemGradeSpriteName((uint)prize.Param1, 0);
		// Shows the required level from the item database, e.g. "Lv 30".
		component3.text = string.Format("Lv {0}", ItemUtil.GetStrValue(prize.Param1.ToString(), ItemUtil.DbAtrbBase.reqLv));
	}
}
