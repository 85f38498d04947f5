/*
 * Shows and hides one dialog. Show fills the title, body, icon, overlay and buttons from a
 * ModalOptions and plays a scale-in coroutine; Close plays it in reverse and then deactivates the
 * objects. The isActive flag guards each entry point, so Show is ignored while a dialog is up and
 * button handlers do nothing once closing has begun. Each handler runs its action from the stored
 * options and asks ModalManager to close, which calls back into Close. SetMono must have been
 * called before Show or Close, since Animate starts its coroutines on that host.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalBox : MonoBehaviour {

	[SerializeField] private GameObject modal;
	[SerializeField] private Transform modalBox;

	[SerializeField] private Image overlay;
	[SerializeField] private Text title;
	[SerializeField] private Text body;

	[SerializeField] private Image regular;
	[SerializeField] private Image timer;

	[SerializeField] private ModalButtons buttons;
	[SerializeField] private ModalIcon[] icons;
	[SerializeField] private ModalTimer modalTimer;
	
	private ModalOptions modalOptions;
	private bool   isActive;
	private MonoBehaviour mono;

	/// <summary>
	/// Opening goes from 1.1 to 0.9 to 1, a short overshoot, and closing runs the same scales
	/// backwards.
	/// </summary>
	private Vector3 startScale = Vector3.one * 1.1f;
	private Vector3 middleScale = Vector3.one * 0.9f;
	private Vector3 endScale = Vector3.one;
	/// <summary>
	/// Seconds per leg: i grows by deltaTime/0.06, so at 60 fps (a step of about 0.28) each leg
	/// takes about four frames.
	/// </summary>
	private float modalAnimationSpeed = 0.06f;

	//############################################################################
	//##### PUBLIC
	//############################################################################

	public void SetMono (MonoBehaviour _mono) {
		// Only the first host is kept, and later calls are ignored.
		if (mono == null)
			mono = _mono;
	}

	public void Show (ModalOptions options) {
		if (!isActive) {
			modalBox.gameObject.SetActive(true);
			modalOptions = options;
			isActive = true;

			modal.SetActive(true);
			SetText(title, options.title);
			SetText(body, options.body);
			// The timeout decides whether the timer image appears next to the regular icon.
			SetIcon(regular, timer, options.icon, options.timeToClose);
			SetOverlayAlpha(modalOptions.overlayAlpha);

			buttons.Show(options.buttonOptions);

			if (options.timeToClose > 0) {
				// Set zeroes the fill and keeps the timer idle until Run.
				modalTimer.Set(timer, options.timeToClose, RunNegativeButtonAction);
				// The countdown starts only after the open animation ends, unless the dialog was
				// closed meanwhile, and on timeout it takes the negative-button path.
				Animate(startScale, middleScale, endScale, modalAnimationSpeed, () => {
					if (isActive)
						modalTimer.Run();
				});
			} else {
				Animate(startScale, middleScale, endScale, modalAnimationSpeed);
			}
		}
	}

	public void RunPositiveButtonAction () {
		if (isActive) {
			if (modalOptions.buttonOptions.positiveButtonAction != null)
				modalOptions.buttonOptions.positiveButtonAction ();
			// Closing goes through ModalManager so that its open flag is cleared when the close
			// animation ends.
			ModalManager.CloseModal();
		}
	}

	public void RunFBButtonAction () {
		if (isActive) {
			if (modalOptions.buttonOptions.fbButtonAction != null)
				modalOptions.buttonOptions.fbButtonAction ();
			ModalManager.CloseModal();
		}
	}

	public void RunIconAction () {
		if (isActive) {
			// Unlike the other buttons, the icon closes the dialog only when it has an action;
			// without one, a tap does nothing.
			if (modalOptions.buttonOptions.iconAction != null) {
				modalOptions.buttonOptions.iconAction ();
				ModalManager.CloseModal();
			}
		}
	}

	public void RunNegativeButtonAction () {
		if (isActive) {
			if (modalOptions.buttonOptions.negativeButtonAction != null)
				modalOptions.buttonOptions.negativeButtonAction ();
			ModalManager.CloseModal();
		}
	}

	public void RunNeutralButtonAction () {
		if (isActive) {
			if (modalOptions.buttonOptions.neutralButtonAction != null)
				modalOptions.buttonOptions.neutralButtonAction ();
			ModalManager.CloseModal();
		}
	}

	public void Close (System.Action callback = null) {
		if (isActive) {
			// Cleared before animating, so handlers and the pending timer start are blocked while
			// the dialog shrinks.
			isActive = false;
			modalTimer.Stop();
			Animate(endScale, middleScale, startScale, modalAnimationSpeed, () => {
				// A dialog shown during the animation (after ModalManager.DisplayLoader hid this
				// one) stays.
				if (!isActive) {
					modal.SetActive(false);
					modalBox.gameObject.SetActive(false);
				}
				if (callback != null)
					callback();
			});
		}
	}
	
	//############################################################################
	//##### PRIVATE
	//############################################################################
	private void SetText (Text text, string @string) {
		// Null or empty text hides the label instead of showing it blank.
		if (string.IsNullOrEmpty(@string)) {
			text.gameObject.SetActive(false);
		} else {
			text.gameObject.SetActive(true);
			text.text = @string;
		}
	}

	private void SetOverlayAlpha (float alpha) {
		// Clamped to 0..1, so 1.5 becomes 1 and -0.2 becomes 0.
		if (alpha < 0)
			alpha = 0;
		else if (alpha > 1)
			alpha = 1;
			
		// Only alpha changes, and the overlay keeps its color.
		overlay.color = new Color(overlay.color.r, overlay.color.g, overlay.color.b, alpha);
	}

	private void SetIcon (Image regularIcon, Image timerIcon, ModalIconName iconName, float time) {
		if (iconName != ModalIconName.None) {
			ModalIcon modalIcon = GetModalIcon(iconName);
			// A name not found in icons comes back as None, which also hides the icon area.
			if (modalIcon.name != ModalIconName.None) {
				regularIcon.transform.parent.gameObject.SetActive(true);
				// The regular image is shown in both cases, and the timer image only when a
				// timeout is set.
				if (time <= 0) {
					regularIcon.gameObject.SetActive(true);
					timerIcon.gameObject.SetActive(false);
				} else {
					regularIcon.gameObject.SetActive(true);
					timerIcon.gameObject.SetActive(true);
				}
				timerIcon.sprite = regularIcon.sprite = modalIcon.sprite;
			} else {
				regularIcon.transform.parent.gameObject.SetActive(false);
			}
		} else {
			regularIcon.transform.parent.gameObject.SetActive(false);
		}
	}

	private ModalIcon GetModalIcon (ModalIconName name) {
		for (int i = 0; i < icons.Length; ++i) {
			if (icons[i].name == name) {
				return icons[i];
			}
		}
		
		// Fallback for a missing entry, so callers get None rather than null.
		return new ModalIcon {name = ModalIconName.None, sprite = null};
	}

	private void Animate (Vector3 startScale, Vector3 middleScale, Vector3 endScale, float speed, System.Action action = null) {
		mono.StartCoroutine(IAnim(modalBox, startScale, middleScale, endScale, speed, action));
	}

	private System.Collections.IEnumerator IAnim (Transform modalBox, Vector3 startScale, Vector3 middleScale, Vector3 endScale, float speed, System.Action action = null) {
		// The loop stops before i reaches 1, so the scale is snapped to each target afterwards.
		for (float i = 0; i < 1f; i += Time.deltaTime/speed) {
			modalBox.localScale = Vector3.Lerp(startScale, middleScale, i);	
			yield return null;
		}

		modalBox.localScale = middleScale;

		for (float i = 0; i < 1f; i += Time.deltaTime/speed) {
			modalBox.localScale = Vector3.Lerp(middleScale, endScale, i);	
			yield return null;
		}

		modalBox.localScale = endScale;

		// Runs only after the final scale is set, so callers see the finished state.
		if (action != null) {
			action();
		}
	}
}
