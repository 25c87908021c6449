/*
 * Maps each cell of a 7-by-3 grid to a mark sprite inside one loaded prefab, all hidden at first.
 * OnMark shows and tints one cell, while OffMark and OffAll hide cells. Positions outside the
 * table are ignored. Init must run before marking, and Uninit destroys the prefab and empties the
 * table so that Init can run again.
 */
using System.Collections.Generic;
using UnityEngine;

public class BtFieldMark
{
	GameObject _fieldmarkSet ;
	Dictionary<BtPos, GameObject> _fieldmarkTable = new Dictionary<BtPos, GameObject>() ;
	
	public BtFieldMark()
	{
	}
	
	public void Init()
	{
		_fieldmarkSet = Util.CreateGameObject(ResourcesBundle.Load("BattleBg/Battle_FieldMark")as GameObject) ;
		Transform set = _fieldmarkSet.GetComponent<Transform>() ;
		
		Util.Assert(_fieldmarkTable.Count == 0, string.Empty) ;
		for(int x = 0 ; x < 7 ; x++)
		{
			for(int y = 0 ; y < 3 ; y++)
			{
				BtPos pos = new BtPos(x, y) ;
				Util.Assert(!_fieldmarkTable.ContainsKey(pos), string.Empty) ;
		
				// Child names join the column and row digits, so x 3, y 1 gives
				// field_mark/field_mark_31; if a child is missing, FindChild returns null and Init
				// throws.
				string markName = string.Format("field_mark/field_mark_{0}{1}", x, y) ;
				GameObject markGo = set.FindChild(markName).gameObject ;
				markGo.SetActive(false) ;
				
				_fieldmarkTable.Add(pos, markGo) ;
			}
		}
	}
	
	public void Uninit()
	{		
		_fieldmarkTable.Clear() ;
		GameObject.Destroy(_fieldmarkSet) ;
		_fieldmarkSet = null ;
	}
	
	// ====================================================
	
	public void Activate()
	{
	}
	public void Deactivate()
	{		
		OffAll() ;
	}
	
	// マーキングする
	public void OnMark(BtPos pos, Color color)
	{
		if(!_fieldmarkTable.ContainsKey(pos)) return ;
		
		GameObject markGo = _fieldmarkTable[pos] ;
		markGo.SetActive(true) ;
		// The color is applied on every call, so re-marking an already shown cell just retints it.
		markGo.GetComponent<tk2dSprite>().color = color ;
	}
	
	// マーキングを解除する
	public void OffMark(BtPos pos)
	{
		if(!_fieldmarkTable.ContainsKey(pos)) return ;
		
		GameObject markGo = _fieldmarkTable[pos] ;
		markGo.SetActive(false) ;
	}
	
	// すべてのマーキングを解除する
	public void OffAll()
	{
		foreach(GameObject markGo in _fieldmarkTable.Values)
		{
			markGo.SetActive(false) ;
		}
	}
}
