/*
 * Holds tunable input thresholds and derives the squared drag distance that separates a tap from a
 * drag. Initialize squares the UI pixel drag threshold and then calls Apply, which scales it by
 * the touch drag factor squared. Apply must run again after touch values change, because
 * GetDragThresholdSqr only returns the cached product.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Platform
{
	[Serializable]
	public class InputThresholds
	{
		[Serializable]
		public struct Values
		{
			public float tapTimeout;
			public float dragFactor;
			public MapFloat timeToDistanceFactorMapping;
			public float showOutlineDelay;
			public float terraformFactor;

			public Values(Values values) :
				this(values.tapTimeout, values.dragFactor,
					(MapFloat)new MapFloat().CopyFrom(values.timeToDistanceFactorMapping),
					values.showOutlineDelay, values.terraformFactor)
			{}

			public Values(
				float tapTimeout,
				float dragFactor,
				MapFloat timeToDistanceFactorMapping,
				float showOutlineDelay,
				float terraformFactor)
			{
				this.tapTimeout = tapTimeout;
				this.dragFactor = dragFactor;
				this.timeToDistanceFactorMapping = timeToDistanceFactorMapping;
				this.showOutlineDelay = showOutlineDelay;
				this.terraformFactor = terraformFactor;
			}

			static readonly Values _def = new Values(0.5f, 1f, new MapFloat(0.3f, 0.6f, 2f, 1f), 0.15f, 1f);
			/// <summary>
			/// Each read builds a new Values from _def through the copy constructor rather than
			/// handing out _def itself.
			/// </summary>
			public static Values def { get { return new Values(_def); } }
		}

		protected float dragThresholdSqrTouch;

		[SerializeField]
		protected ControllerValues controller = ControllerValues.def;

		[SerializeField]
		protected Values touch = Values.def;

		protected int pixelDragThresholdSqr { get; private set; }

		public InputThresholds()
		{}

		internal virtual void Initialize()
		{
			if (EventSystem.current != null)
			{
				pixelDragThresholdSqr = EventSystem.current.pixelDragThreshold;
				pixelDragThresholdSqr *= pixelDragThresholdSqr;
			}
			else
			{
				// Without an EventSystem, a 5-pixel threshold is assumed and stored squared as 25.
				pixelDragThresholdSqr = 5 * 5;
			}

			Apply();
		}

		public virtual void Apply()
		{
			// For example, a pixel threshold of 10 is stored as 100, and a dragFactor of 1.5 gives
			// 100 * 1.5 * 1.5 = 225, which is a 15-pixel distance.
			dragThresholdSqrTouch = pixelDragThresholdSqr * touch.dragFactor * touch.dragFactor;
		}

		public virtual float GetDragThresholdSqr(int pointerId)
		{
			return dragThresholdSqrTouch;
		}

		public float SmoothRaw(float oldValue, float currentRaw, float timeDelta)
		{
			return controller.ApplyToRaw(oldValue, currentRaw, timeDelta);
		}

		public virtual Values this[int pointerId]
		{
			get
			{
				return touch;
			}
		}
	}
}
