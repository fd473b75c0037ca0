/*
 * Scales the object uniformly by the AutoResolution size factor for its depth, and recomputes
 * whenever its z position differs from the one last used.
 */
using UnityEngine;
using UnityEngine.UI;


[ExecuteInEditMode]
public class AutoRes_Scale : AutoRes_Base
{
    /// <summary>
    /// Stores the z used by the last update, so Update can spot a depth change.
    /// </summary>
    protected float z;

    public override void UpdatedRes ()
    {
        z = transform.position.z;
        float scale = autoResolution.SizeMultZ(transform.position.z);
        if (transform.localScale.x != scale)
        {
            transform.localScale = Vector3.one * scale;
        }
    }

    void Update ()
    {
        if (z != transform.position.z)
        {
            UpdatedRes();
        }
    }
}
