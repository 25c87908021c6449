/*
 * Finds which story scenes belong to a dungeon node on the current map. Init loads the
 * db_story_trigger table and keeps the map resource id, and the rows for that map give a node as
 * "pathId:nodeNo", a trigger type, a battle_seq_idx, a play_type and a scene number.
 * IsHereAnyScene answers whether any row names a given node, and GetSceneNo lists scene numbers
 * for a node and trigger type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CinemaTrigger{
	private TableOverLabKey _table;
	public string _mapResId = string.Empty;
	
	public void Init(string mapResId){
		_mapResId = mapResId;
		_table = new TableOverLabKey();
		string cinemaTriggerDbPath = TableData.GetLangaugeDbPath("db_story_trigger");
		BinaryDBParser.BinaryOverLabKeyDBParser("db_story_trigger",cinemaTriggerDbPath, _table);
	}
	
	public void Uninit(){
		_table.Clear();
		_table = null;
	}
	
	public bool IsHereAnyScene(DgNode.NodeId nodeId){
		// Only checked at level 0. The matching rows are filtered on a copy of the table's
		// list, so later lookups for this map still see every row.
		if( GameData._dungeonData._level==0 ){
			List<List<string>> sceneTable = new List<List<string>>(_table._rows[_mapResId]);
			List<int> removeInxList = new List<int>();
			// Node ids are compared as text, so path 3 node 5 must appear in the table as "3:5".
			string nodeIdStr = string.Format("{0}:{1}",nodeId._pathId,nodeId._nodeNo);
			int nodeIndexOf = _table._colNames.IndexOf("node");
			for( int rowI=0;rowI<sceneTable.Count;rowI++ ){			
				List<string> row = sceneTable[rowI];
				if( row[nodeIndexOf]!=nodeIdStr ){
					removeInxList.Add(rowI);
				}
			}
			
			for( int i=removeInxList.Count-1;i>=0;i-- ){
				sceneTable.RemoveAt( removeInxList[i] );
			}
			
			if( sceneTable.Count>0 ){
				sceneTable.Clear();
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Runs at level 0, or at level 1 when the story is being replayed; otherwise the list comes
	/// back empty. A row is kept when its node and trigger match, or when it is a "tutorial" row at
	/// the same node and the level is not 1. A kept row is then dropped if battleSeqIdx is not -1
	/// and its battle_seq_idx differs, or if playType is set and its play_type differs.
	/// </summary>
	public ArrayList GetSceneNo(DgNode.NodeId nodeId,string triggerType,int battleSeqIdx=-1,string playType=null){
		Util.Assert( triggerType == "node" || triggerType == "tutorial"
			|| triggerType == "battle_start" || triggerType == "battle_end" 
			|| triggerType == "node_battle_exit", string.Empty );
		ArrayList sceneArrayList = new ArrayList();
		bool flg = true;
		if( GameData._dungeonData._level == 1 ){
			flg = false;
		}
		if(GameData._dungeonData._level==0 ||
		(GameData._dungeonData._replayStory && GameData._dungeonData._level ==1) ){
			List<List<string>> sceneTable = _table._rows[_mapResId];
			List<int> removeInxList = new List<int>();
			string nodeIdStr = string.Format("{0}:{1}",nodeId._pathId,nodeId._nodeNo);
			int nodeIndexOf = _table._colNames.IndexOf("node");
			int triggerIndexOf = _table._colNames.IndexOf("trigger");
			int battleSeqIdxIndexOf = _table._colNames.IndexOf("battle_seq_idx");
			int playTypeIndexOf = _table._colNames.IndexOf("play_type");
			for( int rowI=0;rowI<sceneTable.Count;rowI++ ){			
				List<string> row = sceneTable[rowI];
				// For example, asking for "node" at "3:5" on level 0 keeps rows "3:5"/node and
				// "3:5"/tutorial, and removes "3:5"/battle_start and every other node.
				if( row[nodeIndexOf]!=nodeIdStr || row[triggerIndexOf]!=triggerType ){
					if(!flg && row[triggerIndexOf]=="tutorial"){
						removeInxList.Add(rowI);
						continue;
					}else if(row[nodeIndexOf]!=nodeIdStr || row[triggerIndexOf]!="tutorial"){
						removeInxList.Add(rowI);
						continue;
					}else{
						if( battleSeqIdx!=-1
							&& row[battleSeqIdxIndexOf]!=battleSeqIdx.ToString() ){
							removeInxList.Add(rowI);
						}
						if( playType!=null
							&& row[playTypeIndexOf]!=playType ){
							removeInxList.Add(rowI);
						}
					}
				}else{
					if( battleSeqIdx!=-1
						&& row[battleSeqIdxIndexOf]!=battleSeqIdx.ToString() ){
						removeInxList.Add(rowI);
					}
					if( playType!=null
						&& row[playTypeIndexOf]!=playType ){
						removeInxList.Add(rowI);
					}
				}
			}
			// An index can be listed twice, once per failed filter, and the membership test makes
			// that harmless. Scene numbers come back in table order, parsed as integers.
			int sceneIndexOf = _table._colNames.IndexOf("scene");
			for(int sceneI=0;sceneI<sceneTable.Count;sceneI++){
				bool remove = false;
				foreach( int removeInx in removeInxList ){
					if( removeInx == sceneI ){
						remove = true;
						break;
					}
				}
				if( remove ){
					continue;
				}
				sceneArrayList.Add(System.Convert.ToInt32(sceneTable[sceneI][sceneIndexOf]));
			}
			removeInxList.Clear();
			// When nothing matched for a battle start or end with sequence index 0, a second pass
			// takes every row with the same node and trigger. That pass ignores battle_seq_idx and
			// play_type and takes no tutorial rows.
			if(sceneArrayList.Count==0){
				if(triggerType=="battle_start" || triggerType=="battle_end"){
					if(battleSeqIdx==0){
						sceneTable = _table._rows[_mapResId];
						for( int rowI=0;rowI<sceneTable.Count;rowI++ ){			
							List<string> row = sceneTable[rowI];
							if(row[nodeIndexOf]!=nodeIdStr || row[triggerIndexOf]!=triggerType){
								removeInxList.Add(rowI);
								continue;
							}
						}
						for(int sceneI=0;sceneI<sceneTable.Count;sceneI++){
							bool remove = false;
							foreach( int removeInx in removeInxList ){
								if( removeInx == sceneI ){
									remove = true;
									break;
								}
							}
							if( remove ){
								continue;
							}
							sceneArrayList.Add(System.Convert.ToInt32(sceneTable[sceneI][sceneIndexOf]));
						}
						removeInxList.Clear();
					}
				}
			}
		}
		return sceneArrayList;
	}
}
