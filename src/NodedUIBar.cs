/*
 * Draws a bar value as a row of sprite nodes. Each frame the smoothed value is treated as a
 * fraction of the whole bar and spread across the nodes. Each node then shows an empty, partial or
 * full sprite from nodeFillSprites according to its share. A node leaving the empty sprite gets a
 * wobble kick and plays the fill sound, and a node returning to empty plays the empty sound. Each
 * node's wobble then sets its scale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class NodedUIBar : MonoBehaviour
{
    public TimeGroup timeGroup;
    public List<SpriteRenderer> nodeRenderers;
    protected List<BarNode> nodes;
    public List<Sprite> nodeFillSprites;
    public LivelyEffects.SinusValue wobble;
    public float wobbleStrength;
    public LivelyEffects.SmoothMatchValue value;
    public GameSound emptyNodeSound;
    public GameSound fillNodeSound;

    protected class BarNode
    {
        public SpriteRenderer nodeRenderer;
        public LivelyEffects.SinusValue wobble;
    }


    void Awake ()
    {
        InitNodes();
    }

    /// <summary>
    /// Each node gets its own SinusValue copied from the shared wobble template, so the nodes'
    /// waves run independently; nodeRenderers must be assigned before Awake.
    /// </summary>
    protected void InitNodes ()
    {
        nodes = new List<BarNode>();

        for (int i = 0; i < nodeRenderers.Count; i++)
        {
            BarNode node = new BarNode();
            node.nodeRenderer = nodeRenderers[i];
            node.wobble = new LivelyEffects.SinusValue();
            node.wobble.Copy(wobble);
            nodes.Add(node);
        }
    }

    void Update ()
    {
        TimeGroup timegroup = timeGroup != null ? timeGroup : GameTime.gameplay;
        value.Update(timegroup.deltaTime);

        // Example: value 0.5 with 4 nodes gives 2, so nodes 0 and 1 are full, while node 2 gets 0
        // and node 3 gets -1 and both show the first sprite.
        float valueProgress = value.value * nodes.Count;

        for (int i = 0; i < nodes.Count; i++)
        {
            float nodeProgress = valueProgress - i;

            // Update sprite

            Sprite nodeSprite = nodes[i].nodeRenderer.sprite;

            if (nodeProgress < 0.0f)
            {
                nodeSprite = nodeFillSprites[0];
            }
            else
            if (nodeProgress >= 1.0f)
            {
                nodeSprite = nodeFillSprites[nodeFillSprites.Count - 1];
            }
            else
            {
                // A partly filled node shows the last sprite whose step j/Count is not above its
                // progress. Example: with 4 sprites, progress 0.6 selects index 2, whose step is
                // 0.5.
                for (int j = 0; j < nodeFillSprites.Count; j++)
                {
                    float progress = (float)j / nodeFillSprites.Count;
                    if (nodeProgress >= progress)
                    {
                        nodeSprite = nodeFillSprites[j];
                    }
                    else
                    {
                        break;
                    }
                }
            }

            if (nodes[i].nodeRenderer.sprite != nodeSprite)
            {
                // Checking the old sprite against the first one detects a node that was empty and
                // is now filling.
                if (nodes[i].nodeRenderer.sprite == nodeFillSprites[0])
                {
                    // Sets the wobble strength directly; its SmoothMatchValue then eases it back
                    // toward its own target.
                    nodes[i].wobble.strength.value = wobbleStrength;
                    if (fillNodeSound != null)
                    {
                        fillNodeSound.Play();
                    }
                }
                else
                if (nodeSprite == nodeFillSprites[0] &&
                    emptyNodeSound != null)
                {
                    emptyNodeSound.Play();
                }
                nodes[i].nodeRenderer.sprite = nodeSprite;
            }

            // Update scale

            nodes[i].wobble.Update(timegroup.deltaTime);

            // The wobble value is an offset around 1, so the node's scale swings above and below
            // its normal size.
            float scale = 1.0f + nodes[i].wobble.value;

            if (nodes[i].nodeRenderer.transform.localScale.x != scale)
            {
                nodes[i].nodeRenderer.transform.localScale = Vector3.one * scale;
            }
        }
    }
}
