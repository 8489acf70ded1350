using UnityEngine;

public class ScreenShake : MonoBehaviour {

    public Subscription startEvent;

    public float magnitude = 1;
    public Vector2 bounceDurationRange = new Vector2(0.04f, 0.1f);
    public int bounces = 6;

    Camera cam;
    GoTweenChain chain;
    Vector3 start;


    void Start() {
        // get main camera
        cam = Camera.main;

        // subscribe to start event
        startEvent.Action = StartShake;
    }

    void StartShake() {
        if (!enabled) return;

        // save original position, unless a shake still running has moved the camera from it
        if (chain == null || chain.state == GoTweenState.Complete) start = cam.transform.position;

        // Only one shake runs at a time; a new trigger drops the previous chain so two chains
        // never drive the camera together.
        if (chain != null) chain.destroy();

        int bounceDirection = 1;
        float current = magnitude;
        // Both components are from 0 to 1, so the shake axis always points up and right or down
        // and left.
        Vector3 direction = new Vector3(Random.value, Random.value, 0).normalized;

        // create new chain
        chain = new GoTweenChain();

        GoEaseType easeType = GoEaseType.Linear;
        // Targets are absolute and built from the saved start, so every bounce is measured
        // from the same point. With magnitude 1 and 6 bounces the offsets are +1, -5/6, +4/6 and
        // so on. Durations grow from the first range value toward the second but never reach it.
        for (int i = 0; i < bounces; i++) {
            // get normalized progress of total effect
            float normalizedProgress = (float)i / bounces;
            // get duration of single bounce
            float duration = Mathf.Lerp(bounceDurationRange[0], bounceDurationRange[1], normalizedProgress);

            // move in one direction
            chain.append(Go.to(cam.transform, duration, new GoTweenConfig()
                .position(start + direction * current * bounceDirection, false)
                .setEaseType(easeType)));

            // change direction
            bounceDirection *= -1;
            // decrease offset
            current -= magnitude / bounces;
        }

        // The last tween returns the camera to where it started.
        chain.append(Go.to(cam.transform, bounceDurationRange[1], new GoTweenConfig()
            .position(start, false)
            .setEaseType(easeType)));

        chain.play();
    }

}
