/*
 * Caches every TerraformPoint on this object and its descendants at Start, then calls CancelDrag
 * on each except those on this object.
 */
using UnityEngine;

public class ShowLockedOverlayInChildren : MonoBehaviour
{
    TerraformPoint[] kidsTerraforms;

    void Start()
    {
        kidsTerraforms = transform.GetComponentsInChildren<TerraformPoint>();
    }

    public void ShowLockedOverlays()
    {
        for (int i = 0; i < kidsTerraforms.Length; i++)
        {
            // GetComponentsInChildren also returns components on this object itself, so this skips
            // them.
            if (kidsTerraforms[i].transform == transform)
                continue;
            kidsTerraforms[i].CancelDrag();
        }
    }
}
