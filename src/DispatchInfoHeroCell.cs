/*
 * Displays one hero slot of the dispatch info popup. SetHero with a nonzero code shows the
 * thumbnail, level, class and grade sprites from the hero data. Code 0 hides every child of the
 * slot except Sprite_Box, and both Clear and Init use that zero path. The delete button and
 * placement arrow are toggled separately.
 */
using UnityEngine;

public class DispatchInfoHeroCell
{
	Transform _slotTr;
	uint _heroCode;
	
	public DispatchInfoHeroCell()
	{
	}
	
	public void Init(Transform slotTr) {
		_slotTr = slotTr;
		Clear();
	}
	
	public void Uninit() {
		_slotTr = null;
	}
	
	public uint GetHeroCode()
	{
		return _heroCode;
	}
	
	public bool IsEmpty()
	{
		// Zero is the empty marker, as written by Clear.
		return GetHeroCode() == 0;
	}
	
	public void SetHero(uint heroCode)
	{
		_heroCode = heroCode;
		
		if (_heroCode != 0)
		{
			// Only the children listed below are switched on; any others, such as Sprite_Box left
			// on by an earlier empty state, keep their current visibility.
			HeroData.Hero heroData = GameData._heroData.GetHeroDataFromCode(heroCode);
			
			_slotTr.FindChild("Sprite_Hero").gameObject.SetActive(true);
			Util.SetHeroThumb(_slotTr.Find("Sprite_Hero").GetComponent<UITexture>(), heroData._code, heroData._clothesIndex, false, UIDrawCall.Clipping.AlphaClip);
			
			_slotTr.FindChild("Label_Lv").gameObject.SetActive(true);
			_slotTr.FindChild("Label_Lv").GetComponent<UILabel>().text = string.Format("Lv{0}", heroData._level);
			
			_slotTr.FindChild("Sprite_Class").gameObject.SetActive(true);
			_slotTr.FindChild("Sprite_Class").GetComponent<UISprite>().spriteName = Util.GetHeroClassSpriteName(heroData._classType);

			_slotTr.FindChild("Sprite_Grade").GetComponent<UISprite>().spriteName = Util.GetHeroGradeSpriteName(heroData._code.ToString());
			_slotTr.FindChild("Sprite_Grade").gameObject.SetActive(true);
			
			//영웅 스프라이트 배경
			_slotTr.FindChild("Sprite_Grade_Bg").GetComponent<UISprite>().spriteName = Util.GetHeroGradeBgSpriteName(heroData._code.ToString());
			_slotTr.FindChild("Sprite_Grade_Bg").gameObject.SetActive(true);
		}
		else
		{
			// Every child is hidden, including Bn_Delete and Select_Arrow, before only Sprite_Box
			// is shown.
			for (int i = 0; i < _slotTr.childCount; ++i)
			{
				_slotTr.GetChild(i).gameObject.SetActive(false);
			}
			
			_slotTr.Find("Sprite_Box").gameObject.SetActive(true);
		}
	}
	
	public void ShowDeleteButton()
	{
		_slotTr.Find("Bn_Delete").gameObject.SetActive(true);
	}
	
	public void HideDeleteButton()
	{
		_slotTr.Find("Bn_Delete").gameObject.SetActive(false);
	}
	
	public void ShowPlaceableHighlight()
	{
		_slotTr.Find("Select_Arrow").gameObject.SetActive(true);
	}
	
	public void HidePlaceableHighlight()
	{
		_slotTr.Find("Select_Arrow").gameObject.SetActive(false);
	}
	
	public void Clear()
	{
		SetHero(0);
	}
}
