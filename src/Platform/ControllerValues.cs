using System;
using UnityEngine;

namespace Platform
{
	/// <summary>
	/// Filters a raw controller axis: values inside deadZone count as zero, and the result follows
	/// the raw value with a lag of smoothTime seconds.
	/// </summary>
	[Serializable]
	public struct ControllerValues
	{
		public float deadZone;
		public float smoothTime;

		public ControllerValues(float deadZone, float smoothTime)
		{
			this.deadZone = deadZone;
			this.smoothTime = smoothTime;
		}

		public static readonly ControllerValues def = new ControllerValues(0.02f, 0.1f);

		/// <summary>
		/// Moves oldValue towards currentRaw by timeDelta / smoothTime of the way (all the way when
		/// smoothTime is 0 or less). Once the axis is released, the value drops to exactly 0 as soon
		/// as it is inside the dead zone, so a cursor driven by it comes to rest.
		/// </summary>
		public float ApplyToRaw(float oldValue, float currentRaw, float timeDelta)
		{
			float target = Mathf.Abs(currentRaw) < deadZone ? 0f : currentRaw;
			float value = smoothTime > 0f ? Mathf.Lerp(oldValue, target, Mathf.Clamp01(timeDelta / smoothTime)) : target;
			return (target == 0f && Mathf.Abs(value) < deadZone) ? 0f : value;
		}
	}
}
