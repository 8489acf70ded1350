/*
 * Gives each particle system on the object, and by default on its children, a random seed in Awake
 * so copies do not play identically.
 */
using UnityEngine;

public class ParticleRandomizer : MonoBehaviour {

    public bool includeFromChildren = true;

    void Awake()
    {
        var particleSystems = gameObject.GetComponents<ParticleSystem>();
        if (includeFromChildren) particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem child in particleSystems)
        {
            // Play-on-awake systems are stopped around the seed change, since a playing system's
            // seed can't be changed, then restarted.
            if (child.main.playOnAwake) child.Stop();
            child.randomSeed = (uint)Random.Range(0, int.MaxValue);
            if (child.main.playOnAwake) child.Play();
        }
    }

}
