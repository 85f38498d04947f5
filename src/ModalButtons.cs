/*
 * Shows or hides each of the four dialog buttons from the text given in ButtonOptions: null or
 * empty text hides the button, and any other text becomes its label. SetActive(bool) instead
 * toggles the whole button row at once.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ModalButtons {
    
	[SerializeField] private GameObject buttons;
	[SerializeField] private Text positive;
	[SerializeField] private Text negative;
	[SerializeField] private Text neutral;
	[SerializeField] private Text fb;
	
	//############################################################################
	//##### PUBLIC
	//############################################################################
	public void SetActive (bool value) {
		buttons.SetActive(value);
	}

	public void Show (ButtonOptions options) {
		SetText(positive, options.positiveButtonText);
		SetText(negative, options.negativeButtonText);
		SetText(neutral, options.neutralButtonText);
		SetText(fb, options.fbButtonText);
	}
	
	private void SetText (Text text, string value) {
		if (string.IsNullOrEmpty(value)) {
			SetActive(text, false);
		} else {
			SetActive(text, true);
			text.text = value;
		}
	}

	private void SetActive (Text text, bool value) {
		// Toggles the label's parent rather than the label, so everything under that parent hides
		// with it.
		text.transform.parent.gameObject.SetActive(value);
	}
}
