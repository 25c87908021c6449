/*
 * Loads a map by id into a TileMap and builds its scene objects: a root holding node markers and a
 * "Deco" object whose three children hold base tiles, tile objects and upper-layer objects.
 * CreateMapObject sets the order: binary load, node creation (which also fills each tile's game
 * position), layer parents, then ProcessMapData, which instantiates every tile's sprite and
 * decorations. CreateBackGround comes after that, since it parents rain under the Deco object and
 * reuses the render queue read from the first tile sprite. RebuildTileMap recreates missing tile
 * sprites, adds mesh combining to the tile layer and destroys the tracked tile instances, while
 * UpdateCullingTile refreshes backgrounds only when the map camera has moved.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class TileMapMgr
{
    //-----------------------------------------------------------------
    public GameObject _cullDecoGo;
	/// <summary>
	/// Layer parents created by ProcessDecoGo: base and sub tiles go under _tileGo, tile objects
	/// and tk objects under _tileObjectGo, rotated upper objects under _tileUpperGo.
	/// </summary>
	GameObject _tileGo;
	GameObject _tileObjectGo;
	GameObject _tileUpperGo;
    //-----------------------------------------------------------------
	public TileMap _tileMap = new TileMap();
    //-----------------------------------------------------------------
	public float _tileScale = 0.175f;
	/// <summary>
	/// Copied into the TileMap after loading; half of it becomes _tileOffsetX and it multiplies the
	/// loaded _tileOffsetY, so with 1 the X offset becomes 0.5 and Y keeps its loaded value.
	/// </summary>
	float _tileSize = 1;
    //-----------------------------------------------------------------
    MapXMLLoader _loader = new MapXMLLoader();
    /// <summary>
    /// Controllers of the up to three instantiated backgrounds, kept so UpdateCullingTile can
    /// refresh them; each stays null when its prefab is missing.
    /// </summary>
    MapBackGround _backGroundControl1;
    MapBackGround _backGroundControl2;
    MapBackGround _backGroundControl3;
    //-----------------------------------------------------------------
    float _cullOffsetSize = 2.5f;
    bool _firstUpdate;
    /// <summary>
    /// Camera position at the last refresh; starting at zero means a first call with the camera
    /// exactly at the origin refreshes nothing.
    /// </summary>
    Vector3 _oldPos = Vector3.zero;
    /// <summary>
    /// Stays -1 until ProcessMapData copies the render queue of the first tile sprite's shared
    /// material; it is then handed to the backgrounds and the rain material, and in Unity a
    /// material queue of -1 means the shader's own queue.
    /// </summary>
    int _renderQueue = -1;
    /// <summary>
    /// Set by ProcessMapData so RebuildTileMap only recreates base and sub tiles and does not
    /// duplicate each tile's objects and upper decorations.
    /// </summary>
    bool _decoBuilt;
    //-----------------------------------------------------------------
    public void SetCullOffsetSize(float size)
    {
        _cullOffsetSize = size;
    }
    //-----------------------------------------------------------------
    public void SetVisibleMap(bool visible)
    {
        // Hides or shows every layer and the rain together, because they are all children of the
        // Deco object; does nothing before the map is created.
        if (_cullDecoGo != null)
        {
            _cullDecoGo.SetActive(visible);
        }
    }
    //-----------------------------------------------------------------
    public void SetVisibleBackGround(bool visible)
    {
        // Each background instance is handled alike; a MapBackGround component is required on it,
        // and its UV animation plane is toggled along with the instance.
        if (_tileMap._backGroundInstance1 != null)
        {
            _tileMap._backGroundInstance1.gameObject.SetActive(visible);
            MapBackGround backGroundControl = _tileMap._backGroundInstance1.GetComponent<MapBackGround>();
            if (backGroundControl._uvAnimationPlane != null)
            {
                backGroundControl._uvAnimationPlane.SetActive(visible);
            }            
        }
        if (_tileMap._backGroundInstance2 != null)
        {
            _tileMap._backGroundInstance2.gameObject.SetActive(visible);
            MapBackGround backGroundControl = _tileMap._backGroundInstance2.GetComponent<MapBackGround>();
            if (backGroundControl._uvAnimationPlane != null)
            {
                backGroundControl._uvAnimationPlane.SetActive(visible);
            }            
        }
        if (_tileMap._backGroundInstance3 != null)
        {
            _tileMap._backGroundInstance3.gameObject.SetActive(visible);
            MapBackGround backGroundControl = _tileMap._backGroundInstance3.GetComponent<MapBackGround>();
            if (backGroundControl._uvAnimationPlane != null)
            {
                backGroundControl._uvAnimationPlane.SetActive(visible);
            }             

        }
    }
    //-----------------------------------------------------------------
	public GameObject CreateMapObject(string strID)
	{
        // Fills _tileMap from the binary map data for this id before any positions are computed,
        // since everything below reads _tileData.
        _loader.MapBinaryLoad(strID, _tileMap, true);
        _tileMap._tileSize = _tileSize;
        _tileMap._tileOffsetX = _tileSize * 0.5f;
        _tileMap._tileOffsetY *= _tileSize;
		
		// The root is named after the map id and returned to the caller; nodes and the Deco object
		// hang under it.
		GameObject root = new GameObject(strID);
		
		// Order matters: ProcessCreateNode sets each tile's _tilePosition and node instances,
		// which ProcessMapData uses for placement and CreateEventNode and CreateSpineAnimComponent
		// use for linking, and ProcessDecoGo creates the layer parents that tiles are attached to.
		ProcessCreateNode(root.transform);
        ProcessDecoGo(root.transform);
		ProcessMapData(Vector3.zero);
		return root;
	}
    //-----------------------------------------------------------------    
    public void CreateBackGround()
    {
        // Depth per background is 10, 11 and 12, or -100, -110 and -120 when its forward flag is
        // set; each control also gets the map's maximum tile X and Y as its movement limit and the
        // map camera.
        if (_tileMap._backGroundTexPrefab1 != null)
        {
            _tileMap._backGroundInstance1 = (Util.CreateGameObject(_tileMap._backGroundTexPrefab1.gameObject) as GameObject).transform;
            MapBackGround control = _tileMap._backGroundInstance1.GetComponent<MapBackGround>();
            int depth = 10;
            if(_tileMap._backGroundForward1)
            {
                depth *= -10;
            }
            control.SetDepth(depth);            
            control.SetRenderQueue(_renderQueue);
            control._maxMovePos = new Vector3(_tileMap._maxTileX, _tileMap._maxTileY);
            // Init receives the map camera, so the dungeon's camera controller must exist before
            // this runs.
            control.Init(Pj1._dungeon._mapCamController.GetCam());
            _backGroundControl1 = control;
        }
        if (_tileMap._backGroundTexPrefab2 != null)
        {

            _tileMap._backGroundInstance2 = (Util.CreateGameObject(_tileMap._backGroundTexPrefab2.gameObject) as GameObject).transform;
            MapBackGround control = _tileMap._backGroundInstance2.GetComponent<MapBackGround>();
            int depth = 11;
            if(_tileMap._backGroundForward2)
            {
                depth *= -10;
            }
            control.SetDepth(depth);            
            control.SetRenderQueue(_renderQueue);
            control._maxMovePos = new Vector3(_tileMap._maxTileX, _tileMap._maxTileY);
            control.Init(Pj1._dungeon._mapCamController.GetCam());
            _backGroundControl2 = control;
        }
        if (_tileMap._backGroundTexPrefab3 != null) 
        {
            _tileMap._backGroundInstance3 = (Util.CreateGameObject(_tileMap._backGroundTexPrefab3.gameObject) as GameObject).transform;
            MapBackGround control = _tileMap._backGroundInstance3.GetComponent<MapBackGround>();
            int depth = 12;
            if(_tileMap._backGroundForward3)
            {
                depth *= -10;
            }
            control.SetDepth(depth);            
            control.SetRenderQueue(_renderQueue);
            control._maxMovePos = new Vector3(_tileMap._maxTileX, _tileMap._maxTileY);
            control.Init(Pj1._dungeon._mapCamController.GetCam());
            _backGroundControl3 = control;
        }
        //==================================================================================
        // 비 처리
        if(_tileMap._rain == true)
        {
            // _rainObject is read right after SetRain(true, false), so it must exist once that
            // call returns.
            _tileMap.SetRain(true, false);

            // Local position and scale are saved first because assigning Transform.parent keeps
            // the world transform and rewrites the local values; restoring them afterwards makes
            // them relative to the Deco object, so the rain takes on its _tileScale.
            Vector3 pos = _tileMap._rainObject.transform.localPosition;
            Vector3 scale = _tileMap._rainObject.transform.localScale;            

            // Requires _cullDecoGo, so CreateMapObject must already have run.
            _tileMap._rainObject.transform.parent = _cullDecoGo.transform;
            // Sets the queue on the shared material, so every renderer using that material gets
            // the tile render queue, or -1 if no tile sprite was built.
            _tileMap._rainObject.renderer.sharedMaterial.renderQueue = _renderQueue;
            _tileMap._rainObject.transform.localPosition = pos;
            _tileMap._rainObject.transform.localScale = scale;
        }
        //==================================================================================
    }
    //-----------------------------------------------------------------
    public void RebuildTileMap()
    {
        // Deco scale is reset to 1 while tiles are placed so world positions from _tilePosition
        // map one to one onto local positions, then shrunk back to _tileScale below.
        _cullDecoGo.transform.localScale = new Vector3(1, 1, 1);

        for (int i = 0; i < _tileMap._tileData.Count; ++i)
        {
            TileData data = _tileMap._tileData[i];

            // Tiles that ProcessMapData built are skipped; tiles it left without an instance, and
            // every tile after a previous rebuild cleared them, are recreated.
            if (data._tileInstance == null)
            {
                Transform tileInstance = null;

                GameObject gameObj = null;
                // Unlike ProcessMapData, a tile with index -1 or no tileset still gets a plain
                // "Empty" object here, so every rebuilt tile has an instance.
                if (data._tileindex == -1 || _tileMap._tileSet == null) gameObj = new GameObject("Empty");
                else gameObj = Util.CreateGameObject(_tileMap._tileSet) as GameObject;

                tileInstance = gameObj.transform;
                tileInstance.parent = _tileGo.transform;
                tileInstance.position = data._tilePosition;

                // checked component exist
                tk2dSprite sprite = tileInstance.gameObject.GetComponent<tk2dSprite>();

                Vector3 rootScale = Vector3.zero;
                // Reversed tiles flip on X: (-2, 2, 2) instead of (2, 2, 2); sub-tiles and tk
                // objects negate X again when their own reverse flag is set, so a reversed
                // sub-tile on a reversed tile ends at X = 2.
                if (data._tileReverse)
                {
                    rootScale = new Vector3(-2.0f, 2.0f, 2);                    
                }
                else
                {
                    rootScale = new Vector3(2.0f, 2.0f, 2);
                }
                
                // An "Empty" object has no tk2dSprite, so only its parent and position are set.
                if (sprite != null)
                {
                    sprite.scale = rootScale;
                    sprite.SetSprite(data._tileindex);
                    sprite.color = _tileMap._tileVertexColor;
                }

                data._tileInstance = tileInstance;

                // Object and upper decorations were built once by ProcessMapData; only sub-tiles
                // are recreated on every rebuild.
                if (!_decoBuilt)
                {
                    ProcessTileTkObjectData(i, data, rootScale);
                    ProcessUpperTkObjectData(i, data, rootScale);
                    ProcessTileObjectData(i, data, rootScale);
                    ProcessUpperObjectData(i, data, rootScale);
                }
                ProcessSubTileData(i, data, rootScale);
            }
        }

        _cullDecoGo.transform.localScale = new Vector3(_tileScale, _tileScale, 1);

        // The mesh combining component is added to the tile layer after all tile and sub-tile
        // sprites exist under it.
        _tileGo.AddComponent<MeshCombineChildren>();

        // Every tile with a live instance then has its sub-tile objects and base object destroyed
        // and _tileInstance cleared, which lets a later call rebuild all tiles; GameObject.Destroy
        // takes effect at the end of the frame.
        for (int i = 0; i < _tileMap._tileData.Count; ++i)
        {
            TileData data = _tileMap._tileData[i];

            if (data._tileInstance != null)
            {
                foreach (KeyValuePair<int, Transform> pair in data._tileSubInstances)
                {
                    GameObject.Destroy(pair.Value.gameObject);
                }

                GameObject.Destroy(data._tileInstance.gameObject);
                data._tileInstance = null;
            }
        }
    }
	//-----------------------------------------------------------------
	public void Clear()
	{
		_tileMap.Clear();
	}
	//-----------------------------------------------------------------
	public void UpdateCullingTile()
	{
		// Unity's Vector3 inequality is approximate, so camera moves smaller than about 1e-5 do
		// not count; backgrounds refresh only on frames where the camera moved.
		if(_oldPos != Pj1._dungeon._mapCamController.GetCamPos())
		{
            if (_backGroundControl1 != null)
            {
                _backGroundControl1.CurRenderUpdateFrame();
            }
            if (_backGroundControl2 != null)
            {
                _backGroundControl2.CurRenderUpdateFrame();
            }
            if (_backGroundControl3 != null)
            {
                _backGroundControl3.CurRenderUpdateFrame();
            }

			_oldPos = Pj1._dungeon._mapCamController.GetCamPos();
		}
	}
	//-----------------------------------------------------------------
	private void ProcessCreateNode(Transform parent)
	{
		// Node markers go under "Nodes", which is scaled by _tileScale like the Deco object so
		// node and decoration coordinates line up.
		GameObject nodeParent = new GameObject("Nodes");
        GameObject pathParent = new GameObject("Paths");

		nodeParent.transform.parent = parent;
        pathParent.transform.parent = parent;

		int i = 0;
		
		// The counter i is the tile's position in _tileData and is the index passed to every
		// GetGamePosition call; the base position passes (0, 0), while placements pass the
		// dictionary key plus one and a per-kind code: 1 tk objects, 2 upper tk objects, 3 tile
		// objects, 4 upper objects, 5 nodes, 6 sub-tiles.
		foreach(TileData data in _tileMap._tileData)
		{
			ProcessNodeData(i, nodeParent.transform, data);
			data._tilePosition = _tileMap.GetGamePosition(i, 0, 0);
			++i;
		}
		
		nodeParent.transform.localScale = new Vector3(_tileScale, _tileScale, 1);
        pathParent.transform.localScale = new Vector3(_tileScale, _tileScale, 1);
	}
	//-----------------------------------------------------------------
	private void ProcessDecoGo(Transform parent)
	{
		// Deco starts at _tileScale; ProcessMapData and RebuildTileMap temporarily set it to 1
		// while placing.
		_cullDecoGo = new GameObject("Deco");
		_cullDecoGo.transform.parent = parent;
		_cullDecoGo.transform.localScale = new Vector3(_tileScale, _tileScale, 1);
		
		_tileGo = new GameObject("TileGo");
        AttachDecoChild(_tileGo);
		
		_tileObjectGo = new GameObject("TileObject");
        AttachDecoChild(_tileObjectGo);
		
		_tileUpperGo = new GameObject("TileUpper");
        AttachDecoChild(_tileUpperGo);
	}
	
	/// <summary>
	/// An identity local transform keeps each layer exactly on the Deco object, so its children
	/// inherit only the Deco scale.
	/// </summary>
	private void AttachDecoChild(GameObject child)
	{
		child.transform.parent = _cullDecoGo.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.Euler(Vector3.zero);
		child.transform.localScale = Vector3.one;
	}
	//-----------------------------------------------------------------    
    private void ProcessMapData(Vector3 pos)
    {
		// Both the global root from Util.GetRoot and the Deco object are set to scale 1 while
		// tiles are placed, so world positions assigned from _tilePosition equal unscaled map
		// coordinates; both scales are restored at the end.
		Transform root = Util.GetRoot().transform;
		Vector3 rootLocalScale = root.localScale;
		
		root.localScale = new Vector3(1, 1, 1);
        _cullDecoGo.transform.localScale = new Vector3(1, 1, 1);
        Vector3 curPos = new Vector3(pos.x, pos.y, 0f);
        
        int i = 0;
        foreach (TileData data in _tileMap._tileData)
        {
            Vector3 curTilePos = new Vector3(data._tilePosition.x, data._tilePosition.y, 0f);
            float dist = Vector3.Distance(curPos, curTilePos * _tileScale);

            if (data._tileInstance == null)
            {
                Transform tileInstance = null;

                GameObject gameObj = null;
                // A tile with index -1 or no tileset gets no GameObject and keeps a null
                // _tileInstance, yet its decorations and sub-tiles below are still built.
                if (data._tileindex != -1 && _tileMap._tileSet != null)
                {
                    gameObj = Util.CreateGameObject(_tileMap._tileSet) as GameObject;
                    // Named as the tileset name followed by the sprite index, and marked static.
                    gameObj.name = _tileMap._tileSet.name + data._tileindex.ToString();
                    gameObj.isStatic = true;
                    tileInstance = gameObj.transform;
                    tileInstance.parent = _tileGo.transform;
                    tileInstance.position = data._tilePosition;
                }

                // checked component exist
                Vector3 rootScale = Vector3.zero;
                if (data._tileReverse)
                {
                    rootScale = new Vector3(-2.0f, 2.0f, 2);
                }
                else
                {
                    rootScale = new Vector3(2.0f, 2.0f, 2);
                }

                if (tileInstance != null)
                {
                    tk2dSprite sprite = tileInstance.gameObject.GetComponent<tk2dSprite>();

                    if (sprite != null && sprite.Collection != null)
                    {
                        sprite.scale = rootScale;
                        sprite.SetSprite(data._tileindex);
                        sprite.color = _tileMap._tileVertexColor;
                        // Only the first tile whose sprite has a collection sets _renderQueue;
                        // later tiles leave it as is.
                        if (_renderQueue == -1)
                        {
                            _renderQueue = gameObj.renderer.sharedMaterial.renderQueue;
                        }
                    }
                }

                data._tileInstance = tileInstance;

                // Every layer builder receives the same rootScale, so flipping a base tile also
                // flips its tk objects, sub-tiles and upper objects; tile objects flip by their
                // own flag instead.
                ProcessTileTkObjectData(i, data, rootScale);
                ProcessUpperTkObjectData(i, data, rootScale);
                ProcessTileObjectData(i, data, rootScale);
                ProcessUpperObjectData(i, data, rootScale);
                ProcessSubTileData(i, data, rootScale);
            }
            ++i;
        }
        
        _cullDecoGo.transform.localScale = new Vector3(_tileScale, _tileScale, 1);
		root.localScale = rootLocalScale;
		_decoBuilt = true;
    }
	//-----------------------------------------------------------------
	private void ProcessSubTileData(int index, TileData data, Vector3 rootScale)
	{
		// Without a tileset there is nothing to instantiate sprites from, so sub-tiles are
		// skipped.
		if(_tileMap._tileSet == null) return;
		
		// Each entry maps a sub-slot key to a sprite index; the instance is stored under the same
		// key in _tileSubInstances, replacing any earlier one.
		foreach(KeyValuePair<int, int> pair in data._tileSubIndex)
		{
			GameObject gameObj = Util.CreateGameObject(_tileMap._tileSet) as GameObject;
			gameObj.name = string.Format("{0}{1}", _tileMap._tileSet.name, data._tileSubIndex[pair.Key]);
			gameObj.isStatic = true;
            Transform tileInstance = gameObj.transform;
			tileInstance.parent = _tileGo.transform;
			tileInstance.position = _tileMap.GetGamePosition(index, pair.Key + 1, 6);
			
			// checked component exist
			
			tk2dSprite sprite = tileInstance.gameObject.GetComponent<tk2dSprite>();
			
			if(sprite != null && sprite.Collection != null)
			{
                sprite.SetSprite(data._tileSubIndex[pair.Key]);
				sprite.color = _tileMap._tileVertexColor;
				
				if(data._tileSubReverses[pair.Key])
				{
                    sprite.scale = new Vector3(-rootScale.x, rootScale.y, rootScale.z);
				}
				else
				{
					sprite.scale = rootScale;
				}
			}
			
			data._tileSubInstances[pair.Key] = tileInstance;
		}
	}
	//-----------------------------------------------------------------
	private void ProcessTileTkObjectData(int index, TileData data, Vector3 rootScale)
	{
		if(_tileMap._tileSet == null) return;
		
		// Tk objects go to the object layer and use their own vertex color rather than the tile
		// color.
		foreach(KeyValuePair<int, int> pair in data._tileTkObjIndex)
		{
			GameObject gameObj = Util.CreateGameObject(_tileMap._tileSet) as GameObject;
			gameObj.name = _tileMap._tileSet.name + data._tileTkObjIndex[pair.Key].ToString();
			gameObj.isStatic = true;
            Transform tileInstance = gameObj.transform;
			tileInstance.parent = _tileObjectGo.transform;
			tileInstance.position = _tileMap.GetGamePosition(index, pair.Key + 1, 1);
			
			// checked component exist
			
			tk2dSprite sprite = tileInstance.gameObject.GetComponent<tk2dSprite>();
			
			if(sprite != null && sprite.Collection != null)
			{
                sprite.SetSprite(data._tileTkObjIndex[pair.Key]);
				sprite.color = _tileMap._tileTkObjVertexColor;
				
				if(data._tileTkObjReverse[pair.Key])
				{
                    sprite.scale = new Vector3(-rootScale.x, rootScale.y, rootScale.z);
				}
				else
				{
					sprite.scale = rootScale;
				}

                // The sprite's current name decides whether this object is a path marker that
                // CreateEventNode links to the tile's nodes.
                CreateEventNode(sprite.CurrentSprite.name, data, tileInstance);
			}
			
			data._tileTkObjInstances[pair.Key] = tileInstance;
		}
	}
	//-----------------------------------------------------------------
	private void ProcessUpperTkObjectData(int index, TileData data, Vector3 rootScale)
	{
		if(_tileMap._tileSet == null) return;
		
		foreach(KeyValuePair<int, int> pair in data._upperTkObjIndex)
		{
			GameObject gameObj = Util.CreateGameObject(_tileMap._tileSet) as GameObject;
			gameObj.name = _tileMap._tileSet.name + data._upperTkObjIndex[pair.Key].ToString();
			gameObj.isStatic = true;
            Transform tileInstance = gameObj.transform;
			tileInstance.parent = _tileUpperGo.transform;
			tileInstance.position = _tileMap.GetGamePosition(index, pair.Key + 1, 2);
			
			Quaternion rotation = new Quaternion();
			// The stored angle is negated about Z, so a rotate value of 90 gives -90 degrees, a
			// clockwise turn; upper tk objects have no per-object flip and take rootScale as is.
			rotation.eulerAngles = new Vector3(0, 0, -data._upperTkObjRotates[pair.Key]);
			tileInstance.rotation = rotation;
			
			// checked component exist
			
			tk2dSprite sprite = tileInstance.gameObject.GetComponent<tk2dSprite>();
			
			if(sprite != null && sprite.Collection != null)
			{
                sprite.SetSprite(data._upperTkObjIndex[pair.Key]);
				sprite.color = _tileMap._upperTkObjVertexColor;
				sprite.scale = rootScale;
			}
			
			data._upperTkObjInstances[pair.Key] = tileInstance;
		}
	}
	//-----------------------------------------------------------------
	// SpineAnimation Object Create
	private void ProcessTileObjectData(int index, TileData data, Vector3 rootScale)
	{
		foreach(KeyValuePair<int, Transform> pair in data._tileObjPrefabs)
		{
            // Null prefab entries are skipped, leaving no instance for that key.
            if(pair.Value == null) continue;

            // Logs the prefab name before instantiating it.
            Util.Print(pair.Value.name);
			Transform tileInstance = (Util.CreateGameObject(pair.Value.gameObject) as GameObject).transform;
			
			// Spine 오브젝트 설치 콜백 등록. 
			SpineFeedBack.SetSpineFeedBack(tileInstance.gameObject);
			
			tileInstance.parent = _tileObjectGo.transform;
			tileInstance.position = _tileMap.GetGamePosition(index, pair.Key + 1, 3);
			
			// Reverse negates the instance's own local X scale rather than using rootScale;
			// because the Deco and root are at scale 1 during ProcessMapData, parenting leaves
			// that local scale unchanged.
			if(data._tileObjReverse[pair.Key])
			{
				tileInstance.localScale = new Vector3(-tileInstance.localScale.x, tileInstance.localScale.y, tileInstance.localScale.z);
			}

            if (tileInstance.gameObject != null && tileInstance.gameObject.renderer != null)
            {
                // Accessing renderer.material gives this instance its own material copy, so the
                // _Color and _ColorSlider values set here do not reach other objects sharing the
                // prefab's material.
                tileInstance.gameObject.renderer.material.SetColor("_Color", _tileMap._tileObjPixelColor);
                tileInstance.gameObject.renderer.material.SetFloat("_ColorSlider", _tileMap._tileObjColorRate);
            }

			data._tileObjInstances[pair.Key] = tileInstance;
			
			// Links any SkeletonAnimation on the instance to the tile's nodes.
			CreateSpineAnimComponent(data, tileInstance);
		}
	}
	//-----------------------------------------------------------------
	// SpineAnimation Object Create
	private void ProcessUpperObjectData(int index, TileData data, Vector3 rootScale)
	{
		foreach(KeyValuePair<int, Transform> pair in data._upperObjPrefabs)
		{
            if (pair.Value == null) continue;

			Transform tileInstance = (Util.CreateGameObject(pair.Value as UnityEngine.Object) as GameObject).transform;
			
			// Spine 오브젝트 설치 콜백 등록. 
			SpineFeedBack.SetSpineFeedBack(tileInstance.gameObject);
			
			tileInstance.parent = _tileUpperGo.transform;
			tileInstance.position = _tileMap.GetGamePosition(index, pair.Key + 1, 4);
			
			Quaternion rotation = new Quaternion();
			rotation.eulerAngles = new Vector3(0, 0, -data._upperObjRotates[pair.Key]);
			tileInstance.rotation = rotation;
			// The prefab's own scale is replaced by rootScale, so upper objects are drawn at (±2,
			// 2, 2), following the base tile's flip.
			tileInstance.localScale = rootScale;

            // The renderer is used without a null check, so every upper object prefab must have
            // one.
            tileInstance.renderer.material.SetColor("_Color", _tileMap._upperObjPixelColor);
            tileInstance.renderer.material.SetFloat("_ColorSlider", _tileMap._upperObjColorRate);

            data._upperObjInstances[pair.Key] = tileInstance;
			
			CreateSpineAnimComponent(data, tileInstance);
		}
	}
	//-----------------------------------------------------------------
	private void ProcessNodeData(int index, Transform parent, TileData data)
	{
		// node info start
		
		if(data._nodeIndexXs.Count == 0) return;

        // _nodeIndexXs and _nodeIndexYs share keys; the same key later stores the node in
        // _nodeInstances.
        foreach (KeyValuePair<int, int> pair in data._nodeIndexXs)
		{
			int x = data._nodeIndexXs[pair.Key];
			int y = data._nodeIndexYs[pair.Key];
			
			// X becomes the name segment that CreateEventNode parses back as the path id: for
			// "node_3_" followed by the formatted Y, everything between "node_" and the last
			// underscore gives 3.
			GameObject nodeInstance = new GameObject(string.Format("node_{0}_{1}", x, Util.GetTwoFiguresNoStr(y.ToString())));
			nodeInstance.transform.parent = parent;
			nodeInstance.transform.localPosition = _tileMap.GetGamePosition(index, pair.Key + 1, 5);
			
			data._nodeInstances[pair.Key] = nodeInstance.transform;
			
			// Each node keeps a back-reference to its tile data.
			NodeControlComponent control = nodeInstance.AddComponent<NodeControlComponent>();
			control._tileData = data;
		}
		
		// node info end
	}
	//-----------------------------------------------------------------	
	private void CreateEventNode(string tkname, TileData data, Transform linkTr)
	{
        // The sprite name selects the marker: for "node_nomal_corner_X" the generic corner branch
        // first sets "Marker_smokeE", then the "corner_" branch overrides it, giving event "X"
        // with sprites "node_nomal_corner_X" and "node_light_corner_X"; "node_nomal_base" keeps
        // "Marker_smokeE" with the base sprites.
        string eventName = "Empty";		//특수노드
        string nodeNameNormal = string.Empty; // 일반 노드네임
        string nodeNameLight = string.Empty;	// 빛나는 노드네임
		
		if(tkname.StartsWith("node_nomal_"))
		{
			string linkKey = tkname.Substring("node_nomal_".Length);

			if(linkKey.StartsWith("base")) 
			{
                eventName = "Marker_smokeE";
                nodeNameNormal = "node_nomal_base";
                nodeNameLight = "node_light_base";
			}
            else if (linkKey.StartsWith("corner"))
			{
                eventName = "Marker_smokeE";
                nodeNameNormal = "node_nomal_corner";
                nodeNameLight = "node_light_corner";
			}

			if (linkKey.StartsWith("corner_"))
			{
				string evname = linkKey.Substring("corner_".Length);
				eventName = evname;
				nodeNameNormal = "node_nomal_corner_" + eventName;
                nodeNameLight = "node_light_corner_" + eventName;
			}
			else if(linkKey.StartsWith("base_"))
			{
				string evname = linkKey.Substring("base_".Length);
				eventName = evname;
                nodeNameNormal = "node_nomal_base_" + eventName;
                nodeNameLight = "node_light_base_" + eventName;
			}
		}
        // Names starting with "node_light_" resolve to the same three values as their
        // "node_nomal_" counterparts.
        if (tkname.StartsWith("node_light_"))
        {
            string linkKey = tkname.Substring("node_light_".Length);

            if (linkKey.StartsWith("base"))
            {
                eventName = "Marker_smokeE";
                nodeNameNormal = "node_nomal_base";
                nodeNameLight = "node_light_base";
            }
            else if (linkKey.StartsWith("corner"))
            {
                eventName = "Marker_smokeE";
                nodeNameNormal = "node_nomal_corner";
                nodeNameLight = "node_light_corner";
            }

            if (linkKey.StartsWith("corner_"))
            {
                string evname = linkKey.Substring("corner_".Length);
                eventName = evname;
                nodeNameNormal = "node_nomal_corner_" + eventName;
                nodeNameLight = "node_light_corner_" + eventName;
            }
            else if (linkKey.StartsWith("base_"))
            {
                string evname = linkKey.Substring("base_".Length);
                eventName = evname;
                nodeNameNormal = "node_nomal_base_" + eventName;
                nodeNameLight = "node_light_base_" + eventName;
            }
        }
		
		// Names matching neither prefix leave "Empty" and link nothing.
		if(eventName != "Empty")
		{
            // Every node of the tile is linked to this sprite, reusing an existing
            // NodeNameComponent, so when several tk objects on one tile match, the last one
            // processed wins.
            foreach (KeyValuePair<int, Transform> pair in data._nodeInstances)
			{						
                NodeNameComponent linkNode = pair.Value.gameObject.GetComponent<NodeNameComponent>();

                if(linkNode == null)
                {
                    linkNode = pair.Value.gameObject.AddComponent<NodeNameComponent>();
                }

				linkTr.gameObject.isStatic = true;

				linkNode.eventName = eventName;
                linkNode.nodeNameNormal = nodeNameNormal;
                linkNode.nodeNameLight = nodeNameLight;
				linkNode.linknodeTkObject = linkTr.gameObject;

                // Parses the path id from the node name built in ProcessNodeData.
                string path = pair.Value.gameObject.name.Substring("node_".Length);
                int endIndex = path.LastIndexOf("_");
                string keyStr = path.Substring(0, endIndex);
                int pathID = Convert.ToInt32(keyStr);

                // Path 0 and the dungeon's current path show the light sprite; any other path
                // shows the normal one.
                if (pathID == 0 || pathID == Pj1._dungeon._curPathId)
                {
                    linkNode.linknodeTkObject.GetComponent<tk2dSprite>().SetSprite(linkNode.nodeNameLight);
                }
                else if (pathID != Pj1._dungeon._curPathId)
                {
                    linkNode.linknodeTkObject.GetComponent<tk2dSprite>().SetSprite(linkNode.nodeNameNormal);
                }

			}
		}
	}
	//-----------------------------------------------------------------
	private void CreateSpineAnimComponent(TileData data, Transform objectInstance)
	{	
		// Objects without a SkeletonAnimation leave the nodes untouched.
		SkeletonAnimation sa = objectInstance.GetComponent<SkeletonAnimation>();
		
		if(sa == null)
		{
			return;
		}
		else
		{
			// Each node of the tile gets one NodeSpineAnimComponent, added if missing, pointing at
			// this animation; a later animated object on the same tile replaces the reference.
			foreach(Transform tr in data._nodeInstances.Values)
			{
				NodeSpineAnimComponent comp = tr.GetComponent<NodeSpineAnimComponent>();
				
				if(comp == null)
				{
					comp = tr.gameObject.AddComponent<NodeSpineAnimComponent>();
				}

				comp.skeletonAnimation = sa;
			}
		}
	}
	//-----------------------------------------------------------------
}
