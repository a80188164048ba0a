/*
 * Shows the overlay by activating this object, while hiding deactivates only the overlay Image's
 * own object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenOverlayHandler : MonoBehaviour {

    [SerializeField]
    private Image overlay;

    public void ShowOverlay(bool bFade) {
        gameObject.SetActive(true);
    }

    public void HideOverlay(bool bFade) {
        overlay.gameObject.SetActive(false);
    }
}
