/*
 * When the screen is more than twice as wide as it is tall (e.g. 2436x1125, a ratio of 2.17),
 * shifts this UI element inward by distance: left if it is anchored right, otherwise right.
 */
using UnityEngine;

public class PushUIToiPhoneXSafeArea : MonoBehaviour {
    public int distance = 320;

    // Use this for initialization
    void Start()
    {
        if ((float)Screen.width / (float)Screen.height > 2.0f)
        {
            var rectTransform = this.GetComponent<RectTransform>();
            var pos = rectTransform.localPosition;
            //確認現在的UI是在螢幕的什麼位置
            if (rectTransform.anchorMin.x == 1.0f)
            { //在螢幕的右半邊
                pos.x -= distance;
            }
            else
            { //在螢幕的左半邊
                pos.x += distance;
            }
            rectTransform.localPosition = pos; //更新位置
        }
    }
}
