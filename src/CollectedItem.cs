using UnityEngine;

/// <summary>
/// 모은 아이템 도감	##텅빔##
/// </summary>
public class CollectedItem
{
	private bool					_isActive;					/// <summary>활성화여부 변수</summary>

	/// <summary>
	/// 초기화
	/// </summary>
	/// <param name="bookPage">도감페이지</param>
	public void Init(BookPage bookPage)
	{
	}

	/// <summary>
	/// 해제
	/// </summary>
	public void Uninit()
	{
	}

	/// <summary>
	/// 활성화 되어있는지 체크
	/// </summary>
	/// <returns>_isActive</returns>
	public bool IsActive()
	{
		return _isActive;
	}

	/// <summary>
	/// 활성화
	/// </summary>
	public void Active()
	{
		_isActive = true;
	}
	
	/// <summary>
	/// 비활성화
	/// </summary>
	public void Deactive()
	{
		_isActive = false;
	}
}
