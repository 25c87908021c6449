/*
 * Reads and writes a TileMap's layout in two encodings: a flat binary stream and an XML document
 * with a Map root element. Saving walks the map's header fields, five color groups and each
 * TileData's per-layer dictionaries. Loading reads the same items back, resolves named tile sets,
 * object sets and backgrounds through ResourcesBundle under MapData subfolders, and fills the
 * TileMap passed in. Sprite indices are stored with their tk2dSprite definition name beside them,
 * and loaders prefer turning that name back into an id with GetSpriteIdByName over the stored
 * number. The binary reader must consume fields in exactly the order MapBinarySave writes them,
 * while the XML side finds values by element and attribute name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;

/// <summary>
/// The methods shown use no instance fields; each save or load works only on its arguments and the
/// TileMap it is given, so one instance can be reused across maps.
/// </summary>
public class MapXMLLoader
{
    static Dictionary<string, int> prefabBinDic = null;

    /// <summary>
    /// Writes the whole map as a positional binary record: header ints and float, tile set name,
    /// five color groups with their rates, object set names, three background slots each followed
    /// by a forward flag, the rain flag, then a tile count and that many tile records. Nothing is
    /// tagged, so MapBinaryLoad depends on this exact order and these exact value types, and any
    /// Write added, removed or moved here needs the same change there.
    /// </summary>
    public void MapBinarySave(int uid, string fileName, TileMap tileMap)
    {
        FileInfo binfo = new FileInfo(fileName);
        // Any existing file at the path is removed before a new one is created, so a save always
        // starts from an empty file.
        if (binfo.Exists) File.Delete(fileName);

        // Strings go out through BinaryWriter.Write(string), which prefixes each with its encoded
        // length, so BinaryReader.ReadString on the load side recovers them with no separators in
        // the stream.
        FileStream bfile = new FileStream(fileName, FileMode.Create, FileAccess.Write);
        BinaryWriter bw = new BinaryWriter(bfile);

        // MapBinaryLoad reads these three back with ReadInt32, ReadInt32 and ReadSingle, so the
        // fields must stay int, int and float for both sides to move through the same number of
        // bytes.
        bw.Write(tileMap._maxTileX);
        bw.Write(tileMap._maxTileY);
        bw.Write(tileMap._tileOffsetY);
        // The literal string "0" marks a missing reference here and in the later name slots; the
        // reader checks the later slots against "0" before loading anything.
        if (tileMap._tileSet != null) bw.Write(tileMap._tileSetName);
        else bw.Write(string.Format("0"));
        
        // Each color is stored as four floats in r, g, b, a order, and MapBinaryLoad rebuilds it
        // from four consecutive ReadSingle calls.
        bw.Write(tileMap._tileVertexColor.r);
        bw.Write(tileMap._tileVertexColor.g);
        bw.Write(tileMap._tileVertexColor.b);
        bw.Write(tileMap._tileVertexColor.a);

        bw.Write(tileMap._tilePixelColor.r);
        bw.Write(tileMap._tilePixelColor.g);
        bw.Write(tileMap._tilePixelColor.b);
        bw.Write(tileMap._tilePixelColor.a);

        // A rate float follows each color group. The tile group and the two tk-object groups carry
        // a vertex color and a pixel color before their rate.
        bw.Write(tileMap._tileColorRate);

        bw.Write(tileMap._tileTkObjVertexColor.r);
        bw.Write(tileMap._tileTkObjVertexColor.g);
        bw.Write(tileMap._tileTkObjVertexColor.b);
        bw.Write(tileMap._tileTkObjVertexColor.a);
                        
        bw.Write(tileMap._tileTkObjPixelColor.r);
        bw.Write(tileMap._tileTkObjPixelColor.g);
        bw.Write(tileMap._tileTkObjPixelColor.b);
        bw.Write(tileMap._tileTkObjPixelColor.a);

        bw.Write(tileMap._tileTkObjColorRate);


        bw.Write(tileMap._upperTkObjVertexColor.r);
        bw.Write(tileMap._upperTkObjVertexColor.g);
        bw.Write(tileMap._upperTkObjVertexColor.b);
        bw.Write(tileMap._upperTkObjVertexColor.a);
                        
        bw.Write(tileMap._upperTkObjPixelColor.r);
        bw.Write(tileMap._upperTkObjPixelColor.g);
        bw.Write(tileMap._upperTkObjPixelColor.b);
        bw.Write(tileMap._upperTkObjPixelColor.a);

        bw.Write(tileMap._upperTkObjColorRate);


        // The plain tile-object and upper-object groups have no vertex color, so only four pixel
        // floats plus a rate are written for each.
        bw.Write(tileMap._tileObjPixelColor.r);
        bw.Write(tileMap._tileObjPixelColor.g);
        bw.Write(tileMap._tileObjPixelColor.b);
        bw.Write(tileMap._tileObjPixelColor.a);

        bw.Write(tileMap._tileObjColorRate);


        bw.Write(tileMap._upperObjPixelColor.r);
        bw.Write(tileMap._upperObjPixelColor.g);
        bw.Write(tileMap._upperObjPixelColor.b);
        bw.Write(tileMap._upperObjPixelColor.a);

        bw.Write(tileMap._upperObjColorRate);


        // Object sets are recorded by object name; the loader prefixes the name with
        // MapData/TileObjects/ or MapData/UpperObjects/ to find the prefab again.
        if (tileMap._tileObjectSet != null) bw.Write(tileMap._tileObjectSet.name);
        else bw.Write(string.Format("0"));

        if (tileMap._upperObjectSet != null) bw.Write(tileMap._upperObjectSet.name);
        else bw.Write(string.Format("0"));

        // Each background slot writes its name or "0" and then its forward flag; the flag goes out
        // even for an empty slot, so the reader always consumes one bool after each background
        // name.
        if(tileMap._backGroundTexPrefab1 != null) bw.Write(tileMap._backGroundTexPrefab1.name);
        else bw.Write(string.Format("0"));
        bw.Write(tileMap._backGroundForward1);

        if (tileMap._backGroundTexPrefab2 != null) bw.Write(tileMap._backGroundTexPrefab2.name);
        else bw.Write(string.Format("0"));
        bw.Write(tileMap._backGroundForward2);

        if (tileMap._backGroundTexPrefab3 != null) bw.Write(tileMap._backGroundTexPrefab3.name);
        else bw.Write(string.Format("0"));
        bw.Write(tileMap._backGroundForward3);

        // Rain comes from the _rain flag. The tile count written next tells the reader how many
        // tile records follow.
        bw.Write(tileMap._rain);
        bw.Write(tileMap._tileData.Count);
        // Per tile: x, y, main index, height, reverse flag and the main sprite name slot, then six
        // counted sections in fixed order, namely sub tiles, tile tk objects, upper tk objects,
        // nodes, tile object prefabs and upper object prefabs.
        foreach (TileData tData in tileMap._tileData)
        {
            bw.Write(tData._x);
            bw.Write(tData._y);
            bw.Write(tData._tileindex);
            bw.Write(tData._tileHeight);
            bw.Write(tData._tileReverse);

            
            // isSubWrite records whether a sprite name was written for the current slot, so that
            // exactly one string goes out per slot: the name or the "0" placeholder.
            bool isSubWrite = false;

            // The main tile's sprite name is looked up only when the tile has a live instance and
            // the map has a tile set; the layer sections below check only the tile set.
            if (tData._tileInstance != null && tileMap._tileSet != null)
            {
				tk2dSprite tk = tileMap._tileSet.GetComponent<tk2dSprite> ();
                // The bounds check guards the array access. With a collection of 10 definitions,
                // index 9 writes that definition's name, while 10 or -1 fall through and write
                // "0".
                if (tk != null && tData._tileindex >= 0 && tData._tileindex < tk.Collection.spriteDefinitions.Length)
                {
                    bw.Write(tk.Collection.spriteDefinitions[tData._tileindex].name);
                    isSubWrite = true;
                }
            }

            if (!isSubWrite) bw.Write(string.Format("0"));

            // Keys of _tileSubIndex drive the loop and each key then indexes _tileSubHeights and
            // _tileSubReverses, so those dictionaries must hold the same keys or the lookup throws
            // KeyNotFoundException.
            bw.Write(tData._tileSubIndex.Keys.Count);
            foreach (int subKey in tData._tileSubIndex.Keys)
            {
                // Entry layout is key, index, height, reverse, then name or "0"; MapBinaryLoad
                // reads the same five values in that order.
                bw.Write(subKey);
                bw.Write(tData._tileSubIndex[subKey]);
                bw.Write(tData._tileSubHeights[subKey]);
                bw.Write(tData._tileSubReverses[subKey]);

                // Reset for every entry: without it, a failed lookup after a successful one would
                // write no string at all and shift every later field in the file.
                isSubWrite = false;

                if (tileMap._tileSet != null)
                {
					tk2dSprite tk = tileMap._tileSet.GetComponent<tk2dSprite> ();
                    if (tk != null
                        && tData._tileSubIndex[subKey] >= 0
                        && tData._tileSubIndex[subKey] < tk.Collection.spriteDefinitions.Length)
                    {
                        bw.Write(tk.Collection.spriteDefinitions[tData._tileSubIndex[subKey]].name);
                        isSubWrite = true;
                    }
                }

                if (!isSubWrite) bw.Write(string.Format("0"));
            }

            // Same layout for tile tk objects, with _tileTkObjHeights and _tileTkObjReverse keyed
            // like _tileTkObjIndex.
            bw.Write(tData._tileTkObjIndex.Keys.Count);
            foreach (int tkObjKey in tData._tileTkObjIndex.Keys)
            {
                bw.Write(tkObjKey);
                bw.Write(tData._tileTkObjIndex[tkObjKey]);
                bw.Write(tData._tileTkObjHeights[tkObjKey]);
                bw.Write(tData._tileTkObjReverse[tkObjKey]);

                isSubWrite = false;

                if (tileMap._tileSet != null)
                {
					tk2dSprite tk = tileMap._tileSet.GetComponent<tk2dSprite> ();
                    if (tk != null
                        && tData._tileTkObjIndex[tkObjKey] >= 0
                        && tData._tileTkObjIndex[tkObjKey] < tk.Collection.spriteDefinitions.Length)
                    {
                        bw.Write(tk.Collection.spriteDefinitions[tData._tileTkObjIndex[tkObjKey]].name);
                        isSubWrite = true;
                    }
                }

                if (!isSubWrite) bw.Write(string.Format("0"));
            }

            // Upper tk objects carry slider and rotate floats in place of a reverse flag, so each
            // entry is key, index, height, slider, rotate, then the name slot.
            bw.Write(tData._upperTkObjIndex.Keys.Count);
            foreach (int tkObjKey in tData._upperTkObjIndex.Keys)
            {
                bw.Write(tkObjKey);
                bw.Write(tData._upperTkObjIndex[tkObjKey]);
                bw.Write(tData._upperTkObjHeights[tkObjKey]);
                bw.Write(tData._upperTkObjSliders[tkObjKey]);
                bw.Write(tData._upperTkObjRotates[tkObjKey]);

                isSubWrite = false;

                if (tileMap._tileSet != null)
                {
					tk2dSprite tk = tileMap._tileSet.GetComponent<tk2dSprite> ();
                    if (tk != null
                        && tData._upperTkObjIndex[tkObjKey] >= 0
                        && tData._upperTkObjIndex[tkObjKey] < tk.Collection.spriteDefinitions.Length)
                    {
                        bw.Write(tk.Collection.spriteDefinitions[tData._upperTkObjIndex[tkObjKey]].name);
                        isSubWrite = true;
                    }
                }

                if (!isSubWrite) bw.Write(string.Format("0"));
            }

            // Node entries have no name slot: key, x index, y index and height, with _nodeIndexYs
            // and _nodeHeights keyed like _nodeIndexXs.
            bw.Write(tData._nodeIndexXs.Keys.Count);
            foreach (int nodeKey in tData._nodeIndexXs.Keys)
            {
                bw.Write(nodeKey);
                bw.Write(tData._nodeIndexXs[nodeKey]);
                bw.Write(tData._nodeIndexYs[nodeKey]);
                bw.Write(tData._nodeHeights[nodeKey]);
            }

            // Tile object prefabs are written by prefab name rather than position, and the loader
            // searches the object set's prefabs array for that name. A null prefab value throws on
            // .name.
            bw.Write(tData._tileObjPrefabs.Keys.Count);
            foreach (int objKey in tData._tileObjPrefabs.Keys)
            {
                bw.Write(objKey);
                bw.Write(tData._tileObjPrefabs[objKey].name);
                bw.Write(tData._tileObjHeights[objKey]);
                bw.Write(tData._tileObjReverse[objKey]);
            }

            // Upper object entries use the same name-based scheme, with slider and rotate in place
            // of a reverse flag.
            bw.Write(tData._upperObjPrefabs.Keys.Count);
            foreach (int objKey in tData._upperObjPrefabs.Keys)
            {
                bw.Write(objKey);
                bw.Write(tData._upperObjPrefabs[objKey].name);
                bw.Write(tData._upperObjHeights[objKey]);
                bw.Write(tData._upperObjSliders[objKey]);
                bw.Write(tData._upperObjRotates[objKey]);
            }
        }
        

        // Closing the writer flushes its buffered bytes into the file stream before the stream
        // itself is closed.
        bw.Close();
        bfile.Close();
    }

    /// <summary>
    /// Reads a map written by MapBinarySave from a TextAsset under MapData/Data/ and fills data
    /// field by field, appending one TileData per record to data._tileData. Every read mirrors one
    /// write in MapBinarySave, so a single missing or extra read misaligns every later value.
    /// Existing entries in data._tileData are not cleared first.
    /// </summary>
    public void MapBinaryLoad(string fileName, TileMap data, bool inGameLoad = false)
    {
		TextAsset bindata = ResourcesBundle.Load("MapData/Data/" + fileName, typeof(TextAsset)) as TextAsset;
        // The asset's bytes are wrapped in a MemoryStream before UnloadAsset is called on the
        // asset. A missing asset leaves bindata null, and .bytes then throws
        // NullReferenceException.
        MemoryStream mstream = new MemoryStream(bindata.bytes);
        BinaryReader br = new BinaryReader(mstream);
        ResourcesBundle.UnloadAsset(bindata);

        data._maxTileX = br.ReadInt32();
        data._maxTileY = br.ReadInt32();
        data._tileOffsetY = br.ReadSingle();

        // This slot is compared with string.Empty rather than "0", so any non-empty name is turned
        // into a MapData/Tiles/ path; a null load result leaves _tileSet as it was.
        data._tileSetName = br.ReadString();
        if (data._tileSetName != string.Empty)
        {
            string preset = "MapData/Tiles/" + data._tileSetName;
			GameObject gameObj = ResourcesBundle.Load(preset, typeof(GameObject)) as GameObject;
            if (gameObj != null)
            {
                data._tileSet = gameObj;
            }
        }
        
        // C# evaluates constructor arguments left to right, so the four ReadSingle calls fill r,
        // g, b and a in the order they were written.
        data._tileVertexColor = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        data._tilePixelColor = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        data._tileColorRate = br.ReadSingle();

        data._tileTkObjVertexColor = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        data._tileTkObjPixelColor = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        data._tileTkObjColorRate = br.ReadSingle();

        data._upperTkObjVertexColor = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        data._upperTkObjPixelColor = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        data._upperTkObjColorRate = br.ReadSingle();
        
        data._tileObjPixelColor = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        data._tileObjColorRate = br.ReadSingle();

        data._upperObjPixelColor = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        data._upperObjColorRate = br.ReadSingle();

        // A name other than "0" is loaded from MapData/TileObjects/ and its TileSet component
        // becomes the tile object set. The per-tile object records further down look up prefabs in
        // this set.
        string objName = br.ReadString();
        if (objName != string.Format("0"))
        {
            string preset = "MapData/TileObjects/" + objName;
			GameObject gameObj = ResourcesBundle.Load(preset, typeof(GameObject)) as GameObject;
            if (gameObj != null)
            {
                data._tileObjectSet = gameObj.GetComponent<TileSet>();
            }
        }

        string upperObjName = br.ReadString();
        if (upperObjName != string.Format("0"))
        {
            string preset = "MapData/UpperObjects/" + upperObjName;
			GameObject gameObj = ResourcesBundle.Load(preset, typeof(GameObject)) as GameObject;
            if (gameObj != null)
            {
                data._upperObjectSet = gameObj.GetComponent<TileSet>();
            }
        }

        // Each background slot is set to null when its name is "0" or its prefab cannot be loaded,
        // so a value already in data does not carry over. Its forward flag is read whether or not
        // the slot is filled.
        string bgName = br.ReadString();
        if (bgName != string.Format("0"))
        {
            string preset = "MapData/BackGround/" + bgName;
			GameObject gameObj = ResourcesBundle.Load(preset, typeof(GameObject)) as GameObject;
            if (gameObj != null)
            {
                data._backGroundTexPrefab1 = gameObj.transform;
            }
            else
                data._backGroundTexPrefab1 = null;
        }
        else
            data._backGroundTexPrefab1 = null;

        data._backGroundForward1 = br.ReadBoolean();

        bgName = br.ReadString();
        if (bgName != string.Format("0"))
        {
            string preset = "MapData/BackGround/" + bgName;
			GameObject gameObj = ResourcesBundle.Load(preset, typeof(GameObject)) as GameObject;
            if (gameObj != null)
            {
                data._backGroundTexPrefab2 = gameObj.transform;
            }
            else
                data._backGroundTexPrefab2 = null;
        }
        else
            data._backGroundTexPrefab2 = null;

        data._backGroundForward2 = br.ReadBoolean();

        bgName = br.ReadString();
        if (bgName != string.Format("0"))
        {
            string preset = "MapData/BackGround/" + bgName;
			GameObject gameObj = ResourcesBundle.Load(preset, typeof(GameObject)) as GameObject;
            if (gameObj != null)
            {
                data._backGroundTexPrefab3 = gameObj.transform;
            }
            else
                data._backGroundTexPrefab3 = null;
        }
        else
            data._backGroundTexPrefab3 = null;
            
        data._backGroundForward3 = br.ReadBoolean();
        data._rain = br.ReadBoolean();

        // tileCount records follow, each parsed into a fresh TileData in the exact layout
        // MapBinarySave wrote.
        int tileCount = br.ReadInt32();

        for (int i = 0; i < tileCount; ++i)
        {
            TileData tData = new TileData();

            tData._x = br.ReadInt32();
            tData._y = br.ReadInt32();

            tData._tileindex = br.ReadInt32();
            tData._tileHeight = br.ReadSingle();
            tData._tileReverse = br.ReadBoolean();

			// tk is null when the map has no tile set. It is dereferenced only when a name other
			// than "0" is read, and the saver writes a name only when a tile set existed.
			tk2dSprite tk = data._tileSet != null ? data._tileSet.GetComponent<tk2dSprite> () : null;
            string tkName = br.ReadString();
            if(tkName != string.Format("0"))
            {
                // A stored sprite name overrides the numeric index read above, so the id is
                // resolved against the current sprite collection; the number is kept only when the
                // name slot holds "0".
                tData._tileindex = tk.GetSpriteIdByName(tkName);
            }

            // Sub-tile section: count, then key, index, height, reverse and name slot per entry.
            // Dictionary.Add throws ArgumentException if a key repeats within one tile's section.
            int subCount = br.ReadInt32();

            for (int j = 0; j < subCount; ++j)
            {
                int key = br.ReadInt32();
                int value = br.ReadInt32();
                float height = br.ReadSingle();
                bool reverse = br.ReadBoolean();

                 tkName = br.ReadString();
                if (tkName != string.Format("0"))
                {
                    value = tk.GetSpriteIdByName(tkName);
                }

                tData._tileSubIndex.Add(key, value);
                tData._tileSubHeights.Add(key, height);
                tData._tileSubReverses.Add(key, reverse);
            }

            // Tile tk object entries use the same five-value layout as sub tiles, including the
            // name override of the stored index.
            int tkObjCount = br.ReadInt32();

            for (int j = 0; j < tkObjCount; ++j)
            {
                int key = br.ReadInt32();
                int value = br.ReadInt32();
                float height = br.ReadSingle();
                bool reverse = br.ReadBoolean();

                 tkName = br.ReadString();
                if (tkName != string.Format("0"))
                {
                    value = tk.GetSpriteIdByName(tkName);
                }
                tData._tileTkObjIndex.Add(key, value);
                tData._tileTkObjHeights.Add(key, height);
                tData._tileTkObjReverse.Add(key, reverse);
            }

            // Upper tk object entries read slider and rotate in place of a reverse flag before the
            // name slot.
            int upperTkObjCount = br.ReadInt32();

            for (int j = 0; j < upperTkObjCount; ++j)
            {
                int key = br.ReadInt32();
                int value = br.ReadInt32();
                float height = br.ReadSingle();
                float slider = br.ReadSingle();
                float rotate = br.ReadSingle();
                
                tkName = br.ReadString();
                if (tkName != string.Format("0"))
                {
                    value = tk.GetSpriteIdByName(tkName);
                }

                tData._upperTkObjIndex.Add(key, value);
                tData._upperTkObjHeights.Add(key, height);
                tData._upperTkObjSliders.Add(key, slider);
                tData._upperTkObjRotates.Add(key, rotate);
            }
            
            // Node entries have no name slot. The three Adds run in statement order, so their
            // ReadInt32, ReadInt32 and ReadSingle arguments consume x, y and height in the order
            // the writer used.
            int nodeCount = br.ReadInt32();
            for (int j = 0; j < nodeCount; ++j)
            {
                int key = br.ReadInt32();
                tData._nodeIndexXs.Add(key, br.ReadInt32());
                tData._nodeIndexYs.Add(key, br.ReadInt32());
                tData._nodeHeights.Add(key, br.ReadSingle());
            }

            // Tile object entries carry a prefab name that is matched against
            // data._tileObjectSet.prefabs, so the tile object set must have loaded whenever
            // objCount is above zero.
            int objCount = br.ReadInt32();
            for (int j = 0; j < objCount; ++j)
            {
                int key = br.ReadInt32();
                string name = br.ReadString();
                float height = br.ReadSingle();
                bool reverse = br.ReadBoolean();
                
                // listIdx starts at 0 and changes only on a name match, so a name missing from the
                // set maps to prefabs[0]. Example: prefabs [A, null, B] with name "B" give listIdx
                // 2; name "C" gives 0 and stores A.
                int listIdx = 0;
                for (int k = 0; k < data._tileObjectSet.prefabs.Length; ++k)
                {
                    if (data._tileObjectSet.prefabs[k] != null
                        && data._tileObjectSet.prefabs[k].name == name)
                    {
                        listIdx = k;
                        break;
                    }
                }

                tData._tileObjPrefabs.Add(key, data._tileObjectSet.prefabs[listIdx]);
                tData._tileObjHeights.Add(key, height);
                tData._tileObjReverse.Add(key, reverse);
            }

            // Upper object entries resolve their prefab name the same way against
            // data._upperObjectSet.prefabs, with slider and rotate read before the search.
            int upperObjCount = br.ReadInt32();
            for (int j = 0; j < upperObjCount; ++j)
            {
                int key = br.ReadInt32();
                string name = br.ReadString();
                float height = br.ReadSingle();
                float slider = br.ReadSingle();
                float rotate = br.ReadSingle();

                int listIdx = 0;
                for (int k = 0; k < data._upperObjectSet.prefabs.Length; ++k)
                {
                    if (data._upperObjectSet.prefabs[k] != null
                        && data._upperObjectSet.prefabs[k].name == name)
                    {
                        listIdx = k;
                        break;
                    }
                }

                tData._upperObjPrefabs.Add(key, data._upperObjectSet.prefabs[listIdx]);
                tData._upperObjHeights.Add(key, height);
                tData._upperObjSliders.Add(key, slider);
                tData._upperObjRotates.Add(key, rotate);
            }
            
            // Each finished record is appended as it is. Coordinates are not checked against
            // existing entries here, whereas TileLoad on the XML path checks them.
            data._tileData.Add(tData);
	    }

        br.Close();
        mstream.Close();
    }

    /// <summary>
    /// Builds a DOM with one Map root that carries map-wide settings as attributes, then five color
    /// elements, then one tiledata element per TileData, and writes it to fileName with
    /// XmlDocument.Save. Optional attributes appear only when they differ from the loader's
    /// default. XmlLoad finds everything by name, so attribute order carries no meaning. The child
    /// helpers add sub-elements only for non-empty layer dictionaries.
    /// </summary>
    public void XmlSave(int uid, string fileName, TileMap tileMap)
    {
        XmlDocument docs = new XmlDocument();
        XmlNode root = docs.CreateNode(XmlNodeType.Element, "Map", string.Empty);
        docs.AppendChild(root);

        // A background's forward flag is written only inside its slot's block, as Bg_Forward1 with
        // text "1"; XmlLoad only tests for the attribute's presence, and only when the matching
        // Bg_PrefabName is there.
        if (tileMap._backGroundTexPrefab1 != null)
        {
            XmlAttribute backgrunNameAtt = docs.CreateAttribute("Bg_PrefabName1");
            backgrunNameAtt.InnerText = tileMap._backGroundTexPrefab1.name;
            root.Attributes.Append(backgrunNameAtt);

            if (tileMap._backGroundForward1)
            {
                XmlAttribute backRev = docs.CreateAttribute("Bg_Forward1");
                backRev.InnerText = "1";
                root.Attributes.Append(backRev);
            }
        }
        if (tileMap._backGroundTexPrefab2 != null)
        {
            XmlAttribute backgrunNameAtt = docs.CreateAttribute("Bg_PrefabName2");
            backgrunNameAtt.InnerText = tileMap._backGroundTexPrefab2.name;
            root.Attributes.Append(backgrunNameAtt);

            if (tileMap._backGroundForward2)
            {
                XmlAttribute backRev = docs.CreateAttribute("Bg_Forward2");
                backRev.InnerText = "1";
                root.Attributes.Append(backRev);
            }
        }
        if (tileMap._backGroundTexPrefab3 != null)
        {
            XmlAttribute backgrunNameAtt = docs.CreateAttribute("Bg_PrefabName3");
            backgrunNameAtt.InnerText = tileMap._backGroundTexPrefab3.name;
            root.Attributes.Append(backgrunNameAtt);

            if (tileMap._backGroundForward3)
            {
                XmlAttribute backRev = docs.CreateAttribute("Bg_Forward3");
                backRev.InnerText = "1";
                root.Attributes.Append(backRev);
            }
        }
        if (tileMap._upperObjectSet != null)
        {
            XmlAttribute upperLayerNameAtt = docs.CreateAttribute("Upper_PrefabName");
            upperLayerNameAtt.InnerText = tileMap._upperObjectSet.name;
            root.Attributes.Append(upperLayerNameAtt);
        }
        if (tileMap._tileObjectSet != null)
        {
            XmlAttribute layerNameAtt = docs.CreateAttribute("Layer_PrefabName");
            layerNameAtt.InnerText = tileMap._tileObjectSet.name;
            root.Attributes.Append(layerNameAtt);
        }
        // Tile_PrefabName takes its text from _tileSetName but is gated on _tileSet being
        // non-null, so a name with no loaded tile set is not saved.
        if (tileMap._tileSet != null)
        {
            XmlAttribute tileNameAtt = docs.CreateAttribute("Tile_PrefabName");
            tileNameAtt.InnerText = tileMap._tileSetName;
            root.Attributes.Append(tileNameAtt);
        }
        // The Rain attribute depends on _rainObject being set. XmlLoad only tests for its presence
        // and then sets _rain.
        if (tileMap._rainObject != null)
        {
            XmlAttribute rainAtt = docs.CreateAttribute("Rain");
            rainAtt.InnerText = "1";
            root.Attributes.Append(rainAtt);
        }

        // Size, offset and UID are always written, and XmlLoad reads them without null checks.
        // Numbers use ToString with the current culture, while XmlLoad parses Tile_Offset with the
        // invariant culture.
        XmlAttribute sizeYAtt = docs.CreateAttribute("TileSizeY");
        sizeYAtt.InnerText = tileMap._maxTileY.ToString();
        root.Attributes.Append(sizeYAtt);

        XmlAttribute sizeXAtt = docs.CreateAttribute("TileSizeX");
        sizeXAtt.InnerText = tileMap._maxTileX.ToString();
        root.Attributes.Append(sizeXAtt);

        XmlAttribute tileOffsetAtt = docs.CreateAttribute("Tile_Offset");
        tileOffsetAtt.InnerText = tileMap._tileOffsetY.ToString();
        root.Attributes.Append(tileOffsetAtt);
        
        XmlAttribute uidAtt = docs.CreateAttribute("UID");
        uidAtt.InnerText = uid.ToString();
        root.Attributes.Append(uidAtt);

        // Color elements are added ahead of the tiles. On load, ColorNodeLoad claims them by
        // element name and every other root child is parsed as a tile.
        TileColorSave(docs, root, tileMap);
        TkTileObjColorSave(docs, root, tileMap);
        TkUpperObjColorSave(docs, root, tileMap);
        TileObjColorSave(docs, root, tileMap);
        UpperObjColorSave(docs, root, tileMap);
        
        for (int i = 0; i < tileMap._tileData.Count; ++i)
        {
            XmlNode tileDatas = docs.CreateNode(XmlNodeType.Element, "tiledata", string.Empty);
            root.AppendChild(tileDatas);

            // The reverse attribute is written only when true, and its text is "True" from
            // bool.ToString; the loaders test for its presence, not its value.
            if (tileMap._tileData[i]._tileReverse)
            {
                XmlAttribute indexAtt = docs.CreateAttribute("reverse");
                indexAtt.InnerText = tileMap._tileData[i]._tileReverse.ToString();
                tileDatas.Attributes.Append(indexAtt);
            }

            XmlAttribute heightAtt = docs.CreateAttribute("height");
            heightAtt.InnerText = tileMap._tileData[i]._tileHeight.ToString();
            tileDatas.Attributes.Append(heightAtt);

            XmlAttribute yAtt = docs.CreateAttribute("y");
            yAtt.InnerText = tileMap._tileData[i]._y.ToString();
            tileDatas.Attributes.Append(yAtt);

            XmlAttribute xAtt = docs.CreateAttribute("x");
            xAtt.InnerText = tileMap._tileData[i]._x.ToString();
            tileDatas.Attributes.Append(xAtt);
            
            // prefabindex is always written. indexname is added beside it when the index falls
            // inside the tile set's sprite definitions. TileLoad uses indexname when present and
            // falls back to prefabindex otherwise.
            XmlAttribute prefabIndex = docs.CreateAttribute("prefabindex");
            prefabIndex.InnerText = tileMap._tileData[i]._tileindex.ToString();
            tileDatas.Attributes.Append(prefabIndex);

			if (tileMap._tileSet != null)
			{
				tk2dSprite tk = tileMap._tileSet.GetComponent<tk2dSprite> ();
				if (tk != null 
					&& tileMap._tileData [i]._tileindex >= 0 
					&& tileMap._tileData [i]._tileindex < tk.Collection.spriteDefinitions.Length)
				{
					XmlAttribute spriteName = docs.CreateAttribute ("indexname");
					spriteName.InnerText = tk.Collection.spriteDefinitions [tileMap._tileData [i]._tileindex].name;
					tileDatas.Attributes.Append (spriteName);
				}
			}


            // Each helper appends its own child element to tiledata and returns early when its
            // layer dictionary is empty, so a tile with no layers has no child elements.
            TkTileObjectSave(tileMap._tileData[i], docs, tileDatas, tileMap._tileSet);
            TkUpperObjectSave(tileMap._tileData[i], docs, tileDatas, tileMap._tileSet);
            TileObjectSave(tileMap._tileData[i], tileMap._tileObjectSet, docs, tileDatas);
            UpperObjectSave(tileMap._tileData[i], tileMap._upperObjectSet, docs, tileDatas);
            NodeSave(tileMap._tileData[i], docs, tileDatas);
            TileSubSave(tileMap._tileData[i], docs, tileDatas, tileMap._tileSet);
        }

        docs.AppendChild(root);
        docs.Save(fileName);
    }

    /// <summary>
    /// Writes the tilecolor element. The vertex color's four components go out only when it differs
    /// from opaque white (1,1,1,1), and the pixel color's only when it differs from opaque black
    /// (0,0,0,1). ColorNodeLoad restores exactly these defaults when the attributes are absent, so
    /// both cases round-trip. Example: a pixel color of (0,0,0,1) writes no PColor attributes and
    /// loads back as (0,0,0,1). ColorRate is always written.
    /// </summary>
    private void TileColorSave(XmlDocument xmlDoc, XmlNode rootNode, TileMap tileMap)
    {
        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "tilecolor", string.Empty);
        rootNode.AppendChild(node);

        if (tileMap._tileVertexColor != new Color(1, 1, 1, 1))
        {
            XmlAttribute rAtt = xmlDoc.CreateAttribute("VColorR");
            rAtt.InnerText = tileMap._tileVertexColor.r.ToString();
            node.Attributes.Append(rAtt);

            XmlAttribute gAtt = xmlDoc.CreateAttribute("VColorG");
            gAtt.InnerText = tileMap._tileVertexColor.g.ToString();
            node.Attributes.Append(gAtt);

            XmlAttribute bAtt = xmlDoc.CreateAttribute("VColorB");
            bAtt.InnerText = tileMap._tileVertexColor.b.ToString();
            node.Attributes.Append(bAtt);

            XmlAttribute aAtt = xmlDoc.CreateAttribute("VColorA");
            aAtt.InnerText = tileMap._tileVertexColor.a.ToString();
            node.Attributes.Append(aAtt);
        }
        
        if (tileMap._tilePixelColor != new Color(0, 0, 0, 1))
        {
            XmlAttribute rAtt = xmlDoc.CreateAttribute("PColorR");
            rAtt.InnerText = tileMap._tilePixelColor.r.ToString();
            node.Attributes.Append(rAtt);

            XmlAttribute gAtt = xmlDoc.CreateAttribute("PColorG");
            gAtt.InnerText = tileMap._tilePixelColor.g.ToString();
            node.Attributes.Append(gAtt);

            XmlAttribute bAtt = xmlDoc.CreateAttribute("PColorB");
            bAtt.InnerText = tileMap._tilePixelColor.b.ToString();
            node.Attributes.Append(bAtt);

            XmlAttribute aAtt = xmlDoc.CreateAttribute("PColorA");
            aAtt.InnerText = tileMap._tilePixelColor.a.ToString();
            node.Attributes.Append(aAtt);
        }
        
        XmlAttribute rateAtt = xmlDoc.CreateAttribute("ColorRate");
        rateAtt.InnerText = tileMap._tileColorRate.ToString();
        node.Attributes.Append(rateAtt);
    }
    
    /// <summary>
    /// Same scheme as TileColorSave for the tk tile object colors, under the tktileobjcolor name
    /// that ColorNodeLoad matches.
    /// </summary>
    private void TkTileObjColorSave(XmlDocument xmlDoc, XmlNode rootNode, TileMap tileMap)
    {
        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "tktileobjcolor", string.Empty);
        rootNode.AppendChild(node);

        if (tileMap._tileTkObjVertexColor != new Color(1, 1, 1, 1))
        {
            XmlAttribute rAtt = xmlDoc.CreateAttribute("VColorR");
            rAtt.InnerText = tileMap._tileTkObjVertexColor.r.ToString();
            node.Attributes.Append(rAtt);

            XmlAttribute gAtt = xmlDoc.CreateAttribute("VColorG");
            gAtt.InnerText = tileMap._tileTkObjVertexColor.g.ToString();
            node.Attributes.Append(gAtt);

            XmlAttribute bAtt = xmlDoc.CreateAttribute("VColorB");
            bAtt.InnerText = tileMap._tileTkObjVertexColor.b.ToString();
            node.Attributes.Append(bAtt);

            XmlAttribute aAtt = xmlDoc.CreateAttribute("VColorA");
            aAtt.InnerText = tileMap._tileTkObjVertexColor.a.ToString();
            node.Attributes.Append(aAtt);
        }

        if (tileMap._tileTkObjPixelColor != new Color(0, 0, 0, 1))
        {
            XmlAttribute rAtt = xmlDoc.CreateAttribute("PColorR");
            rAtt.InnerText = tileMap._tileTkObjPixelColor.r.ToString();
            node.Attributes.Append(rAtt);

            XmlAttribute gAtt = xmlDoc.CreateAttribute("PColorG");
            gAtt.InnerText = tileMap._tileTkObjPixelColor.g.ToString();
            node.Attributes.Append(gAtt);

            XmlAttribute bAtt = xmlDoc.CreateAttribute("PColorB");
            bAtt.InnerText = tileMap._tileTkObjPixelColor.b.ToString();
            node.Attributes.Append(bAtt);

            XmlAttribute aAtt = xmlDoc.CreateAttribute("PColorA");
            aAtt.InnerText = tileMap._tileTkObjPixelColor.a.ToString();
            node.Attributes.Append(aAtt);
        }

        XmlAttribute rateAtt = xmlDoc.CreateAttribute("ColorRate");
        rateAtt.InnerText = tileMap._tileTkObjColorRate.ToString();
        node.Attributes.Append(rateAtt);
    }

    /// <summary>
    /// tkupperobjcolor counterpart; the element name must match the case label in ColorNodeLoad for
    /// the values to be read back.
    /// </summary>
    private void TkUpperObjColorSave(XmlDocument xmlDoc, XmlNode rootNode, TileMap tileMap)
    {
        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "tkupperobjcolor", string.Empty);
        rootNode.AppendChild(node);

        if (tileMap._upperTkObjVertexColor != new Color(1, 1, 1, 1))
        {
            XmlAttribute rAtt = xmlDoc.CreateAttribute("VColorR");
            rAtt.InnerText = tileMap._upperTkObjVertexColor.r.ToString();
            node.Attributes.Append(rAtt);

            XmlAttribute gAtt = xmlDoc.CreateAttribute("VColorG");
            gAtt.InnerText = tileMap._upperTkObjVertexColor.g.ToString();
            node.Attributes.Append(gAtt);

            XmlAttribute bAtt = xmlDoc.CreateAttribute("VColorB");
            bAtt.InnerText = tileMap._upperTkObjVertexColor.b.ToString();
            node.Attributes.Append(bAtt);

            XmlAttribute aAtt = xmlDoc.CreateAttribute("VColorA");
            aAtt.InnerText = tileMap._upperTkObjVertexColor.a.ToString();
            node.Attributes.Append(aAtt);
        }

        if (tileMap._upperTkObjPixelColor != new Color(0, 0, 0, 1))
        {
            XmlAttribute rAtt = xmlDoc.CreateAttribute("PColorR");
            rAtt.InnerText = tileMap._upperTkObjPixelColor.r.ToString();
            node.Attributes.Append(rAtt);

            XmlAttribute gAtt = xmlDoc.CreateAttribute("PColorG");
            gAtt.InnerText = tileMap._upperTkObjPixelColor.g.ToString();
            node.Attributes.Append(gAtt);

            XmlAttribute bAtt = xmlDoc.CreateAttribute("PColorB");
            bAtt.InnerText = tileMap._upperTkObjPixelColor.b.ToString();
            node.Attributes.Append(bAtt);

            XmlAttribute aAtt = xmlDoc.CreateAttribute("PColorA");
            aAtt.InnerText = tileMap._upperTkObjPixelColor.a.ToString();
            node.Attributes.Append(aAtt);
        }

        XmlAttribute rateAtt = xmlDoc.CreateAttribute("ColorRate");
        rateAtt.InnerText = tileMap._upperTkObjColorRate.ToString();
        node.Attributes.Append(rateAtt);
    }

    /// <summary>
    /// tileobjcolor carries only a pixel color, checked against the (0,0,0,1) default, and an
    /// always-present ColorRate, matching the binary layout for this group.
    /// </summary>
    private void TileObjColorSave(XmlDocument xmlDoc, XmlNode rootNode, TileMap tileMap)
    {
        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "tileobjcolor", string.Empty);
        rootNode.AppendChild(node);

        if (tileMap._tileObjPixelColor != new Color(0, 0, 0, 1))
        {
            XmlAttribute rAtt = xmlDoc.CreateAttribute("PColorR");
            rAtt.InnerText = tileMap._tileObjPixelColor.r.ToString();
            node.Attributes.Append(rAtt);

            XmlAttribute gAtt = xmlDoc.CreateAttribute("PColorG");
            gAtt.InnerText = tileMap._tileObjPixelColor.g.ToString();
            node.Attributes.Append(gAtt);

            XmlAttribute bAtt = xmlDoc.CreateAttribute("PColorB");
            bAtt.InnerText = tileMap._tileObjPixelColor.b.ToString();
            node.Attributes.Append(bAtt);

            XmlAttribute aAtt = xmlDoc.CreateAttribute("PColorA");
            aAtt.InnerText = tileMap._tileObjPixelColor.a.ToString();
            node.Attributes.Append(aAtt);
        }

        XmlAttribute rateAtt = xmlDoc.CreateAttribute("ColorRate");
        rateAtt.InnerText = tileMap._tileObjColorRate.ToString();
        node.Attributes.Append(rateAtt);
    }

    /// <summary>
    /// upperobjcolor follows the same rule: a pixel color checked against the (0,0,0,1) default and
    /// an always-present ColorRate.
    /// </summary>
    private void UpperObjColorSave(XmlDocument xmlDoc, XmlNode rootNode, TileMap tileMap)
    {
        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "upperobjcolor", string.Empty);
        rootNode.AppendChild(node);

        if (tileMap._upperObjPixelColor != new Color(0, 0, 0, 1))
        {
            XmlAttribute rAtt = xmlDoc.CreateAttribute("PColorR");
            rAtt.InnerText = tileMap._upperObjPixelColor.r.ToString();
            node.Attributes.Append(rAtt);

            XmlAttribute gAtt = xmlDoc.CreateAttribute("PColorG");
            gAtt.InnerText = tileMap._upperObjPixelColor.g.ToString();
            node.Attributes.Append(gAtt);

            XmlAttribute bAtt = xmlDoc.CreateAttribute("PColorB");
            bAtt.InnerText = tileMap._upperObjPixelColor.b.ToString();
            node.Attributes.Append(bAtt);

            XmlAttribute aAtt = xmlDoc.CreateAttribute("PColorA");
            aAtt.InnerText = tileMap._upperObjPixelColor.a.ToString();
            node.Attributes.Append(aAtt);
        }

        XmlAttribute rateAtt = xmlDoc.CreateAttribute("ColorRate");
        rateAtt.InnerText = tileMap._upperObjColorRate.ToString();
        node.Attributes.Append(rateAtt);
    }

    /// <summary>
    /// Adds a tileTkObject element with one object child per entry of _tileTkObjIndex, keyed by
    /// layer. Reverse and height are read from the parallel dictionaries by the same key, so they
    /// must hold every key of the index dictionary. The numeric index is always written. The sprite
    /// name is written only when preset has a tk2dSprite whose collection covers that index.
    /// </summary>
    private void TkTileObjectSave(TileData data, XmlDocument doc, XmlNode node, GameObject preset)
    {
        if (data._tileTkObjIndex.Count == 0) return;

        XmlNode tkObjNode = doc.CreateNode(XmlNodeType.Element, "tileTkObject", string.Empty);
        node.AppendChild(tkObjNode);

        foreach (var obj in data._tileTkObjIndex)
        {
            XmlNode objNode = doc.CreateNode(XmlNodeType.Element, "object", string.Empty);
            tkObjNode.AppendChild(objNode);

            if (data._tileTkObjReverse[obj.Key])
            {
                XmlAttribute reverseAtt = doc.CreateAttribute("reverse");
                reverseAtt.InnerText = data._tileTkObjReverse[obj.Key].ToString();
                objNode.Attributes.Append(reverseAtt);
            }

            XmlAttribute heightAtt = doc.CreateAttribute("height");
            heightAtt.InnerText = data._tileTkObjHeights[obj.Key].ToString();
            objNode.Attributes.Append(heightAtt);

            XmlAttribute indexAtt = doc.CreateAttribute("index");
            indexAtt.InnerText = obj.Value.ToString();
            objNode.Attributes.Append(indexAtt);

            if (preset != null)
            {
				tk2dSprite tk = preset.GetComponent<tk2dSprite> ();
                if (tk != null
                    && obj.Value >= 0
                    && obj.Value < tk.Collection.spriteDefinitions.Length)
                {
                    XmlAttribute spriteName = doc.CreateAttribute("indexname");
                    spriteName.InnerText = tk.Collection.spriteDefinitions[obj.Value].name;
                    objNode.Attributes.Append(spriteName);
                }
            }

            // layer holds the dictionary key, and SubTkTileObjectLoad reads it back without a
            // presence check to use as the key again.
            XmlAttribute layerAtt = doc.CreateAttribute("layer");
            layerAtt.InnerText = obj.Key.ToString();
            objNode.Attributes.Append(layerAtt);
        }
    }

    /// <summary>
    /// upperTkObject counterpart with height, slider and rotate per layer and no reverse flag.
    /// SubTkUpperObjectLoad treats slider and rotate as required, so both are always written.
    /// </summary>
    private void TkUpperObjectSave(TileData data, XmlDocument doc, XmlNode node, GameObject preset)
    {
        if (data._upperTkObjIndex.Count == 0) return;

        XmlNode upperTkObjNode = doc.CreateNode(XmlNodeType.Element, "upperTkObject", string.Empty);
        node.AppendChild(upperTkObjNode);

        foreach (var obj in data._upperTkObjIndex)
        {
            XmlNode objNode = doc.CreateNode(XmlNodeType.Element, "object", string.Empty);
            upperTkObjNode.AppendChild(objNode);

            XmlAttribute heightAtt = doc.CreateAttribute("height");
            heightAtt.InnerText = data._upperTkObjHeights[obj.Key].ToString();
            objNode.Attributes.Append(heightAtt);

            XmlAttribute sliderAtt = doc.CreateAttribute("slider");
            sliderAtt.InnerText = data._upperTkObjSliders[obj.Key].ToString();
            objNode.Attributes.Append(sliderAtt);

            XmlAttribute rotateAtt = doc.CreateAttribute("rotate");
            rotateAtt.InnerText = data._upperTkObjRotates[obj.Key].ToString();
            objNode.Attributes.Append(rotateAtt);

            XmlAttribute indexAtt = doc.CreateAttribute("index");
            indexAtt.InnerText = obj.Value.ToString();
            objNode.Attributes.Append(indexAtt);
            
            if (preset != null)
            {
				tk2dSprite tk = preset.GetComponent<tk2dSprite> ();
                if (tk != null
                    && obj.Value >= 0
                    && obj.Value < tk.Collection.spriteDefinitions.Length)
                {
                    XmlAttribute spriteName = doc.CreateAttribute("indexname");
                    spriteName.InnerText = tk.Collection.spriteDefinitions[obj.Value].name;
                    objNode.Attributes.Append(spriteName);
                }
            }

            XmlAttribute layerAtt = doc.CreateAttribute("layer");
            layerAtt.InnerText = obj.Key.ToString();
            objNode.Attributes.Append(layerAtt);
        }
    }

    /// <summary>
    /// Writes each tile object prefab as its position in set.prefabs, found by name, because
    /// SubTileObjectLoad resolves prefabindex against the TileSet loaded for the map.
    /// </summary>
    private void TileObjectSave(TileData data, TileSet set, XmlDocument doc, XmlNode node)
    {
        if (data._tileObjPrefabs.Count == 0) return;

        XmlNode objNode = doc.CreateNode(XmlNodeType.Element, "tileobject", string.Empty);
        node.AppendChild(objNode);

        foreach (var obj in data._tileObjPrefabs)
        {
            XmlNode subObjNode = doc.CreateNode(XmlNodeType.Element, "object", string.Empty);
            objNode.AppendChild(subObjNode);

            if (data._tileObjReverse[obj.Key])
            {
                XmlAttribute reverseAtt = doc.CreateAttribute("reverse");
                reverseAtt.InnerText = data._tileObjReverse[obj.Key].ToString();
                subObjNode.Attributes.Append(reverseAtt);
            }

            XmlAttribute heightAtt = doc.CreateAttribute("height");
            heightAtt.InnerText = data._tileObjHeights[obj.Key].ToString();
            subObjNode.Attributes.Append(heightAtt);
            
            // Every entry is scanned, and prefabindex is appended for each one whose name matches.
            // XmlAttributeCollection.Append replaces an attribute of the same name, so with
            // duplicate names the last matching position is kept. With no match, no prefabindex is
            // written and SubTileObjectLoad throws when it reads it.
            for (int i = 0; i < set.prefabs.Length; ++i)
            {
                // A null entry in set.prefabs is skipped. A null set throws on .prefabs.
                if (set.prefabs[i] != null && set.prefabs[i].name == obj.Value.name)
                {
                    XmlAttribute indexAtt = doc.CreateAttribute("prefabindex");
                    indexAtt.InnerText = i.ToString();
                    subObjNode.Attributes.Append(indexAtt);
                }
            }
            
            XmlAttribute layerAtt = doc.CreateAttribute("layer");
            layerAtt.InnerText = obj.Key.ToString();
            subObjNode.Attributes.Append(layerAtt);
        }
    }

    /// <summary>
    /// upperobject counterpart with slider and rotate and no reverse flag. The index search over
    /// set.prefabs works as in TileObjectSave, and a null set throws on .prefabs.
    /// </summary>
    private void UpperObjectSave(TileData data, TileSet set, XmlDocument doc, XmlNode node)
    {
        if (data._upperObjPrefabs.Count == 0) return;

        XmlNode objNode = doc.CreateNode(XmlNodeType.Element, "upperobject", string.Empty);
        node.AppendChild(objNode);

        foreach (var obj in data._upperObjPrefabs)
        {
            XmlNode subObjNode = doc.CreateNode(XmlNodeType.Element, "object", string.Empty);
            objNode.AppendChild(subObjNode);

            XmlAttribute heightAtt = doc.CreateAttribute("height");
            heightAtt.InnerText = data._upperObjHeights[obj.Key].ToString();
            subObjNode.Attributes.Append(heightAtt);

            XmlAttribute sliderAtt = doc.CreateAttribute("slider");
            sliderAtt.InnerText = data._upperObjSliders[obj.Key].ToString();
            subObjNode.Attributes.Append(sliderAtt);

            XmlAttribute rotateAtt = doc.CreateAttribute("rotate");
            rotateAtt.InnerText = data._upperObjRotates[obj.Key].ToString();
            subObjNode.Attributes.Append(rotateAtt);
            
            for(int i = 0; i < set.prefabs.Length; ++i)
            {
                if (set.prefabs[i] != null && set.prefabs[i].name == obj.Value.name)
                {
                    XmlAttribute indexAtt = doc.CreateAttribute("prefabindex");
                    indexAtt.InnerText = i.ToString();
                    subObjNode.Attributes.Append(indexAtt);
                }
            }

            XmlAttribute layerAtt = doc.CreateAttribute("layer");
            layerAtt.InnerText = obj.Key.ToString();
            subObjNode.Attributes.Append(layerAtt);
        }
    }

    /// <summary>
    /// Writes a node element with one data child per key of _nodeIndexXs. index_x comes from that
    /// dictionary's value, and index_y and height come from the parallel dictionaries under the
    /// same key.
    /// </summary>
    private void NodeSave(TileData data, XmlDocument doc, XmlNode node)
    {
        if (data._nodeIndexXs.Count == 0) return;

        XmlNode prefabNode = doc.CreateNode(XmlNodeType.Element, "node", string.Empty);
        node.AppendChild(prefabNode);

        foreach (var item in data._nodeIndexXs)
        {
            XmlNode objNode = doc.CreateNode(XmlNodeType.Element, "data", string.Empty);
            prefabNode.AppendChild(objNode);

            XmlAttribute heightAtt = doc.CreateAttribute("height");
            heightAtt.InnerText = data._nodeHeights[item.Key].ToString();
            objNode.Attributes.Append(heightAtt);

            XmlAttribute yAtt = doc.CreateAttribute("index_y");
            yAtt.InnerText = data._nodeIndexYs[item.Key].ToString();
            objNode.Attributes.Append(yAtt);

            XmlAttribute xAtt = doc.CreateAttribute("index_x");
            xAtt.InnerText = item.Value.ToString();
            objNode.Attributes.Append(xAtt);

            XmlAttribute layerAtt = doc.CreateAttribute("layer");
            layerAtt.InnerText = item.Key.ToString();
            objNode.Attributes.Append(layerAtt);

        }
        
    }

    /// <summary>
    /// Writes the tileSub element. SubTileLoad parses height without a presence check, so height
    /// must go out for every entry, as it does here; reverse and indexname are optional.
    /// </summary>
    private void TileSubSave(TileData data, XmlDocument doc, XmlNode node, GameObject preset)
    {
        if (data._tileSubIndex.Count == 0) return;

        XmlNode subNode = doc.CreateNode(XmlNodeType.Element, "tileSub", string.Empty);
        node.AppendChild(subNode);

        foreach (var item in data._tileSubIndex)
        {
            XmlNode objNode = doc.CreateNode(XmlNodeType.Element, "object", string.Empty);
            subNode.AppendChild(objNode);

            if (data._tileSubReverses[item.Key])
            {
                XmlAttribute reverseAtt = doc.CreateAttribute("reverse");
                reverseAtt.InnerText = data._tileSubReverses[item.Key].ToString();
                objNode.Attributes.Append(reverseAtt);
            }
            XmlAttribute heightAtt = doc.CreateAttribute("height");
            heightAtt.InnerText = data._tileSubHeights[item.Key].ToString();
            objNode.Attributes.Append(heightAtt);

            XmlAttribute indexAtt = doc.CreateAttribute("index");
            indexAtt.InnerText = item.Value.ToString();
            objNode.Attributes.Append(indexAtt);
            
            if (preset != null)
            {
				tk2dSprite tk = preset.GetComponent<tk2dSprite> ();
                if (tk != null 
                    && item.Value >= 0 
                    && item.Value < tk.Collection.spriteDefinitions.Length)
                {
                    XmlAttribute spriteName = doc.CreateAttribute("indexname");
                    spriteName.InnerText = tk.Collection.spriteDefinitions[item.Value].name;
                    objNode.Attributes.Append(spriteName);
                }
            }

            XmlAttribute layerAtt = doc.CreateAttribute("layer");
            layerAtt.InnerText = item.Key.ToString();
            objNode.Attributes.Append(layerAtt);

        }

    }

    /// <summary>
    /// Parses the XML map named fileName from MapData/Data/, fills data's settings and prefab
    /// references, appends tiles through TileLoad and returns the UID attribute. Names are gathered
    /// first and prefabs loaded afterwards, so the tile set and both object sets are assigned
    /// before TileLoad needs them to resolve sprite names and prefabindex values.
    /// </summary>
    public int XmlLoad(string fileName, TileMap data, bool inGameLoad = false)
    {
        // -1 is what the caller gets when the document has no child nodes.
        int uid = -1;

        XmlDocument doc = LoadXML(fileName);
        // Returning here happens before any field of data is changed.
        if (doc.ChildNodes.Count <= 0) return uid;
        // The first child node of the document is taken as the Map root element.
        XmlNode root = doc.ChildNodes[0];

        //필수
        uid = Convert.ToInt32(root.Attributes.GetNamedItem("UID").Value);

        // These attributes have no presence check, so a missing one throws NullReferenceException.
        // Tile_Offset is parsed with the invariant culture; the integers use Convert.ToInt32's
        // default parsing.
        data._maxTileX = Convert.ToInt32(root.Attributes.GetNamedItem("TileSizeX").Value);
        data._maxTileY = Convert.ToInt32(root.Attributes.GetNamedItem("TileSizeY").Value);
        data._tileOffsetY = (float)Convert.ToDouble(root.Attributes.GetNamedItem("Tile_Offset").Value, System.Globalization.CultureInfo.InvariantCulture);
        

        //Defalt 타일셋 로드
        string tileName = null;
        // Optional names stay null when their attribute is missing, and a null name skips the
        // matching prefab load further down.
        if (root.Attributes.GetNamedItem("Tile_PrefabName") != null)
            tileName = root.Attributes.GetNamedItem("Tile_PrefabName").Value;

        //TkLayer 타일셋 로드
        string tklayerName = null;
        if (root.Attributes.GetNamedItem("TkLayer_PrefabName") != null)
            tklayerName = root.Attributes.GetNamedItem("TkLayer_PrefabName").Value;
        string tkupperName = null;
        if (root.Attributes.GetNamedItem("TkUpper_PrefabName") != null)
            tkupperName = root.Attributes.GetNamedItem("TkUpper_PrefabName").Value;

        //오브젝트
        string layerObjName = null;
        if (root.Attributes.GetNamedItem("Layer_PrefabName") != null)
            layerObjName = root.Attributes.GetNamedItem("Layer_PrefabName").Value;
        string upperObjName = null;
        if (root.Attributes.GetNamedItem("Upper_PrefabName") != null)
            upperObjName = root.Attributes.GetNamedItem("Upper_PrefabName").Value;

        //배경
        string bgName = null;
        // Forward flags are reset before the check so a value already in data does not survive. A
        // Bg_Forward attribute counts only when its Bg_PrefabName is also present.
        data._backGroundForward1 = false;
        if (root.Attributes.GetNamedItem("Bg_PrefabName1") != null)
        {
            bgName = root.Attributes.GetNamedItem("Bg_PrefabName1").Value;
            if (root.Attributes.GetNamedItem("Bg_Forward1") != null)
                data._backGroundForward1 = true;
        }

        string bg2Name = null;
        data._backGroundForward2 = false;
        if (root.Attributes.GetNamedItem("Bg_PrefabName2") != null)
        {
            bg2Name = root.Attributes.GetNamedItem("Bg_PrefabName2").Value;
            if (root.Attributes.GetNamedItem("Bg_Forward2") != null)
                data._backGroundForward2 = true;
        }

        string bg3Name = null;
        data._backGroundForward3 = false;
        if (root.Attributes.GetNamedItem("Bg_PrefabName3") != null)
        {
            bg3Name = root.Attributes.GetNamedItem("Bg_PrefabName3").Value;
            if (root.Attributes.GetNamedItem("Bg_Forward3") != null)
                data._backGroundForward3 = true;
        }

        //날씨
        if (root.Attributes.GetNamedItem("Rain") != null)
            data._rain = true;


        // _tileSet and _tileSetName are set together and only when the prefab loads, so a missing
        // tile set leaves both as they were.
        if (tileName != null)
        {
            string preset = "MapData/Tiles/" + tileName;
			GameObject go = ResourcesBundle.Load(preset) as GameObject;
            if (go != null)
            {
                data._tileSet = go;
                data._tileSetName = tileName;
            }
        }

        // Unity's GetComponent returns null when the prefab has no TileSet, and SubTileObjectLoad
        // then treats the map as having no tile objects.
        if (layerObjName != null)
        {
            string preset = "MapData/TileObjects/" + layerObjName;
			GameObject go = ResourcesBundle.Load(preset) as GameObject;
            if (go != null)
            {
                data._tileObjectSet = go.GetComponent<TileSet>();
            }
        }
        if (upperObjName != null)
        {
            string preset = "MapData/UpperObjects/" + upperObjName;
			GameObject go = ResourcesBundle.Load(preset) as GameObject;
            if (go != null)
            {
                data._upperObjectSet = go.GetComponent<TileSet>();
            }
        }

        // Each background slot is cleared to null whenever no name is given or the prefab is not
        // found.
        if (bgName != null)
        {
            string preset = "MapData/BackGround/" + bgName;
			GameObject go = ResourcesBundle.Load(preset) as GameObject;
            if (go != null)
            {
                data._backGroundTexPrefab1 = go.transform;
            }
            else
                data._backGroundTexPrefab1 = null;
            go = null;
        }
        else
            data._backGroundTexPrefab1 = null;

        if (bg2Name != null)
        {
            string preset = "MapData/BackGround/" + bg2Name;
			GameObject go = ResourcesBundle.Load(preset) as GameObject;
            if (go != null)
            {
                data._backGroundTexPrefab2 = go.transform;
            }
            else
                data._backGroundTexPrefab2 = null;
            go = null;
        }
        else
            data._backGroundTexPrefab2 = null;

        if (bg3Name != null)
        {
            string preset = "MapData/BackGround/" + bg3Name;
			GameObject go = ResourcesBundle.Load(preset) as GameObject;
            if (go != null)
            {
                data._backGroundTexPrefab3 = go.transform;
            }
            else
                data._backGroundTexPrefab3 = null;
            go = null;
        }
        else
            data._backGroundTexPrefab3 = null;

        // Runs after every set is resolved, because tile parsing looks up sprite ids in
        // data._tileSet and prefabs in the two object sets.
        TileLoad(root, data);

		// Forces a garbage collection after all parsing and asset loading for this map has
		// finished.
		System.GC.Collect ();

		return uid;
    }

    /// <summary>
    /// Walks every child of the Map root. Color elements are consumed by ColorNodeLoad. Every other
    /// child is parsed as a tile that needs x, y, height and either indexname or prefabindex.
    /// Accepted tiles are appended to data._tileData; layer data comes from the six Sub*Load
    /// helpers.
    /// </summary>
    private void TileLoad(XmlNode node, TileMap data)
    {
        for (int i = 0; i < node.ChildNodes.Count; ++i)
        {
            if (ColorNodeLoad(node.ChildNodes[i], data)) continue;

            TileData tileData = new TileData();
            // When indexname is present the numeric prefabindex is ignored and the name is
            // resolved through the tile set's tk2dSprite. If the tile set or its collection is
            // absent, _tileindex keeps the value a new TileData starts with.
            if (node.ChildNodes[i].Attributes.GetNamedItem("indexname") == null)
            {
                int tileIndex = Convert.ToInt32(node.ChildNodes[i].Attributes.GetNamedItem("prefabindex").Value);
                tileData._tileindex = tileIndex;
            }
            else
            {
                string tkName = node.ChildNodes[i].Attributes.GetNamedItem("indexname").Value;
                if (data._tileSet != null)
                {
					tk2dSprite tk = data._tileSet.GetComponent<tk2dSprite> ();
                    if (tk != null && tk.Collection != null)
                    {
                        tileData._tileindex = tk.GetSpriteIdByName(tkName);
                    }
                }
            }
            
            
            tileData._x = Convert.ToInt32(node.ChildNodes[i].Attributes.GetNamedItem("x").Value);
            tileData._y = Convert.ToInt32(node.ChildNodes[i].Attributes.GetNamedItem("y").Value);
            tileData._tileHeight = (float)Convert.ToDouble(node.ChildNodes[i].Attributes.GetNamedItem("height").Value);

            // Elements for which data.GetIndex returns more than -1 are dropped here, before
            // reverse or any layer is read, so none of their children are loaded.
            if(data.GetIndex(tileData._x, tileData._y) > -1) continue;

            
            tileData._tileReverse = false;
            if (node.ChildNodes[i].Attributes.GetNamedItem("reverse") != null) tileData._tileReverse = true;
            
            // Each Sub*Load helper scans all children for its own element name, so the order of
            // child elements inside tiledata does not matter.
            if (node.ChildNodes[i].ChildNodes.Count > 0)
            {
                SubTkTileObjectLoad(node.ChildNodes[i], data, tileData);
                SubTkUpperObjectLoad(node.ChildNodes[i], data, tileData);
                SubTileObjectLoad(node.ChildNodes[i], data, tileData);
                SubUpperObjectLoad(node.ChildNodes[i], data, tileData);
                SubNodeLoad(node.ChildNodes[i], data, tileData);
                SubTileLoad(node.ChildNodes[i], data, tileData);

            }
            // The tile is appended only after all layer sections are parsed, so an exception
            // inside a helper leaves it out of data._tileData.
            data._tileData.Add(tileData);
        }
    }
    
    /// <summary>
    /// Returns true and applies the values when node is one of the five color elements, and false
    /// otherwise so TileLoad parses it as a tile. Each branch first resets its colors to the
    /// writer's defaults, vertex (1,1,1,1) and pixel (0,0,0,1), and replaces them only when the R
    /// attribute exists; G, B and A are then read without checks. A missing ColorRate leaves the
    /// current rate unchanged.
    /// </summary>
    private bool ColorNodeLoad(XmlNode node, TileMap data)
    {
		Color tempColor;
		switch(node.Name)
		{
		case "tilecolor":
			data._tileVertexColor = new Color(1, 1, 1, 1);
		if(node.Attributes.GetNamedItem("VColorR") != null)
		{
				// tempColor starts from new Color() and all four channels are then assigned, so it
				// is fully set before it replaces the default.
				tempColor = new Color();
			tempColor.r = (float)Convert.ToDouble(node.Attributes.GetNamedItem("VColorR").Value);
			tempColor.g = (float)Convert.ToDouble(node.Attributes.GetNamedItem("VColorG").Value);
			tempColor.b = (float)Convert.ToDouble(node.Attributes.GetNamedItem("VColorB").Value);
			tempColor.a = (float)Convert.ToDouble(node.Attributes.GetNamedItem("VColorA").Value);
				data._tileVertexColor = tempColor;
		}

		data._tilePixelColor = new Color(0, 0, 0, 1);
		if(node.Attributes.GetNamedItem("PColorR") != null)
		{
				tempColor = new Color();
			tempColor.r = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorR").Value);
			tempColor.g = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorG").Value);
			tempColor.b = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorB").Value);
			tempColor.a = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorA").Value);
				data._tilePixelColor = tempColor;
		}
		
		if(node.Attributes.GetNamedItem("ColorRate") != null)
			data._tileColorRate = (float)Convert.ToDouble(node.Attributes.GetNamedItem("ColorRate").Value);
			return true;
			
		case "tktileobjcolor":
			data._tileTkObjVertexColor = new Color(1, 1, 1, 1);
		if(node.Attributes.GetNamedItem("VColorR") != null)
		{
				tempColor = new Color();
			tempColor.r = (float)Convert.ToDouble(node.Attributes.GetNamedItem("VColorR").Value);
			tempColor.g = (float)Convert.ToDouble(node.Attributes.GetNamedItem("VColorG").Value);
			tempColor.b = (float)Convert.ToDouble(node.Attributes.GetNamedItem("VColorB").Value);
			tempColor.a = (float)Convert.ToDouble(node.Attributes.GetNamedItem("VColorA").Value);
				data._tileTkObjVertexColor = tempColor;
		}

		data._tileTkObjPixelColor = new Color(0, 0, 0, 1);
		if(node.Attributes.GetNamedItem("PColorR") != null)
		{
				tempColor = new Color();
			tempColor.r = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorR").Value);
			tempColor.g = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorG").Value);
			tempColor.b = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorB").Value);
			tempColor.a = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorA").Value);
				data._tileTkObjPixelColor = tempColor;
		}
		if(node.Attributes.GetNamedItem("ColorRate") != null)
			data._tileTkObjColorRate = (float)Convert.ToDouble(node.Attributes.GetNamedItem("ColorRate").Value);
			return true;
			
		case "tkupperobjcolor":
			data._upperTkObjVertexColor = new Color(1, 1, 1, 1);
		if(node.Attributes.GetNamedItem("VColorR") != null)
		{
				tempColor = new Color();
			tempColor.r = (float)Convert.ToDouble(node.Attributes.GetNamedItem("VColorR").Value);
			tempColor.g = (float)Convert.ToDouble(node.Attributes.GetNamedItem("VColorG").Value);
			tempColor.b = (float)Convert.ToDouble(node.Attributes.GetNamedItem("VColorB").Value);
			tempColor.a = (float)Convert.ToDouble(node.Attributes.GetNamedItem("VColorA").Value);
				data._upperTkObjVertexColor = tempColor;
		}

		data._upperTkObjPixelColor = new Color(0, 0, 0, 1);
		if(node.Attributes.GetNamedItem("PColorR") != null)
		{
				tempColor = new Color();
			tempColor.r = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorR").Value);
			tempColor.g = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorG").Value);
			tempColor.b = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorB").Value);
			tempColor.a = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorA").Value);
				data._upperTkObjPixelColor = tempColor;
		}
		if(node.Attributes.GetNamedItem("ColorRate") != null)
			data._upperTkObjColorRate = (float)Convert.ToDouble(node.Attributes.GetNamedItem("ColorRate").Value);
			return true;
			
		case "tileobjcolor":
			data._tileObjPixelColor = new Color(0, 0, 0, 1);
		if(node.Attributes.GetNamedItem("PColorR") != null)
		{
				tempColor = new Color();
			tempColor.r = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorR").Value);
			tempColor.g = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorG").Value);
			tempColor.b = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorB").Value);
			tempColor.a = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorA").Value);
				data._tileObjPixelColor = tempColor;
		}
		if(node.Attributes.GetNamedItem("ColorRate") != null)
			data._tileObjColorRate = (float)Convert.ToDouble(node.Attributes.GetNamedItem("ColorRate").Value);
			return true;
			
		case "upperobjcolor":
			data._upperObjPixelColor = new Color(0, 0, 0, 1);
		if(node.Attributes.GetNamedItem("PColorR") != null)
		{
				tempColor = new Color();
			tempColor.r = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorR").Value);
			tempColor.g = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorG").Value);
			tempColor.b = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorB").Value);
			tempColor.a = (float)Convert.ToDouble(node.Attributes.GetNamedItem("PColorA").Value);
				data._upperObjPixelColor = tempColor;
		}
		if(node.Attributes.GetNamedItem("ColorRate") != null)
			data._upperObjColorRate = (float)Convert.ToDouble(node.Attributes.GetNamedItem("ColorRate").Value);
			return true;
		// Any other element name, tiledata included, is not a color node.
		default:
			return false;
		}
	}

    /// <summary>
    /// Reads every object under each tileTkObject child into the tile tk object dictionaries keyed
    /// by layer. layer is required. index comes from indexname through the tile set's tk2dSprite
    /// when that attribute exists, otherwise from index, and stays 0 when the name cannot be
    /// resolved because the tile set or its collection is missing. height defaults to 0 and reverse
    /// to false when absent.
    /// </summary>
    private void SubTkTileObjectLoad(XmlNode node, TileMap data, TileData tileData)
    {
        for (int i = 0; i < node.ChildNodes.Count; ++i)
        {
            XmlNode subNode = node.ChildNodes[i];
            if (subNode.Name == "tileTkObject")
            {
                if (subNode.ChildNodes.Count <= 0) continue;

                for (int j = 0; j < subNode.ChildNodes.Count; ++j)
                {
                    XmlNode pNode = subNode.ChildNodes[j];

                    int layerIdx = Convert.ToInt32(pNode.Attributes.GetNamedItem("layer").Value);
                    int index = 0;

                    if (pNode.Attributes.GetNamedItem("indexname") == null)
                    {
                        index = Convert.ToInt32(pNode.Attributes.GetNamedItem("index").Value);
                    }
                    else
                    {
                        string indexname = pNode.Attributes.GetNamedItem("indexname").Value;
                        if (data._tileSet != null)
                        {
							tk2dSprite tk = data._tileSet.GetComponent<tk2dSprite> ();
                            if (tk != null && tk.Collection != null)
                            {
                                index = tk.GetSpriteIdByName(indexname);
                            }
                        }
                    }

                    float height = 0f;
                    if (pNode.Attributes.GetNamedItem("height") != null) height = (float)Convert.ToDouble(pNode.Attributes.GetNamedItem("height").Value);

                    bool reverse = false;
                    if (pNode.Attributes.GetNamedItem("reverse") != null) reverse = true;


                    // Dictionary.Add throws ArgumentException on a repeated layer within one tile.
                    // All three dictionaries use the same key, so they stay aligned for
                    // TkTileObjectSave.
                    tileData._tileTkObjIndex.Add(layerIdx, index);
                    tileData._tileTkObjHeights.Add(layerIdx, height);
                    tileData._tileTkObjReverse.Add(layerIdx, reverse);
                }
            }
        }
    }

    /// <summary>
    /// Fills the upper tk object dictionaries from upperTkObject children. Index resolution and the
    /// optional height work as in SubTkTileObjectLoad, but slider and rotate have no presence
    /// check, so a missing one throws NullReferenceException.
    /// </summary>
    private void SubTkUpperObjectLoad(XmlNode node, TileMap data, TileData tileData)
    {
        for (int i = 0; i < node.ChildNodes.Count; ++i)
        {
            XmlNode subNode = node.ChildNodes[i];
            if (subNode.Name == "upperTkObject")
            {
                if (subNode.ChildNodes.Count <= 0) continue;

                for (int j = 0; j < subNode.ChildNodes.Count; ++j)
                {
                    XmlNode pNode = subNode.ChildNodes[j];

                    int layerIdx = Convert.ToInt32(pNode.Attributes.GetNamedItem("layer").Value);

                    int index = 0;

                    if (pNode.Attributes.GetNamedItem("indexname") == null)
                    {
                        index = Convert.ToInt32(pNode.Attributes.GetNamedItem("index").Value);
                    }
                    else
                    {
                        string indexname = pNode.Attributes.GetNamedItem("indexname").Value;
                        if (data._tileSet != null)
                        {
							tk2dSprite tk = data._tileSet.GetComponent<tk2dSprite> ();
                            if (tk != null && tk.Collection != null)
                            {
                                index = tk.GetSpriteIdByName(indexname);
                            }
                        }
                    }

                    float height = 0f;
                    if (pNode.Attributes.GetNamedItem("height") != null) height = (float)Convert.ToDouble(pNode.Attributes.GetNamedItem("height").Value);

                    float slider = (float)Convert.ToDouble(pNode.Attributes.GetNamedItem("slider").Value);
                    float rotate = (float)Convert.ToDouble(pNode.Attributes.GetNamedItem("rotate").Value);

                    tileData._upperTkObjIndex.Add(layerIdx, index);
                    tileData._upperTkObjHeights.Add(layerIdx, height);
                    tileData._upperTkObjSliders.Add(layerIdx, slider);
                    tileData._upperTkObjRotates.Add(layerIdx, rotate);
                }
            }
        }
    }

    /// <summary>
    /// Maps each tileobject entry's prefabindex to a prefab in data._tileObjectSet. Without a
    /// loaded set the method returns at once and no tile objects are kept. An entry is skipped when
    /// its index is at or past prefabs.Length or the slot is null. Example: with 4 prefabs,
    /// prefabindex 4 is skipped and 3 is used if that slot is non-null.
    /// </summary>
    private void SubTileObjectLoad(XmlNode node, TileMap data, TileData tileData)
    {
        if (data._tileObjectSet == null) return;

        for (int i = 0; i < node.ChildNodes.Count; ++i)
        {
            XmlNode subNode = node.ChildNodes[i];
            if (subNode.Name == "tileobject")
            {
                if (subNode.ChildNodes.Count <= 0) continue;

                for (int j = 0; j < subNode.ChildNodes.Count; ++j)
                {
                    XmlNode pNode = subNode.ChildNodes[j];

                    int layerIdx = Convert.ToInt32(pNode.Attributes.GetNamedItem("layer").Value);
                    int index = Convert.ToInt32(pNode.Attributes.GetNamedItem("prefabindex").Value);

                    if (index >= data._tileObjectSet.prefabs.Length) continue;

                    if (data._tileObjectSet.prefabs[index] == null) continue;
                    
                    float height = 0f;
                    if (pNode.Attributes.GetNamedItem("height") != null) height = (float)Convert.ToDouble(pNode.Attributes.GetNamedItem("height").Value);

                    bool reverse = false;
                    if (pNode.Attributes.GetNamedItem("reverse") != null) reverse = true;


                    tileData._tileObjPrefabs.Add(layerIdx, data._tileObjectSet.prefabs[index]);
                    tileData._tileObjHeights.Add(layerIdx, height);
                    tileData._tileObjReverse.Add(layerIdx, reverse);
                }
            }
        }
    }

    /// <summary>
    /// Upper counterpart that resolves prefabindex against data._upperObjectSet with the same
    /// skips. slider and rotate are read after those checks and are required for every entry that
    /// passes them.
    /// </summary>
    private void SubUpperObjectLoad(XmlNode node, TileMap data, TileData tileData)
    {
        if (data._upperObjectSet == null) return;

        for (int i = 0; i < node.ChildNodes.Count; ++i)
        {
            XmlNode subNode = node.ChildNodes[i];
            if (subNode.Name == "upperobject")
            {
                if (subNode.ChildNodes.Count <= 0) continue;

                for (int j = 0; j < subNode.ChildNodes.Count; ++j)
                {
                    XmlNode pNode = subNode.ChildNodes[j];

                    int layerIdx = Convert.ToInt32(pNode.Attributes.GetNamedItem("layer").Value);
                    int index = Convert.ToInt32(pNode.Attributes.GetNamedItem("prefabindex").Value);

                    if (index >= data._upperObjectSet.prefabs.Length) continue;

                    if (data._upperObjectSet.prefabs[index] == null) continue;

                    float height = 0f;
                    if (pNode.Attributes.GetNamedItem("height") != null) height = (float)Convert.ToDouble(pNode.Attributes.GetNamedItem("height").Value);

                    float slider = (float)Convert.ToDouble(pNode.Attributes.GetNamedItem("slider").Value);
                    float rotate = (float)Convert.ToDouble(pNode.Attributes.GetNamedItem("rotate").Value);

                    tileData._upperObjPrefabs.Add(layerIdx, data._upperObjectSet.prefabs[index]);
                    tileData._upperObjHeights.Add(layerIdx, height);
                    tileData._upperObjSliders.Add(layerIdx, slider);
                    tileData._upperObjRotates.Add(layerIdx, rotate);
                }
            }
        }
    }

    /// <summary>
    /// Loads node data entries. layer, index_x and index_y are required and height defaults to 0.
    /// All three dictionaries share the layer key, which NodeSave relies on when it writes them
    /// back.
    /// </summary>
    private void SubNodeLoad(XmlNode node, TileMap data, TileData tileData)
    {
        for (int i = 0; i < node.ChildNodes.Count; ++i)
        {
            XmlNode subNode = node.ChildNodes[i];
            if (subNode.Name == "node")
            {
                if (subNode.ChildNodes.Count <= 0) continue;

                for (int j = 0; j < subNode.ChildNodes.Count; ++j)
                {
                    XmlNode pNode = subNode.ChildNodes[j];

                    int layerIdx = Convert.ToInt32(pNode.Attributes.GetNamedItem("layer").Value);
                    int indexX = Convert.ToInt32(pNode.Attributes.GetNamedItem("index_x").Value);
                    int indexY = Convert.ToInt32(pNode.Attributes.GetNamedItem("index_y").Value);

                    float height = 0f;
                    if (pNode.Attributes.GetNamedItem("height") != null) height = (float)Convert.ToDouble(pNode.Attributes.GetNamedItem("height").Value); 

                    tileData._nodeIndexXs.Add(layerIdx, indexX);
                    tileData._nodeIndexYs.Add(layerIdx, indexY);
                    tileData._nodeHeights.Add(layerIdx, height);
                }
            }
        }
    }

    /// <summary>
    /// Loads tileSub entries like SubTkTileObjectLoad, except that height has no presence check and
    /// a missing height throws NullReferenceException.
    /// </summary>
    private void SubTileLoad(XmlNode node, TileMap data, TileData tileData)
    {
        for (int i = 0; i < node.ChildNodes.Count; ++i)
        {
            XmlNode subNode = node.ChildNodes[i];
            if (subNode.Name == "tileSub")
            {
                if (subNode.ChildNodes.Count <= 0) continue;

                for (int j = 0; j < subNode.ChildNodes.Count; ++j)
                {
                    XmlNode pNode = subNode.ChildNodes[j];

                    int layerIdx = Convert.ToInt32(pNode.Attributes.GetNamedItem("layer").Value);
                    int index = 0;

                    if (pNode.Attributes.GetNamedItem("indexname") == null)
                    {
                        index = Convert.ToInt32(pNode.Attributes.GetNamedItem("index").Value);
                    }
                    else
                    {
                        string indexname = pNode.Attributes.GetNamedItem("indexname").Value;
                        if (data._tileSet != null)
                        {
							tk2dSprite tk = data._tileSet.GetComponent<tk2dSprite> ();
                            if (tk != null && tk.Collection != null)
                            {
                                index = tk.GetSpriteIdByName(indexname);
                            }
                        }
                    }

                    float height = (float)Convert.ToDouble(pNode.Attributes.GetNamedItem("height").Value);

                    bool reverse = false;
                    if (pNode.Attributes.GetNamedItem("reverse") != null) reverse = true;

                    tileData._tileSubIndex.Add(layerIdx, index);
                    tileData._tileSubHeights.Add(layerIdx, height);
                    tileData._tileSubReverses.Add(layerIdx, reverse);
                }
            }
        }
    }

    /// <summary>
    /// Copies xmlName out of the application's packaged assets, addressed by a jar:file URL into
    /// Application.dataPath, to persistentDataPath and parses that copy. The loop spins until the
    /// WWW request finishes, blocking the calling thread for the whole read. File.WriteAllBytes
    /// replaces any earlier file of the same name.
    /// </summary>
    public XmlDocument LoadStreamingXML(string xmlName)
    {
	    string path = null;

	    WWW www = new WWW("jar:file://" + Application.dataPath +"!/assets/"+xmlName);
	    while (!www.isDone) { }
	    path = Application.persistentDataPath +"/"+ xmlName;
	    File.WriteAllBytes(path, www.bytes);

	    XmlDocument xmldDoc = new XmlDocument();
        // With XmlResolver set to null, the parser fetches no external resources that the document
        // refers to.
        xmldDoc.XmlResolver = null;
        xmldDoc.Load(path);

        return xmldDoc;
    }

    /// <summary>
    /// Loads the TextAsset at MapData/Data/ plus xmlName through ResourcesBundle and parses its
    /// text into a new XmlDocument, with no external resources resolved. XmlLoad reads its maps
    /// through this method from the same folder that MapBinaryLoad uses. A missing asset leaves
    /// bindata null, and .text then throws NullReferenceException.
    /// </summary>
    public XmlDocument LoadXML(string xmlName)
    {
		Util.Print (xmlName);
        TextAsset bindata = ResourcesBundle.Load("MapData/Data/" + xmlName, typeof(TextAsset)) as TextAsset;

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(bindata.text);

        return doc;
    }


}
