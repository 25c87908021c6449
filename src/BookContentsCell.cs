/*
 * Builds one row of a vertical scroll list from a prefab and shows at most one of up to four child
 * variants: a plain Content panel, a Select highlight, a Content_Complete panel or a
 * Content_Reward panel. Init clones the prefab, caches each optional variant with its title and
 * value labels, and hides them. Name and Count push their text into every cached label at once, so
 * the variants never disagree. Select, Complete and Acquired only store flags; nothing changes on
 * screen until Draw runs, which Active calls before showing the row.
 */
using System;
using UnityEngine;

public class BookContentsCell : VerticalScrollCell
{
    /// <summary>
    /// The row clone owned by this cell; Uninit destroys it. Of the children below, only Content is
    /// required, because Init reads its labels without checks.
    /// </summary>
    private GameObject _go;
    private GameObject _contentGo;
    private GameObject _seletGo;
    private GameObject _completeGo;
    private GameObject _rewardGo;
    /// <summary>
    /// Display flags read only by Draw; setting them does not refresh the row by itself.
    /// </summary>
    private bool select;
    private bool complete;
    private bool acquired;
    private string count;
    private string name;

    private UILabel lbl_name;
    private UILabel lbl_count;

    private UILabel lbl_name_select;
    private UILabel lbl_count_select;

    private UILabel lbl_name_complete;
    private UILabel lbl_count_complete;

    private UILabel lbl_name_reward;
    private UILabel lbl_count_reward;

    /// <summary>
    /// Clones the prefab under parent and caches the optional children. The base width and height
    /// are taken from the BoxCollider size, so the prefab root must carry a BoxCollider.
    /// </summary>
    public void Init(GameObject go, GameObject parent)
    {
        _go = Util.AddUiObj(parent, go);

        if(_go.transform.Find("Content") != null)
        {
            _contentGo = _go.transform.Find("Content").gameObject;
        }
        // Content starts hidden; Draw decides later which variant becomes visible.
        _contentGo.SetActive(false);

        if (_go.transform.Find("Select") != null )
        {
            _seletGo = _go.transform.Find("Select").gameObject;
        }
        
        if (_go.transform.Find("Content_Complete") != null)
        {
            _completeGo = _go.transform.Find("Content_Complete").gameObject;
        }

        if (_go.transform.Find("Content_Reward") != null)
        {
            _rewardGo = _go.transform.Find("Content_Reward").gameObject;
        }


        // These lookups have no null checks, so the prefab must contain Content/Label_Title and
        // Content/Label_Value.
        lbl_name = _go.transform.Find("Content/Label_Title").GetComponent<UILabel>();
        lbl_count = _go.transform.Find("Content/Label_Value").GetComponent<UILabel>();

        // Each optional variant keeps its own label pair so that Name and Count can mirror text
        // into it.
        if (_seletGo != null)
        {
            lbl_name_select = _seletGo.transform.Find("Label_Title").GetComponent<UILabel>();
            lbl_count_select = _seletGo.transform.Find("Label_Value").GetComponent<UILabel>();

            _seletGo.SetActive(false);
        }

        if (_completeGo != null)
        {
            lbl_name_complete = _completeGo.transform.Find("Label_Title").GetComponent<UILabel>();
            lbl_count_complete = _completeGo.transform.Find("Label_Value").GetComponent<UILabel>();

            _completeGo.SetActive(false);
        }

        if (_rewardGo != null)
        {
            lbl_name_reward = _rewardGo.transform.Find("Label_Title").GetComponent<UILabel>();
            lbl_count_reward = _rewardGo.transform.Find("Label_Value").GetComponent<UILabel>();

            _rewardGo.SetActive(false);
        }

        width = _go.GetComponent<BoxCollider>().size.x;
        height = _go.GetComponent<BoxCollider>().size.y;
    }

    /// <summary>
    /// Clears every reference and destroys the clone. Init must run again before any other member
    /// of the cell is used.
    /// </summary>
    public override void Uninit()
    {
        base.Uninit();

        lbl_name = null;
        lbl_name_select = null;
        lbl_name_reward = null;
        lbl_name_complete = null;

        lbl_count = null;
        lbl_count_select = null;
        lbl_count_reward = null;
        lbl_count_complete = null;

        _contentGo = null;
        _seletGo = null;
        _completeGo = null;
        _rewardGo = null;

        UnityEngine.Object.Destroy(_go);
        _go = null;
    }

    public override void Active()
    {
        base.Active();
        // Draw runs before the object is shown, so the row appears with the variant that matches
        // its current flags.
        Draw();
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

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
            // The plain label is always written; variant labels are written only if their child
            // existed at Init.
            lbl_name.text = name;

            if(lbl_name_select != null)
            {
                lbl_name_select.text = name;
            }

            if (lbl_name_reward != null)
            {
                lbl_name_reward.text = name;
            }

            if (lbl_name_complete != null)
            {
                lbl_name_complete.text = name;
            }
        }
    }

    public string Count
    {
        get
        {
            return count;
        }
        set
        {
            count = value;
            lbl_count.text = count;

            if (lbl_count_select != null)
            {
                lbl_count_select.text = count;
            }

            if (lbl_count_reward != null)
            {
                lbl_count_reward.text = count;
            }

            if (lbl_count_complete != null)
            {
                lbl_count_complete.text = count;
            }
        }
    }

    /// <summary>
    /// Setters only store the flag; call Draw, or Active, to update the visuals.
    /// </summary>
    public bool Select
    {
        get
        {
            return select;
        }
        set
        {
            select = value;
        }
    }

    public bool Complete
    {
        get
        {
            return complete;
        }
        set
        {
            complete = value;
        }
    }

    public bool Acquired
    {
        get
        {
            return acquired;
        }
        set
        {
            acquired = value;
        }
    }

    public string PageId { get; set; }

    /// <summary>
    /// Resolves the visible variant from the flags. Example: complete=true, acquired=false and
    /// select=false with a reward child present hides Content and Content_Complete and shows
    /// Content_Reward with its Sprite. With select=true the Select child shows instead, and every
    /// panel below ends up hidden because each is set to !select.
    /// </summary>
    public void Draw()
    {
        if (_seletGo != null && _seletGo.transform.Find("Sprite") != null)
        {
            // The Sprite marker inside Select and Reward is lit only for an entry that is complete
            // but not yet acquired.
            _seletGo.transform.Find("Sprite").gameObject.SetActive(((complete) && (!acquired)));
        }

        if (_rewardGo != null)
        {
            _rewardGo.transform.Find("Sprite").gameObject.SetActive(((complete) && (!acquired)));
        }

        if (_seletGo != null)
        {
            _seletGo.SetActive(select);
        }
        
        // Everything is hidden first, so that only the branch below can turn one panel back on.
        _contentGo.SetActive(false);
        if (_completeGo != null)
        {
            _completeGo.SetActive(false);
        }
        if (_rewardGo != null)
        {
            _rewardGo.SetActive(false);
        }

        // Priority order: complete and acquired uses Content_Complete; complete but not acquired
        // uses Content_Reward. When the matching child is missing, or the entry is not complete,
        // the row falls back to plain Content.
        if(_completeGo != null && complete && acquired)
        {
            _completeGo.SetActive(!select);
        }
        else if(_rewardGo != null && complete && !acquired)
        {
            _rewardGo.SetActive(!select);
        }
        else
        {
            _contentGo.SetActive(!select);
        }
    }
}
