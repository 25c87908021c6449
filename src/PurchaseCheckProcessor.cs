/*
 * Works through unfinished purchases one at a time, handing each to the matching product class and
 * resuming when that class calls FinishCurrentCheck. StartCheckProcess collects the purchase nodes
 * from the server's XML reply. StartCheck first drains HtPurchase._purchases, entering each at
 * step2, and only when that list is empty does it take XML nodes, entering at step3 with their
 * developer_payload and product_id attributes. FinishCurrentCheck drops the head of whichever list
 * was in use and calls StartCheck again, so the loop runs through callbacks rather than a for
 * loop. Once both lists are empty, the process fires PurchaseCheckFinished.
 */
using System.Collections.Generic;
using System.Xml;

public class PurchaseCheckProcessor
{
	/// <summary>
	/// Read by the product classes to send outcomes here instead of to their callbacks;
	/// StartCheckProcess sets it true.
	/// </summary>
	public static bool _isPurchaseChecking = false;

	/// <summary>
	/// Each product Request method sends step1 only while this is true.
	/// </summary>
	public static bool _isPurchaseAvailable = true;

	private static XmlDocument _purchaseCheckOutputDoc = null;

	private static List<XmlNode> _purchaseXmlNodeList = new List<XmlNode>();

	public static void StartCheckProcess(XmlDocument purchaseCheckOutputDoc)
	{
		PurchaseCheckProcessor._purchaseCheckOutputDoc = purchaseCheckOutputDoc;
		PurchaseCheckProcessor._purchaseXmlNodeList.Clear();
		PurchaseCheckProcessor._isPurchaseChecking = true;
		PurchaseCheckProcessor._isPurchaseAvailable = true;
		XmlNode documentElement = PurchaseCheckProcessor._purchaseCheckOutputDoc.DocumentElement;
		// The XPath is relative to the root element. For example, a root holding purchase_check
		// with two purchase children gives two list entries.
		XmlNodeList xmlNodeList = documentElement.SelectNodes("./purchase_check/purchase");
		for (int i = 0; i < xmlNodeList.Count; i++)
		{
			PurchaseCheckProcessor._purchaseXmlNodeList.Add(xmlNodeList[i]);
		}
		// If store setup did not reach Init_Success, no pending item is processed and the process
		// ends right away.
		if (HtPurchase._initState == HtPurchase.InitState.Init_Success)
		{
			PurchaseCheckProcessor.StartCheck();
		}
		else
		{
			PurchaseCheckProcessor.FinishCheckProcess(false);
		}
	}

	private static void StartCheck()
	{
		if (HtPurchase._purchases.Count > 0)
		{
			for (int i = 0; i < HtPurchase._purchases.Count; i++)
			{
				HtLog.Log(string.Format("[PurchaseCheck step2 (FromGoogle)] {0}", HtPurchase._purchases[i].SKU));
			}
			// Only the head item is dispatched; the rest wait until FinishCurrentCheck removes it.
			// For example, with two store purchases and one XML node, the order is store purchase
			// 0, store purchase 1, then the node.
			GooglePurchaseTemplate googlePurchaseTemplate = HtPurchase._purchases[0];
			string sKU = googlePurchaseTemplate.SKU;
			switch (HtPID.GetPurchaseProtocol(sKU))
			{
			case HtPurchase.PurchaseProtocol.gold_buy:
				HtPurchase_gold_buy.PurchaseCheck_gold_buy_step2(googlePurchaseTemplate);
				break;
			case HtPurchase.PurchaseProtocol.daily_gold_buy:
				HtPurchase_daily_gold_buy.PurchaseCheck_daily_gold_buy_step2(googlePurchaseTemplate);
				break;
			case HtPurchase.PurchaseProtocol.limited_sale_buy:
				HtPurchase_limited_sale_buy.PurchaseCheck_limited_sale_buy_step2(googlePurchaseTemplate);
				break;
			case HtPurchase.PurchaseProtocol.starter_pack_buy:
				HtPurchase_starter_pack_buy.PurchaseCheck_starter_pack_buy_step2(googlePurchaseTemplate);
				break;
			case HtPurchase.PurchaseProtocol.loser_pack_buy:
				HtPurchase_loser_pack_buy.PurchaseCheck_loser_pack_buy_step2(googlePurchaseTemplate);
				break;
			case HtPurchase.PurchaseProtocol.gechard_buy:
				HtPurchase_gechard_buy.PurchaseCheck_gechard_buy_step2(googlePurchaseTemplate);
				break;
			default:
				// An unknown protocol finishes the item as failed so that the loop keeps moving.
				Util.Assert(false, string.Empty);
				PurchaseCheckProcessor.FinishCurrentCheck(false);
				break;
			}
		}
		else if (PurchaseCheckProcessor._purchaseXmlNodeList.Count > 0)
		{
			Util.Assert(PurchaseCheckProcessor._purchaseXmlNodeList.Count > 0, string.Empty);
			Util.Assert(HtPurchase._purchases.Count == 0, string.Empty);
			XmlNode xmlNode = PurchaseCheckProcessor._purchaseXmlNodeList[0];
			string value = xmlNode.Attributes["developer_payload"].Value;
			string value2 = xmlNode.Attributes["product_id"].Value;
			HtLog.Log(string.Format("[PurchaseCheck step3] {0}", value2));
			switch (HtPID.GetPurchaseProtocol(value2))
			{
			case HtPurchase.PurchaseProtocol.gold_buy:
				HtPurchase_gold_buy.PurchaseCheck_gold_buy_step3(value, value2);
				break;
			case HtPurchase.PurchaseProtocol.daily_gold_buy:
				HtPurchase_daily_gold_buy.PurchaseCheck_daily_gold_buy_step3(value, value2);
				break;
			case HtPurchase.PurchaseProtocol.limited_sale_buy:
				HtPurchase_limited_sale_buy.PurchaseCheck_limited_sale_buy_step3(value, value2);
				break;
			case HtPurchase.PurchaseProtocol.starter_pack_buy:
				HtPurchase_starter_pack_buy.PurchaseCheck_starter_pack_buy_step3(value, value2);
				break;
			case HtPurchase.PurchaseProtocol.loser_pack_buy:
				HtPurchase_loser_pack_buy.PurchaseCheck_loser_pack_buy_step3(value, value2);
				break;
			case HtPurchase.PurchaseProtocol.gechard_buy:
				HtPurchase_gechard_buy.PurchaseCheck_gechard_buy_step3(value, value2);
				break;
			default:
				Util.Assert(false, string.Empty);
				PurchaseCheckProcessor.FinishCurrentCheck(false);
				break;
			}
		}
		else
		{
			PurchaseCheckProcessor.FinishCheckProcess(true);
		}
	}

	public static void FinishCurrentCheck(bool isSuccess)
	{
		// Removes from the same list StartCheck drew from, so it must be called once per
		// dispatched item. A missing call stalls the loop, and an extra call drops an item that
		// was never processed.
		if (HtPurchase._purchases.Count > 0)
		{
			HtPurchase._purchases.RemoveAt(0);
		}
		else
		{
			Util.Assert(PurchaseCheckProcessor._purchaseXmlNodeList.Count > 0, string.Empty);
			Util.Assert(HtPurchase._purchases.Count == 0, string.Empty);
			PurchaseCheckProcessor._purchaseXmlNodeList.RemoveAt(0);
		}
		PurchaseCheckProcessor.StartCheck();
	}

	private static void FinishCheckProcess(bool isSuccess)
	{
		// Purchasing is re-enabled and the game manager is notified, whatever value isSuccess
		// holds.
		PurchaseCheckProcessor._isPurchaseAvailable = true;
		Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PurchaseCheckFinished, null);
	}
}
