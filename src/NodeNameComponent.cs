using UnityEngine;

/// <summary>
/// On a map node object: the tile sprite drawn for it, its normal and lit sprite names, and the
/// name of the effect played when a marker lands on it.
/// </summary>
public class NodeNameComponent : MonoBehaviour
{
	public string eventName;
	public string nodeNameNormal;
	public string nodeNameLight;
	public GameObject linknodeTkObject;
}
