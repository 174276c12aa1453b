using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Vuforia.Internal
{
    /// <summary>
    /// Shows a short message in a popup window and hides the window again after a while. A new
    /// message replaces the one shown and starts its own time.
    /// </summary>
    internal class InfoPopup : MonoBehaviour
    {
        /// <summary>
        /// The window shown and hidden; a child object, so this component keeps running its
        /// coroutines while the window is hidden.
        /// </summary>
        public GameObject PopupWindow;

        public Text PopupText;

        Coroutine mHidePopup;

        protected void ShowPopup(string message, float duration)
        {
            if (mHidePopup != null)
            {
                StopCoroutine(mHidePopup);
            }

            PopupText.text = message;
            PopupWindow.SetActive(true);
            mHidePopup = StartCoroutine(HidePopupAfter(duration));
        }

        IEnumerator HidePopupAfter(float duration)
        {
            yield return new WaitForSeconds(duration);
            PopupWindow.SetActive(false);
            mHidePopup = null;
        }
    }
}
