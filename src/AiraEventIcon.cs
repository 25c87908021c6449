/*
 * Links an event icon to a limited-sale popup. Linking the popup closes it if it is open,
 * deactivating the icon closes it too, and Update passes each frame on to it.
 */
using UnityEngine;

public class AiraEventIcon : EventIcon {
		
	private	PopupLimitedSale	_popupLimitedSale;
		
	public AiraEventIcon() : base() {
		
	}

	public override void Init(int index, GameObject go, OnClickEvent onClickEvent) {
		base	.Init(index, go, onClickEvent);	

		// If the icon has a "shop_effect" child, that child is moved one layer above the icon's
		// GameObject.
		if (_go.transform.Find("shop_effect") != null) {
			Util.SetLayer(_go.transform.Find("shop_effect"), _go.layer+1);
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
	}
}
