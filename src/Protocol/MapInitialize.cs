/*
 * Builds the map_initialize request from the current dungeon selection and applies the server's
 * reply. MakeInput reads episode, chapter, level and card deck from GameData._dungeonData and
 * collapses the deck into per-code counts. ProcessOutput checks the response type, updates food
 * and card stock, keeps the whole response in _dungeonData._mapInitXmlData and raises
 * MapInitializeOutput.
 */
using System;
using System.Collections;
using System.Xml;

namespace Protocol
{
	public class MapInitialize
	{		
		public static XmlDocument MakeInput(uint teamId)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "map_initialize_input", true, true);
			var mapNode = root.AppendChild(doc.CreateElement("map")) as XmlElement;
			mapNode.SetAttribute("episode", GameData._dungeonData._epId.ToString());
			mapNode.SetAttribute("chapter", GameData._dungeonData._chId.ToString());
			mapNode.SetAttribute("level", GameData._dungeonData._level.ToString());
			var teamNode = root.AppendChild(doc.CreateElement("team")) as XmlElement;
			teamNode.SetAttribute("id", teamId.ToString());
			// An empty deck sends no cards element at all.
			if(GameData._dungeonData._cardDeck.Count > 0)
			{
				// Counts copies per card code, so a deck of codes 101, 101, 205 becomes 101→2 and
				// 205→1 and each code is sent once with its count.
				var hash = new Hashtable();
				foreach(ItemData.Item it in GameData._dungeonData._cardDeck)
				{
					if(false == hash.ContainsKey(it._code))
						hash[it._code] = 0;

					var cnt = (int)hash[it._code];
					hash[it._code] = cnt + 1;
				}
				var cardsNode = root.AppendChild(doc.CreateElement("cards")) as XmlElement;
				foreach(DictionaryEntry it in hash)
				{
					// Unboxing requires the key to be a boxed uint, so _code must be a uint. Card
					// order follows Hashtable enumeration, which is unspecified.
					var aCode = (uint)it.Key;
					var aCount = (int)it.Value;
					var cardNode = cardsNode.AppendChild(doc.CreateElement("card")) as XmlElement;
					cardNode.SetAttribute("code", aCode.ToString());
					cardNode.SetAttribute("count", aCount.ToString());
				}
			}
			return doc;
		}
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;
			Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "map_initialize_output", string.Empty);
			string resultCode = rootNode["result"].FirstChild.Value;
			if(resultCode == "success")
			{
				// An estimation_popup of 0 sets _cpiDisable to true, and any other integer clears
				// it.
				bool noCPI = Convert.ToInt32(rootNode["estimation_popup"].FirstChild.Value) == 0;
				GameData._userData._cpiDisable = noCPI;

				Common.UpdateFood(rootNode["food"]);
				Common.UpdateCardCntTable(rootNode.SelectNodes("./card_stock/card"));
				GameData._dungeonData._mapInitXmlData = outputDoc;
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.MapInitializeOutput, outputDoc);
			}
			else if(resultCode.StartsWith("not_enough_food"))
			{
				// Matches any result that begins with not_enough_food. The same output event is
				// raised as on success, but food, cards and _mapInitXmlData are left unchanged.
				ForegroundMgr.Instance.RequestEventInfo();//not_enough_food
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.MapInitializeOutput, outputDoc);
			}
			else
			{
				// Any other result raises no event and sends the current stage back to the Camp
				// stage's EpisodePage.
				CommonUi.SetDevErrorPopup(string.Concat("Failed.\n",  resultCode));
				Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "EpisodePage");				
			}
		}
	}
}
