/*
 * Defines clickable banner icons for the event bar. EventIcon wraps one cloned GameObject and
 * remembers the index and callback given to Init; OnClick fires that callback with the index only
 * when the clicked object is its own. TimeEventIcon finds five bonus badges inside the banner, and
 * after SetData its Draw fills and shows the badges matching the event's flags. MarkerBonusIcon
 * adds a fixed title on top of that, and Uninit destroys the cloned object.
 */
using UnityEngine;

public class EventIcon
{
    public delegate void OnClickEvent(int index);

    public GameObject _go;

    bool _isActive = false;
    OnClickEvent _onClickEvent = null;
    int _index = -1;

	public virtual void Init(int index, GameObject go, OnClickEvent onClickEvent)
    {
        _index = index;
        _onClickEvent = onClickEvent;
        _go = go;
        // Init shows the object but leaves _isActive false; only Active() sets the flag that
        // IsActive reports.
        _go.SetActive(true);
        
        Util.RegisterUIButtonMessage(_go);
    }
    
    public virtual void Uninit()
    {
        _onClickEvent = null;
        Object.Destroy(_go);
        _go = null;
    }

    public int Index
    {
        get { return _index; }
    }

    public bool IsActive()
    {
        return _isActive;
    }

	public void Active()
	{
		_isActive = true;
		_go.SetActive(_isActive);
	}

	public virtual void Deactive()
	{
        _isActive = false;
        _go.SetActive(_isActive);
	}

	public void OnClick(GameObject uiObj)
	{
		// Only the banner root itself matches; a click reported on one of its child objects does
		// not fire the callback.
		if (uiObj == _go)
		{
			if (_onClickEvent != null)
				_onClickEvent(_index);
		}
	}

	public virtual void Draw()
	{
	}
}

public class TimeEventIcon : EventIcon
{
	protected GameObject silverGo;
	protected GameObject expGo;
	protected GameObject foodGo;
	protected GameObject arenaPointGo;
	protected GameObject wantedGo;
	EventData.Event eventData;

	public override void Init(int index, GameObject go, OnClickEvent onClickEvent)
    {
        base.Init(index, go, onClickEvent);
        
        silverGo = go.transform.Find("Icon_Silver").gameObject;
        expGo = go.transform.Find("Icon_EXP").gameObject;
        foodGo = go.transform.Find("Icon_Energy").gameObject;
        arenaPointGo = go.transform.Find("Icon_ArenaPoint").gameObject;
        wantedGo = go.transform.Find("Icon_Wanted").gameObject;

        // All badges start hidden, and Draw shows the ones that apply.
        silverGo.SetActive(false);
        expGo.SetActive(false);
        foodGo.SetActive(false);
        arenaPointGo.SetActive(false);
        wantedGo.SetActive(false);
    }
	
    public override void Uninit()
    {
        eventData = null;
        silverGo = null;
        expGo = null;
        base.Uninit();
    }
	
	public void SetData(EventData.Event e)
	{
		eventData = e;
	}

	public EventData.Event Event
	{
		get { return eventData; }
	}

	public override void Draw()
	{
		base.Draw();

		// SetData must have run first, because Draw reads eventData. The first matching flag, in
		// the order silver, exp, food, arena point, wanted, chooses which label is written, while
		// the SetActive calls below follow every flag.
		if (eventData.IsSilver)
		{
			// Rate badges show a signed amount; for example, silver_rate 30 shows "+30".
			string rateText = string.Format("+{0}", eventData.silver_rate);
			silverGo.transform.Find("Label_num").GetComponent<UILabel>().text = rateText;
		}
		else if (eventData.IsExp)
		{
			string rateText = string.Format("+{0}", eventData.exp_rate);
			expGo.transform.Find("Label_num").GetComponent<UILabel>().text = rateText;
		}
        else if (eventData.IsFood)
        {
            foodGo.transform.Find("Label_num").GetComponent<UILabel>().text = eventData.food_count.ToString();
            foodGo.transform.Find("Label_num2").GetComponent<UILabel>().text = 5.ToString();
        }
		else if (eventData.IsArenaPoint)
		{
			arenaPointGo.transform.Find("Label_num").GetComponent<UILabel>().text = eventData.arenaPoint_count.ToString();
			arenaPointGo.transform.Find("Label_num2").GetComponent<UILabel>().text = 2.ToString();
		}
		else if (eventData.IsWanted)
		{
			string rateText = string.Format("+{0}", eventData.wanted_rate);
			wantedGo.transform.Find("Label_num").GetComponent<UILabel>().text = rateText;
		}

		silverGo.SetActive(eventData.IsSilver);
		expGo.SetActive(eventData.IsExp);
		foodGo.SetActive(eventData.IsFood);
		arenaPointGo.SetActive(eventData.IsArenaPoint);
		wantedGo.SetActive(eventData.IsWanted);	
	}
}

/// <summary>
/// A time event banner with a fixed title, used by EventIconPage for marker bonuses.
/// </summary>
public class MarkerBonusIcon : TimeEventIcon
{
	private UILabel lbl_title;

	public override void Init(int index, GameObject go, OnClickEvent onClickEvent)
	{
		base.Init(index, go, onClickEvent);

		lbl_title = go.transform.Find("Title/Label_Title").GetComponent<UILabel>();
	}

	public override void Uninit()	
	{
		lbl_title = null;

		base.Uninit();
	}

	public override void Draw()
	{
		base.Draw();

		// Set after base Draw, replacing whatever title text the banner object carries.
		lbl_title.text = "Marker Bonus";
	}
}
