using UnityEngine;

/// <summary>
/// On a map node object: the tile it stands on, so node events can move the tile with the node.
/// </summary>
public class NodeControlComponent : MonoBehaviour
{
	public TileData _tileData;
}
