/*
 * Base cell for VerticalScroll: it holds the cell's data, layout size, gap, position, index and
 * active flag, with empty lifecycle hooks for subclasses to fill. GetGameObject returns null here,
 * so VerticalScroll's layout skips base cells while still giving them a slot.
 */
using UnityEngine;

//리스트 뷰 생성기 셀
public class VerticalScrollCell
{
	/// <summary>
	/// When true, VerticalScroll.AutoDelete uninits and removes this cell.
	/// </summary>
	public bool _isDelete;
	
	private bool _isActive;
	
	private object _data;
	public virtual object Data
	{
		get	{ return _data; }
		set	{ _data = value; }
	}
	
	public float width = 566;				// 스크롤 아이템 폭
	public float height = 60;				// 스크롤 아이템 높이
	
	public Vector3 Gap
	{
		get;
		set;
	}
	
	public Vector3 Pos
	{
		get;
		set;
	}
	
	/// <summary>
	/// Stays -1 until set; VerticalScroll.DeleteCell fills it with a friend-list index.
	/// </summary>
	private int _index = -1;				// 스크롤뷰의 아이템 인덱스 
	
	public virtual int Index
	{
		get	{ return _index; }
		set	{ _index = value; }
	}
	
	public virtual void Init()
	{

	}
	
	public virtual void ReflashData()
	{

	}
	
	public virtual void Uninit()
	{

	}
	
	public virtual bool IsActive()
	{
		return _isActive;
	}
	
	public virtual void Active()
	{
		_isActive = true;
	}
	
	public virtual void Deactive()
	{
		_isActive = false;
	}
	
	public virtual void Update()
	{
		if (IsActive() == false)
		{
			return;
		}
	}
	
	public virtual void LateUpdate()
	{
		if (IsActive() == false)
		{
			return;
		}
	}
	
	public virtual GameObject GetGameObject()
	{
		return null;
	}
	
	public virtual void OnClick(GameObject uiObj)
	{
		if (_isActive == false)
		{
			return;
		}
	}
}
