/*
 * Shows one hero thumbnail in the collection book's scroll grid. Init clones a sample object under
 * a parent, caches its thumbnail texture and two grade sprites, shrinks its collider and sets the
 * layout size and gap. The owner then sets PersonCode, Grade and Collected, where Collected tints
 * the visuals at once, and calls DrawTexture later to load the sprites built from the code and
 * grade letter. Uninit destroys the clone and drops every reference.
 */
using UnityEngine;
using System;

/// <summary>
/// 도감페이지 썸네일 셀
/// </summary>
public class BookThumbCell : VerticalScrollCell
{
	/// <summary>
	/// The clone made in Init; this cell owns it, and Uninit destroys it.
	/// </summary>
	private GameObject		_go;												/// <summary>게임오브젝트</summary>
	private bool			isCollected;										/// <summary>획득여부</summary>
	private string			personCode;											/// <summary>페르소나코드</summary>
	private string			grade;												/// <summary>등급</summary>
	private UITexture		txur_thumb;											/// <summary>텍스처(썸네일)</summary>
	private UISprite		sprt_grade;											/// <summary>스프라이트(등급)</summary>
	private UISprite		sprt_grade_bg;										/// <summary>스프라이트(등급배경)</summary>

	/// <summary>
	/// 초기화
	/// </summary>
	/// <param name="go">게임오브젝트</param>
	/// <param name="parent">부모게임오브젝트</param>
	public void Init(GameObject go, GameObject parent)
	{
		_go = Util.AddUiObj(parent, go, true);
		
		// Each child is looked up by name and is optional; a missing child leaves its field null.
		if (_go.transform.FindChild("Sprite_Thumb") != null)
		{
			txur_thumb = _go.transform.Find("Sprite_Thumb").GetComponent<UITexture>();
		}
		if (_go.transform.FindChild("Sprite_Grade") != null)
		{
			sprt_grade = _go.transform.FindChild("Sprite_Grade").GetComponent<UISprite>();
		}
		if (sprt_grade != null)
		{
			// Blank the grade sprites until DrawTexture assigns names, so nothing shows before
			// then.
			sprt_grade.spriteName = string.Empty;
		}
		if (_go.transform.FindChild("Sprite_Grade_Bg") != null)
		{
			sprt_grade_bg = _go.transform.FindChild("Sprite_Grade_Bg").GetComponent<UISprite>();
		}
		if (sprt_grade_bg != null)
		{
			sprt_grade_bg.spriteName = string.Empty;
		}

		// The collider shrinks by 5 on x and y, and width and height take the shrunk size: a 100
		// by 100 collider gives a 95 by 95 cell. The sample must carry a BoxCollider.
		Vector3 size = _go.GetComponent<BoxCollider>().size;
		size.x = size.x - 5f;
		size.y = size.y - 5f;

		width = size.x;
		height = size.y;

		Gap = new Vector3(7f, 7f, 0f);

		_go.GetComponent<BoxCollider>().size = size;

		Active();
	}

	public override void Uninit()
	{
		base.Uninit();

		personCode = null;
		grade = null;
		txur_thumb = null;
		sprt_grade = null;
		sprt_grade_bg = null;
		GameObject.Destroy(_go);
		_go = null;
	}

	/// <summary>
	/// 활성화
	/// </summary>
	public override void Active()
	{
		base.Active();
		_go.SetActive(true);
	}

	/// <summary>
	/// 비활성화
	/// </summary>
	public override void Deactive()
	{
		base.Deactive();
		_go.SetActive(false);
	}

	/// <summary>
	/// 게임오브젝트 가져오기
	/// </summary>
	/// <returns>_go</returns>
	public override GameObject GetGameObject()
	{
		return _go;
	}

	/// <summary>
	/// 페르소나코드(셋터,겟터)
	/// </summary>
	public string PersonCode
	{
		get { return personCode; }
		set
		{
			personCode = value;

			// _go 존재하면, 오브젝트 이름 설정하기
			if (_go != null)
			{
				// Setting the code before Init leaves the object name unchanged, since _go is
				// still null.
				_go.name = string.Format("PersonCode_{0}", personCode);
			}
		}
	}

	/// <summary>
	/// 등급(셋터,겟터)
	/// </summary>
	public string Grade
	{
		get { return grade; }
		set { grade = value; }
	}

	/// <summary>
	/// 획득여부(셋터,겟터)
	/// </summary>
	public bool Collected
	{
		get { return isCollected; }
		set
		{
			isCollected = value;

			// 텍스처(썸네일) 존재하면
			if (txur_thumb != null)
			{
				// All three visuals get a grey tint, and only the thumbnail also drops to 25%
				// alpha. Nothing changes when the thumbnail child was not found.
				if (isCollected == false) // 획득하지 못했다면,
				{
					txur_thumb.color = Color.grey;
					txur_thumb.alpha = .25f;
					sprt_grade.color = Color.grey;
					sprt_grade_bg.color = Color.grey;
				}
				else // 획득했으면
				{
					txur_thumb.color = Color.white;
					txur_thumb.alpha = 1.0f;
					sprt_grade.color = Color.white;
					sprt_grade_bg.color = Color.white;
				}
			}
		}
	}

	/// <summary>
	/// 텍스처 그리기
	/// </summary>
	public void DrawTexture()
	{
		if (txur_thumb != null)
		{
			// Defaults to 1, so a null or unlisted grade draws like E.
			int gradeNum = 1;

			switch (grade)
			{
				case "E":
					gradeNum = 1;
					break;
				case "D":
					gradeNum = 2;
					break;
				case "C":
					gradeNum = 3;
					break;
				case "B":
					gradeNum = 4;
					break;
				case "A":
					gradeNum = 5;
					break;
				case "S":
					gradeNum = 6;
					break;
				case "SS":
					gradeNum = 7;
					break;
			}

			// The grade code is the person code, a literal 0, then the grade number: "1203" with
			// grade "B" gives "120304".
			string gradeCode = string.Format("{0}0{1}", personCode, gradeNum);
			// PersonCode must be numeric text, or Convert.ToUInt32 throws FormatException.
			string thumbSpriteName = Util.GetHeroThumbSpriteName(Convert.ToUInt32(personCode), true);
			string gradeSpriteName = Util.GetHeroGradeSpriteName(gradeCode);
			string gradeBgSpriteName = Util.GetHeroGradeBgSpriteName(gradeCode);
			Util.SetHeroThumb(txur_thumb, thumbSpriteName, 0, UIDrawCall.Clipping.AlphaClip);
			sprt_grade.spriteName = gradeSpriteName;
			sprt_grade_bg.spriteName = gradeBgSpriteName;
		}
	}
}
