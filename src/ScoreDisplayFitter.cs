/*
 * Fitter tests each Condition against a value. For every match, it stores the match, marks the
 * condition used and starts a coroutine that calls the fit action with a ramp from 0 toward 1,
 * then calls the end action. ScoreDisplayFitter uses this to slide a parent rect and a text rect
 * toward the positions stored on the matching score condition.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ScoreDisplayCondition : Condition {
	public Vector2 parentRectPos;
	public Vector2 textRectPos;
}

public class Fitter : MonoBehaviour {
	private Condition _meetedCondition;
	private MonoBehaviour mono;

	public Condition meetedCondition {
		get { return _meetedCondition; }
	}

	public void SetMono (MonoBehaviour _mono) {
		mono = _mono;
	}

    public virtual void Fit (Condition[] conditions, int value, float speed, System.Action<Condition, float> fitAction, System.Action endAction = null) {
		for (int i = 0; i < conditions.Length; ++i) {
			Condition match = conditions[i].IsMeetFor(value);
			if (match != null) {
				_meetedCondition = match;
				conditions[i].used = true;
				StartCoroutine(DoFit(fitAction, _meetedCondition, speed, endAction));
			}
		}
    }

	public IEnumerator DoFit (System.Action<Condition, float> fitAction, Condition meetedCondition, float speed, System.Action endAction = null) {
		// The ramp grows by deltaTime/speed, so a speed of 0.5 at 60 fps steps about 0.033 per
		// frame and runs for about 30 frames.
		for (float i = 0; i <= 1f; i += Time.deltaTime/speed) {
			fitAction (_meetedCondition, i);
			yield return null;
		}
		if (endAction != null) {
			endAction ();
		}

	}

	public virtual void Reset (Condition[] conditions) {
		for (int i = 0; i < conditions.Length; ++i) {
			conditions[i].Reset();
		}
	}
}

public class ScoreDisplayFitter : Fitter {

	[SerializeField] private RectTransform parentRect;
	[SerializeField] private RectTransform textRect;
	[SerializeField] private Text scoreText;
	[SerializeField] private float speed;
	[SerializeField] private ScoreDisplayCondition[] conditions;

	public void Fit (int currentScore) {
		// Passes the private two-argument Fit as the fit action, with no end action.
		base.Fit(conditions, currentScore, speed, Fit);
	}

	private void Fit (Condition condition, float lerpValue) {
		// Each frame lerps from the current position rather than the starting one, so the motion
		// eases out as it nears the target.
		parentRect.anchoredPosition = Vector2.Lerp(parentRect.anchoredPosition, ((ScoreDisplayCondition)condition).parentRectPos, lerpValue);
		textRect.anchoredPosition = Vector2.Lerp(textRect.anchoredPosition, ((ScoreDisplayCondition)condition).textRectPos, lerpValue);
	}

	public void Reset () {
		base.Reset(conditions);
	}

	public void SetScoreText (int score) {
		scoreText.text = score.ToString();
	}
}
