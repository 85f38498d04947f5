/*
 * Shows the language screen. Awake subscribes to locale changes and Start applies the current
 * locale once, so the translated title is right from the start and after each later change.
 */
using UnityEngine;
using UnityApp.Foundation;
using UnityEngine.UI;

public class LocaleUi : UiView {

	public Sprite selectSprite;

	public Sprite deselectSprite;

	public TitleBar titleBar;

	public UiViewChanger viewChanger;
	

	protected override void Awake() {
		base.Awake();
		LocaleManager.OnChange += OnLocaleChange;
		AnalyticsManager.Report("Scene_Language");
	}

	protected override void OnBackButtonPressed(UiView view) {
		base.OnBackButtonPressed(view);
		viewChanger.ChangeView();
	}

	protected override void Start() {
		base.Start();
		OnLocaleChange(LocaleManager.currentLocale);
	}

	void OnLocaleChange(Language currentLocale) {
		titleBar.SetTitle(LocaleManager.Translate("language", new string[0] {}));
	}
}
