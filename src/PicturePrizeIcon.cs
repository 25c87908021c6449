using UnityEngine;

public class PicturePrizeIcon : ResultPrizeIcon
{
	public override void Draw(CommonPrize prize)
	{
		GameObject gameObject = this._go.transform.Find("unlock_picture").gameObject;
		UITexture component = gameObject.transform.Find("Sprite_Hero").GetComponent<UITexture>();
		UISprite component2 = gameObject.transform.Find("Background").GetComponent<UISprite>();
		UISprite component3 = gameObject.transform.Find("Grade").GetComponent<UISprite>();
		// Sprite names are zero-based, so a hero grade of 3 picks "grade_2" and "picture_IconBg2".
		string text = string.Format("grade_{0}", Util.GetHeroGrade(prize.Param1) - 1);
		string text2 = string.Format("picture_IconBg{0}", Util.GetHeroGrade(prize.Param1) - 1);
		// Param1 is the hero code; the thumbnail name uses its three-figure person code.
		string text3 = string.Format("thumb{0}", Util.GetThreeFiguresHeroPersonCodeStr((uint)prize.Param1));
		component3.spriteName = text;
		component2.spriteName = text2;
		// Soft clipping lets the thumbnail fade at the edges of a clipped panel.
		Util.SetHeroThumb(component, text3, 0, UIDrawCall.Clipping.SoftClip);
		gameObject.SetActive(true);
	}
}
