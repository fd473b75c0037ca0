/*
 * Shows a bar by scaling its transform along its longer axis, and can flash a colour that fades
 * back to the original. CheckInit records the starting colour, axis and full size once, on Start
 * or on the first ChangeBarColor or UpdateSize call, whichever comes first. The fade runs in
 * Update on the timeGroup's delta time, or on gameplay time when no group is set.
 */
using UnityEngine;
using UnityEngine.UI;


public class SpriteUIBar : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public float regainColorTime;
    protected float regainColorTimer;
    protected Color baseColor;
    protected Color newColor;
    protected float size;
    protected bool horizontal;
    public TimeGroup timeGroup;
    protected bool initd;

    void Start ()
    {
        CheckInit();
    }

    protected void CheckInit ()
    {
        if (initd)
        {
            return;
        }

        baseColor = spriteRenderer.color;

        // A square scale counts as horizontal.
        if (transform.localScale.x >= transform.localScale.y)
        {
            horizontal = true;
            size = transform.localScale.x;
        }
        else
        {
            horizontal = false;
            size = transform.localScale.y;
        }

        initd = true;
    }

    void Update ()
    {
        if (regainColorTimer > 0.0f)
        {
            TimeGroup tg = timeGroup != null ? timeGroup : GameTime.gameplay;

            regainColorTimer -= tg.deltaTime;
            // Blends from newColor at the moment of the flash back to baseColor as the timer runs
            // out. Example: regainColorTime 1 with 0.25 left is 75% of the way back.
            spriteRenderer.color = Color.Lerp(newColor, baseColor, 1.0f - (regainColorTimer / regainColorTime));
            if (regainColorTimer <= 0.0f)
            {
                spriteRenderer.color = baseColor;
            }
        }
    }

    public void ChangeBarColor (Color c)
    {
        CheckInit();

        newColor = c;
        spriteRenderer.color = newColor;
        // Restarts the fade from the full flash colour, even if a fade was already running.
        regainColorTimer = regainColorTime;
    }

    public void UpdateSize(float percentage)
    {
        CheckInit();

        // The percentage is a fraction from 0 to 1, so 0.4 on a bar whose full scale is 5 gives a
        // scale of 2.
        percentage = Mathf.Clamp(percentage, 0.0f, 1.0f);

        Vector3 newScale = transform.localScale;

        if (horizontal)
        {
            newScale.x = size * percentage;
        }
        else
        {
            newScale.y = size * percentage;
        }

        transform.localScale = newScale;
    }
}
