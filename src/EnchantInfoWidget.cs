using UnityEngine;

/// <summary>
/// Fills an enchant info panel: the item's stats at a level and, when a cost panel is given, the
/// price of enchanting it from that level to the next.
/// </summary>
public static class EnchantInfoWidget
{
	/// <summary>
	/// mats are the chosen enchant materials (null for none); their gold and silver are added to
	/// the base silver price.
	/// </summary>
	public static void UpdateEnchantInfo(ItemData.Item item, int level, ItemEnchantMaterialPopup.Material[] mats, Transform infoTr, Transform costTr)
	{
		CommonUi.SetItemTooltipInfo(infoTr, item._code, level, item._heroId, null, "[ffffff]", item.GetPolish());

		if (costTr == null)
			return;

		int costGold = 0;
		int costSilver = (int)HtCore.evalUpgradePrice(level + 1, ItemUtil.GetIntValue(item._code.ToString(), ItemUtil.DbAtrbBase.reqLv), item._grade);
		if (mats != null)
		{
			foreach (ItemEnchantMaterialPopup.Material mat in mats)
			{
				if (mat == null)
					continue;
				if (mat.CostGold > 0)
					costGold += mat.CostGold;
				if (mat.CostSilver > 0)
					costSilver += mat.CostSilver;
			}
		}

		costTr.Find("Label_Gold").GetComponent<UILabel>().text = Util.GetComma(costGold);
		costTr.Find("Label_Silver").GetComponent<UILabel>().text = Util.GetComma(costSilver);
	}
}
