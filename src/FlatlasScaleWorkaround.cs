using UnityEngine;

public class FlatlasScaleWorkaround : MonoBehaviour
{
    public float scale = 1;
    
    private void Start ()
    {
        ApplyScale();
    }

    private void OnValidate ()
    {
        //this doesn't do anything for prefabs that are saved inside the project, but that doesn't break anything
        ApplyScale();
    }

    public void ApplyScale()
    {
        // Scale is applied only when a FlatlasObject is on the same GameObject; otherwise
        // localScale is untouched.
        if (gameObject.GetComponent<FlatlasObject>() != null)
        {
            transform.localScale = new Vector3 (scale, scale, scale);
        }
    }
}
