/*
 * Shows a currency prize on the inherited `_go` icon. It finds the goods and info child panels,
 * then activates them. It then picks a coin, stone or point sprite by prize type and prints
 * `Param1` as the amount.
 */
using System;
using UnityEngine;

public class CashPrizeIcon : ResultPrizeIcon
{
	public override void Draw(CommonPrize prize)
	{
		GameObject goodsGo = this._go.transform.Find("unlock_goods").gameObject;
		GameObject infoGo = this._go.transform.Find("Item_info").gameObject;
		UISprite goodsSprite = goodsGo.transform.Find("unlock_item").GetComponent<UISprite>();
		UILabel amountLabel = infoGo.transform.Find("Label_grade7").GetComponent<UILabel>();
		// Puts the shop effect one layer above the icon root's own layer.
		NGUITools.SetLayer(goodsGo.transform.Find("shop_effect").gameObject, this._go.layer + 1);
		goodsGo.SetActive(true);
		infoGo.SetActive(true);
		// Any prize type not listed here leaves the sprite name unchanged.
		switch (prize.Type)
		{
		case CommonPrize.CommonType.Silver:
			goodsSprite.spriteName = "icon_silvercoin";
			break;
		case CommonPrize.CommonType.Gold:
			goodsSprite.spriteName = "icon_goldcoin";
			break;
		case CommonPrize.CommonType.Stone:
			goodsSprite.spriteName = "polish_stone";
			break;
		case CommonPrize.CommonType.Fpoint:
			goodsSprite.spriteName = "icon_fspoint";
			break;
		}
		// `N0` adds group separators and no decimals, so 1234567 shows as "1,234,567" in an
		// English culture.
		amountLabel.text = string.Format("{0:N0}", prize.Param1);
	}
}
