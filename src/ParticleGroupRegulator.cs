/*
 * Passes start, stop, color and charge calls to each ParticleRegulator in its array, and starts
 * them all emitting at Start.
 */
using UnityEngine;

public class ParticleGroupRegulator : MonoBehaviour
{
    public ParticleRegulator[] ParticleRegulators;

    #region Methods
    void Start()
    {
        StartGroupEmmiting();
    }

    public void StartGroupEmmiting()
    {
        for (int i = 0; i < ParticleRegulators.Length; i++)
        {
            ParticleRegulators[i].StartEmmission();
        }
    }

    public void StopGroupEmmiting()
    {
        for (int i = 0; i < ParticleRegulators.Length; i++)
        {
            ParticleRegulators[i].StopEmmission();
        }
    }

    /// <summary>
    /// Sets the start color, so only particles emitted afterwards take it.
    /// </summary>
    public void SetGroupColor(Color color)
    {
        for (int i = 0; i < ParticleRegulators.Length; i++)
        {
            ParticleRegulators[i].SetColor(color);
        }
    }

    /// <summary>
    /// 0 to 1 based charge.
    /// </summary>
    public void SetGroupCharge(float charge)
    {
        // Clamped once here so each regulator gets a charge from 0 to 1: 1.4 becomes 1, and -0.2
        // becomes 0.
        float realCharge = Mathf.Clamp(charge, 0, 1);
        for (int i = 0; i < ParticleRegulators.Length; i++)
        {
            ParticleRegulators[i].SetCharge(realCharge);
        }
    }
    #endregion
}
