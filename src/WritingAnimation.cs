/*
 * Types targetText into textElement one letter at a time. Initialise clears the text and starts
 * the timer, then each Update appends the next letter once more than timeBetweenLetters seconds of
 * real time have passed. With the default 0.2 s, a ten-letter string takes about two seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class WritingAnimation : MonoBehaviour {

    [SerializeField]
    private float timeBetweenLetters = 0.2f;

    private string currentText = string.Empty;
    [SerializeField]
    private Text textElement;
    private float cachedTimeSinceStartup;
    private string targetText;
    private int lettersShown = 0;


    public void Initialise(string targetText) {
        this.targetText = targetText;
        currentText = string.Empty;
        lettersShown = 0;

        textElement.text = string.Empty;
        cachedTimeSinceStartup = Time.realtimeSinceStartup;
    }

    private void Update() {
            // A null or empty target leaves the text blank, and Update does nothing.
            if(currentText != null && !string.IsNullOrEmpty(targetText)) {
                if (Time.realtimeSinceStartup - cachedTimeSinceStartup > timeBetweenLetters && currentText.Length < targetText.Length) {
                    // lettersShown indexes the target, and the Length check stops it before it
                    // passes the end; one letter appears per interval.
                    currentText += targetText[lettersShown];
                    lettersShown++;
                    textElement.text = currentText;
                    // Resetting the timer after each letter means at most one letter appears per
                    // frame, even after a long frame.
                    cachedTimeSinceStartup = Time.realtimeSinceStartup;
                }
            }
    }
}
