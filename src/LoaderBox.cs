/*
 * Animates a loading box by spinning an image and cycling its text through four dot stages.
 * SetActive shows or hides it and resets the spin and the timer. Awake turns Update off until
 * SetActive(true).
 */
using UnityEngine;
using UnityEngine.UI;

public class LoaderBox : MonoBehaviour
{
    [SerializeField]
    private GameObject modal;
    [SerializeField]
    private Image      loaderImage;
    [SerializeField]
    private Text       loaderText;
    [SerializeField]
    private float      speed;

    private string[] texts = {"LOADING", "LOADING.", "LOADING..", "LOADING..."};
    private bool     active;
    private float    counter;

    private void Awake()
    {
        enabled = false;
    }

    /// <summary>
    /// Overwrites all four frames, so "WAIT" gives "WAIT", "WAIT.", "WAIT.." and "WAIT...".
    /// </summary>
    public void SetText(string text)
    {
        texts[0] = text;
        texts[1] = text + ".";
        texts[2] = text + "..";
        texts[3] = text + "...";
    }

    private void Update()
    {
        if (active)
        {
            loaderImage.transform.Rotate(new Vector3(0, 0, Time.deltaTime * speed));
        }

        counter += Time.deltaTime;
        // Wrapping below 2 seconds keeps the frame index at 0 to 3. For example, a counter of 1.3
        // doubles to 2.6, which shows frame 2. Each frame lasts half a second.
        if ((int) counter >= 2)
        {
            counter = 0;
        }

        TextAnimation(counter);
    }

    private void TextAnimation(float value)
    {
        value *= 2;
        loaderText.text = texts[(int) value];
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
        modal.SetActive(value);
        enabled = value;
        active = value;
        loaderImage.transform.localRotation = Quaternion.Euler(Vector3.zero);
        counter = 0;
    }
}
