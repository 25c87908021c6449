/*
 * Holds everything placed on one grid cell: its coordinates, base tile index, height and flip
 * flag, plus several groups of dictionaries keyed by layer number. Each group (sub tiles, tile
 * tool objects, upper tool objects, tile objects, upper objects, nodes) is a set of parallel
 * dictionaries that TileMap fills together, so a key present in one dictionary of a group is
 * expected in the others. Instance dictionaries get a null entry per layer when the layer is added
 * and later hold spawned scene objects.
 */
using System.Collections.Generic;

using UnityEngine;

public class TileData
{
	/// <summary>
	/// Grid column and row; TileMap treats the pair as unique across its list and finds cells by
	/// it.
	/// </summary>
	public int _x;
	public int _y;
	public int _tileindex;
	/// <summary>
	/// Base height; TileMap adds each layer's stored height on top of it when placing layered
	/// items.
	/// </summary>
	public float _tileHeight;
	public bool _tileReverse;
	
	/// <summary>
	/// Sub-tile index per layer; its keys are shared with the three dictionaries below.
	/// </summary>
	public Dictionary<int, int> _tileSubIndex = new Dictionary<int, int>();
	public Dictionary<int, float> _tileSubHeights = new Dictionary<int, float>();
	public Dictionary<int, bool> _tileSubReverses = new Dictionary<int, bool>();
	public Dictionary<int, Transform> _tileSubInstances = new Dictionary<int, Transform>();

	public Dictionary<int, int> _tileTkObjIndex = new Dictionary<int,int>();
	public Dictionary<int, float> _tileTkObjHeights = new Dictionary<int, float>();
	public Dictionary<int, bool> _tileTkObjReverse = new Dictionary<int, bool>();
	public Dictionary<int, Transform> _tileTkObjInstances = new Dictionary<int, Transform>();
	
	public Dictionary<int, int> _upperTkObjIndex = new Dictionary<int, int>();
	public Dictionary<int, float> _upperTkObjHeights = new Dictionary<int, float>();
	/// <summary>
	/// Horizontal offset added to x when an upper tool object is placed.
	/// </summary>
	public Dictionary<int, float> _upperTkObjSliders = new Dictionary<int, float>();
	public Dictionary<int, float> _upperTkObjRotates = new Dictionary<int, float>();
	public Dictionary<int, Transform> _upperTkObjInstances = new Dictionary<int, Transform>();
	
	/// <summary>
	/// Node grid indices and height per layer; AddNodeData keeps the X, Y and height dictionaries
	/// on the same keys.
	/// </summary>
	public Dictionary<int, int> _nodeIndexXs = new Dictionary<int, int>();
	public Dictionary<int, int> _nodeIndexYs = new Dictionary<int, int>();
	public Dictionary<int, float> _nodeHeights = new Dictionary<int, float>();

	public Dictionary<int, Transform> _tileObjPrefabs = new Dictionary<int, Transform>();
	public Dictionary<int, Transform> _tileObjInstances = new Dictionary<int, Transform>();
	public Dictionary<int, float> _tileObjHeights = new Dictionary<int, float>();
	public Dictionary<int, bool> _tileObjReverse = new Dictionary<int, bool>();

	public Dictionary<int, Transform> _upperObjPrefabs = new Dictionary<int, Transform>();
	public Dictionary<int, Transform> _upperObjInstances = new Dictionary<int, Transform>();
	public Dictionary<int, float> _upperObjHeights = new Dictionary<int, float>();
	public Dictionary<int, float> _upperObjSliders = new Dictionary<int, float>();
	public Dictionary<int, float> _upperObjRotates = new Dictionary<int, float>();

	//////////////////////////////////////////
	public Transform _tileInstance;
	
	/// <summary>
	/// AddNodeData adds a null slot here the first time a layer receives a node.
	/// </summary>
	public Dictionary<int, Transform> _nodeInstances = new Dictionary<int, Transform>();

	//////////////////////////////////////////
	public Vector3 _tilePosition;

	//////////////////////////////////////////
	public void Clear()
	{
		// Only the layer dictionaries are emptied here; any Transforms they referenced are not
		// destroyed by this method.
		_tileSubIndex.Clear();
		_tileSubInstances.Clear();
		_tileSubHeights.Clear();
		_tileSubReverses.Clear();
		_tileTkObjIndex.Clear();
		_tileTkObjInstances.Clear();
		_tileTkObjHeights.Clear();
		_tileTkObjReverse.Clear();
		_upperTkObjIndex.Clear();
		_upperTkObjInstances.Clear();
		_upperTkObjHeights.Clear();
		_upperTkObjSliders.Clear();
		_upperTkObjRotates.Clear();
		_tileObjPrefabs.Clear();
		_tileObjInstances.Clear();
		_tileObjHeights.Clear();
		_tileObjReverse.Clear();
		_upperObjPrefabs.Clear();
		_upperObjInstances.Clear();
		_upperObjHeights.Clear();
		_upperObjSliders.Clear();
		_upperObjRotates.Clear();
		_nodeIndexXs.Clear();
		_nodeIndexYs.Clear();
		_nodeHeights.Clear();
	}
}
