/*
 * Holds an exhaustion value and mirrors it to the Animator's "exhaustion" float as 0 or 1,
 * comparing ExhaustionFactor with exhaustionThreshold. Each frame, moving unpaused up an
 * inclination at or above inclinationThreshold sets the factor to 1. OnValidate and OnEnable
 * reassign the field so it is pushed to the animator.
 */
using System;
using UnityEngine;

public class ExhaustionController : MonoBehaviour {
	public float exhaustionThreshold = 0.5f;
	[Tooltip("If walking up a hill this steep, get exhausted")] public float inclinationThreshold = 45;

	[SerializeField] private float exhaustion = 0;
	public float Exhaustion { get { return exhaustion; } set {
		exhaustion = value;
		// Example: factor 0.6 with threshold 0.5 sends 1, and 0.4 sends 0.
		if (animator != null && enabled) animator.SetFloat(exhaustionId, (ExhaustionFactor >= exhaustionThreshold)?1:0);
	} }
	public float ExhaustionFactor { get { return Mapping.Normalize(Exhaustion, range, true); } set { Exhaustion = Mapping.Lerp(range, value); } }
	private Vector2 range = new Vector2(0, 1);

	void OnValidate() {
		Exhaustion = exhaustion;
	}
	void OnEnable() {
		Exhaustion = exhaustion;
	}

	private Animator animator;
	private int exhaustionId = Animator.StringToHash("exhaustion");
	private IMovement movement;
	void Start() {
		animator = GetComponent<Animator>();
		if (animator != null && !animator.HasParameter(exhaustionId, AnimatorControllerParameterType.Float)) animator = null;
		movement = GetComponent<IMovement>();
	}

	void Update() {
		if (movement != null) {
			float inclination = movement.inclination;
			if (inclination >= inclinationThreshold && movement.moving && !movement.pause) {
				ExhaustionFactor = 1;
			}
		}
	}
}
