/*
 * Adds a grade badge to the reveal icon: Draw(3) shows sprite grade_2, while the default of -1
 * hides the badge and shows the random sprite instead.
 */
using static ItemData;
// using GameDefine;
using System.Xml.Serialization;
using SmoothMoves;
// using NanoMiko;
using UnityEngine;


public class RandomHeroPicDefaultIcon : RandomAcquireDefaultIcon
{    
    public void Draw(int grade = -1)
    {
        var name = string.Format("grade_{0}", grade-1);
        _go.transform.Find("sprite_grade").GetComponent<UISprite>().spriteName = name;
        _go.transform.Find("sprite_grade").gameObject.SetActive(grade != -1);
        _go.transform.Find("sprite_Random").gameObject.SetActive(grade == -1);
    }
}
