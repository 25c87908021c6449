/*
 * On Awake, creates one object for each entry in _linkObject from the Hero/ resource of the same
 * name, and destroys those objects when this component is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class WantedCreateObject : MonoBehaviour
{
	public GameObject[] _linkObject;
	List<GameObject> _addHeroObject = new List<GameObject>();

	void Awake()
	{
		for (int i = 0; i < _linkObject.Length; ++i)
		{
			// The resource path is Hero/ plus the linked object's name, and the linked object
			// itself is passed to Util.CreateGameObject; the result is then reset to the local
			// origin and unit scale.
			GameObject go = Util.CreateGameObject(ResourcesBundle.Load("Hero/" + _linkObject[i].name), _linkObject[i], false);

			go.SetActive(true);
			Transform tr = go.transform;
			tr.localPosition = Vector3.zero;
			tr.localScale = Vector3.one;
			_addHeroObject.Add(go);
		}
	}

	void OnDestroy()
	{
		for (int i = 0; i < _addHeroObject.Count; ++i)
		{
			Destroy(_addHeroObject[i]);
		}

		_addHeroObject.Clear();
	}
}
