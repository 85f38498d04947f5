/*
 * Slides a panel of settings buttons open and closed. Open and Close flip the static isOn and
 * start a coroutine that moves the panel in two stages: first to a point 25 units right of rest,
 * then to its target, about 0.15 s per stage. The running field makes Open or Close calls made
 * during an animation do nothing. Without a callback, the button sound plays at the start; with
 * one, the sound plays after the animation and is handed the callback.
 */
using UnityEngine;
using System.Collections;

public class SettingsButton : MonoBehaviour {
	/// <summary>
	/// Static, so every instance and other classes such as MenuUi share one open state.
	/// </summary>
	public static bool isOn;
	public GameObject buttonPanel;
	public RectTransform buttonParent;

	private bool running;

	void Start ()
	{
		isOn = false;
		buttonPanel.SetActive(isOn);
		buttonParent.gameObject.SetActive(isOn);
	}

	public void Close()
	{
		Close(null);
	}

	public void Close(System.Action callback)
	{
		if(isOn && !running)
		{
			// isOn changes before the animation starts, so outside checks see the new state at
			// once.
			isOn = false;
			bool callbackIsNull = callback == null;
			if(callbackIsNull)
			{
				UnityApp.Foundation.SoundManager.Play(SoundName.Button, null);
			}
			StartCoroutine(SettingsButtonAnim(isOn, delegate {
				if(!callbackIsNull)
				{
					UnityApp.Foundation.SoundManager.Play(SoundName.Button, callback);
				}
			}));
		}
	}
	
	public void Open()
	{
		Open(null);
	}
	
	public void Open(System.Action callback)
	{
		if(!isOn && !running)
		{
			isOn = true;
			bool callbackIsNull = callback == null;
			if(callbackIsNull)
			{
				UnityApp.Foundation.SoundManager.Play(SoundName.Button, null);
			}
			StartCoroutine(SettingsButtonAnim(isOn, delegate {
				if(!callbackIsNull)
				{
					UnityApp.Foundation.SoundManager.Play(SoundName.Button, callback);
				}
			}));
		}
	}
	
	/// <summary>
	/// Shows or hides the panel at once, with no animation and no sound.
	/// </summary>
	public void SetActive(bool value)
	{
		isOn = value;
		buttonPanel.SetActive(isOn);
		buttonParent.gameObject.SetActive(isOn);
		
	}
	
	/// <summary>
	/// The parameter hides the static isOn, so the coroutine follows the direction given when it
	/// started. Opening moves from -900 to 25 and then to 0; closing moves from 0 to 25 and then to
	/// -900.
	/// </summary>
	private IEnumerator SettingsButtonAnim(bool isOn, System.Action callback = null)
	{
		running = true;
		if(isOn)
		{
			// The panel is turned on before an opening slide and off only after a closing slide,
			// so it stays visible for the whole movement.
			SetActive(true);
		}
		Vector2 startPosition = !isOn ? Vector2.zero : new Vector2(-900, 0);
		Vector2 middlePosition = new Vector2(25, 0);
		Vector2 endPosition = !isOn ? new Vector2(-900, 0) : Vector2.zero;
		float moveSpeed = 0.15f;
		for(float i = 0; i <= 1; i += Time.deltaTime / moveSpeed)
		{
			buttonParent.anchoredPosition = Vector2.Lerp(startPosition, middlePosition, i);
			yield return null;
		}
		buttonParent.anchoredPosition = middlePosition;
		for(float i = 0; i <= 1; i += Time.deltaTime / moveSpeed)
		{
			buttonParent.anchoredPosition = Vector2.Lerp(middlePosition, endPosition, i);
			yield return null;
		}

		if(!isOn)
		{
			SetActive(false);
		}

		if(callback != null)
		{
			callback();
		}

		running = false;
	}
}
