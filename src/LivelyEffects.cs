/*
 * Small serializable value helpers for game effects, each advanced by calling its Update with
 * elapsed time. MorphingValue drifts toward random targets chosen on a random timer, and
 * SmoothMatchValue eases toward a set target. OverGrowValue builds on SmoothMatchValue to
 * overshoot and settle at 1, or shrink to 0. SinusValue drives a sine wave from two
 * SmoothMatchValues. TimerValue counts up to its time, or down to zero in CountDownValue, and
 * raises an event when it finishes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


// Description:
// Useful things for effects in games.

public class LivelyEffects
{
    /// <summary>
    /// When false, ScreenShake's Shake and Knockback do nothing.
    /// </summary>
    public static bool debugEnabled = true;

    [Serializable]
    public class MorphingValue
    {
        public float valueMin;
        public float valueMax;
        protected float valueTarget;
        public float valueMorph;
        public float value;
        public float resetTimeMin;
        public float resetTimeMax;
        protected float resetTimer;
        public bool active = true;
    

        /// <summary>
        /// Mathf.Max keeps the upper bound from falling below the lower one, so a reversed range
        /// collapses to the minimum.
        /// </summary>
        public void ResetTarget ()
        {
            // Choose random target value
            valueTarget = UnityEngine.Random.Range(valueMin, Mathf.Max(valueMin, valueMax));
            // The timer length is chosen the same way, and Update calls ResetTarget again when the
            // timer runs out.
            resetTimer = UnityEngine.Random.Range(resetTimeMin, Mathf.Max(resetTimeMin, resetTimeMax));
            // Clamp current value to new range
            value = Mathf.Clamp(value, valueMin, valueMax);
        }

        /// <summary>
        /// On the first call resetTimer is zero, so a target is chosen right away.
        /// </summary>
        public void Update(float time)
        {
            if ( ! active)
            {
                return;
            }


            // Count down reset timer and choose new target value when done.
            resetTimer -= time;
            if (resetTimer <= 0.0f)
            {
                ResetTarget();
            }

            // Smoothly morph towards target value
            if (value != valueTarget)
            {
                // The Lerp closes a fraction valueMorph * time of the gap on each call. For
                // example, valueMorph 2 and time 0.1 move the value 20% of the way, an easing that
                // slows near the target.
                value = Mathf.Lerp(value, valueTarget, valueMorph * time);
            }
        }

        /// <summary>
        /// Copies the settings and the current value only; the target and timer are left for the
        /// next ResetTarget.
        /// </summary>
        public void Copy (MorphingValue target)
        {
            valueMin = target.valueMin;
            valueMax = target.valueMax;
            valueMorph = target.valueMorph;
            value = target.value;
            resetTimeMin = target.resetTimeMin;
            resetTimeMax = target.resetTimeMax;
        }
    }

    [Serializable]
    public class SmoothMatchValue
    {
        public float value;
        public float valueTarget;
        public float valueLerpSpeed;
        public float valueMoveSpeed;
        public bool active = true;

        /// <summary>
        /// The Lerp gives proportional easing, and MoveTowards then adds a fixed step so the value
        /// actually reaches the target. Example: value 0, target 1, lerp speed 5, move speed 1 and
        /// time 0.1 give 0.5 after the Lerp and 0.6 after MoveTowards.
        /// </summary>
        public virtual void Update (float time)
        {
            if ( ! active)
            {
                return;
            }

            // Smoothly morph towards target value
            value = Mathf.Lerp(value, valueTarget, valueLerpSpeed * time);
            value = Mathf.MoveTowards(value, valueTarget, valueMoveSpeed * time);
        }

        public virtual void Copy (SmoothMatchValue target)
        {
            value = target.value;
            valueTarget = target.valueTarget;
            valueLerpSpeed = target.valueLerpSpeed;
            valueMoveSpeed = target.valueMoveSpeed;
        }
    }

    /// <summary>
    /// Treats 1 as full size. When growing, the target is set to overgrow so the value shoots past
    /// 1, and the target is then eased back to 1. When not growing, the value shrinks to 0 and
    /// resets.
    /// </summary>
    [Serializable]
    public class OverGrowValue : SmoothMatchValue
    {
        public float overgrow;
        public float overgrowRegain;
        public bool grow = true;


        /// <summary>
        /// Restarts growth from zero, aimed at the overgrow value.
        /// </summary>
        public void Reset ()
        {
            value = 0.0f;
            valueTarget = overgrow;
        }

        public override void Update (float time)
        {
            if ( ! active)
            {
                return;
            }

            if (grow)
            {
                // Nothing happens once both the value and the target sit at exactly 1.
                if (value != 1.0f ||
                    valueTarget != 1.0f)
                {
                    // Morph minimum to overgrow value when executing.

                    if (value <= 1.0f)
                    {
                        // While the value is still at or below 1, the target is held at the
                        // overshoot so the value passes 1.
                        valueTarget = overgrow;
                    }

                    // Smoothly morph towards target value
                    base.Update(time);

                    // Morph minimum to 1.0f after executed to have inorganic regrowth.

                    if (value > 1.0f &&
                        valueTarget > 1.0f)
                    {
                        // Once the value is past 1, the target drifts down to 1 by overgrowRegain
                        // per unit of time and the value follows. Example: overgrow 1.3, regain
                        // 0.5 and time 0.2 lower the target from 1.3 to 1.2.
                        valueTarget = Mathf.MoveTowards(valueTarget, 1.0f, overgrowRegain * time);
                    }
                }
            }
            else
            {
                if (value > 0.0f)
                {
                    valueTarget = 0.0f;

                    // Smoothly morph towards target value
                    base.Update(time);

                    // On reaching 0, Reset sets the target to overgrow, ready for the next growth.
                    if (value <= 0.0f)
                    {
                        Reset();
                    }
                }
            }
        }

        public override void Copy (SmoothMatchValue target)
        {
            base.Copy(target);
            // target must be an OverGrowValue, or the cast throws InvalidCastException.
            OverGrowValue targ = (OverGrowValue)target;
            overgrow = targ.overgrow;
            overgrowRegain = targ.overgrowRegain;
            grow = targ.grow;
        }
    }

    [Serializable]
    public class SinusValue
    {
        public float x;
        public SmoothMatchValue frequency = new SmoothMatchValue();
        public SmoothMatchValue strength = new SmoothMatchValue();
        public float value;

        /// <summary>
        /// A random phase keeps several waves that start together from moving in step.
        /// </summary>
        public void Reset ()
        {
            x = UnityEngine.Random.Range(0.0f, 2.0f * Mathf.PI);
        }
 
        public void Update(float time)
        {
            frequency.Update(time);
            strength.Update(time);

            // If frequency or strength is zero or below, x and value stay frozen at their last
            // values.
            if (frequency.value > 0.0f && strength.value > 0.0f)
            {
                // Example: frequency 4 and time 0.25 advance the phase by 1 radian.
                x += frequency.value * time;
                value = Mathf.Sin(x) * strength.value;
            }
        }

        /// <summary>
        /// Copies into the existing SmoothMatchValues instead of sharing the source's instances.
        /// </summary>
        public void Copy (SinusValue target)
        {
            frequency.Copy(target.frequency);
            strength.Copy(target.strength);
            x = target.x;
            value = target.value;
        }
    }

    /// <summary>
    /// Moves timer from 0 up to time, or down from time to 0 when Countdown returns true, at a rate
    /// scaled by speed. It fires timerCompleted once when the end is reached.
    /// </summary>
    [Serializable]
    public class TimerValue
    {
        public float time = 2.0f;
        public float speed = 1.0f;
        protected bool initd;
        protected float timer;
        /// <summary>
        /// The empty default handler lets the event be raised without a null check.
        /// </summary>
        public event TimerCompletedDelegate timerCompleted = delegate { };
        public delegate void TimerCompletedDelegate();

        public float percent
        {
            get {
                // Progress as a fraction, 0 when not running; for a countdown it falls from 1
                // toward 0.
                return isRunning ? timer / time : 0.0f;
            }
        }

        public float invPercent
        {
            get {
                return 1.0f - (timer / time);
            }
        }

        public bool isRunning
        {
            get {
                // Running means the timer has not yet reached the end value for its direction.
                return countdown ? timer > 0.0f : timer < time;
            }
        }
        public bool countdown
        {
            get {
                return Countdown();
            }
        }


        protected virtual bool Countdown()
        {
            return false;
        }

        public void RunNew()
        {
            RunNew(time);
        }

        /// <summary>
        /// Starts only if the timer is not already running, whereas Run always restarts it.
        /// </summary>
        public void RunNew(float useTime)
        {
            if (isRunning)
            {
                return;
            }

            Run(useTime);
        }

        public void Run()
        {
            Run(time);
        }

        public void Run(float useTime)
        {
            // Stores useTime as the new default time for later calls.
            time = useTime;

            timer = countdown ? time : 0.0f;
            initd = true;
        }

        /// <summary>
        /// Puts the timer at its end value, so isRunning is false and no completion event fires.
        /// </summary>
        public void Stop()
        {
            timer = countdown ? 0.0f : time;
            initd = true;
        }

        public void Update(float deltaTime)
        {
            // If Update runs before any Run or Stop, the timer is marked finished, so it does not
            // start counting on its own.
            if ( ! initd)
            {
                Stop();
            }

            if (countdown &&
                timer > 0.0f)
            {
                // Example: speed 2 and deltaTime 0.1 remove 0.2, and the timer is clamped to 0
                // before the event fires.
                timer -= deltaTime * speed;
                if (timer <= 0.0f)
                {
                    timer = 0.0f;
                    timerCompleted();
                }
            }
            else
            if ( ! countdown &&
                 timer < time)
            {
                timer += deltaTime * speed;
                if (timer >= time)
                {
                    timer = time;
                    timerCompleted();
                }
            }
        }

        /// <summary>
        /// Takes the settings only and leaves this timer stopped.
        /// </summary>
        public void Copy (TimerValue target)
        {
            time = target.time;
            speed = target.speed;

            Stop();
        }
    }

    [Serializable]
    public class CountDownValue : TimerValue
    {
        /// <summary>
        /// Returning true switches every direction-dependent member of TimerValue to counting down.
        /// </summary>
        protected override bool Countdown ()
        {
            return true;
        }
    }
}
