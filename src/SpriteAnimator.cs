/*
 * Plays a list of sprites on a SpriteRenderer, one frame per frameInterval milliseconds. It runs
 * forward or backward depending on the sign of playBackSpeed, and either loops or stops at the
 * ends. Animate sets the frames and start index, Update counts down intervalLeft and steps frames,
 * and StopAnimation ends playback. started, stopped and frame are static events, so subscribers
 * hear from every animator and tell them apart by the sender.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Carries the frame index reached after each frame step.
/// </summary>
public class FrameArgs : EventArgs
{
    public int frameIndex;
}

public class SpriteAnimator : MonoBehaviour
{
    public SpriteRenderer frameRenderer;
    public List<Sprite> frames;
    protected int frameIndex;

    public bool animateOnStart;
    public bool startRandomFrame;
    public bool loop;
    public float frameInterval;
    protected float intervalLeft;
    protected bool animating;
    /// <summary>
    /// Percentage speed from 0.0f to 1.0f.
    /// If the value is below 0.0f, the animation will "rewind".
    /// </summary>
    public float playBackSpeed = 1.0f;

    public bool isAnimating
    {
        get
        {
            return animating;
        }
    }

    /// <summary>
    /// Empty default handlers let these events be raised without null checks.
    /// </summary>
    public static event EventHandler started = delegate { };
    public static event EventHandler stopped = delegate { };
    public static event EventHandler<FrameArgs> frame = delegate { };


    void Awake ()
    {
        if (frameRenderer == null)
        {
            // Falls back to the first SpriteRenderer on this object or its children.
            frameRenderer = gameObject.GetComponentInChildren<SpriteRenderer>();
        }
    }

    void Start ()
    {
        if (animateOnStart &&
            frames.Count > 0)
        {
            int index = 0;

            if (startRandomFrame)
            {
                // Random.Range with int arguments excludes the maximum, so the index is always a
                // valid frame.
                index = UnityEngine.Random.Range(0, frames.Count);
            }


            Animate(frames, index);
        }
    }

    public void Animate ()
    {
        Animate(0);
    }

    public void Animate (int startIndex)
    {
        Animate(null, startIndex);
    }

    /// <summary>
    /// A non-empty playFrames replaces frames; otherwise the current frames play from startIndex.
    /// If neither list has frames, playback stops. startIndex must be within frames.
    /// </summary>
    public void Animate (List<Sprite> playFrames, int startIndex = 0)
    {
        if ((playFrames != null &&
             playFrames.Count > 0) ||
            (frames != null &&
             frames.Count > 0))
        {
            if (playFrames != null &&
                playFrames.Count > 0)
            {
                frames = playFrames;
            }

            animating = true;
            frameIndex = startIndex;
            intervalLeft = frameInterval;
            frameRenderer.sprite = frames[frameIndex];
            started(this, null);
        }
        else
        {
            StopAnimation();
        }
    }

    public void StopAnimation ()
    {
        animating = false;
        stopped(this, null);
    }

    /// <summary>
    /// A frame number out of range keeps the current index and shows that frame.
    /// </summary>
    public void StopAnimation(int frame)
    {
        if (frame >= 0 && frame < frames.Count)
        {
            frameIndex = frame;
        }
        frameRenderer.sprite = frames[frameIndex];
        StopAnimation();
    }


    void Update ()
    {
        if (animating &&
            frameIndex < frames.Count &&
            frameInterval > 0.0f &&
            playBackSpeed != 0.0f)
        {
            // Multiplying by 1000 turns seconds into milliseconds. Example: frameInterval 100,
            // speed 1 and deltaTime 0.25 take intervalLeft from 100 to -150, so the loop below
            // steps two frames and leaves 50.
            intervalLeft -= Time.deltaTime * 1000.0f * playBackSpeed;
            // Catches up on several frames at once when an update takes longer than frameInterval.
            while (intervalLeft <= 0.0f)
            {
                intervalLeft += frameInterval;
                frameIndex++;
                // Without looping, frameIndex is left at frames.Count, and the Update condition
                // then excludes further steps.
                if (frameIndex >= frames.Count)
                {
                    if ( ! loop)
                    {
                        StopAnimation();
                    }
                    else
                    {
                        frameIndex = 0;
                        frameRenderer.sprite = frames[frameIndex];
                    }
                }
                else
                {
                    frameRenderer.sprite = frames[frameIndex];
                }

                frame(this, new FrameArgs() { frameIndex = frameIndex });
            }
            // With negative speed intervalLeft grows, and each full interval above frameInterval
            // steps one frame back.
            while (intervalLeft > frameInterval)
            {
                intervalLeft -= frameInterval;
                frameIndex--;
                if (frameIndex < 0)
                {
                    if ( ! loop)
                    {
                        StopAnimation();
                    }
                    else
                    {
                        // Looping backward wraps around to the last frame.
                        frameIndex = frames.Count - 1;
                        frameRenderer.sprite = frames[frameIndex];
                    }
                }
                else
                {
                    frameRenderer.sprite = frames[frameIndex];
                }

                frame(this, new FrameArgs() { frameIndex = frameIndex });
            }
        }
    }
}
