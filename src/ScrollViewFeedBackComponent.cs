/*
 * Culls the items of an NGUI scroll view. Each frame it compares the panel's clip range with the
 * last one. When the range or the item count has changed, it activates only the children that lie
 * inside an enlarged box around the clip center and inside an optional index range. Init must run
 * before the first Update, since Update reads the scroll view and item parent it stores. Init also
 * records the starting clip and position that the Reflash methods restore. MoveScroll reports
 * whether the last change was a jump of more than 10 units.
 */
using UnityEngine;

public class ScrollViewFeedBackComponent : MonoBehaviour 
{

    private Vector3 _startTouchPos = Vector3.zero;
    private Vector4 _cilpRange = Vector4.zero;
    private Vector4 _firstCilpRange = Vector4.zero;
    
    private Vector3 _oldPosition = Vector3.zero;
    private Vector3 _firstPosition = Vector3.zero;
    private int _minSearchIndex = -1;
    private int _maxSearchIndex = -1;
	
	private GameObject _attachAttributeObj;
	private Transform _attachAttributeTr;
	
	public UIPanel _panel;
	private UIScrollView _scrollView;
	private SpringPanel _springPanel;

    private UICenterOnChild _centerOnChild;

    /// <summary>
    /// Multiplier on half the clip size used for the visible box; 1.5 keeps items up to 1.5
    /// half-widths from the center active.
    /// </summary>
    public float DefaultOffset = 1.5f;
	private float _groundX;
	private float _groundY;

    private float _offsetRate;
    private int _childCount;

    private bool _moveScroll;
    public bool MoveScroll()
    {
        return _moveScroll;
    }
    
    /// <summary>
    /// Indices form a half-open range [min, max). A value of -1 leaves that end open, and a max at
    /// or above the child count is ignored.
    /// </summary>
    public void SetSearchRange( int min , int max )
    {
        _minSearchIndex = min;
        _maxSearchIndex = max;
    }

    public void SetClipRange()
    {
        _cilpRange = _panel.clipRange;
    }

    /// <summary>
    /// Restores the clip and the local position last recorded by Update, while
    /// ReflashFirstClipRange resets both to the values captured in Init.
    /// </summary>
    public void ReflashClipRange()
    {
        _panel.clipRange = _cilpRange;
        this.gameObject.transform.localPosition = _oldPosition;
    }

    public void ReflashFirstClipRange()
    {
        _panel.clipRange = _cilpRange = _firstCilpRange;
        _oldPosition  = _firstPosition;
        this.gameObject.transform.localPosition = _firstPosition;
    }

    public void Init( UIScrollView scrollview, GameObject attachAttributeObj)
    {
        _offsetRate = DefaultOffset;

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

        // Half-extents of the visible box, with clipRange z and w taken as width and height: a 400
        // by 200 clip with rate 1.5 gives _groundX 300 and _groundY 150.
        _groundX = _cilpRange.z * 0.5f * _offsetRate;
        _groundY = _cilpRange.w * 0.5f * _offsetRate;
    }

    public void UpdatePos()
    {
        int minIndex = 0;
        int maxIndex = _attachAttributeTr.childCount;
        if (_minSearchIndex > -1)
        {
            minIndex = _minSearchIndex;
        }
        if (_maxSearchIndex > -1 && _maxSearchIndex < _attachAttributeTr.childCount)
        {
            maxIndex = _maxSearchIndex;
        }

        for (int i = 0; i < _attachAttributeTr.childCount; i++)
        {
            Transform child = _attachAttributeTr.GetChild(i);
            // Outside the box around the clip center, a child is deactivated whatever its index.
            if ( _cilpRange.x - _groundX > (child.localPosition.x) || _cilpRange.x + _groundX < (child.localPosition.x) || 
				_cilpRange.y - _groundY > (child.localPosition.y) || _cilpRange.y + _groundY < (child.localPosition.y) )
			{
                child.gameObject.SetActive(false);
            }
            else
			{
                SpringPanel springPanel = child.GetComponent<SpringPanel>();
                // Inside the box, a child stays active when its index is in the search range or it
                // carries a SpringPanel; otherwise it is hidden.
                if (minIndex <= i && i < maxIndex)
                {
                    child.gameObject.SetActive(true);
                }
                else if (springPanel != null)
                {
                    child.gameObject.SetActive(true);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }
    
    void Update()
    {
        Vector4 newClip = _scrollView.panel.clipRange;
        if (_cilpRange != newClip || _childCount != _attachAttributeTr.childCount)
        {
            // A clip change of at most 10 units in 4D distance, or a change only in child count,
            // counts as no scroll movement. For example, a drag of 4 on x gives distance 4 and
            // _moveScroll false.
            if (Vector4.Distance(_cilpRange, newClip) <= 10f)
            {
                _moveScroll = false;
            }
            else
            {
                _moveScroll = true;
            }

            _cilpRange = newClip;
            UpdatePos();
        }
        else
        {
            _moveScroll = false;
        }
        _cilpRange = newClip;
        _childCount = _attachAttributeTr.childCount;
        _oldPosition = this.gameObject.transform.localPosition;
    }

    /// <summary>
    /// Applies the same box test as UpdatePos to any local position.
    /// </summary>
    public bool IsInPos(Vector3 pos)
    {
        if (_cilpRange.x - _groundX > (pos.x) || _cilpRange.x + _groundX < (pos.x) || _cilpRange.y - _groundY > (pos.y) || _cilpRange.y + _groundY < (pos.y))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    private void OnDeactive()
    {
    }
}
