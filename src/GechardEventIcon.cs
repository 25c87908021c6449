/*
 * Links an event icon to a limited-sale popup, which is closed when linked and when the icon is
 * deactivated, and is updated each frame. An optional "Label_time" child also shows the time left
 * until the end date of the Gechard limited sale.
 */
using UnityEngine;

public class GechardEventIcon : EventIcon {
	
	private	PopupLimitedSale	_popupLimitedSale;
	private UILabel				_timeViewLabel = null;
		
	public GechardEventIcon() : base() {
		
	}
	
	public override void Init(int index, GameObject go, OnClickEvent onClickEvent) {
		base	.Init(index, go, onClickEvent);		
		
		if (_go.transform.Find("shop_effect") != null) {
			Util.SetLayer(_go.transform.Find("shop_effect"), _go.layer+1);
		}

		if (_go.transform.Find("Label_time") != null) {
			// If there is no "Label_time" child, this stays null and Update skips the countdown.
			_timeViewLabel = _go.transform.Find("Label_time").GetComponent<UILabel>();
		}
	}

	public override void Uninit() {
		base	.Uninit();
	}
	
	public void Active(PopupLimitedSale popupLimitedSale) {
		Active();
		
		_popupLimitedSale	= popupLimitedSale;
		
		if(_popupLimitedSale.IsActive()) {
			_popupLimitedSale.Deactive();
		}
	}
	
	public override void Deactive() {
		base	.Deactive();
		
		// The popup is closed only if Active(PopupLimitedSale) has already set it.
		if(_popupLimitedSale != null && _popupLimitedSale.IsActive()) {
			_popupLimitedSale.Deactive();
		}
	}
	
	public void Update() {
		if (_popupLimitedSale != null) {
			_popupLimitedSale.Update();
		}

		if (_timeViewLabel != null) {
			// diffTime only stops the refresh once the end date has passed. After that the label
			// keeps its last text.
			long diffTime = GameData._limitedSaleDataGechard.EndDate - Util.GetUnixTimestampUtcNow(true);
			System.TimeSpan remainTime = Util.GetRemainingTimeSpan(GameData._limitedSaleDataGechard.EndDate);
			if(diffTime >= 0)
			{
				// Only the Minutes and Seconds components are shown, so any hours or days are not
				// displayed. Seconds under 10 are zero-padded: 4 min 7 s shows "4 : 07".
				if(remainTime.Seconds < 10)
					_timeViewLabel.text = string.Format("{0} : 0{1}", remainTime.Minutes, remainTime.Seconds);
				else
					_timeViewLabel.text = string.Format("{0} : {1}", remainTime.Minutes, remainTime.Seconds);
			}
		}

	}
}
