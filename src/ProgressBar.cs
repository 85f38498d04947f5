/*
 * Pins a bar over a world object and drains it over a set time. Start anchors the bar at the
 * target's viewport point from the main camera, and StartProgress sets the duration and end
 * action. Update then lowers the fill from 1 toward 0 until time runs out, resets, turns itself
 * off and calls the action. Pause and Resume only stop and restart the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {

	public Transform target;
	public RectTransform progressBar;
	public Image fillImage;

	private static ProgressBar self;
	private System.Action endAction;
	private float timeCounter;
	private float time;
	private bool startCounter;
	private float fillAmount;

	public float GetProgressAmount () {
		return fillAmount;
	}

	void Start () {
		Vector2 vec = Camera.main.WorldToViewportPoint(target.position);
		progressBar.anchorMin = vec;
		progressBar.anchorMax = vec;
	}

	void Update () {
		Run();
	}
	
	private void Run() {
		if (startCounter) {
			timeCounter += Time.deltaTime;

			if (timeCounter <= time) {
				// For example, a time of 4 with 1 second elapsed gives (4 - 1)/4 = 0.75.
				fillAmount = (time - timeCounter)/time;
			} else {
				timeCounter = 0;
				startCounter = false;
				fillAmount = 0;
				// Disabled before endAction, so a restart from endAction keeps the bar running.
				enabled = false;
				if (endAction != null) {
					endAction ();
				}
			}

			fillImage.fillAmount = fillAmount;
		}
	} 
	
	public void StartProgress (float time = 0, System.Action endAction = null) {
		enabled = true;
		timeCounter = 0;
		this.time = time;
		startCounter = true;
		this.endAction = endAction;
	}

	public void PauseProgress () {
		startCounter = false;
	}

	public void ResumeProgress () {
		startCounter = true;
	}

	public void Fill (float value) {
		fillImage.fillAmount = value;
		fillAmount = value;
	}
}
