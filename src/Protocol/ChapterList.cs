/*
 * Requests the chapter list and rebuilds the episode and chapter data from the reply. The request
 * holds only the common header. The reply replaces all stored data: EpData is cleared, then each
 * chapter, with its id, food and level, is added under its episode id. Finally ChapterListOutput
 * is raised with no payload.
 */
using UnityEngine;
using System;
using System.Xml;

namespace Protocol
{
    public class ChapterList
    {
        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            // The returned method node is not needed, because this request has no body.
            Common.WriteInputHeader(inputDoc, "chapter_list_input", true, true);
            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
       	    XmlNode methodNode = outputDoc.DocumentElement;
            Util.Assert(methodNode.Attributes.GetNamedItem("type").Value == "chapter_list_output");

            // 초기화
            EpData.Clear();

			XmlNodeList epNodes = methodNode.SelectNodes("./episode");
            foreach ( XmlNode epNode in epNodes ) {
				UInt32 epId = System.Convert.ToUInt32(epNode.Attributes.GetNamedItem("id").Value);
	
				XmlNodeList chNodes = epNode.SelectNodes("./chapter");
				foreach ( XmlNode chNode in chNodes ) {
					//attribute
					ChData cp = new ChData();
			        cp._id                = System.Convert.ToUInt32(chNode.Attributes.GetNamedItem("id").Value);
			        cp._food              = System.Convert.ToInt32(chNode.Attributes.GetNamedItem("food").Value);
                    // A missing attribute makes GetNamedItem return null, and reading .Value then
                    // throws.
                    cp._level = System.Convert.ToInt32(chNode.Attributes.GetNamedItem("level").Value);
			
			        // 저장
					EpData.AddChData(epId, cp);
				}
			}

            Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.ChapterListOutput, null );
        }
    }
}
