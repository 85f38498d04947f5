/*
 * Hides every tutorial indicator in the serialized list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityApp.Foundation;

public class TutorialUi : UiView 
{
    [SerializeField]
    private List<Transform> tutorialIndicator;

	public void HideIndicators()
    {
        for (int i = 0; i < tutorialIndicator.Count; i++)
        {
            tutorialIndicator[i].gameObject.SetActive(false);
        }
    }
}
