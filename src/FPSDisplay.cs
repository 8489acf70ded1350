/*
 * Counts frames and elapsed time, and once more than 1/updateRate seconds have built up, writes a
 * rate into the sibling Text, using the text found at Start as the format string for the value.
 */
using UnityEngine;
using UnityEngine.UI;


public class FPSDisplay : MonoBehaviour {

    public float updateRate = 4.0f;  // 4 updates per sec.

    public bool direct;

    private int frameCount = 0;
    private float dt = 0.0f;
    private float fps = 0.0f;

    private Text text; string initialString;
    private void Start() {
        text = this.GetComponent<Text>();
        initialString = text.text;
    }

    void Update() {
        frameCount++;
        dt += Time.deltaTime;
        if (dt > 1.0f / updateRate) {
            fps = direct ? 1 / Time.deltaTime : frameCount / dt;
            frameCount = 0;
            // Subtracting one interval keeps the leftover time for the next window.
            dt -= 1.0f / updateRate;

            if (text != null) {
                text.text = string.Format(initialString, fps.ToString("N2"));
            }
        }
    }

}
