/*
 * Wraps one ParticleSystem to play and stop it, set its start color, and scale its emission rate
 * by a charge from 0 to 1.
 */
using UnityEngine;

public class ParticleRegulator : MonoBehaviour
{
    public ParticleSystem system;
    //change rate over time to calculate the percentage

    public float maxParticles;

    #region Methods
    void Start()
    {
        ParticleSystem.EmissionModule emission = system.emission;
    }
    public void StartEmmission()
    {
        system.Play();
    }

    public void StopEmmission()
    {
        system.Stop();
    }

    public void SetColor(Color c)
    {
        ParticleSystem.MainModule main = system.main;
        main.startColor = c;
    }

    /// <summary>
    /// 0 to 1 float for charge percentage
    /// </summary>
    public void SetCharge(float percentage)
    {
        ParticleSystem.EmissionModule emission = system.emission;
        // With maxParticles 50, a charge of 0.4 emits 20 particles per second; values outside 0 to
        // 1 are not clamped here.
        emission.rateOverTime = percentage * maxParticles;
    }
    #endregion
}
