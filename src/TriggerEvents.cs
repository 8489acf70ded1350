/*
 * Raises UnityEvents when colliders that pass the tag filter enter or leave this trigger. When the
 * entering object has a Character, it also listens for that character's colliderDisabled event and
 * treats it as an exit of the last collider.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class TriggerEvents : MonoBehaviour
{
    public string filterTag = string.Empty;

    public UnityEventCollider onTriggerEnter;
    public UnityEventCollider onTriggerExit;

    /// <summary>
    /// Only the most recent entry is tracked, so with several objects inside, a disabled collider
    /// exits only the last one.
    /// </summary>
    Collider lastCollider;
    Character lastCharacter;

    private void OnTriggerEnter(Collider collider)
    {
        if (Filter(collider.gameObject))
        {
            lastCharacter = collider.gameObject.GetComponent<Character>();
            if (lastCharacter != null)
                lastCharacter.colliderDisabled.AddListener(OnColliderDisabled);

            lastCollider = collider;

            onTriggerEnter.Invoke(collider);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        // The listener is removed on every exit, filtered or not, before the filter decides
        // whether onTriggerExit is raised.
        if (lastCharacter != null)
            lastCharacter.colliderDisabled.RemoveListener(OnColliderDisabled);

        lastCollider = null;

        if (Filter(collider.gameObject))
            onTriggerExit.Invoke(collider);
    }

    private void OnColliderDisabled()
    {
        if (lastCollider != null)
            OnTriggerExit(lastCollider);
    }
    
    public bool Filter(GameObject gObject)
    {
        // An empty filterTag accepts every object.
        return filterTag == string.Empty || gObject.CompareTag(filterTag);
    }
}
