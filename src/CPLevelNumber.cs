/*
 * Draws a number as a row of sprite objects: a type marker followed by one sprite per character of
 * the number. SetNumber grows or shrinks a five-slot pool of instantiated prefabs to fit, then
 * repositions and re-skins every used slot. The objects are parented to this object's parent, not
 * to this object, so OnDestroy has to destroy them explicitly.
 */
using UnityEngine;

public class CPLevelNumber : MonoBehaviour
{
    /// <summary>
    /// Five slots: slot 0 holds the type marker, which leaves room for up to four characters of the
    /// number.
    /// </summary>
    GameObject[] _numberGo = new GameObject[5];
    float _offsetX =  0.25f;
    int _useBuffer;
    float _offsetY;
  
    void Awake()
    {
        for (int i = 0; i < _numberGo.Length; ++i)
        {
            _numberGo[i] = null;
        }
    }

    public void SetOffsetPosition(Vector3 vPos) {
        if (_numberGo == null)
        {
            return;
        }
    }

    /// <summary>
    /// Example: SetNumber(27, "x", o) needs three slots. Slot 0 shows "n_x", slot 1 shows "n_2" and
    /// slot 2 shows "n_7", at x offsets 0, 0.25 and 0.5 from this position plus o.
    /// </summary>
    public void SetNumber(int number, string type, Vector3 offsetPos)
    {
        string numberStr = number.ToString();

        int nTotalLength = numberStr.Length + 1;

        // Only the difference in slot count is created or destroyed, so a call with the same
        // character count as the last one reuses the existing objects.
        if (_useBuffer < nTotalLength)
        {
            int nNewCount = nTotalLength - _useBuffer;

            for (int i = 0; i < nNewCount; ++i)
            {
                // 레벨수의 경우 앞에 마커 배치 해주기
                _numberGo[_useBuffer + i] = Util.CreateGameObject(ResourcesBundle.Load("Dungeon/Node_Level"), null);
                _numberGo[_useBuffer + i].isStatic = true;
                _numberGo[_useBuffer + i].transform.parent = this.transform.parent;
                _numberGo[_useBuffer + i].transform.localPosition = transform.localPosition+ offsetPos;
                _numberGo[_useBuffer + i].transform.localScale = new Vector3(1f, 1f, 1f);

            }
        }
        else if (_useBuffer > nTotalLength)
        {
            int nDeleteCount = _useBuffer - nTotalLength;
            for (int i = 0; i < nDeleteCount; ++i)
            {
                // Removes from the highest used slot downward, so the slots that remain stay
                // contiguous from index 0.
                Destroy(_numberGo[_useBuffer - 1 - i]);
                _numberGo[_useBuffer - 1 - i] = null;
            }
        }
        for (int i = 0; i < nTotalLength; ++i)
        {
           
            // Each object is placed from this transform plus the given offset, shifted by
            // _offsetX * i.
            _numberGo[i].transform.localPosition = new Vector3(transform.localPosition.x + offsetPos.x + _offsetX * i, transform.localPosition.y + offsetPos.y + _offsetY, transform.localPosition.z + offsetPos.z);
                if (i == 0)
                {
                    _numberGo[i].GetComponent<tk2dSprite>().SetSprite("n_" + type);
                }
                else
                {
                    _numberGo[i].GetComponent<tk2dSprite>().SetSprite("n_" + numberStr[i - 1].ToString());
                }

            
        }
        // Records how many slots are live, which the next call uses to decide whether to grow or
        // shrink.
        _useBuffer = nTotalLength;
    }

    void OnDestroy()
    {
        for (int i = 0; i < _numberGo.Length; ++i)
        {
            if (_numberGo[i] != null)
            {
                Destroy(_numberGo[i]);
                _numberGo[i] = null;
            }
        }
    }
}
