/*
 * A "what's new" panel, shown at most once per session and once per stored VERSION. ShowUI
 * animates the overlay color and body scale in over 0.2 s, CloseUI animates them back out, and
 * each animation's callback sets the final values and clears animating. While the panel is open,
 * Update turns the light image continuously.
 */
using UnityEngine;
using UnityApp.Foundation;
using UnityEngine.UI;

public class WhatsNew : MonoBehaviour
{
	[SerializeField]
	private Image overlay;
	[SerializeField]
	private Color overlayStartColor;
	[SerializeField]
	private Color overlayEndColor;
	[SerializeField]
	private Image lightImage;
	[SerializeField]
	private Color lightStartColor;
	[SerializeField]
	private Color lightEndColor;
	[SerializeField]
	private float lightRotateSpeed;
	[SerializeField]
	private Transform body;
	[SerializeField]
	private Vector3 bodyStartScale;
	[SerializeField]
	private Vector3 bodyEndScale;

	[Header("Text Reference")]
	[SerializeField]
	private Text newUpdateText;
	[SerializeField]
	private Text modeTitleText;
	[SerializeField]
	private Text modeNameText;
	[SerializeField]
	private Text newCharacterText;

	/// <summary>
	/// Static, so the panel stays suppressed for the rest of the session even if the menu is
	/// rebuilt.
	/// </summary>
	private static bool wasShowedUI = false;

	private bool _isOpen = false;
	private bool animating = false;

	private const int VERSION = 3;
	private readonly string WHATS_NEW_KEY = "whats_new";

	public bool IsOpen()
	{
		return _isOpen;
	}

	public bool ShowUI()
	{
		// Returns false only when it refuses because an animation is running; otherwise it returns
		// true.
		if (animating)
		{
			return false;
		}
		
		newUpdateText.text = LocaleManager.Translate(LocaleKey.newupdate);
		modeTitleText.text = LocaleManager.Translate(LocaleKey.mode);

		_isOpen = true;
		gameObject.SetActive(_isOpen);
		enabled = true;

		animating = true;
		// The lerps run from the end values to the start values, so the end colors and scale are
		// the hidden state.
		Helper.Animate(this, 0.2f, delegate(float value)
		{
			overlay.color = Color.Lerp(overlayEndColor, overlayStartColor, value);
			body.localScale = Vector3.Lerp(bodyEndScale, bodyStartScale, value);
		}, ShowAnimationCallback);

		return _isOpen;
	}

	public void CloseUI()
	{
		if (_isOpen && !animating)
		{
			// Clearing _isOpen here stops the light rotation at once and makes IsOpen report
			// closed during the fade.
			_isOpen = false;
			enabled = false;
			
			animating = true;
			Helper.Animate(this, 0.2f, delegate(float value)
			{
				overlay.color = Color.Lerp(overlayStartColor, overlayEndColor, value);
				body.localScale = Vector3.Lerp(bodyStartScale, bodyEndScale, value);
			}, CloseAnimationCallback);
		}
	}

	private void ShowAnimationCallback()
	{
		overlay.color = overlayStartColor;
		body.localScale = bodyStartScale;
		animating = false;
	}

	private void CloseAnimationCallback()
	{
		overlay.color = overlayEndColor;
		body.localScale = bodyEndScale;
		// The object is deactivated only after the closing animation has finished.
		gameObject.SetActive(_isOpen);
		enabled = _isOpen;
		animating = false;
	}

	void Update ()
	{
		if(_isOpen)
		{
			lightImage.transform.Rotate(new Vector3(0, 0, Time.deltaTime * lightRotateSpeed));
		}
	}

	public bool IsAvailableUI()
	{
		// Example: on a fresh install, GetInt returns 0, which differs from VERSION 3, so the
		// panel is available. After SetWhatsNew stores 3, it is not, until VERSION changes.
		return !wasShowedUI && !(PlayerPrefs.GetInt(WHATS_NEW_KEY) == VERSION);
	}

	public void SetWhatsNew()
	{
		wasShowedUI = true;
		PlayerPrefs.SetInt(WHATS_NEW_KEY, VERSION);
	}
}
