/*
 * Shows an item prize, using `Param1` as the item code. The code loads the icon texture, picks the
 * grade sprite and shows the required level from the item data.
 */
using UnityEngine;

public class ItemPrizeIcon : ResultPrizeIcon
{
	public override void Draw(CommonPrize prize)
	{
		GameObject itemGo = this._go.transform.Find("unlock_Item").gameObject;
		UITexture itemTexture = itemGo.transform.Find("Sprite").GetComponent<UITexture>();
		UISprite gradeSprite = itemGo.transform.Find("Sprite_grade").GetComponent<UISprite>();
		UILabel reqLevelLabel = itemGo.transform.Find("Label_down").GetComponent<UILabel>();
		itemGo.SetActive(true);
		ItemUtil.SetItemIconFromCode(itemTexture, prize.Param1.ToString());
		gradeSprite.spriteName = ItemUtil.GetItemGradeSpriteName((uint)prize.Param1, 0);
		// Prints the item's `reqLv` attribute after "Lv ", so a value of 30 shows "Lv 30".
		reqLevelLabel.text = string.Format("Lv {0}", ItemUtil.GetStrValue(prize.Param1.ToString(), ItemUtil.DbAtrbBase.reqLv));
	}
}
