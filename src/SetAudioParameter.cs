/*
 * Reads and writes one exposed AudioMixer parameter by name. It applies a stored target on demand
 * or through the apply subscription, and restores the value it had at Start on reset or, by
 * default, when destroyed. Subclasses override Apply and ResetParameter to change how values are
 * applied.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SetAudioParameter : MonoBehaviour {
    public AudioMixer mixer;
    public string parameterName;
    public float targetParameter;
    public Subscription apply;
    [Button("Apply")]
    public ButtonCallback applyCallback;
    [Button("ResetParameter")]
    public ButtonCallback resetParameter;

    private float originalParameter;
    public bool resetOnDestroy = true;

    void Start () {
        apply.Action = Apply;
        // The value read here is what ResetParameter and OnDestroy restore later.
        originalParameter = Parameter;
    }

    public virtual void Apply() {
        Parameter = targetParameter;
    }

    public virtual void ResetParameter() {
        Parameter = originalParameter;
    }

    public void SetTargetFromCurrent() {
        targetParameter = Parameter;
    }

    protected float Parameter { 
        get {
            float param;
            mixer.GetFloat(parameterName, out param);
            return param;
        }
        set { mixer.SetFloat(parameterName, value); }
    }

    void OnDestroy() {
        if (resetOnDestroy) {
            ResetParameter();
        }
    }
}
