/*
 * Runs a drop-down filter selector for hero lists. The closed ("fold") button shows the current
 * filter, and the open ("spread") list offers the other filters as buttons. Clicking a filter
 * rebuilds the list around the new choice and then calls every registered change handler with the
 * filter id. Custom-filter mode turns on only when the prefab has a sample button. In that mode,
 * buttons are cloned from the sample, and the scroll view's position and clipping are restored
 * after each rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroNaviFilterList
{
    public class FilterData
    {
        public string _id = "";
        public string _text = "";
        /// <summary>
        /// When true, the filter's id is used as a hero class for its icon sprite.
        /// </summary>
        public bool _class = false;
    }

    public delegate void FilterChangeHandler(string newFilterId);

    public UnityEngine.Transform _filterListTr;
    public GameObject _foldGo;
    public GameObject _spreadGo;
    public ArrayList _filterGoList = new ArrayList();

    private List<FilterData> _filterDataList = new List<FilterData>();

    /// <summary>
    /// Change handlers keyed by their owner; Hashtable.Add throws if the same key is registered
    /// twice without unregistering first.
    /// </summary>
    public Hashtable _filterChangeHandlerTabel = new Hashtable();
    public string _curFilterId = "";

    //Custom Filter Init
    private Vector3 _filterScrollViewPos;
    private Vector3 _filterSamplePos = UnityEngine.Vector3.zero;
    public GameObject _addFilterGo = null;
    public GameObject _filterScrollGo = null;
    private Vector4 _filterScrollViewClipRange;
    /// <summary>
    /// The row spacing comes from the sample button's collider height, less _filterSampleSubOffset
    /// for each row.
    /// </summary>
    private float _filterSampleOffset = 0.0f;
    private float _filterSampleSubOffset = 9.5f;
    private bool _customFilter = false;

    public void RegisterFilterChangeHandler(object key, FilterChangeHandler handler)
    {
        _filterChangeHandlerTabel.Add(key, handler);
    }

    public void UnregisterFilterChangeHandler(object key)
    {
        _filterChangeHandlerTabel.Remove(key);
    }

    /// <summary>
    /// Clears all handlers, so any handlers must be registered after Init.
    /// </summary>
    public void Init(UnityEngine.Transform filterListTr)
    {
        _filterListTr = filterListTr;
        _filterListTr.gameObject.SetActive(false);
        _foldGo = _filterListTr.FindChild("fold").gameObject;
        _spreadGo = _filterListTr.FindChild("spread").gameObject;

        _filterChangeHandlerTabel.Clear();

        //Custom Filter Init
        Transform filterSampleTr = _filterListTr.FindChild("spread/filter_list/scroll_view/scroll_view_item_parent/Bn_Sample");
        if (filterSampleTr != null)
        {
            _customFilter = true;
            _addFilterGo = filterSampleTr.gameObject;
            _addFilterGo.SetActive(false);

            _filterSamplePos = _addFilterGo.transform.localPosition;
            _filterSampleOffset = _addFilterGo.GetComponent<BoxCollider>().size.y;

            _filterScrollGo = _filterListTr.FindChild("spread/filter_list/scroll_view").gameObject;
            // Captured once here so that ResetFilterList can undo any scrolling when it rebuilds
            // the list.
            _filterScrollViewPos = _filterScrollGo.transform.position;
            _filterScrollViewClipRange = _filterListTr.FindChild("spread/filter_list/scroll_view").GetComponent<UIPanel>().clipRange;
        }
    }

    public void Uninit()
    {
        _filterChangeHandlerTabel.Clear();
    }

    /// <summary>
    /// defaultFilterId must match an entry's _id, because ResetFilterList reads the matching
    /// entry's text with no null check.
    /// </summary>
    public void Activate(List<FilterData> filterDataList, string defaultFilterId)
    {
        _filterDataList = filterDataList;

        _filterListTr.gameObject.SetActive(true);

        ResetFilterList(defaultFilterId);
    }

    public void Deactivate()
    {
        _filterListTr.gameObject.SetActive(false);
    }

    public void ResetFilterList(string selFilterId)
    {
        _curFilterId = selFilterId;

        // The old buttons are destroyed before a new set is built, so repeated resets never pile
        // up duplicate buttons.
        foreach (GameObject filter in _filterGoList)
        {
            GameObject.Destroy(filter);
        }
        _filterGoList.Clear();

        FilterData selFilter = null;
        int sortIdx = 0;
        foreach (FilterData filterData in _filterDataList)
        {
            // The selected filter gets no button in the open list; it only appears on the closed
            // button.
            if (filterData._id == _curFilterId)
            {
                selFilter = filterData;
            }
            else if (_customFilter)
            {
                //Custom Filter
                GameObject filterItem = Util.AddUiObj(_filterScrollGo.transform.Find("scroll_view_item_parent").gameObject, _addFilterGo);
                // The id is put into the object name so that OnClick can read it back.
                filterItem.name = string.Format("Bn_filter_{0}", filterData._id);
                filterItem.transform.FindChild("Label_cur_filter").GetComponent<UILabel>().text = filterData._text;
                if (filterData._class == true)
                {
                    var sprite = filterItem.transform.FindChild("IconSprite").GetComponent<UISprite>(); 
                    sprite.spriteName = Util.GetHeroClassSpriteName(filterData._id);
                    UIWidget widget = sprite.GetComponent<UIWidget>();
                    if (widget != null)
                    {
                        widget.MakePixelPerfect();
                    }
                }
                else if(filterItem.transform.FindChild("IconSprite") != null)
                    filterItem.transform.FindChild("IconSprite").GetComponent<UISprite>().spriteName = "unitMark_00" + filterData._id;

                // Row idx is placed at sampleY + idx * (offset - 9.5); for example, with an offset
                // of 60, row 2 sits at sampleY + 101.
                filterItem.transform.localPosition = new Vector3(_filterSamplePos.x
                    , _filterSamplePos.y + (sortIdx * _filterSampleOffset) - (sortIdx * _filterSampleSubOffset), _filterSamplePos.z);

                filterItem.SetActive(true);
                _filterGoList.Add(filterItem);
                sortIdx++;
            }
        }   

        if(_customFilter)
        {
            _filterScrollGo.transform.position = _filterScrollViewPos;
            _filterScrollGo.GetComponent<UIPanel>().clipRange = _filterScrollViewClipRange;
        }
        
        // Throws if no entry matched selFilterId, since selFilter is then still null.
        _foldGo.transform.FindChild("Bn_spread_filter_list/Label_cur_filter").GetComponent<UILabel>().text = selFilter._text;
        if (_foldGo.transform.FindChild("Bn_spread_filter_list/Sprite") != null)
        {
            _foldGo.transform.FindChild("Bn_spread_filter_list/Sprite").GetComponent<UISprite>().spriteName = "unitMark_00" + selFilter._id;
        }

        // Every reset closes the open list.
        _spreadGo.SetActive(false);
    }

    public void OnClick(GameObject uiObj)
    {
        switch(uiObj.name)
        {
            case "Bn_spread_filter_list":
                _spreadGo.SetActive(!_spreadGo.activeSelf);
                break;
            default:
                if (uiObj.name.StartsWith("Bn_filter_") == true)
                {
                    // Takes the id from the button name, so "Bn_filter_3" gives "3". It has to
                    // match an entry's _id for ResetFilterList to succeed.
                    string filterId = uiObj.name.Substring("Bn_filter_".Length);
                    ResetFilterList(filterId);

                    //Filter가 바껴서 List를 reset시켜야 하는 panel에 등록.(EX - Unit, Agit 영웅 중 귀속, 출진 영웅 Page, Hire Page 등)
                    foreach (FilterChangeHandler handler in _filterChangeHandlerTabel.Values)
                    {
                        handler(filterId);
                    }
                }
                break;
        }
    }
};
