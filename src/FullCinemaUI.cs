/*
 * Builds the cinema control page, routes its buttons to Pj1._fullCinemaMgr, and draws captions.
 * Init finds the pause, play and caption objects and records the caption's original position and
 * font size. The manager calls SetCaptionLabel every frame to set the text, an optional font-size
 * prefix and an offset from that original position. OnClick swaps the pause and play buttons, and
 * Uninit unregisters the handler and destroys the page.
 */
using System;
using System.Xml.Schema;
using UnityEngine;

public class FullCinemaUI
{
	GameObject _bnNextGo;
	GameObject _bnPauseGo;
	GameObject _bnPlayGo;

	GameObject _captionLabelGo;
	Transform _captionLabelTr;
	UILabel _captionLabel;
	/// <summary>
	/// Restored whenever a caption has no size prefix.
	/// </summary>
	int _captionLabelSize;
	/// <summary>
	/// Offsets are always added to this base position, so repeated calls do not accumulate.
	/// </summary>
	Vector3 _captionLabelPosition = Vector3.zero;

	public GameObject _pageUi;

	public FullCinemaUI()
	{
	}

	public void Init()
	{
		_pageUi = Util.AddUiPage( 28  , "UiPage/UI_Cinema" , true , true , true , true );

		Pj1._gameMgr.RegisterUiBtnOnClickHandler( this, new GameMgr.UiBtnOnClickHandler( OnClick ) );
		// Foot page
		_bnPauseGo = _pageUi.transform.FindChild("Anchor/Cinema/Bn_Pause").gameObject;
		_bnPlayGo = _pageUi.transform.FindChild("Anchor/Cinema/Bn_Play").gameObject;

		// Caption
		_captionLabelGo = _pageUi.transform.FindChild("Anchor/Cinema/Caption").gameObject;
		_captionLabelTr = _captionLabelGo.transform;
		_captionLabelGo.SetActive(false);
		_captionLabelPosition = _captionLabelTr.localPosition;
		_captionLabel = _captionLabelGo.GetComponent<UILabel>();
		_captionLabel.multiLine = true;
		_captionLabel.maxLineCount = 3;
		_captionLabelSize= _captionLabel.fontSize;
		// The pause button shows first because playback starts running.
		_bnPlayGo.SetActive(false);
		_pageUi.SetActive(true);
	}

	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler( this );
		GameObject.Destroy(_pageUi);
		_pageUi = null;
	}

	public void SetCaptionLabel(string str, float offsetx , float offsety )
	{
		// For "(fs_40)Hello" the rest is "40)Hello", which splits at the first ')' into "40" and
		// "Hello". If no ')' follows, the label is left unchanged.
		if( str.StartsWith("(fs_") ){
			string font_size = str.Substring( "(fs_".Length );
			string [] strs = font_size.Split(new char[] { ')' }, 2);
			if (strs.Length > 1) {
				int size = Convert.ToInt32( strs[0] );
				_captionLabel.fontSize = size;
				_captionLabel.text = strs[1];
			}
		}else{
			_captionLabel.text = str;
			_captionLabel.fontSize = _captionLabelSize;
		}
		_captionLabelGo.SetActive(true);
		// The label's position is the stored base position plus this call's offsets.
		_captionLabelTr.localPosition = new Vector3( _captionLabelPosition.x + offsetx , _captionLabelPosition.y + offsety , _captionLabelPosition.z);
	}

	public void OnClick(GameObject uiObj)
	{
		switch (uiObj.name)
		{
		case "Bn_Pause":
			_bnPlayGo.SetActive(true);
			_bnPauseGo.SetActive(false);
			Pj1._fullCinemaMgr.Pause();
			break;
		case "Bn_Play":
			_bnPlayGo.SetActive(false);
			_bnPauseGo.SetActive(true);
			Pj1._fullCinemaMgr.Play();
			break;
		case "Bn_Skip":
			// Skip only flags the manager; teardown happens in its next Update.
			Pj1._fullCinemaMgr.Stop();
			break;
		}
	}
}
