/*
 * Holds one row of a vertical ranking list: player name, score, rank, optional percentile, and a
 * hero thumbnail. Each property setter stores its value and, once the row object exists, writes it
 * straight into the matching child label or sprite. The row's size for the scroll list comes from
 * the BoxCollider, when the row has one.
 */
using UnityEngine;
using System;
// using Holoville.HOTween;
// using Holoville.HOTween.Core;
// using Holoville.HOTween.Plugins;


public class PvPRankCell : VerticalScrollCell
{
	public GameObject _go;
	
	bool _isSelect;
	
	int _id;
	int _clothes_index;
	int _rank;
	int _score;
	int _level;
	int _rankPercent;
	string _name;
	
	public OnClickHandler _onClickHandler = null;
	public delegate void OnClickHandler();
	
	public void Init(GameObject sample, int id, int rank, int score, int code, int clothedIndex, int level, string name,
					int rankPercent = 0, bool noneCopy = false)		
	{
		// With noneCopy the sample itself becomes the row; otherwise a new UI object is added from
		// the sample under the sample's parent.
		if (noneCopy)
		{
			_go = sample;
		}
		else
		{
			_go = Util.AddUiObj(sample.transform.parent.gameObject, sample, true);
		}
		
		
		_go.SetActive(true);
		
		Id = id;
		ClothesIndex = clothedIndex;
		Rank = rank;
		Score = score;
		Name = name;
		Level = level;
		RankPercent = rankPercent;
		
		// ClothesIndex is assigned before this call because SetThumb reads it.
		SetThumb((uint)code);
		
		// When there is no BoxCollider, width and height stay at whatever the base class holds.
		if (_go.GetComponent<BoxCollider>() != null)
		{
			width = this._go.GetComponent<BoxCollider>().size.x;
			height = this._go.GetComponent<BoxCollider>().size.y;
		}
	}
	
	public override void Uninit()
	{
		base.Uninit();
		_onClickHandler = null;
		
		if (_go != null) 
		{
			// The thumbnail texture is released before the row object is destroyed.
			ResourcesBundle.UnloadAsset(_go.transform.Find("Sprite_Thumb").GetComponent<UITexture>().mainTexture);
			UnityEngine.Object.Destroy(_go);
			_go = null;
		}
	}
	
	public override void Active()
	{
		base.Active();
		_go.SetActive(true);
	}
	public override void Deactive()
	{
		base.Deactive();
		_go.SetActive(false);
	}
	public override GameObject GetGameObject()
	{
		return _go;
	}
	
	public bool IsSelect
	{
		get { return _isSelect; }
		set
		{
			_isSelect = value;
			if(_go == null) return;
			_go.transform.Find("Sprite_Select").gameObject.SetActive(_isSelect);
		}
	}
	
	/// <summary>
	/// Zero-based position derived from rank: rank 1 gives index 0, and rank 0 gives -1.
	/// </summary>
	public int Index { get { return _rank - 1; } }
	public int Id { get { return _id; } set { _id = value; } }
	public int ClothesIndex { get { return _clothes_index; } set { _clothes_index = value; } }
	public int Level { get { return _level; } set { _level = value; } }
	public int RankPercent
	{
		get { return _rankPercent; }
		set 
		{
			_rankPercent = value;
			if(_go == null) return;
			if (_go.transform.Find("Label_Percent") != null)
			{
				_go.transform.Find("Label_Percent").gameObject.SetActive(false);
				if (_rankPercent != 0)
				{
					_go.transform.Find("Label_Percent").GetComponent<UILabel>().text = string.Format("{0}%", _rankPercent);
				}
			}
		}
	}
	
	public int Rank
	{
		get { return _rank; }
		set 
		{ 
			_rank = value;
			
			if(_go == null) return;
			
			// Even ranks show the background stripe, for example ranks 2 and 4, and odd ranks hide
			// it.
			_go.transform.Find("Sprite_Bg").gameObject.SetActive( _rank % 2 == 0 );
			
			// Ranks above 3 print the number. Ranks 1 to 3 use the sprites "rank1" to "rank3" with
			// an empty label. Rank 0 prints "-", and a negative rank fails the assertion.
			if (_rank > 3)
			{
				_go.transform.Find("Label_Rank").GetComponent<UILabel>().text = _rank.ToString();
				_go.transform.Find("Sprite_Rank").gameObject.SetActive(false);
			}
			else if (_rank > 0)
			{
				_go.transform.Find("Label_Rank").GetComponent<UILabel>().text = string.Empty;
				_go.transform.Find("Sprite_Rank").GetComponent<UISprite>().spriteName = string.Format("rank{0}", _rank);
				_go.transform.Find("Sprite_Rank").gameObject.SetActive(true);
			}
			else if (_rank == 0)
			{
				_go.transform.Find("Label_Rank").GetComponent<UILabel>().text = "-";
				_go.transform.Find("Sprite_Rank").gameObject.SetActive(false);
			}
			else
			{
				Util.Assert(false, string.Empty);
			}
		}
	}

	public int Score
	{
		get { return _score; }
		set 
		{ 
			_score = value;
			if(_go == null) return;
			_go.transform.Find("Label_Score").GetComponent<UILabel>().text = Util.GetComma(_score);
		}
	}
	
	public string Name
	{
		get { return _name; }
		set 
		{ 
			_name = value;
			if(_go == null) return;
			_go.transform.Find("Label_Name").GetComponent<UILabel>().text = _name;
		}
	}
	
	
	
	public void SetThumb(uint personCode)
	{
		if(_go == null) return;
		
		string thumbSpriteName = Util.GetHeroThumbSpriteName(personCode, true);
		UITexture texture = _go.transform.Find("Sprite_Thumb").GetComponent<UITexture>();
		Util.SetHeroThumb(texture, thumbSpriteName, ClothesIndex, UIDrawCall.Clipping.AlphaClip);

		Rect texturePos = texture.uvRect;
        // Narrows the UV window to y 0.35–1.0, so the row shows the upper 65 percent of the hero
        // texture.
        texturePos.y = 0.35f;
        texturePos.height = 0.65f;
        texture.uvRect = texturePos;
	}

}
