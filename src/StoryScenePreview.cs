/*
 * Places up to six hero objects and the camera around one story event on a map. Pressing P parks
 * the heroes and reads the event's hero offsets and node number from MapStoryViewer.xml. It then
 * finds that node in the map's XML resource, puts the camera above the node and places each hero
 * relative to it. Pressing O only parks the heroes. The static helpers read or write one attribute
 * under /rows in a file whose path depends on the platform, or read one from a TextAsset.
 */
using UnityEngine;
using System.IO;
using System.Xml;

public class StoryScenePreview : MonoBehaviour
{
	public string _mapNumber;
	public string _eventNumber;

	/// <summary>
	/// Filled by HeroPositionRead. Each hero string has the form "x,y" in offset units, and an
	/// empty string means that hero is not placed.
	/// </summary>
	private string _nodeNumber;
	private string _hero1Position;
	private string _hero2Position;
	private string _hero3Position;
	private string _hero4Position;
	private string _hero5Position;
	private string _hero6Position;

	private TextAsset _mapXml;

	private GameObject _hero1;
	private GameObject _hero2;
	private GameObject _hero3;
	private GameObject _hero4;
	private GameObject _hero5;
	private GameObject _hero6;

	private GameObject _mainCamera;

	/// <summary>
	/// World x and z of the event node, computed on each P press and used as the origin for every
	/// hero offset.
	/// </summary>
	private float _eventNodePositionX;
	private float _eventNodePositionZ;


	void Start()
	{
		_hero1 = GameObject.Find("Hero1");
		_hero2 = GameObject.Find("Hero2");
		_hero3 = GameObject.Find("Hero3");
		_hero4 = GameObject.Find("Hero4");
		_hero5 = GameObject.Find("Hero5");
		_hero6 = GameObject.Find("Hero6");

		_mainCamera = GameObject.Find("Main Camera");
	}

	void Update()
	{
		if(Input.GetKeyUp(KeyCode.P))
		{
			// Reset runs first, so a hero with no offset for this event stays parked instead of
			// keeping its previous spot.
			HeroPositionReset();

			HeroPositionRead();

			_mapXml = Instantiate(Resources.Load("MapData/Data/"+_mapNumber)) as TextAsset;

			XmlDocument _xmlDoc = new XmlDocument();
			_xmlDoc.LoadXml(_mapXml.text);

			// Looks for the data element whose index_y equals the node number. Its grandparent
			// carries the x and y attributes read below.
			XmlNode _xmlNode = _xmlDoc.SelectSingleNode("/Map/tiledata/node/data[@index_y='"+_nodeNumber+"']");
			XmlNode _xmlParent = _xmlNode.ParentNode;
			XmlNode _xmlGrand = _xmlParent.ParentNode;

			string _yValue = _xmlGrand.Attributes["y"].Value;
			string _xValue = _xmlGrand.Attributes["x"].Value;

			float _xFloat;
			float.TryParse(_xValue, out _xFloat);

			float _yFloat;
			float.TryParse(_yValue, out _yFloat);
			// The map y is scaled by a quarter and shifted by one: y 40 gives z 11, and the camera
			// then sits at z 12.7. A value that fails to parse becomes 0.
			_yFloat = (_yFloat*0.25f)+1;

			_eventNodePositionX = _xFloat;
			_eventNodePositionZ = _yFloat;

			_mainCamera.transform.position = new Vector3(_xFloat, 139.9443f, _yFloat+1.7f);

			HeroPositionSet(_hero1Position, _hero1);
			HeroPositionSet(_hero2Position, _hero2);
			HeroPositionSet(_hero3Position, _hero3);
			HeroPositionSet(_hero4Position, _hero4);
			HeroPositionSet(_hero5Position, _hero5);
			HeroPositionSet(_hero6Position, _hero6);

			Debug.Log(_xFloat+"/"+_yFloat);
		}

		if(Input.GetKeyUp(KeyCode.O))
		{
			HeroPositionReset();
		}
	}

	/// <summary>
	/// Turns an "x,y" offset into a world position at height 50. x is scaled by 5.8. y is scaled by
	/// 8 when zero or negative and by 3 when positive, so "1,2" gives offset (5.8, 6) and "1,-0.5"
	/// gives (5.8, -4). A non-positive value times 8 stays non-positive, so the second test never
	/// scales it again. The invariant culture makes the period the decimal mark.
	/// </summary>
	void HeroPositionSet(string _heroPosition, GameObject _heroObj)
	{
		if(_heroPosition != string.Empty)
		{
			string[] _splitString = _heroPosition.Split(","[0]);
			string _xString = _splitString[0];
			string _yString = _splitString[1];

			float _xFloat;
			float.TryParse(_xString, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out _xFloat);

			float _yFloat;
			float.TryParse(_yString, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out _yFloat);


			_xFloat = _xFloat*5.8f;

			if(_yFloat <= 0)
				_yFloat = _yFloat*8;

			if(_yFloat > 0)
				_yFloat = _yFloat*3;

			Debug.Log(_xFloat+"/"+_yFloat);

			_heroObj.transform.position = new Vector3(_eventNodePositionX+_xFloat, 50f, _eventNodePositionZ+_yFloat);
		}
	}

	void HeroPositionRead()
	{
		_hero1Position = XmlEachDataRead("MapStoryViewer.xml", "Map[@ID='"+_mapNumber+"']/Event[@EventNum='"+_eventNumber+"']", "Hero1Position");
		_hero2Position = XmlEachDataRead("MapStoryViewer.xml", "Map[@ID='"+_mapNumber+"']/Event[@EventNum='"+_eventNumber+"']", "Hero2Position");
		_hero3Position = XmlEachDataRead("MapStoryViewer.xml", "Map[@ID='"+_mapNumber+"']/Event[@EventNum='"+_eventNumber+"']", "Hero3Position");
		_hero4Position = XmlEachDataRead("MapStoryViewer.xml", "Map[@ID='"+_mapNumber+"']/Event[@EventNum='"+_eventNumber+"']", "Hero4Position");
		_hero5Position = XmlEachDataRead("MapStoryViewer.xml", "Map[@ID='"+_mapNumber+"']/Event[@EventNum='"+_eventNumber+"']", "Hero5Position");
		_hero6Position = XmlEachDataRead("MapStoryViewer.xml", "Map[@ID='"+_mapNumber+"']/Event[@EventNum='"+_eventNumber+"']", "Hero6Position");
		_nodeNumber = XmlEachDataRead("MapStoryViewer.xml", "Map[@ID='"+_mapNumber+"']/Event[@EventNum='"+_eventNumber+"']", "NodeNum");
	}

	void HeroPositionReset()
	{
		// Together, the parked position and the empty offsets mean HeroPositionSet skips any hero
		// that the next read leaves empty.
		_hero1.transform.position = new Vector3(-1600, 0, 0);
		_hero2.transform.position = new Vector3(-1600, 0, 0);
		_hero3.transform.position = new Vector3(-1600, 0, 0);
		_hero4.transform.position = new Vector3(-1600, 0, 0);
		_hero5.transform.position = new Vector3(-1600, 0, 0);
		_hero6.transform.position = new Vector3(-1600, 0, 0);

		_hero1Position = string.Empty;
		_hero2Position = string.Empty;
		_hero3Position = string.Empty;
		_hero4Position = string.Empty;
		_hero5Position = string.Empty;
		_hero6Position = string.Empty;
	}

	/// <summary>
	/// Returns the named attribute of the last node matching "/rows/" plus _rootName. If no node
	/// matches, it returns an empty string.
	/// </summary>
	public static string XmlEachDataRead(string _xmlFileName, string _rootName, string _assetName)
	{
		string _value = string.Empty;

		string _path = pathForDocumentsFile(_xmlFileName);

		XmlDocument _xmlDoc = new XmlDocument();

		_xmlDoc.Load(_path);

		string _root = "/rows/"+_rootName;

		XmlNodeList _xmlNodeList = _xmlDoc.SelectNodes(_root);

		foreach(XmlNode _xmlNode in _xmlNodeList)
			_value = _xmlNode.Attributes[_assetName].Value;

		return _value;
	}

	/// <summary>
	/// Writes _count into the named attribute of every matching node and saves back to the same
	/// path. With no match, the file is rewritten unchanged.
	/// </summary>
	public static void XmlEachDataSave(string _xmlFileName, string _rootName, string _assetName, string _count)
	{
		string _path = pathForDocumentsFile(_xmlFileName);

		XmlDocument _xmlDoc = new XmlDocument();
		
		_xmlDoc.Load(_path);
		
		string _root = "/rows/"+_rootName;
		
		XmlNodeList _xmlNodeList = _xmlDoc.SelectNodes(_root);
		
		foreach(XmlNode _xmlNode in _xmlNodeList)
		{
			_xmlNode.Attributes[_assetName].Value = _count;
		}

		_xmlDoc.Save(_path);
	}

	public static string XmlStaticEachDataRead(TextAsset _xmlFile, string _rootName, string _assetName)
	{
		string _value = string.Empty;

		XmlDocument _xmlDoc = new XmlDocument();

		_xmlDoc.LoadXml(_xmlFile.text);

		string _root = "/rows/"+_rootName;
		
		XmlNodeList _xmlNodeList = _xmlDoc.SelectNodes(_root);
		
		foreach(XmlNode _xmlNode in _xmlNodeList)
			_value = _xmlNode.Attributes[_assetName].Value;

		return _value;
	}

	public static string pathForDocumentsFile(string filename)
	{
		// On iOS the data path loses its last five characters and then its final segment, and
		// Documents is appended to what remains. Android uses the persistent data path, and other
		// platforms use StreamingAssets under the data path.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			string _path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			
			_path = _path.Substring(0, _path.LastIndexOf('/'));
			
			return Path.Combine(Path.Combine(_path, "Documents"), filename);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			string _path = Application.persistentDataPath+"/";
			
			return Path.Combine(_path, filename);
		}
		else
		{
			string _path = Application.dataPath+"/StreamingAssets/";
			
			return Path.Combine(_path, filename);
		}
	}
}
