/*
 * Rescales the draggable children of a scroll view by _controlRate along the axis across the
 * scroll direction. It runs on enable, or every frame when _reflashUpdate is set, and acts only
 * when the number of children has changed.
 */
using UnityEngine;

public class ScrollViewScreenRateComponent : MonoBehaviour
{
    public float _controlRate;
    public UIScrollView.Movement movement;
    private int _childCount;
    public bool _reflashUpdate;

    private void OnEnable()
    {
        ProcessChildRate();
    }

    private void OnDisable()
    {
        // Resetting the count makes the next OnEnable process the children again, unless there are
        // none.
        _childCount = 0;
    }

    private void Update()
    {
        if (_reflashUpdate)
        {
            ProcessChildRate();
        }
    }

    /// <summary>
    /// Only children whose scale is exactly one are changed, so an adjusted child is not rescaled
    /// again. For vertical movement, x position and scale are divided by the rate: rate 2 moves x
    /// 100 to 50 with scale.x 0.5. For horizontal movement, y position and scale are multiplied.
    /// direct forces a pass even when the count is unchanged.
    /// </summary>
    public void ProcessChildRate(bool direct = false)
    {
        UIDragScrollView[] draggerViews = this.GetComponentsInChildren<UIDragScrollView>(true);
        if (!direct && _childCount == draggerViews.Length)
        {
            return;
        }
        if (movement == UIScrollView.Movement.Vertical)
        {
            for (int i = 0; i < draggerViews.Length; i++)
            {
                Transform tr = draggerViews[i].gameObject.transform;
                if (tr.localScale == Vector3.one)
                {
                    Vector3 scale = tr.localScale;
                    Vector3 pos = tr.localPosition;
                    scale.x = scale.x / _controlRate;
                    pos.x /= _controlRate;
                    tr.localPosition = pos;
                    tr.localScale = scale;
                }
            }
        }
        else if (movement == UIScrollView.Movement.Horizontal)
        {
            for (int i = 0; i < draggerViews.Length; i++)
            {
                Transform tr = draggerViews[i].gameObject.transform;
                if (tr.localScale == Vector3.one)
                {
                    Vector3 scale = tr.localScale;
                    Vector3 pos = tr.localPosition;
                    scale.y = scale.y * _controlRate;
                    pos.y = pos.y * _controlRate;
                    tr.localPosition = pos;
                    tr.localScale = scale;
                }
            }
        }
        _childCount = draggerViews.Length;
    }
}
