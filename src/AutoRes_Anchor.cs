/*
 * Moves the object to a side or corner of the screen area tracked by the AutoResolution that the
 * base class finds. UpdatedRes picks horizontal and vertical offsets for the chosen alignment and
 * scales them by the size factor for the object's depth. It adds the result to the
 * AutoResolution's position and keeps the object's own z. When that factor is below one, it queues
 * a single extra pass for the next Update, and updateAgain then stays at 2 so the pass is not
 * repeated.
 */
using UnityEngine;
using UnityEngine.UI;


[ExecuteInEditMode]
public class AutoRes_Anchor : AutoRes_Base
{
    public AutoResolution.Alignment alignTo;
    /// <summary>
    /// Three states: 0 means no repeat is queued, 1 means one is pending for the next Update, 2
    /// means it has already run.
    /// </summary>
    protected int updateAgain;

    protected override void AwakenAutoRes()
    {
        // Reset before the base setup runs, because the base calls UpdatedRes, which may set this
        // to 1.
        updateAgain = 0;

        base.AwakenAutoRes();
    }

    public override void UpdatedRes()
    {
        Vector3 offset = Vector3.zero;

        // Any axis the alignment leaves out stays zero, so left only moves x and top only moves y.
        switch(alignTo)
        {
            case AutoResolution.Alignment.left:
                offset.x = autoResolution.leftOffset;
            break;
            case AutoResolution.Alignment.top:
                offset.y = autoResolution.topOffset;
            break;
            case AutoResolution.Alignment.right:
                offset.x = autoResolution.rightOffset;
            break;
            case AutoResolution.Alignment.bottom:
                offset.y = autoResolution.bottomOffset;
            break;
            case AutoResolution.Alignment.topLeft:
                offset.x = autoResolution.leftOffset;
                offset.y = autoResolution.topOffset;
            break;
            case AutoResolution.Alignment.topRight:
                offset.x = autoResolution.rightOffset;
                offset.y = autoResolution.topOffset;
            break;
            case AutoResolution.Alignment.bottomLeft:
                offset.x = autoResolution.leftOffset;
                offset.y = autoResolution.bottomOffset;
            break;
            case AutoResolution.Alignment.bottomRight:
                offset.x = autoResolution.rightOffset;
                offset.y = autoResolution.bottomOffset;
            break;
        }

        // Example: a leftOffset of -8 with scale 0.5 places the object 4 units left of the
        // AutoResolution's position.
        float scale = autoResolution.SizeMultZ(transform.position.z);

        Vector3 pos = autoResolution.transform.position + (offset * scale);
        pos.z = transform.position.z;

        transform.position = pos;

        // This is only queued once, because later passes find updateAgain at 1 or 2.
        if (scale < 1.0f &&
            updateAgain == 0)
        {
            updateAgain = 1;
        }
    }

    void Update ()
    {
        if (updateAgain == 1)
        {
            UpdatedRes();
            updateAgain = 2;
        }
    }
}
