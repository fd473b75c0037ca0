using UnityEngine;


/// <summary>
/// Tints every child SpriteRenderer through a property block by setting _FlashColor and
/// _FlashAmount. It only shows if the sprite shader reads them.
/// </summary>
public class FlashSprite : MonoBehaviour
{
    public Color defaultColor = Color.white;
    public float defaultPower = 1;
    public float defaultDuration;
    public bool defaultSmooth;

    protected SpriteRenderer[] sprites;

    protected Color color;
    protected float power;
    protected float duration;
    protected float timer;
    protected bool smooth;

    protected float flash;
    protected MaterialPropertyBlock block;

    void Awake()
    {
        GetSprites();
        block = new MaterialPropertyBlock();
    }

    public SpriteRenderer[] GetSprites()
    {
        // Cached once. Renderers added later are not included.
        if (sprites == null) { sprites = gameObject.GetComponentsInChildren<SpriteRenderer>(); }
        return sprites;
    }

    public void Flash()
    {
        Flash(defaultColor, defaultPower, defaultDuration, defaultSmooth);
    }
    /// <summary>
    /// A flash starts at power. Without smooth it holds for the whole duration, then drops to 0.
    /// With smooth it fades as power * timer/duration, e.g. 0.2 left of 0.5 at power 1 gives 0.4.
    /// A duration of zero or less never updates.
    /// </summary>
    public void Flash(Color color, float power, float duration, bool smooth)
    {
        GetSprites();

        this.color = color;
        this.power = power;
        this.duration = duration;
        this.timer = duration;
        this.smooth = smooth;

        flash = power;
    }

    void Update()
    {
        UpdateFlash();
    }

    protected void UpdateFlash()
    {
        if (timer > 0)
        {
            timer -= GameTime.deltaTime;
            if (timer <= 0)
            {
                timer = 0;
                flash = 0;
            }
            else if (smooth)
            {
                flash = power * timer / duration;
            }
            SetFlashValue();
        }
    }

    protected void SetFlashValue()
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            // Reading the current block first keeps other per-renderer overrides.
            sprites[i].GetPropertyBlock(block);
            block.SetColor("_FlashColor", color);
            block.SetFloat("_FlashAmount", flash);
            sprites[i].SetPropertyBlock(block);
        }
    }
}
