/*
 * Plays a sound once each time the attached particle system goes from no live particles to some,
 * after an optional delay. LateUpdate counts live particles every frame and remembers whether any
 * existed last frame, so the sound fires only on that rising edge.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class PlaySoundOnEmission : MonoBehaviour {

    public GameObject soundObject;

    public float delay = 0;

    ParticleSystem system;

    bool wasEmitting;

    private ParticleSystem.Particle[] particles;

    private void Start ()
    {
        InitializeIfNeeded();
    }

    // Update is called once per frame
    void LateUpdate () {
        if (soundObject == null)
            return;
        int aliveParticles = system.GetParticles(particles);
        if (!wasEmitting && aliveParticles > 0)
        {
            wasEmitting = true;
            Invoke("PlayAudio", delay);
        }
        else if (wasEmitting && aliveParticles <= 0)
        {
            wasEmitting = false;
        }

    }

    void PlayAudio()
    {
        soundObject.StartAudio(false);
    }

    void InitializeIfNeeded()
    {
        if (system == null)
            system = GetComponent<ParticleSystem>();
        // The buffer holds maxParticles entries so GetParticles can count every live particle.
        if (particles == null || particles.Length < system.main.maxParticles)
            particles = new ParticleSystem.Particle[system.main.maxParticles];

    }
}
