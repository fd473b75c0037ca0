/*
 * On each pool update, a sprite is stretched between two points. It is centered at their midpoint,
 * turned along the segment, and scaled to the given width and the segment's length.
 */
using UnityEngine;

public class LineRender2D : ObjectPoolObj
{
    public SpriteRenderer line;
    public int width;
    public Transform pointA;
    public Transform pointB;

    public override void PoolObjUpdate(float timePassed)
    {
        base.PoolObjUpdate(timePassed);
        RenderLine(line, width, pointA.position, pointB.position);
    }
    public static void RenderLine(SpriteRenderer line, float width, Vector2 start, Vector2 end)
    {
        line.transform.position = (start + end) / 2;
        line.transform.rotation = Quaternion.Euler(0, 0, -GameUtility.GetAngle(end - start));

        Vector3 scale = line.transform.localScale;
        // Scale is divided by the sprite's rect size. A rect 4 wide drawn at width 8 gets an x
        // scale of 2.
        scale.x = width / line.sprite.rect.width;
        scale.y = (end - start).magnitude / line.sprite.rect.height;
        line.transform.localScale = scale;
    }
}
