/*
 * Starts an Android controller rumble with the chosen pattern when a subscribed collision value
 * exceeds the threshold.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class CollisionRumble : MonoBehaviour
{
	public SubscriptionFloat onCollision;
	public float threshold = 5;
	public Platform.RumblePattern pattern = Platform.RumblePattern.Strong;

	void Start()
	{
		onCollision.Action = OnEvent;
	}

	void Update()
	{}

    void OnEvent(float value)
    {
        // The comparison is strict, so a value equal to the threshold gives no rumble.
        if (value>threshold)
        {
            Platform.Android.RumbleController.StartRumble(pattern);
        }
    }
}
