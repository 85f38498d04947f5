/*
 * Singleton front end for one dialog and one loader. The _isOpen flag, read through isOpen, makes
 * DisplayModal, DisplayOKModal and showing the loader do nothing while either is up. DisplayModal
 * sets the flag and hands the options to ModalBox, while CloseModal lets ModalBox animate out and
 * clears the flag only in the close callback. The public instance methods forward button presses
 * to ModalBox, which calls CloseModal back after running the action.
 */
using UnityApp.Foundation;
using UnityEngine;
using UnityEngine.Events;

public class ModalManager : Singleton<ModalManager> {

	[SerializeField] private ModalBox modalBox;
	[SerializeField] private LoaderBox loaderBox;
	
	private bool _isOpen;

	//############################################################################
	//##### STATIC
	//############################################################################

	public static bool isOpen {
		get { return self._isOpen; }
	}

	public static void Initialize (MonoBehaviour mono) {
		self.modalBox.SetMono(mono);
	}

	//############################################################################
	//##### MONOBEHAVIOUR
	//############################################################################

	void Start () {
		modalBox.SetMono(this);
		// The loader starts hidden until DisplayLoader shows it.
		loaderBox.SetActive(false);
	}

	//############################################################################
	//##### PUBLIC
	//############################################################################

	public static void DisplayModal (ModalOptions options) {
		if (!self._isOpen) {
			self.SetActive(true);
			self.modalBox.Show(options);
		}
	}

	public static void DisplayOKModal (string buttonTitle, string modalTitle, string modalBodyText, ModalIconName icon, System.Action buttonAction = null) {
		if(!isOpen) {
			ButtonOptions buttonOptions = ButtonOptions.GetSharedInstance();
			buttonOptions.positiveButtonText = buttonTitle;
			buttonOptions.positiveButtonAction = () => {
				if(buttonAction != null)
					buttonAction();

				// Clicks are re-enabled after the press whether or not an action was given.
				UiManager.eligibleForClick = true;
			};

			// The returned object is reset and reused, and ModalBox keeps a reference to it, so
			// changing it while a dialog is up changes that dialog's settings.
			ModalOptions options = ModalOptions.GetSharedInstance();
			options.title = modalTitle;
			options.body = modalBodyText;
			options.icon = icon;
			options.buttonOptions = buttonOptions;

			DisplayModal(options);
		}
	}

	public static void CloseModal (System.Action callback = null) {
		if (self._isOpen) {
			self.modalBox.Close(() => {
				if (callback != null)
					callback();
				// The caller's callback runs first, while the flag is still set, so a DisplayModal
				// call made from it is ignored.
				self.SetActive(false);
			});
		}
	}

	public static void DisplayLoader (bool show = true) {
		// Hiding acts only when something is open. It hides the dialog box at once and closes an
		// open dialog, so its timer stops and a later dialog can show.
		if (self._isOpen && !show) {
			self.SetActive(false);
			self.loaderBox.SetActive(false);
			self.modalBox.Close();
			self.modalBox.gameObject.SetActive(false);
		} else if (!self._isOpen) {
			if (show) {
				self.SetActive(true);
				self.loaderBox.SetActive(true);
				// Only the loader shows, and the dialog box is kept hidden.
				self.modalBox.gameObject.SetActive(false);
			}
		}
	}

	public void IconButton () {
		self.modalBox.RunIconAction();
	}

	public void PositiveButton () {
		self.modalBox.RunPositiveButtonAction();
	}

	public void FBButton () {
		self.modalBox.RunFBButtonAction();
	}

	public void NegativeButton () {
		self.modalBox.RunNegativeButtonAction();
	}

	public void NeutralButton () {
		self.modalBox.RunNeutralButtonAction();
	}

	private void SetActive (bool value) {
		_isOpen = value;
	}
}
