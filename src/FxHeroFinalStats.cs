/*
 * Builds "name +value" labels under a given parent from the prefab that Init loads, then reveals
 * them one at a time once Play is called. The owner must call Update every frame. Every 0.25
 * seconds it activates the next label, so three labels appear at 0.25, 0.5 and 0.75 seconds. Clear
 * destroys the labels and resets the reveal state, and Uninit also drops the prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FxHeroFinalStats
{
    private const float playDelay = 0.25f;

    private GameObject prefab = null;
    private List<GameObject> labelGoList = new List<GameObject>();
    private bool isPlay = false;
    private int playIndex = 0;
    private float dt = 0f;

    public FxHeroFinalStats()
    {

    }

    public void Init()
    {
        prefab = ResourcesBundle.Load("Effect/Fx_HeroStateUpLabel", typeof(GameObject)) as GameObject;
    }

    public void Uninit()
    {
        Clear();
        prefab = null;
    }

    public void Add(Transform parent, string stats, int value)
    {
        // For example, stats "ATK" with value 12 gives the text "ATK +12".
        string label = string.Format("{0} +{1}", stats, value);
        GameObject prefabInstance = Util.AddChild(parent.gameObject, prefab, true);
        prefabInstance.GetComponent<UILabel>().text = label;
        NGUITools.SetLayer(prefabInstance, parent.gameObject.layer + 2);
        labelGoList.Add(prefabInstance);
    }

    public void Add(Transform parent, ItemUtil.Atrb stats, int value)
    {
        Add(parent, ItemUtil.GetAtrbTypeName(stats), value);
    }

    public void Clear()
    {
        for (int i = 0; i < labelGoList.Count; i++)
        {
            if (labelGoList[i] != null)
            {
                GameObject.Destroy(labelGoList[i]);
            }
        }

        labelGoList.Clear();
        // The list was just emptied, so the reveal index restarts at 0.
        playIndex = labelGoList.Count;
        isPlay = false;
        dt = 0f;
    }

    public void Play()
    {
        if (0 < labelGoList.Count) isPlay = true;
    }

    public bool IsPlay()
    {
        return isPlay;
    }

    public void Update()
    {
        if (isPlay)
        {
            dt += Time.deltaTime;
            if (dt >= playDelay)
            {
                dt = 0f;
                try
                {
                    // If this throws, for example because a label was destroyed elsewhere, every
                    // label is cleared and playback stops.
                    labelGoList[playIndex].SetActive(true);
                    ++playIndex;
                }
                catch (Exception)
                {
                    Clear();
                }

                if (playIndex >= labelGoList.Count)
                    isPlay = false;
            }
        }
    }
}
