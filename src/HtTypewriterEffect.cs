using UnityEngine;

/// <summary>
/// Types the text of the UILabel it sits on, a few characters per second. mShowAll is true once
/// the whole text shows; setting it shows the rest at once. Clear starts again on the label's
/// current text.
/// </summary>
public class HtTypewriterEffect : MonoBehaviour
{
	public float charsPerSecond = 30f;
	public bool mShowAll;

	private UILabel mLabel;
	private string mText;
	private float mOffset;

	public void Clear()
	{
		mText = null;
		mShowAll = false;
	}

	void Update()
	{
		if (mText == null)
		{
			mLabel = GetComponent<UILabel>();
			mText = mLabel.text;
			mOffset = 0f;
		}
		if (mShowAll && mLabel.text == mText)
		{
			return;
		}
		mOffset = mShowAll ? mText.Length : Mathf.Min(mText.Length, mOffset + charsPerSecond * Time.deltaTime);
		mLabel.text = mText.Substring(0, (int)mOffset);
		mShowAll = (int)mOffset >= mText.Length;
	}
}
