/*
 * Base for components that react to an AutoResolution. On Awake, and on any Update while none has
 * been found, it locates one, registers itself with AddAddon and runs UpdatedRes once. Subclasses
 * override UpdatedRes to apply the current resolution.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class AutoRes_Base : MonoBehaviour
{
    protected AutoResolution autoResolution;


    void Awake ()
    {
        AwakenAutoRes();
    }

    protected virtual void AwakenAutoRes ()
    {
        autoResolution = FindAutoResolution(transform);
        if (autoResolution == null)
        {
            return;
        }
        autoResolution.AddAddon(this);
        UpdatedRes();
    }

    /// <summary>
    /// Matches the EventHandler signature, so it can be subscribed to an event and forward it to
    /// UpdatedRes.
    /// </summary>
    protected void UpdatedResolution (object sender, EventArgs e)
    {
        UpdatedRes();
    }

    /// <summary>
    /// Search order is the cached instance, then this transform's children, then each parent's
    /// children recursively, and last any AutoResolution in the scene.
    /// </summary>
    protected AutoResolution FindAutoResolution (Transform trf)
    {
        if (autoResolution != null)
        {
            return autoResolution;
        }

        AutoResolution ar = trf.GetComponentInChildren<AutoResolution>();
        if (ar != null)
        {
            return ar;
        }

        if (trf.parent != null)
        {
            return FindAutoResolution(trf.parent);
        }
            
        return FindObjectOfType<AutoResolution>();
    }

    public virtual void UpdatedRes ()
    {
    }

    void Update ()
    {
        if (autoResolution == null)
        {
            AwakenAutoRes();
        }
    }
}
