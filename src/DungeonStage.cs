/*
 * Runs a dungeon stage by choosing a dungeon variant from the stored map-init XML and forwarding
 * its life cycle to that variant through Pj1._dungeon. Activate picks the variant and calls its
 * Init. Update and LateUpdate delegate to it, and Deactivate uninits and clears it before the base
 * Deactivate.
 */
using UnityEngine;
using System;
using System.Xml;

public class DungeonStage : BaseStage
{
    #region INHERIT
    public override Type GetStageType()
    {
        return Type.Dungeon;
    }

    public override void Activate()
    {
		base.Activate();

        XmlNode mapInitXmlNd = null;

		if (GameData._dungeonData._mapInitXmlData != null) 
		{
			mapInitXmlNd = GameData._dungeonData._mapInitXmlData.DocumentElement;
		}

		// Common
		if (mapInitXmlNd != null) 
		{
			if (mapInitXmlNd["food"] != null) 
			{
				// Food is updated from the XML before the dungeon object is created.
				Protocol.Common.UpdateFood (mapInitXmlNd["food"]);
			}
		}

		// Create Dungeon
		if (mapInitXmlNd == null && GameData._expeditionData._stageStart) 
		{
			// The expedition start flag is cleared so that only this activation consumes it.
			GameData._expeditionData._stageStart = false;
			Pj1._dungeon = new DungeonExpedition();
		}
		else if (mapInitXmlNd.Attributes.GetNamedItem("type").Value == "map_initialize_output")
		{
			Pj1._dungeon = new DungeonNormal();
		} 
		else if (mapInitXmlNd.Attributes.GetNamedItem("type").Value == "dailydungeon_start_output")
		{
			Pj1._dungeon = new DungeonTemple();
		} 
		else 
		{
			Util.Assert(false, "");
		}

        Pj1._dungeon.Init();
    }

    public override void Deactivate()
    {
        Pj1._dungeon.Uninit();
        Pj1._dungeon = null;
        base.Deactivate();
    }

    public override void Update()
    {
        Pj1._dungeon.Update();
    }

    public override void LateUpdate()
    {
        Pj1._dungeon.LateUpdate();
    }
    #endregion
}
