/*
 * Fills a hero picture cell's UI when PicData is set: the name and class sprite come from the
 * db_hero table row for the picture's code, the grade and background sprites come from the hero's
 * grade, and the hero image is loaded with soft clipping.
 */
using UnityEngine;

public class PictureCell : HtHorScrollListItem
{
	PictureData.HeroPic picData;
	public PictureData.HeroPic PicData
	{
		set{
			picData = value;
			UILabel name = _go.transform.Find("Label_Name").GetComponent<UILabel>();
			UISprite classSprite = _go.transform.Find("Sprite_Class").GetComponent<UISprite>();
			UISprite grade = _go.transform.Find("Sprite_Grade").GetComponent<UISprite>();
			UISprite bg = _go.transform.Find("Sprite_Bg").GetComponent<UISprite>();
			int code = System.Convert.ToInt32(picData.code);
			string nameStr = string.Format("{0}", TableData.GetStr("db_hero", picData.code, "name"));
			string spriteClass = Util.GetHeroClassSpriteName(TableData.GetInt("db_hero", picData.code, "class") );
			string spriteName = string.Format( "heropic{0}", Util.GetThreeFiguresHeroPersonCodeStr((uint)code));
			// Sprite names are zero-based, so a grade-3 hero uses grade_2 and picture_bg2.
			int gradeInt = Util.GetHeroGrade(code) - 1;
			name.text = nameStr;
			classSprite.spriteName = spriteClass;
			grade.spriteName = string.Format("grade_{0}", gradeInt);
			bg.spriteName = string.Format("picture_bg{0}", gradeInt);
			UITexture sprite = _go.transform.Find("Sprite_Hero").GetComponent<UITexture>();
			Util.SetHeroPicture(sprite, spriteName, UIDrawCall.Clipping.SoftClip);
		}
		get{ return picData; }
		
	}
}
