/*
 * Reports scroll-view items that drift too far above or below the clip center, so a caller can
 * recycle them. Each frame, when the panel clip range or the item count has changed, UpdatePos
 * passes each such item to the FeedBackFunc along with the side it left on. The threshold comes
 * from the vertical item spacing and the per-row count given to Init, which must run before the
 * first Update. Two flags let the caller stop reports on either side, and a report on one side
 * re-enables the other.
 */
using UnityEngine;

public class ScrollViewFeedBackReMakeComponent : MonoBehaviour 
{
    public enum MOVESIDE
    {
        RIGHT,
        LEFT,
        UP,
        DOWN
    }

    /// <summary>
    /// Receives the item transform and the side it moved past, UP or DOWN when called from
    /// UpdatePos.
    /// </summary>
    public delegate void FeedBackFunc( Transform moveObjectTr, MOVESIDE moveSide );

    private Vector3 _startTouchPos = Vector3.zero;
    private Vector4 _cilpRange = Vector4.zero;
    private Vector4 _firstCilpRange = Vector4.zero;
    private Vector3 _oldPosition = Vector3.zero;
    private Vector3 _firstPosition = Vector3.zero;
    
    private GameObject _attachAttributeObj;
	private Transform _attachAttributeTr;
	
	public UIPanel _panel;
	private UIScrollView _scrollView;
    private int _childCount;

    private FeedBackFunc _feedBackFunc;

    private float _offsetX;
    private float _offsetY;
    private int _countX;
    private int _countY;
    private bool _addUpside = true;
    private bool _addDownside = true;
    public void EnableAddUpside()
    {
        _addUpside = true;
    }
    /// <summary>
    /// While a side is stopped, UpdatePos skips reports for it until an item crosses the opposite
    /// side.
    /// </summary>
    public void StopAddUpside()
    {
        _addUpside = false;
    }
    public void StopAddDownside()
    {
        _addDownside = false;
    }

    /// <summary>
    /// countx is the number of items per row and divides the child count in UpdatePos, so it must
    /// not be zero. offsetY is the vertical spacing, and offsetX is only stored.
    /// </summary>
    public void Init(UIScrollView scrollview, GameObject attachAttributeObj , FeedBackFunc func , float offsetX , float offsetY , int countx = 1 , int county = 1)
    {
		if (_panel == null)
		{
			_panel = scrollview.gameObject.GetComponent<UIPanel>();
		}

		_scrollView = scrollview;
		_attachAttributeObj = attachAttributeObj;
		if (_attachAttributeObj.transform.Find("scroll_view_item_parent") != null)
		{
			_attachAttributeTr = _attachAttributeObj.transform.Find("scroll_view_item_parent");
		}
		else
		{
 			_attachAttributeTr = attachAttributeObj.transform;
		}
        _cilpRange = _panel.clipRange;
        _oldPosition = this.gameObject.transform.localPosition;
        _firstCilpRange = _cilpRange;
        _firstPosition = _oldPosition;

        _offsetX = offsetX;
        _offsetY = offsetY;
        _countX = countx;
        _countY = county;

        _feedBackFunc = func;
    }

    /// <summary>
    /// Restores the clip and local position captured in Init.
    /// </summary>
    public void RefreshPos()
    {
        if (_panel != null)
        {
            _panel.clipRange = _firstCilpRange;
        }
        this.gameObject.transform.localPosition = _firstPosition;
    }

    public void UpdatePos()
    {
        Vector3 topPos = Vector3.zero;
        Vector3 bottomPos = Vector3.zero;
        for (int i = 0; i < _attachAttributeTr.childCount; i++)
        {
            Transform child = _attachAttributeTr.GetChild(i);
            if (topPos == Vector3.zero || topPos.y <= child.localPosition.y)
            {
                topPos = child.localPosition;
            }
            if (bottomPos == Vector3.zero || bottomPos.y >= child.localPosition.y)
            {
                bottomPos = child.localPosition;
            }
        }

        float baseY = 0f;
        if (_offsetY > 0f)
        {
            // Integer division counts full rows. With 10 children and _countX 3 there are 3 rows,
            // so offsetY 100 gives baseY 100*3*0.5 = 150. An offsetY of zero or less, or fewer
            // children than _countX, gives 0 and no reports.
            baseY = _offsetY * (_attachAttributeTr.childCount / _countX) * 0.5f;
        }

        for (int i = 0; i < _attachAttributeTr.childCount; i++)
        {
            Transform child = _attachAttributeTr.GetChild(i);
            if (_addDownside && baseY > 0f)
            {
                // An item at least baseY below the clip center is reported as DOWN, and reporting
                // it allows UP reports again.
                if ((_cilpRange.y - baseY) >= (child.localPosition.y))
                {
                    _addUpside = true;
                    if (_feedBackFunc != null)
                    {
                        _feedBackFunc(child, MOVESIDE.DOWN);
                    }
                }
            }

            if (_addUpside && baseY > 0f)
            {
                if ((_cilpRange.y + baseY) < (child.localPosition.y))
                {
                    _addDownside = true;
                    if (_feedBackFunc != null)
                    {
                        _feedBackFunc(child, MOVESIDE.UP);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Detects changes the same way as the culling component, but keeps no movement flag.
    /// </summary>
    void Update()
    {
        Vector4 newClip = _scrollView.panel.clipRange;
        if (_cilpRange != newClip || _childCount != _attachAttributeTr.childCount)
        {
            _cilpRange = newClip;
            UpdatePos();
        }
        _cilpRange = newClip;
        _childCount = _attachAttributeTr.childCount;
        _oldPosition = this.gameObject.transform.localPosition;
    }

    private void OnDeactive()
    {
    }
}
