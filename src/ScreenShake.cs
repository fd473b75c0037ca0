/*
 * Offsets this object's local position by the sum of active shakes and a knockback offset. Each
 * instance joins a static list on Awake and leaves it on OnDestroy, so the static ShakeAll and
 * KnockbackAll calls reach every live shaker. Each shake is a ShakeData whose strength fades
 * linearly to zero over maxTime, and finished entries are reused for new shakes. Knockback sets an
 * offset that Update pulls back to zero at knockBackRestore per unit of time. Both effects are
 * skipped while LivelyEffects.debugEnabled is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


// Description:
// Camera shaking and knockback effect.
// Make own script for actual camera if default does not fit.

public class ScreenShake : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances and created only by the first Awake.
    /// </summary>
    protected static List<ScreenShake> screenShakers;
    public List<ShakeData> shakes;
    public ShakeData defaultShake;
    public bool knockbackEnabled;
    public float knockBackRestore;
    protected Vector2 knockBackOffset;

    [Serializable]
    public class ShakeData
    {
        public bool directional;
        public float direction;

        protected float time;
        protected float progressX;
        protected float progressY;
        public float frequency = 40.0f;
        public float strength = 16.0f;
        public float strengthYMult = 1.0f;
        public float maxTime = 0.25f;

        public float life
        {
            get {
                // Life goes from 1 at the start to 0 at maxTime and below zero after that. A
                // maxTime of zero or less gives a constant 1, so that shake is never reused and
                // never stops adding to the offset.
                return maxTime > 0.0f ?  1.0f - (time / maxTime) : 1.0f;
            }
        }

        /// <summary>
        /// Sine on x and cosine on y, from random starting phases, make a wobbling motion whose
        /// size shrinks with life. Example: strength 16 at life 0.5 limits x to 8.
        /// </summary>
        public Vector2 UpdateShake (float runTime)
        {
            time += runTime;
            progressX += frequency * runTime;
            progressY += frequency * runTime;

            Vector2 val = Vector2.zero;

            val.x = Mathf.Sin(progressX) * life * strength;
            val.y = Mathf.Cos(progressY) * life * strength * strengthYMult;

            if (directional)
            {
                val = GameUtility.RotateVector2(val, direction);
            }

            return val;
        }

        public void CopyShake (ShakeData original)
        {
            frequency = original.frequency;
            strength = original.strength;
            strengthYMult = original.strengthYMult;
            directional = original.directional;
            direction = original.direction;
            maxTime = original.maxTime;
            time = 0.0f;
            // Random phases between 0 and 1.5π keep shakes started together from lining up.
            progressX = UnityEngine.Random.Range(0.0f, 1.5f * Mathf.PI);
            progressY = UnityEngine.Random.Range(0.0f, 1.5f * Mathf.PI);
        }
    }


    /// <summary>
    /// A strength of zero or below is ignored.
    /// </summary>
    public static void ShakeAll (float strength)
    {
        if (strength > 0.0f)
        {
            for (int i = 0; i < screenShakers.Count; i++)
            {
                screenShakers[i].Shake(strength);
            }
        }
    }

    public static void ShakeAll (ShakeData shake)
    {
        if (shake != null)
        {
            for (int i = 0; i < screenShakers.Count; i++)
            {
                screenShakers[i].Shake(shake);
            }
        }
    }

    public static void KnockbackAllNormalized (float x, float y, float strength)
    {
        // Normalizing keeps only the direction, so the knockback length equals strength; a zero
        // vector stays zero.
        Vector2 val = (new Vector2(x, y)).normalized * strength;
        KnockbackAll(val.x, val.y);
    }

    public static void KnockbackAllAngular (float strength, float angle)
    {
        // The angle is in degrees, measured from +x toward +y. Example: 90 degrees with strength 5
        // gives roughly (0, 5).
        float angRad = angle * Mathf.Deg2Rad;
        KnockbackAll(Mathf.Cos(angRad) * strength, Mathf.Sin(angRad) * strength);
    }

    public static void KnockbackAll (float x, float y)
    {
        for (int i = 0; i < screenShakers.Count; i++)
        {
            screenShakers[i].Knockback(x, y);
        }
    }


    void Awake ()
    {
        if (screenShakers == null)
        {
            screenShakers = new List<ScreenShake>();
        }
        screenShakers.Add(this);
        knockBackOffset = Vector2.zero;
    }

    void OnDestroy ()
    {
        screenShakers.Remove(this);
    }

    /// <summary>
    /// Uses defaultShake's settings with the given strength, and returns null when shaking is
    /// disabled.
    /// </summary>
    public ShakeData Shake (float strength)
    {
        ShakeData shake = Shake(defaultShake);
        if (shake != null)
        {
            shake.strength = strength;
        }
        return shake;
    }

    public ShakeData Shake (ShakeData shake)
    {
        if ( ! LivelyEffects.debugEnabled)
        {
            return null;
        }

        // Reuses a finished entry if there is one, so the list only grows when every shake is
        // still running.
        ShakeData newShake = GetEmptyShakeData();
        newShake.CopyShake(shake);
        return newShake;
    }

    protected ShakeData GetEmptyShakeData ()
    {
        if (shakes == null)
        {
            shakes = new List<ShakeData>();
        }

        for (int i = 0; i < shakes.Count; i++)
        {
            if (shakes[i].life <= 0.0f)
            {
                return shakes[i];
            }
        }

        ShakeData shakeData = new ShakeData();
        shakes.Add(shakeData);
        return shakeData;
    }

    public void Knockback (float x, float y)
    {
        if ( ! LivelyEffects.debugEnabled)
        {
            return;
        }

        if (knockbackEnabled)
        {
            // Replaces any current knockback instead of adding to it.
            knockBackOffset = new Vector2(x, y);
        }
    }


    void Update()
    {
        ScreenShakeUpdate();
    }

    // Update camera position offset.
    protected void ScreenShakeUpdate ()
    {
        Vector3 oldPosition = transform.localPosition;
        Vector2 shakeVal = Vector2.zero;

        // Only shakes with life left contribute; spent entries keep their settings until they are
        // reused.
        for (int i = 0; i < shakes.Count; i++)
        {
            if (shakes[i].life > 0.0f)
            {
                shakeVal += shakes[i].UpdateShake(GameTime.deltaTime);
            }
        }

        if (knockbackEnabled &&
            knockBackOffset != Vector2.zero)
        {
            knockBackOffset = Vector2.MoveTowards(knockBackOffset, Vector2.zero, knockBackRestore * GameTime.deltaTime);
        }

        // x and y are set to the offset itself rather than added to a stored base, so the resting
        // local position is (0, 0); z is kept.
        Vector3 newPosition = shakeVal + knockBackOffset;
        newPosition.z = oldPosition.z;

        if (oldPosition != newPosition)
        {
            transform.localPosition = newPosition;
        }
    }
}
