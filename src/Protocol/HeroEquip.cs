/*
 * Equips and unequips items on heroes through the hero_equip_input request. MakeInput and
 * TakeoffEqItem build the request and change the local item state at once, before any reply.
 * EquipItem instead stores the hero, item and part in static fields and changes nothing locally.
 * ProcessOutput reads those fields when the reply arrives, applies the equip on success, and
 * clears the fields on every path. Each EquipItem call must therefore be matched by one
 * ProcessOutput before the next EquipItem, or the earlier pending equip is overwritten.
 */
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class HeroEquip
    {
        /// <summary>
        /// These three fields are set by EquipItem and read, then reset to null, by ProcessOutput.
        /// They hold only one pending equip at a time.
        /// </summary>
        static HeroData.Hero _heroData = null;
        static ItemData.Item _newEqItemData;
        static string _equipPart;

        static Dictionary<string, int> _outputMap;
        #region 리시브 패킷 처리
        /// <summary>
        /// 입력 xml 생성
        /// </summary>
        public static XmlDocument MakeInput( HeroData.Hero heroData, ItemData.Item selEqItemData, string partStr )
        {
            //NOTICE : selEqItemData가 새로 선택된 장비가 아니라 장착중인 녀석일 수 있음.

            if (selEqItemData._heroId == heroData._id)
            {
                // 특정한 아이템이 이미 heroId == hero_id 인 경우 예외 케이스 위한 chekcing.
                int a = 0;
                // When the selected item is already on this hero, the request takes it off, which
                // needs a free stock slot. Items with _heroId 0 are in stock, so a counts the used
                // stock slots. Example: with 100 slots and 100 items in stock, a is 100, message
                // box 3 is shown and null is returned, so callers must handle null.
                foreach (ItemData.Item item in GameData._itemData._eqItemDataList)
                {
                    if (item._heroId == 0)
                    {
                        a++;
                    }
                }

                if (a >= GameData._itemData._eqItemStockSlotCount)
                {
                    // ItemData.eqItemDataList에 Hero의 id(ex: 11111)가 창고 크기(ex: 100개) + 캐릭터 크기(ex: 20개) = 나타남.
                    // (다를 경우, 아래가 실행 됨) " 창고에 빈자리가 부족해서 아이템 교체에 실패했습니다.\n창고 슬롯을 구매 후 다시 시도해 주시기 바랍니다 " 
                    CommonUi._basicMsgBox.Activate(null, 3); // 창고에 빈자리가 부족해서 아이템 교체에 실패했습니다.

                    return null;
                }
            }

            XmlDocument doc = new XmlDocument();
            XmlNode inputHeader = Common.WriteInputHeader(doc, "hero_equip_input", true, true);

            // From here on, the selected item must either belong to this hero or be in stock; an
            // item worn by another hero fails this assert.
            Util.Assert(selEqItemData._heroId == heroData._id || selEqItemData._heroId == 0);

            ItemData.Item heroEqItem = heroData.GetItemData(partStr);
            XmlElement itemHero = inputHeader.AppendChild(doc.CreateElement("item_hero")) as XmlElement;
            // item_hero names the item leaving the hero. That is the selected item when taking it
            // off; otherwise it is the item this hero wears in partStr, if any. With neither,
            // item_hero holds only the hero element.
            if (selEqItemData._heroId == heroData._id)
            {
                XmlElement item = itemHero.AppendChild(doc.CreateElement("item")) as XmlElement;
                item.SetAttribute("id", selEqItemData._id.ToString());
            }
            else if (heroEqItem != null)
            {
                XmlElement item = itemHero.AppendChild(doc.CreateElement("item")) as XmlElement;
                item.SetAttribute("id", heroEqItem._id.ToString());
            }
            XmlElement hero = itemHero.AppendChild(doc.CreateElement("hero")) as XmlElement;
            hero.SetAttribute("id", heroData._id.ToString());
            hero.SetAttribute("part", partStr);

            XmlElement itemStock = inputHeader.AppendChild(doc.CreateElement("item_stock")) as XmlElement;
            // item_stock names the item leaving stock. That is the selected item only when it
            // comes from stock; otherwise the element is sent empty.
            if (selEqItemData._heroId == 0)
            {
                XmlElement item = itemStock.AppendChild(doc.CreateElement("item")) as XmlElement;
                item.SetAttribute("id", selEqItemData._id.ToString());
            }

            // Local state is changed now, before the reply, to match what the server is asked to
            // do. When equipping, the replaced item goes back to stock.
            if (selEqItemData._heroId == 0)
            {
                // 장착
                if (heroEqItem != null)
                {
                    heroEqItem._heroId = 0;
                    heroEqItem._part = string.Empty;
                }
                selEqItemData._heroId = heroData._id;
                selEqItemData._part = partStr;
            }
            else
            {
                // 탈착
                selEqItemData._heroId = 0;
                selEqItemData._part = string.Empty;
            }


            GameData._itemData._eqItemDataList.Sort(new GameData.SortItemListComparer());

            return doc;
        }

        /// <summary>
        /// 탈착 전용 새버전. 입력 xml 생성
        /// </summary>
        public static XmlDocument TakeoffEqItem( ItemData.Item eqItemData )
        {
            // 예외 케이스 확인
            {
                int a = 0;
                // This is the same stock check as in MakeInput, but here null is returned without
                // showing any message.
                foreach (ItemData.Item stockItem in GameData._itemData._eqItemDataList)
                {
                    if (stockItem._heroId == 0)
                    {
                        a++;
                    }
                }
            
                if (a >= GameData._itemData._eqItemStockSlotCount)
                {
                    return null;
                }                
            }

            // The hero is looked up by the item's current _heroId, so this must run before _heroId
            // is cleared below.
            HeroData.Hero heroData = GameData._heroData.GetHeroData(eqItemData._heroId);
            // AddItemBonus is called with true, the same form ProcessOutput uses for a replaced
            // item. Here it happens before the reply arrives.
            heroData.AddItemBonus( eqItemData, true );

            XmlDocument doc = new XmlDocument();
            XmlNode inputHeader = Common.WriteInputHeader(doc, "hero_equip_input", true, true);

            Util.Assert( eqItemData._heroId != 0);

            XmlElement itemHero = inputHeader.AppendChild(doc.CreateElement("item_hero")) as XmlElement;
            XmlElement item = itemHero.AppendChild(doc.CreateElement("item")) as XmlElement;
            item.SetAttribute("id", eqItemData._id.ToString());
            XmlElement hero = itemHero.AppendChild(doc.CreateElement("hero")) as XmlElement;
            hero.SetAttribute("id", eqItemData._heroId.ToString());
            hero.SetAttribute("part", eqItemData._part );

            // item_stock is sent empty because no item leaves stock when taking one off.
            XmlElement itemStock = inputHeader.AppendChild(doc.CreateElement("item_stock")) as XmlElement;

            // 탈착
            eqItemData._heroId = 0;

            GameData._itemData._eqItemDataList.Sort(new GameData.SortItemListComparer());

            return doc;
        }


        public static XmlDocument EquipItem(HeroData.Hero heroData, ItemData.Item newEqItemData, string partStr )
        {
            _heroData = heroData; // 서버에 올리기 전에 붙여놓고 잘 붙었을 때, 값들을 변경 해 준다.
            _newEqItemData = newEqItemData;
            _equipPart = partStr;

            XmlDocument doc = new XmlDocument();
            XmlNode inputHeader = Common.WriteInputHeader(doc, "hero_equip_input", true, true);

            XmlElement hero_equip = inputHeader.AppendChild(doc.CreateElement("hero_equip")) as XmlElement;
            XmlElement source = hero_equip.AppendChild(doc.CreateElement("source")) as XmlElement;
            source.SetAttribute("item_id", newEqItemData._id.ToString());
            XmlElement target = hero_equip.AppendChild(doc.CreateElement("target")) as XmlElement;
            target.SetAttribute("hero_id", heroData._id.ToString());
            target.SetAttribute("part", partStr );

            // This runs only while the server tutorial step is 0 or below. The step moves to 1
            // locally, and a tutorial element with text 1 is added to the request.
            if ( Pj1._tutorialMgr != null && TutorialGlobalData._outGame_Tutorial_Server_Step <= 0 )
            {
                TutorialGlobalData._outGame_Tutorial_Server_Step = 1;

                XmlElement tutorialElem = doc.CreateElement( "tutorial" );
                tutorialElem.InnerText = "1";
                XmlElement tutorial = inputHeader.AppendChild(tutorialElem) as XmlElement;
            }

            return doc;
        }
        
        /// <summary>
        /// 출력 xml 을 처리
        /// </summary>
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode docElem = outputDoc.DocumentElement;
            Util.Assert(docElem.Attributes["type"].Value == "hero_equip_output");

            string result = docElem["result"].FirstChild.Value;
            if ( result == "success" )
            {
                // 모종의 이유로.. 저것을 벗기려한다
                ItemData.Item oldEqItemData = GameData.GetEqItemData( _heroData._id, _equipPart );

                // 피팅 전에 bonus 값을 가지고 있다가..
                uint oldHeroIdBackup = _newEqItemData._heroId;
                string oldPartBackup = _newEqItemData._part;

                // 서버의 결과와 동일한 데이터를 메모리 상에서 갱신한다.
                _newEqItemData._heroId = _heroData._id;
                _newEqItemData._part = _equipPart;

                // out-game의 details에서 벗으려 할 때.
                if (oldEqItemData != null)
                {
                    // AddItemBonus is called for the replaced item with true before it is called
                    // for the new item with false.
                    _heroData.AddItemBonus(oldEqItemData, true);
                    oldEqItemData._heroId = oldHeroIdBackup;
                    oldEqItemData._part = oldPartBackup;
                }

                _heroData.AddItemBonus(_newEqItemData, false);
                GameData._itemData._eqItemDataList.Sort(new GameData.SortItemListComparer());

                // 이벤트 핸들러에서는 UI 갱신 및 전투력 갱신을 수행한다.
                Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.HeroEquipOutput, null );
            }
            else
            {
                string msg = string.Empty;
                switch (result)
                {
                    case "invalid":
                        msg = "invalid : 잘못된 user_hero_id 혹은 잘못된 user_item_id 등의 input 값 에러";
                        break;
                    case "databae error":
                        msg = "databae error : 데이터베이스 에러";
                        break;
                    case "no empty stock slot":
                        msg = "no empty stock slot : 창고에 빈자리가 없습니다.";
                        break;
                    default:
                        msg = "Unkonwn Result Code. " + result;
                        break;
                }
                CommonUi.SetDevErrorPopup(msg);
            }

            // This is reached on both success and failure, so a pending equip never carries over
            // to the next reply.
            _heroData = null;
            _newEqItemData = null;
            _equipPart = null;
        }
        #endregion
    }


}
