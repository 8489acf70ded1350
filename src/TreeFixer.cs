/*
 * Strips physics, sound and interaction components from trees so they stay as static geometry. The
 * overload taking isBuilding only acts when applyWhenBuilding matches its argument. It treats each
 * active pooled object as a stem and finds the ApplyForce parts under that stem's parent. It
 * removes the parts' components and reparents each part onto the stem, then removes the stem's own
 * components and logs the counts.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreeFixer : SingletonBehavior<TreeFixer>
{
    public bool applyWhenBuilding;

    /// <summary>
    /// One scratch list is shared and cleared before each stem's lookup, so no new list is
    /// allocated per stem.
    /// </summary>
    static List<ApplyForce> applyForces = new List<ApplyForce>(5);

    public void FixTrees()
    {
    }

    /// <summary>
    /// Calls to this overload only take effect when the UNITY_SWITCH symbol is defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_SWITCH")]
    void FixTrees(bool isBuilding)
    {
        if (applyWhenBuilding != isBuilding)
            return;

        int stemCount = 0;
        int partCount = 0;

        ApplyForceController[] stems = new ApplyForceController[PoolActive<PooledDeactivatable>.Count];
        PoolActive<PooledDeactivatable>.GetObjects().CopyTo(stems, 0);

        for (int i = 0; i < stems.Length; i++)
        {
            if (stems[i] == null)
                continue;

            stemCount++;
            Transform stemTransform = stems[i].transform;

            applyForces.Clear();
            // The true argument includes inactive children, so disabled parts are handled too.
            stemTransform.parent.GetComponentsInChildren<ApplyForce>(true, applyForces);

            for (int j = 0; j < applyForces.Count; j++)
            {
                if (applyForces[j] != null)
                {
                    partCount++;
                    Transform partTransform = applyForces[j].transform;
                    FixTree(applyForces[j]);
                    // Each part is reparented onto the stem after its components are stripped, so
                    // it now follows the stem transform.
                    partTransform.SetParent(stemTransform);
                }
            }

            FixTree(stems[i]);
        }

        Debug.LogFormat("Fixed {0} Tree Stems and {1} Tree Parts", stemCount, partCount);
    }

    void FixTree(ApplyForce applyForce)
    {
        GameObject treeObject = applyForce.gameObject;
        RemoveComponent<ApplyForce>(treeObject);
        RemoveComponent<VisibleEvent>(treeObject);
        RemoveComponent<Velocity>(treeObject);
        RemoveComponent<Joint>(treeObject);
        RemoveComponent<ResetTransform>(treeObject);
        RemoveComponent<Rigidbody>(treeObject);
    }

    void FixTree(ApplyForceController applyForceController)
    {
        GameObject treeObject = applyForceController.gameObject;
        RemoveComponent<ApplyForceController>(treeObject);
        RemoveComponent<AdaptJointsOnShaping>(treeObject);
        RemoveComponent<DynamicSound>(treeObject);
        RemoveComponent<Tappable>(treeObject);
        RemoveComponent<Hoverable>(treeObject);
        RemoveComponent<SoundPool>(treeObject);
        RemoveComponent<AudioSource>(treeObject);
        RemoveComponent<Rigidbody>(treeObject);
        RemoveComponent<WindListener>(treeObject);
        RemoveComponent<BoxCollider>(treeObject);
    }

    /// <summary>
    /// Missing components are skipped; Destroy removes a found component at the end of the frame,
    /// not immediately.
    /// </summary>
    void RemoveComponent<T>(GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        if (component != null)
            Destroy(component);
    }
}
