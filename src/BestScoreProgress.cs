using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's bar of the current score against the best.
/// </summary>
public class BestScoreProgress : MonoBehaviour
{
	public ScoreDisplayFitter displayFitter;
	public Image fillImage;
	public Text bestText;

	private string bestString;

	public void SetBestString(string value)
	{
		bestString = value;
	}

	public void UpdateProgress(int currentScore, int bestScore)
	{
		fillImage.fillAmount = bestScore == 0 ? 0 : Mathf.Clamp01((float)currentScore / bestScore);
		bestText.text = bestScore + bestString;
	}
}
