/*
 * Plays a short cinematic each time the object is enabled. The black bars slide in, then a speech
 * bubble shows the monster name and one of five random lines from the UI text table. Two seconds
 * later the bubble plays its disappear animation, and the bars slide back out.
 */
using UnityEngine;
using System.Collections;

public class GargoyleSpeechBubble : MonoBehaviour
{
    public string _heroName;
    public string _heroDialogue;
    public GameObject _speechBubble;
    public GameObject _nameLabel;
    public GameObject _dialogueLabel;
    public GameObject _blackBar;

    void OnEnable()
    {
        StartCoroutine(GargoyleEvent());
    }
    IEnumerator GargoyleEvent()
    {
        _blackBar.GetComponent<Animator>().Play("cinemaview_in");
        yield return new WaitForSeconds(1);
        _nameLabel.GetComponent<UILabel>().text = TableData.GetStr("db_text_ui", string.Format("temple_monster_name"), string.Empty);
        // Random.Range with ints excludes the upper bound, so rand is 0 to 4; for example, 3
        // selects the key temple_monster_speech3.
        int rand = Random.Range(0, 5);
        _dialogueLabel.GetComponent<UILabel>().text = TableData.GetStr("db_text_ui", string.Format("temple_monster_speech{0}", rand), string.Empty);
        _speechBubble.SetActive(true);
        yield return new WaitForSeconds(2);
        _speechBubble.GetComponent<Animator>().Play("DisappearObj");
        yield return new WaitForSeconds(0.5f);
        _speechBubble.SetActive(false);
        _blackBar.GetComponent<Animator>().Play("cinemaview_out");
    }            
}
