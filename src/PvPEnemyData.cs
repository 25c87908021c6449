/*
 * Holds one PvP opponent. LoadFromOpponentNode reads nid and sid from attributes and the level
 * from the level child's text; it leaves the fs fields at their defaults.
 */
using UnityEngine;
using System.Xml;
 
public class PvPEnemyData 
{
	public int _level = 0;
	public int _fsLevel = 0;
	public int _fsValue = 0;
	public int _nextFsValue = 0;
	public string _nid = string.Empty;
	public string _sid = string.Empty;

	public void LoadFromOpponentNode(XmlNode opponentNode)
	{
		_nid = opponentNode.Attributes["nid"].Value;
		_sid = opponentNode.Attributes["sid"].Value;
		_level = System.Convert.ToInt32(opponentNode["level"].FirstChild.Value);
	}
}
