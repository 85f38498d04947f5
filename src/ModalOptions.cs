/// <summary>
/// Holds the settings for one dialog in a single reused instance: GetSharedInstance resets it to
/// defaults on every call (no text or icon, no timeout, overlay alpha 0.75), so earlier values
/// never carry over.
/// </summary>
public class ModalOptions {

	private static ModalOptions self;

	public ButtonOptions buttonOptions;
	public string title;
	public string body;
	public ModalIconName icon;
	public float timeToClose;
	public float overlayAlpha = .75f;
	public bool animation = true;

	public static ModalOptions GetSharedInstance () {
		if (self == null) {
			self = new ModalOptions();
		}
		
		self.Reset();
		return self;
	}

	public void Reset () {
		title = null;
		body = null;
		icon = ModalIconName.None;
		animation = true;
		timeToClose = 0;
		buttonOptions = null;
		overlayAlpha = .75f;
	}
}
