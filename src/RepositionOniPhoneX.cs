/*
 * On screens wider than 2:1, shifts the local position by repositionVector each time the object is
 * enabled.
 */
using UnityEngine;

public class RepositionOniPhoneX : MonoBehaviour
{
    public Vector3 repositionVector = Vector3.zero;

    void OnEnable()
    {
        if((float) Screen.width / (float) Screen.height > 2f)
        {
            Transform myTransform = GetComponent<Transform>();
            Vector3 myPosition = myTransform.localPosition;
            myPosition += repositionVector;
            myTransform.localPosition = myPosition;
        }        
    }
}
