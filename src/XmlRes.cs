/*
 * Loads XML text assets from the resource bundle into cached XmlDocuments with external resolution
 * turned off, and unloads each TextAsset once it is parsed. ClientData is parsed once, on the
 * first request. HeroActionViewer can be parsed again on demand through ReloadHeroActionViewerDoc.
 */
using System.Security.Cryptography;
using System.Xml;
using UnityEngine;


public class XmlRes
{
	private static XmlDocument _clientDataDoc = null;

	public static void Init()
	{
		GetClientDataResNode();
	}

	public static XmlNode GetClientDataResNode()
	{
		if (_clientDataDoc == null)
		{
			TextAsset textAsset = ResourcesBundle.Load("ClientData", typeof(TextAsset)) as TextAsset;
			_clientDataDoc = new XmlDocument();
			_clientDataDoc.XmlResolver = null;
			_clientDataDoc.LoadXml(textAsset.text);
			ResourcesBundle.UnloadAsset(textAsset);
		}

		return _clientDataDoc.DocumentElement;
	}

	private static XmlDocument _heroActionViewerDoc;
	public static void ReloadHeroActionViewerDoc()
	{
		if (_heroActionViewerDoc == null)
		{
			_heroActionViewerDoc = new XmlDocument();
		}

		TextAsset textAsset = ResourcesBundle.Load("HeroActionViewer", typeof(TextAsset)) as TextAsset;
		_heroActionViewerDoc.XmlResolver = null;
		_heroActionViewerDoc.LoadXml(textAsset.text);
		ResourcesBundle.UnloadAsset(textAsset);
	}

	/// <summary>
	/// The first call creates the document and loads it; later calls return the cached root, which
	/// changes only after a reload.
	/// </summary>
	public static XmlNode GetHeroActionViewerResNode()
	{
		if (_heroActionViewerDoc == null)
		{
			_heroActionViewerDoc = new XmlDocument();
			ReloadHeroActionViewerDoc();
		}

		return _heroActionViewerDoc.DocumentElement;
	}
}
