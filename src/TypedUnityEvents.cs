/*
 * Declares non-generic serializable subclasses of UnityEvent, one per argument type, so events
 * carrying these arguments can be declared as serialized fields and wired in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[Serializable] public class UnityEventFloat : UnityEvent<float> {}
[Serializable] public class UnityEventInt : UnityEvent<int> {}
[Serializable] public class UnityEventBool : UnityEvent<bool> {}
[Serializable] public class UnityEventVec2 : UnityEvent<Vector2> {}
[Serializable] public class UnityEventVec3 : UnityEvent<Vector3> {}
[Serializable] public class UnityEventCollision : UnityEvent<Collision> {}
[Serializable] public class UnityEventCollider : UnityEvent<Collider> {}
/// <summary>
/// Carries TouchData rather than PointerEventData.
/// </summary>
[Serializable] public class PointerEvent : UnityEvent<TouchData> {}
[Serializable] public class PCSettingsEvent : UnityEvent<PCSettings> {}
