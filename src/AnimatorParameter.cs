/*
 * Serializable reference to one named parameter on an Animator, holding a single float value that
 * is written as a bool, int, float or trigger depending on the parameter's type. The matching
 * AnimatorControllerParameter is looked up lazily. Deserialization and the Animator and Parameter
 * setters only mark the reference dirty, and the next read of animatorParameter repeats the lookup
 * through OnValidate. SetParameter writes the stored value, the Set overloads write a given one,
 * and Reset restores the controller default.
 */
using UnityEngine;
using System;
using UnityDebugger;

[Serializable]
public class AnimatorParameter : ISerializationCallbackReceiver {
    [Button("SetParameter")]
    public ButtonCallback setParameter = new ButtonCallback(false);

    [SerializeField] Animator animator;
    [SerializeField] string parameter;
    public float value;

    /// <summary>
    /// Set when the cached lookup may be stale; it is not serialized, so it starts false and is set
    /// again by OnAfterDeserialize.
    /// </summary>
    [NonSerialized] bool dirty;
    AnimatorControllerParameter _animatorParameter;

    [System.Diagnostics.Conditional("DEBUG")]
    private void Assert(AnimatorControllerParameterType type) {
        Debugger.Assert(animatorParameter.type == type, "Wrong type asumed: " + type);
    }

    #region Properties
    public bool BoolValue {
        get {
            // Any positive value reads as true, so 0 and negatives are false; the setter stores 1
            // or 0.
            return value > 0;
        }
        set {
            this.value = value ? 1 : 0;
        }
    }

    public int IntValue {
        get {
            // The cast truncates toward zero, e.g. 2.7 reads as 2 and -1.5 as -1.
            return (int)value;
        }
        set {
            this.value = value;
        }
    }

    public float FloatValue {
        get {
            return value;
        }
        set {
            this.value = value;
        }
    }

    AnimatorControllerParameter animatorParameter {
        get {
            if (dirty) {
                OnValidate();
            }

            return _animatorParameter;
        }
        set {
            _animatorParameter = value;
        }
    }

    public Animator Animator {
        get {
            return animator;
        }
        set {
            animator = value;
            dirty = true;
        }
    }

    public string Parameter {
        get {
            return parameter;
        }
        set {
            parameter = value;
            dirty = true;
        }
    }
    #endregion

    public void OnValidate() {
        animatorParameter = null;

        if (animator != null) {
            // The first parameter whose name matches wins; with no animator or no match, the
            // reference stays null and setParameter is marked unavailable.
            foreach (AnimatorControllerParameter aParameter in animator.parameters) {
                if (aParameter.name == parameter) {
                    animatorParameter = aParameter;
                    break;
                }
            }
        }

        dirty = false;
        setParameter.available = (animatorParameter != null);
    }

    public void OnBeforeSerialize() { }

    public void OnAfterDeserialize() {
        // Only flags the lookup; the search runs on first access, outside the deserialization
        // callback where Unity restricts engine calls.
        dirty = true;
    }

    public void SetParameter() {
        // Reading animatorParameter here also performs any pending lookup.
        if (animator == null || animatorParameter == null)
            return;

        switch (animatorParameter.type) {
            case AnimatorControllerParameterType.Bool:
                SetUnsafe(value > 0);
                break;
            case AnimatorControllerParameterType.Float:
                SetUnsafe(value);
                break;
            case AnimatorControllerParameterType.Int:
                SetUnsafe((int)value);
                break;
            // Triggers ignore value and are simply fired.
            case AnimatorControllerParameterType.Trigger:
                animator.SetTrigger(animatorParameter.nameHash);
                break;
        }
    }

    public void Set(bool boolValue) {
        if (animator != null && animatorParameter != null)
            SetUnsafe(boolValue);
    }

    public void Set(int intValue) {
        if (animator != null && animatorParameter != null)
            SetUnsafe(intValue);
    }

    public void Set(float floatValue) {
        if (animator != null && animatorParameter != null)
            SetUnsafe(floatValue);
    }

    /// <summary>
    /// The SetUnsafe overloads assume animator and the parameter are non-null and that the type
    /// matches; every caller checks for null first.
    /// </summary>
    void SetUnsafe(bool boolValue) {
        animator.SetBool(animatorParameter.nameHash, boolValue);
    }

    void SetUnsafe(int intValue) {
        animator.SetInteger(animatorParameter.nameHash, intValue);
    }

    void SetUnsafe(float floatValue) {
        animator.SetFloat(animatorParameter.nameHash, floatValue);
    }

    public void Reset() {
        if (animator == null || animatorParameter == null)
            return;

        switch (animatorParameter.type) {
            case AnimatorControllerParameterType.Bool:
                SetUnsafe(animatorParameter.defaultBool);
                break;
            case AnimatorControllerParameterType.Float:
                SetUnsafe(animatorParameter.defaultFloat);
                break;
            case AnimatorControllerParameterType.Int:
                SetUnsafe(animatorParameter.defaultInt);
                break;
            case AnimatorControllerParameterType.Trigger:
                animator.ResetTrigger(animatorParameter.nameHash);
                break;
        }
    }
}
