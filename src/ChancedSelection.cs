using System;
using System.Collections.Generic;

using UnityEngine;

public class ChancedSelection : ChancedSelect
{
    public float chance;    // make chance an about so a value of 100 means a 100x as likely as a single item of 1.

    public virtual bool CanSelect(object caller)
    {
        return chance > 0;
    }

    public virtual float GetChance()
    {
        return chance;
    }

    public static T GetSelection<T>(List<T> options) where T : ChancedSelect
    {
        return GetSelection(options, null);
    }
    /// <summary>
    /// Weighted pick over selectable options. Example: chances 1 and 3 give a total of 4. A marker
    /// up to 1 picks the first (25%), otherwise the second (75%). Returns default when nothing is
    /// selectable.
    /// </summary>
    public static T GetSelection<T>(List<T> options, object caller) where T : ChancedSelect
    {
        // choose an option based on odds.
        float maxOdds = 0;
        for (int i = 0; i < options.Count; i++)
        {
            if (options[i].CanSelect(caller))
            {
                maxOdds += options[i].GetChance();
            }
        }

        float randMarker = UnityEngine.Random.Range(0, maxOdds);
        float curOdds = 0;

        for (int i = 0; i < options.Count; i++)
        {
            // CanSelect is asked again here, so it must answer the same as in the first pass.
            if (options[i].CanSelect(caller))
            {
                curOdds += options[i].GetChance();
                if (randMarker <= curOdds)
                {
                    return options[i];
                }
            }
        }
        return default(T);
    }
}
