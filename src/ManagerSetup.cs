using UnityEngine;
using System.Collections.Generic;

public class ManagerSetup : BaseManager<ManagerSetup>
{
    public bool manualSetup;        // manualSetup is true, we will not setup things initially. it allows us to setup things manually.
    public bool parentToSelf;        // parentToSelf creates prefabs as a child of this object.
    public List<GameObject> initializeObjects;

    void Awake()
    {
        StayAlive();

        // Only the surviving manager spawns initializeObjects. A duplicate is still running Awake
        // before its deferred Destroy, so this check stops it from spawning a second set.
        if (this == instance && !manualSetup)   // only for first manager
        {
            for (int i = 0; i < initializeObjects.Count; i++)
            {
                if (initializeObjects[i] != null)
                {
                    GameObject newObj = Instantiate(initializeObjects[i]);
                    // Drops the "(Clone)" suffix Unity appends to instantiated names.
                    newObj.name = initializeObjects[i].name;
                    if (parentToSelf) { newObj.transform.parent = transform; }
                }
            }
        }
    }
}
