/*
 * Sets the text of a title Text assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityApp.Foundation
{
    public class TitleBar : MonoBehaviour
    {
        [SerializeField]
        private Text title;

        public void SetTitle(string text)
        {
            title.text = text;
        }
    }
}
