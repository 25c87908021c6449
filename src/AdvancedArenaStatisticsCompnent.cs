using UnityEngine;

/// <summary>
/// One animated statistic of the arena result: a circle filled by value against the best value
/// and a count label; the rating variant counts from the old to the new value and then reports
/// the end through onVariationEnd.
/// </summary>
public class AdvancedArenaStatisticsCompnent : MonoBehaviour
{
	public delegate void OnVariationEnd();
	public OnVariationEnd onVariationEnd;

	const float kVariationTime = 1.0f;

	int _value;
	int _maxValue;
	int _fromValue;
	float _variationTimer = -1f;

	UILabel CountLabel { get { return transform.Find("Label_Count").GetComponent<UILabel>(); } }

	public void SetValue(int value, int maxValue)
	{
		_fromValue = value;
		_value = value;
		_maxValue = maxValue;
	}

	/// <summary>
	/// fromValue is where PlayVariationValue starts counting; a maxValue of 0 leaves the circle
	/// empty.
	/// </summary>
	public void SetValue(int fromValue, int value, int maxValue)
	{
		SetValue(value, maxValue);
		_fromValue = fromValue;
	}

	public void DrawCircle()
	{
		// Example: 30 of a best 120 fills a quarter; a best of 0 draws nothing.
		transform.Find("Sprite_Circle").GetComponent<UISprite>().fillAmount = _maxValue > 0 ? Mathf.Clamp01((float)_value / _maxValue) : 0f;
	}

	public void DrawCount()
	{
		CountLabel.text = string.Format("{0:N0}", _value);
	}

	public void Empty()
	{
		CountLabel.text = string.Empty;
	}

	public void PlayVariationValue()
	{
		_variationTimer = 0f;
		CountLabel.text = string.Format("{0:N0}", _fromValue);
	}

	/// <summary>
	/// Shows the rating change and the new rank once the count has reached the new value.
	/// </summary>
	public void DrawRankResultInfo()
	{
		int diff = _value - _fromValue;
		transform.Find("Label_Variation").GetComponent<UILabel>().text = string.Format(diff >= 0 ? "+{0:N0}" : "{0:N0}", diff);
		transform.Find("Label_Rank").GetComponent<UILabel>().text = string.Format("{0:N0}", GameData._advancedArenaData.NewRank);
	}

	void Update()
	{
		if (_variationTimer < 0f)
			return;

		_variationTimer += Time.deltaTime;
		float rate = Mathf.Clamp01(_variationTimer / kVariationTime);
		CountLabel.text = string.Format("{0:N0}", Mathf.RoundToInt(Mathf.Lerp(_fromValue, _value, rate)));
		if (rate >= 1f)
		{
			_variationTimer = -1f;
			if (onVariationEnd != null)
				onVariationEnd();
		}
	}
}
