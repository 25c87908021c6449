/*
 * Keeps a flat list of TileData cells for a staggered tile grid and turns cell coordinates into
 * world positions. Editing starts with AddTileData, which creates a cell from the current brush
 * fields, then the Add*Data methods attach per-layer items to that cell by its list index, again
 * copying brush values such as height, flip, slider and rotation. GetIndex maps coordinates back
 * to that index. GetToolPosition and GetGamePosition place items with odd rows shifted half a tile
 * and a depth value ordered by row, column and layer. Clear and SetRain create and remove the
 * background and rain scene objects.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TileMap : MonoBehaviour
{
	/// <summary>
	/// World size of one tile; scales column spacing, row spacing and the odd-row shift.
	/// </summary>
	public float _tileSize = 1.0f;
	/// <summary>
	/// Row stride in the depth formula and the column bound in IsInRound; multiplied by _maxTileY
	/// it also sets the per-layer depth band for upper items.
	/// </summary>
	public int _maxTileX = 64;
	public int _maxTileY = 100;
	////////////////////////////////////////////
	public string _tileSetName = string.Empty;
	public GameObject _tileSet;
	
	public float _tileColorRate = 0.0f;
	public float _tileTkObjColorRate = 0.0f;
	public float _upperTkObjColorRate = 0.5f;
	public float _tileObjColorRate = 0.0f;
	public float _upperObjColorRate = 0.5f;
	
	public Color _tileVertexColor = new Color(1,1,1,1);
	public Color _tilePixelColor = new Color(0,0,0,1);

	public Color _tileTkObjVertexColor = new Color(1,1,1,1);
	public Color _tileTkObjPixelColor = new Color(0,0,0,1);
			
	public Color _upperTkObjVertexColor = new Color(1,1,1,1);
	public Color _upperTkObjPixelColor = new Color(0,0,0,1);
	
	public Color _tileObjPixelColor = new Color(0, 0, 0, 1);
	public Color _upperObjPixelColor = new Color(0, 0, 0, 1);
	
	////////////////////////////////////////////
	
	public TileSet _tileObjectSet;
	public TileSet _upperObjectSet;

	public Transform _backGroundTexPrefab1;
	public bool _backGroundForward1 = false;
	public Transform _backGroundTexPrefab2;
	public bool _backGroundForward2 = false;
	public Transform _backGroundTexPrefab3;
	public bool _backGroundForward3 = false;
	public bool _rain = false;
		
	/// <summary>
	/// Cells in insertion order; the list position is the index every other method takes, so
	/// removing or reordering entries shifts indices held elsewhere.
	/// </summary>
	public List<TileData> _tileData = new List<TileData>();
	
	////////////////////////////////////////////
	public float _tilePixelSizeX = 1.0f;
	public float _tilePixelSizeY = 1.0f;
	/// <summary>
	/// Odd-row x shift and row spacing, both as fractions of _tileSize.
	/// </summary>
	public float _tileOffsetX = 0.5f;
	public float _tileOffsetY = 0.5f;
	
	/////////////////////////////////////////////
	public float _tileHeight = 0.0f;
	/// <summary>
	/// Brush values: AddTileData and the Add*Data methods copy these into new or replaced entries,
	/// so they must be set before those calls.
	/// </summary>
	public bool _tileReverse = false;
	public int _nTileSubLayer = 0;
	public float _fTileSubHeight = 0.0f;
	public bool _bTileSubReverse = false;
	
	public int _nTileTkObjLayer = 0;
	public float _fTileTkObjHeight = 0.0f;
	public bool _bTileTkObjReverse = false;
	
	public int _nUpperTkObjLayer = 0;
	public float _fUpperTkObjHeight = 0.0f;
	public float _fUpperTkObjSlider = 0.0f;
	public float _fUpperTkObjRotate = 0.0f;
	
	public int _nTileObjLayer = 0;
	public float _fTileObjHeight = 0.0f;
	public bool _bTileObjReverse = false;
	
	public int _nUpperObjLayer = 0;
	public float _fUpperObjHeight = 0.0f;
	public float _fUpperObjSlider = 0.0f;
	public float _fUpperObjRotate = 0.0f;
	
	public int _nNodeLayer = 0;
	public float _fNodeHeight = 0.0f;
	public int _nNodeIndexX = 0;
	public int _nNodeIndexY = 0;
	public int _tileIndex = 0;
	public int _tileTkObjIndex = 0;
	public int _upperTkObjIndex = 0;
	
	public Transform _tileObjectPrefab;
	public Transform _upperObjectPrefab;
	public Transform _nodeObjectPrefab;
	
	//////////////////////////////////////////////////////////	
	public Transform _backGroundInstance1;
	public Transform _backGroundInstance2;
	public Transform _backGroundInstance3;

	public GameObject _rainObject;

	////////////////////////////////////////////////////////////
	public void Clear()
	{
		// Each cell's dictionaries are emptied before the list itself is cleared.
		for (int i = 0; i < _tileData.Count; ++i)
		{
			_tileData[i].Clear();
		}
		_tileData.Clear();
		if (_backGroundInstance1 != null)
		{
			// DestroyImmediate removes the object at once rather than at end of frame, so the
			// reference can be nulled right after.
			GameObject.DestroyImmediate(_backGroundInstance1.gameObject);
			_backGroundInstance1 = null;
		}
		if (_backGroundInstance2 != null)
		{
			GameObject.DestroyImmediate(_backGroundInstance2.gameObject);
			_backGroundInstance2 = null;
		}
		if (_backGroundInstance3 != null)
		{
			GameObject.DestroyImmediate(_backGroundInstance3.gameObject);
			_backGroundInstance3 = null;
		}
		if (_rainObject != null)
		{
			GameObject.DestroyImmediate(_rainObject);
			_rainObject = null;
		}
		// Prefab and tile set fields are only unassigned; no asset is destroyed.
		if (_backGroundTexPrefab1 != null)
		{
			_backGroundTexPrefab1 = null;
		}
		if (_backGroundTexPrefab2 != null)
		{
			_backGroundTexPrefab2 = null;
		}
		if (_backGroundTexPrefab3 != null)
		{
			_backGroundTexPrefab3 = null;
		}
		if (_tileSet != null)
		{
			_tileSet = null;
		}
		if (_upperObjectSet != null)
		{
			_upperObjectSet = null;
		}
		if (_tileObjectSet != null)
		{
			_tileObjectSet = null;
		}
	}
	
	///////////////////////////////////////////////////
	public int GetIndex(int x, int y)
	{
		// Linear scan; the first match wins, and -1 means no cell has these coordinates.
		for (int i = 0; i < _tileData.Count; ++i)
		{
			if (_tileData[i]._x == x && _tileData[i]._y == y)
			{
				return i;
			}
		}
		return (-1);
	}
	public TileData GetTileData(int nIndex)
	{
		// An out-of-range index on either side yields null instead of throwing.
		if (nIndex >= _tileData.Count)
		{
			return null;
		}
		if (nIndex < 0)
		{
			return null;
		}
		return _tileData[nIndex];
	}
	
	///////////////////////////////////////////////////////
	public void GetPosition(int index, out int x, out int y)
	{
		// No range check here; the List indexer throws on a bad index.
		TileData data = _tileData[index];
		x = data._x;
		y = data._y;
	}
	
	////////////////////
	public bool AddTileData(int x, int y, int index)
	{
		// Coordinates must be unique: a duplicate fires Util.Assert and returns false without
		// adding anything.
		foreach (TileData data in _tileData)
		{
			if (data._x == x && data._y == y)
			{
				Util.Assert(false, string.Empty);
				return false;
			}
		}
		TileData newData = new TileData();
		newData._x = x;
		newData._y = y;
		// The new cell takes its height and flip from the brush fields, not from arguments.
		newData._tileHeight = _tileHeight;
		newData._tileindex = index;
		newData._tileReverse = _tileReverse;
		_tileData.Add(newData);
		return true;
	}

	////////////////////
	public void AddTileSubData(int index, int layer, int objIndex)
	{
		// Indices past the end are ignored silently; callers must keep the index non-negative.
		if (index >= _tileData.Count)
		{
			return;
		}
		// The first item on a layer adds entries to all four dictionaries, with a null instance
		// slot and the brush height and flip.
		if (_tileData[index]._tileSubIndex.ContainsKey(layer) == false)
		{
			_tileData[index]._tileSubIndex.Add(layer, objIndex);
			_tileData[index]._tileSubInstances.Add(layer, null);
			_tileData[index]._tileSubHeights.Add(layer, _fTileSubHeight);
			_tileData[index]._tileSubReverses.Add(layer, _bTileSubReverse);
		}
		else
		{
			// Re-adding the same index on an existing layer changes nothing, so the stored height
			// and flip survive; a different index overwrites index, height and flip but keeps the
			// instance entry.
			if(_tileData[index]._tileSubIndex[layer] != objIndex)
			{
				_tileData[index]._tileSubIndex[layer] = objIndex;
				_tileData[index]._tileSubHeights[layer] = _fTileSubHeight;
				_tileData[index]._tileSubReverses[layer] = _bTileSubReverse;
			}
		}
	}

	////////////////////
	public void AddTileTkObjectData(int index, int layer, int objIndex)
	{
		if (index >= _tileData.Count)
		{
			return;
		}
		// Same add-or-replace rule as AddTileSubData, using the tool-object brush values.
		if (_tileData[index]._tileTkObjIndex.ContainsKey(layer) == false)
		{
			_tileData[index]._tileTkObjIndex.Add(layer, objIndex);
			_tileData[index]._tileTkObjInstances.Add(layer, null);
			_tileData[index]._tileTkObjHeights.Add(layer, _fTileTkObjHeight);
			_tileData[index]._tileTkObjReverse.Add(layer, _bTileTkObjReverse);
		}
		else
		{
			if(_tileData[index]._tileTkObjIndex[layer] != objIndex)
			{
				_tileData[index]._tileTkObjIndex[layer] = objIndex;
				_tileData[index]._tileTkObjHeights[layer] = _fTileTkObjHeight;
				_tileData[index]._tileTkObjReverse[layer] = _bTileTkObjReverse;
			}
		}
	}
	////////////////////
	public void AddUpperTkObjectData(int index, int layer, int objIndex)
	{
		if (index >= _tileData.Count)
		{
			return;
		}
		// Same add-or-replace rule; new or replaced entries also take slider and rotation values
		// from the brush.
		if (_tileData[index]._upperTkObjIndex.ContainsKey(layer) == false)
		{
			_tileData[index]._upperTkObjIndex.Add(layer, objIndex);
			_tileData[index]._upperTkObjInstances.Add(layer, null);
			_tileData[index]._upperTkObjHeights.Add(layer, _fUpperTkObjHeight);
			_tileData[index]._upperTkObjSliders.Add(layer, _fUpperObjSlider);
			_tileData[index]._upperTkObjRotates.Add(layer, _fUpperObjRotate);
		}
		else
		{
			if(_tileData[index]._upperTkObjIndex[layer] != objIndex)
			{
				_tileData[index]._upperTkObjIndex[layer] = objIndex;
				_tileData[index]._upperTkObjHeights[layer] = _fUpperTkObjHeight;
				_tileData[index]._upperTkObjSliders[layer] = _fUpperObjSlider;
				_tileData[index]._upperTkObjRotates[layer] = _fUpperObjRotate;
			}
		}
	}
	
	////////////////////
	public void AddTileObjectData(int index, int layer, Transform prefab)
	{
		if (index >= _tileData.Count)
		{
			return;
		}
		// Layers are compared by prefab reference, with the same add-or-replace rule as the
		// index-based methods.
		if (_tileData[index]._tileObjPrefabs.ContainsKey(layer) == false)
		{
			_tileData[index]._tileObjPrefabs.Add(layer, prefab);
			_tileData[index]._tileObjInstances.Add(layer, null);
			_tileData[index]._tileObjHeights.Add(layer, _fTileObjHeight);
			_tileData[index]._tileObjReverse.Add(layer, _bTileObjReverse);
		}
		else
		{
			if(_tileData[index]._tileObjPrefabs[layer] != prefab)
			{
				_tileData[index]._tileObjPrefabs[layer] = prefab;
				_tileData[index]._tileObjHeights[layer] = _fTileObjHeight;
				_tileData[index]._tileObjReverse[layer] = _bTileObjReverse;
			}
		}
	}

	////////////////////
	public void AddUpperObjectData(int index, int layer, Transform prefab)
	{
		if (index >= _tileData.Count)
		{
			return;
		}
		// Same add-or-replace rule for upper objects, taking height, slider and rotation from the
		// brush.
		if (_tileData[index]._upperObjPrefabs.ContainsKey(layer) == false)
		{
			_tileData[index]._upperObjPrefabs.Add(layer, prefab);
			_tileData[index]._upperObjInstances.Add(layer, null);
			_tileData[index]._upperObjHeights.Add(layer, _fUpperObjHeight);
			_tileData[index]._upperObjSliders.Add(layer, _fUpperObjSlider);
			_tileData[index]._upperObjRotates.Add(layer, _fUpperObjRotate);
		}
		else
		{
			if(_tileData[index]._upperObjPrefabs[layer] != prefab)
			{
				_tileData[index]._upperObjPrefabs[layer] = prefab;
				_tileData[index]._upperObjHeights[layer] = _fUpperObjHeight;
				_tileData[index]._upperObjSliders[layer] = _fUpperObjSlider;
				_tileData[index]._upperObjRotates[layer] = _fUpperObjRotate;
			}
		}
	}

	////////////////////
	public void AddNodeData(int index, int nodeIndexX, int nodeIndexY, float height, int layer)
	{
		if (index >= _tileData.Count)
		{
			return;
		}
		// Node data is always overwritten, unlike the other Add methods: existing entries are
		// removed and re-added with the given values, and height comes from the argument rather
		// than the brush. An instance slot is added only for a layer seen the first time.
		if (_tileData[index]._nodeIndexXs.ContainsKey(layer) == true)
		{
			_tileData[index]._nodeIndexXs.Remove(layer);
			_tileData[index]._nodeIndexYs.Remove(layer);
			_tileData[index]._nodeHeights.Remove(layer);
		}
		else
		{
			_tileData[index]._nodeInstances.Add(layer, null);
		}
		_tileData[index]._nodeIndexXs.Add(layer, nodeIndexX);
		_tileData[index]._nodeIndexYs.Add(layer, nodeIndexY);
		_tileData[index]._nodeHeights.Add(layer, height);		
	}
	
	////////////////////
	public int AddCopyNode(TileData copyData)
	{
		// Builds an independent cell with the same coordinates, base values and layer
		// dictionaries; instance slots are set to null, so the copy owns no scene objects yet. No
		// duplicate-coordinate check is made, unlike AddTileData.
		TileData newData = new TileData();
		newData._x = copyData._x;
		newData._y = copyData._y;
		newData._tileHeight = copyData._tileHeight;
		newData._tileindex = copyData._tileindex;
		newData._tileReverse = copyData._tileReverse;
		foreach (KeyValuePair<int, int> item in copyData._tileSubIndex)
		{
			newData._tileSubIndex.Add(item.Key, item.Value);
			newData._tileSubInstances.Add(item.Key, null);
		}
		foreach (KeyValuePair<int, float> item in copyData._tileSubHeights)
		{
			newData._tileSubHeights.Add(item.Key, item.Value);
		}
		foreach (KeyValuePair<int, bool> item in copyData._tileSubReverses)
		{
			newData._tileSubReverses.Add(item.Key, item.Value);
		}
		foreach (KeyValuePair<int, int> item in copyData._tileTkObjIndex)
		{
			newData._tileTkObjIndex.Add(item.Key, item.Value);
			newData._tileTkObjInstances.Add(item.Key, null);
		}
		foreach (KeyValuePair<int, float> item in copyData._tileTkObjHeights)
		{
			newData._tileTkObjHeights.Add(item.Key, item.Value);
		}
		foreach (KeyValuePair<int, bool> item in copyData._tileTkObjReverse)
		{
			newData._tileTkObjReverse.Add(item.Key, item.Value);
		}
		foreach (KeyValuePair<int, int> item in copyData._upperTkObjIndex)
		{
			newData._upperTkObjIndex.Add(item.Key, item.Value);
			newData._upperTkObjInstances.Add(item.Key, null);
		}
		foreach (KeyValuePair<int, float> item in copyData._upperTkObjHeights)
		{
			newData._upperTkObjHeights.Add(item.Key, item.Value);
		}
		foreach (KeyValuePair<int, float> item in copyData._upperTkObjSliders)
		{
			newData._upperTkObjSliders.Add(item.Key, item.Value);
		}
		foreach (KeyValuePair<int, float> item in copyData._upperTkObjRotates)
		{
			newData._upperTkObjRotates.Add(item.Key, item.Value);
		}
		foreach (KeyValuePair<int, Transform> item in copyData._tileObjPrefabs)
		{
			newData._tileObjPrefabs.Add(item.Key, item.Value);
			newData._tileObjInstances.Add(item.Key, null);
		}
		foreach (KeyValuePair<int, float> item in copyData._tileObjHeights)
		{
			newData._tileObjHeights.Add(item.Key, item.Value);
		}
		foreach (KeyValuePair<int, bool> item in copyData._tileObjReverse)
		{
			newData._tileObjReverse.Add(item.Key, item.Value);
		}
		foreach (KeyValuePair<int, Transform> item in copyData._upperObjPrefabs)
		{
			newData._upperObjPrefabs.Add(item.Key, item.Value);
			newData._upperObjInstances.Add(item.Key, null);
		}
		foreach (KeyValuePair<int, float> item in copyData._upperObjHeights)
		{
			newData._upperObjHeights.Add(item.Key, item.Value);
		}
		foreach (KeyValuePair<int, float> item in copyData._upperObjSliders)
		{
			newData._upperObjSliders.Add(item.Key, item.Value);
		}
		foreach (KeyValuePair<int, float> item in copyData._upperObjRotates)
		{
			newData._upperObjRotates.Add(item.Key, item.Value);
		}
		_tileData.Add(newData);

		// The copy is appended, so its index is the last list position.
		return _tileData.Count - 1;
	}
	
	////////////////////
	public bool IsNodeIndex(int indexX, int indexY)
	{
		// True if any cell has a node on any layer at (indexX, indexY); the lookup relies on
		// _nodeIndexYs holding every key of _nodeIndexXs.
		foreach (TileData data in _tileData)
		{
			foreach (KeyValuePair<int, int> test in data._nodeIndexXs)
			{
				if (test.Value == indexX)
				{
					if (data._nodeIndexYs[test.Key] == indexY)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	////////////////////
	public Vector3 GetTilePosition(int index)
	{
		TileData data = _tileData[index];
		// Example with _tileSize 1 and both offsets 0.5: cell (2, -3) gives (2, -1.5, 0); -3 % 2
		// is -1 in C#, so Abs catches negative odd rows and x becomes 2.5.
		float positionX = ((float)data._x) * _tileSize;
		float positionZ = ((float)data._y);
		Vector3 position = new Vector3(positionX, positionZ * (_tileSize * _tileOffsetY), 0.0f);
		if (Mathf.Abs(positionZ % 2) > 0f)
		{
			position.x += (_tileSize * _tileOffsetX);
		}
		return position;
	}
	
	////////////////////
	public Vector3 GetToolPosition(int index, int layer, int type)
	{
		TileData data = _tileData[index];
		float positionX = ((float)data._x) * _tileSize;
		float positionZ = ((float)data._y);
		float positionY = 0.0f;
		
		// Depth goes in z: types 0, 1, 3 and 6 use (x + _maxTileX * |y|) * 0.001 plus layer *
		// 0.0001. Example with _maxTileX 64, x 2, y -3, layer 1: (2 + 192) * 0.001 + 0.0001 =
		// 0.1941.
		switch (type)
		{
			case 0:
			case 1:
			case 3:
			case 6:
				positionY = (positionX + _maxTileX * Mathf.Abs(positionZ)) * 0.001f + (layer) * 0.0001f;
				break;
			// Types 2 and 4 add a band of _maxTileX * _maxTileY per layer before scaling: with 64
			// by 100 and layer 1, the cell above gives (6400 + 194) * 0.001 = 6.594, keeping each
			// upper layer's depth apart from every cell of lower layers.
			case 2:
			case 4:
				float v = ((float)(_maxTileX * _maxTileY) * (float)layer); 
				positionY = ((float)v + (positionX + _maxTileX * Mathf.Abs(positionZ))) * 0.001f;
				break;
			// Type 5 adds a fixed offset of about half a layer step.
			case 5:
				positionY = (positionX + _maxTileX * Mathf.Abs(positionZ)) * 0.001f + 0.00049999997f;
				break;
		}
			
		float height = 0.0f;
		float offset = 0.0f;
		// Layers are 1-based here: layer n reads the value stored under key n - 1, and a missing
		// key makes the Dictionary indexer throw KeyNotFoundException. Type 0 with a layer above
		// zero reads nothing and keeps the base height.
		if (layer > 0)
		{
			float test = 0.0f;
			
			switch (type)
			{
				case 1:
					test = data._tileTkObjHeights[layer - 1];
					break;
				case 2:
					test = data._upperTkObjHeights[layer - 1];
					offset = data._upperTkObjSliders[layer - 1];
					break;
				case 3:
					test = data._tileObjHeights[layer - 1];
					break;
				case 4:
					test = data._upperObjHeights[layer - 1];
					offset = data._upperObjSliders[layer - 1];
					break;
				case 5:
					test = data._nodeHeights[layer - 1];
					break;
				case 6:
					test = data._tileSubHeights[layer - 1];
					break;
			}		
			height = data._tileHeight + test;
		}
		else
		{
			height = data._tileHeight;
		}
		// Height raises the row's y and the slider shifts x; the depth value goes into z
		// unchanged.
		Vector3 position = new Vector3(positionX + offset, positionZ * (_tileSize * _tileOffsetY) + height, positionY);
		if (Mathf.Abs(positionZ % 2) > 0f)
		{
			position.x += (_tileSize * _tileOffsetX);
		}
		return position;
	}
	
	////////////////////
	public Vector3 GetGamePosition(int index, int layer, int type)
	{
		TileData data = _tileData[index];
		float positionX = ((float)data._x) * _tileSize;
		float positionZ = ((float)data._y);
		
		// A negative layer is turned into its absolute value before both the depth and height
		// lookups.
		if (layer < 0)
		{
			layer = Math.Abs(layer);
		}
		float positionY = 0.0f;
		switch (type)
		{
			case 0:
			case 1:
			case 3:
			case 6:
				positionY = (positionX + _maxTileX * Mathf.Abs(positionZ)) * 0.001f + (layer) * 0.0001f;
				break;
			case 2:
			case 4:
				float v = ((float)(_maxTileX * _maxTileY) * (float)layer); 
				positionY = ((float)v + (positionX + _maxTileX * Mathf.Abs(positionZ))) * 0.001f;
				break;
			case 5:
				positionY = (positionX + _maxTileX * Mathf.Abs(positionZ)) * 0.001f + 0.00049999997f;
				break;
		}
			
		float height = 0.0f;
		float offset = 0.0f;
		if (layer > 0)
		{
			float test = 0.0f;
			switch (type)
			{
				case 1:
					test = data._tileTkObjHeights[layer - 1];
					break;
				case 2:
					test = data._upperTkObjHeights[layer - 1];
					offset = data._upperTkObjSliders[layer - 1];
					break;
				case 3:
					test = data._tileObjHeights[layer - 1];
					break;
				case 4:
					test = data._upperObjHeights[layer - 1];
					offset = data._upperObjSliders[layer - 1];
					break;
				case 5:
					// Unlike GetToolPosition, node and sub-tile heights are scaled by _tileSize
					// here.
					test = (data._nodeHeights[layer - 1] * _tileSize);
					break;
				case 6:
					test = (data._tileSubHeights[layer - 1] * _tileSize);
					break;
			}
			height = data._tileHeight + test;
		}
		else
		{
			height = data._tileHeight;
		}
		// Depth is negated in z, the opposite sign to GetToolPosition.
		Vector3 position = new Vector3(positionX + offset, positionZ * (_tileSize * _tileOffsetY) + height, -positionY);
		if (Mathf.Abs(positionZ % 2) > 0f)
		{
			position.x += (_tileSize * _tileOffsetX);
		}
		return position;
	}

	////////////////////
	public Vector3 GetGridPosition(int x, int y)
	{
		// Row stride and odd-row shift match GetTilePosition, but x is the raw column and the row
		// goes into z with y at zero.
		Vector3 position = new Vector3((float)x, 0.0f, (float)y * (_tileSize * _tileOffsetY));
		if (Mathf.Abs(y % 2) > 0)
		{
			position.x += (_tileSize * _tileOffsetX);
		}
		return position;
	}
	
	////////////////////
	public bool IsInRound(int x, int y)
	{
		// Valid columns are 0 to _maxTileX - 1; rows run downward from 0 to -(_maxTileY - 1), so
		// with _maxTileY 100 row -99 is inside and -100 is outside.
		if (x >= _maxTileX || x < 0)
		{
			return false;
		}
		if (y <= -(_maxTileY) || y > 0)
		{
			return false;
		}
		return true;
	}
	
	////////////////////
	public void SetCameraView(Vector3 pos)
	{
		// Only the first background instance follows the given position.
		if (_backGroundInstance1 != null)
		{
			_backGroundInstance1.localPosition = pos;
		}
	}
	
	////////////////////
	public void SetRain(bool flag, bool isTool)
	{
		// Enabling always replaces any existing rain object, so repeated calls do not stack;
		// isTool chooses which resource is loaded.
		_rain = flag;
		if (flag == true)
		{
			if (_rainObject != null)
			{
				// Destroy defers removal to the end of the frame, unlike the DestroyImmediate
				// calls in Clear.
				GameObject.Destroy(_rainObject);
				_rainObject = null;
			}
			if (isTool == true)
			{
				_rainObject = Util.CreateGameObject(ResourcesBundle.Load("MapData/ToolsRain"), null, true);		
			}
			else
			{
				_rainObject = Util.CreateGameObject(ResourcesBundle.Load("MapData/GameRain"), null, true);
			}
		}
		else
		{
			if (_rainObject != null)
			{
				GameObject.Destroy(_rainObject);
				_rainObject = null;
			}
		}
	}
}
