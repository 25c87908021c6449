/*
 * Sends the last cleared map and the chosen branch maps, and applies them locally once the server
 * accepts. MakeInput keeps both values in static fields. ProcessOutput reads those fields on
 * success to set MapUtil.lastClearMapId and register each branch, so it must follow the MakeInput
 * call for the same request.
 */
using UnityEngine;
using System;
using System.Xml;

namespace Protocol
{
	public class EpisodeSettingProtocol
	{
		/// <summary>
		/// Last cleared map id as sent in the request, with null or empty replaced by "0".
		/// </summary>
		private static string _last = null;
		/// <summary>
		/// Branch array passed to MakeInput, holding the raw entries rather than the
		/// "0"-substituted ids written to the request.
		/// </summary>
		private static string[] _branch = null;
		
		public static XmlDocument MakeInput(string last, string[] branch)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode input = Common.WriteInputHeader(doc, "episode_setting_input", true, true);
			
			var episode_elem = input.AppendChild(doc.CreateElement("episode")) as XmlElement;
			
			if(last != null && last != string.Empty && last != "")
			{
				episode_elem.SetAttribute("last_clear_map_id", last);
				_last = last;
			}
			else
			{
				episode_elem.SetAttribute("last_clear_map_id", "0");
				_last = "0";
			}
			
			var branches_elem = episode_elem.AppendChild(doc.CreateElement("choice_maps")) as XmlElement;			
			
			for(int i=0; i < branch.Length; i++)
			{
				var map_id_elem = branches_elem.AppendChild(doc.CreateElement("choice_map")) as XmlElement;
				// Null or empty entries are sent as id "0". One choice_map is written per array
				// slot, so positions are kept.
				if(branch[i] != null && branch[i] != string.Empty && branch[i] != "")
				{
					map_id_elem.SetAttribute("id", branch[i]);
				}
				else
				{
					map_id_elem.SetAttribute("id", "0");
				}
			}
			
			_branch = new string[branch.Length];
			// _branch refers to the caller's array, so any change the caller makes before the
			// reply arrives is what ProcessOutput applies.
			_branch = branch;
			
			return doc;
		}
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode root = outputDoc.DocumentElement;
			
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "episode_setting_output", string.Empty );
			
			string result = root["result"].FirstChild.Value;
			if( result == "success" )
			{
				MapUtil.lastClearMapId = _last;

				for(int i=0; i < _branch.Length; i++)
				{
					// Empty entries and "0" are skipped, and each other entry must parse with
					// Convert.ToInt32. For example, "12" registers branch 12.
					if(_branch[i] != null && _branch[i] != string.Empty && _branch[i] != "" && _branch[i] != "0")
					{
						MapUtil.SetBranch(Convert.ToInt32(_branch[i]));
					}
				}				
			}
			else
			{
				string errMsg = string.Empty;
				switch(result)
				{
					case "token_failed" : //인증실패
						errMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
						break;
					case "invalid" : //부적합한 요청
						errMsg = "invalid' = 부적합한 에피소드, 챕터, 난이도";
						break;
					default:
						errMsg = "Unkonwn Result Code. " + result;
						break;
				}
				
				CommonUi.SetDevErrorPopup( errMsg );
			}
			
		}
	}
	
	
}
