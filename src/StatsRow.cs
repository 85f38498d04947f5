/*
 * Labels one statistics row by writing a caption and a value string into its two Text fields, with
 * no formatting of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsRow : MonoBehaviour {
    
	[SerializeField] private Text rowTitle;
	[SerializeField] private Text rowValue;
	
	//############################################################################
	//##### PUBLIC
	//############################################################################
	public void SetTitle (string str) {
		rowTitle.text = str;
	}

	public void SetValue (string str) {
		rowValue.text = str;
	}
}
