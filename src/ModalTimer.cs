/*
 * Counts toward a timeout while filling an image. Set stores the delay, action and image and
 * zeroes the fill, then Run switches Update on. Update adds frame time and sets the fill to
 * counter/time until the count passes the delay, then calls the action once and turns itself off.
 * Stop halts the count early.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalTimer : MonoBehaviour {
	
	private bool  isSet;
	private float counter;
	private float time;
	private System.Action timeOutAction;
	private Image timerImage;

	public bool isActive {
		get { return isSet; }
	}

	//############################################################################
	//##### MONOBEHAVIOUR
	//############################################################################
    void Awake () {
		enabled = false;
    }

	//############################################################################
	//##### PUBLIC
	//############################################################################
	public void Set (Image timerFillImage, float timeOutDelay, System.Action timeOutAction) {
		time = timeOutDelay;
		counter = 0;

		this.timeOutAction = timeOutAction;
		timerImage = timerFillImage;
		timerImage.fillAmount = 0;

		enabled = false;
	}

	public void Run () {
		enabled = true;
		isSet = true;
	}
	
	public void Stop () {
		if (isSet) {
			enabled = false;
			isSet = false;
		}
	}

	//############################################################################
	//##### MONOBEHAVIOUR
	//############################################################################

	void Update () {
		if (isSet) {
			counter += Time.deltaTime;
			// For example, a time of 3 and a counter of 1.5 give a fill of 0.5.
			if (counter <= time) {
				timerImage.fillAmount = counter / time;
			} else {
				// Cleared before the action, so a Stop reached from inside it does nothing.
				isSet = false;
				timeOutAction ();
				enabled = false;
			}
		} else {
			// The component stays off whenever no count is running.
			enabled = false;
		}
	}
}
