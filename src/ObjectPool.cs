/*
 * Keeps a list of reusable copies of one prefab, parented under one shared persistent ObjectPools
 * object. Pull reuses an inactive entry or instantiates a new one, and ReturnToPool deactivates it
 * again. activeAmount tracks how many entries are in use. Each frame or fixed step,
 * UpdateObjectPool passes time to the active entries and drops destroyed ones. After the pool
 * grows past maxPoolSize, it waits overFlowTime and then destroys surplus inactive entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : AutoInstanceObj<ObjectPool>
{
    /// <summary>
    /// Chooses whether entries advance from Update with deltaTime or from FixedUpdate with
    /// fixedDeltaTime.
    /// </summary>
    public enum RunTimeMode { normalTime, fixedTime }

    /// <summary>
    /// Created once and shared by every pool. Pools parent themselves to it, so they survive scene
    /// loads under one root.
    /// </summary>
    protected static GameObject poolContainer;
    public GameObject poolPrefab;
    protected List<ObjectPoolObj> pool;
    public Transform parentTo;
    public bool allowOverFlow = true;
    public int maxPoolSize;
    public float overFlowTime = 5;
    public RunTimeMode runTimeMode;

    protected float overFlowTimer;
    /// <summary>
    /// The trim target: the highest active count since the last reset, or the pool size whenever
    /// creation passes maxPoolSize.
    /// </summary>
    protected int overFlowCount;

    public int poolSize
    {
        get { if (pool != null) { return pool.Count; } else { return 0; } }
    }
    /// <summary>
    /// Raised in Awake, PullObject and CreateNewPoolObject, and lowered only in ReturnToPool.
    /// </summary>
    public int activeAmount { get; protected set; }

    public ObjectPoolObj this[int index]
    {
        get { return pool[index]; }
    }

    /// <summary>
    /// Adopts entries already in the list, reparents them, and counts the ones that are already
    /// active.
    /// </summary>
    void Awake()
    {
        if (poolContainer == null)
        {
            poolContainer = new GameObject("ObjectPools");
            DontDestroyOnLoad(poolContainer);
        }
        transform.parent = poolContainer.transform;

        if (pool == null) { pool = new List<ObjectPoolObj>(); }
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].CreatedByPool(this);
            if (parentTo != null) { pool[i].transform.parent = parentTo; }
            else { pool[i].transform.parent = transform; }

            if (pool[i].gameObject.activeSelf)
            {
                pool[i].gameObject.SetActive(true);
                activeAmount++;
            }
        }
    }

    void Update()
    {
        if (runTimeMode == RunTimeMode.normalTime) { UpdateObjectPool(GameTime.deltaTime); }
    }

    void FixedUpdate()
    {
        if (runTimeMode == RunTimeMode.fixedTime) { UpdateObjectPool(GameTime.fixedDeltaTime); }
    }

    protected void UpdateObjectPool(float timePassed)
    {
        if (pool == null) { pool = new List<ObjectPoolObj>(); }
        for (int i = 0; i < pool.Count; i++)
        {
            // Destroyed objects compare equal to null in Unity. Stepping i back after RemoveAt
            // keeps the next entry from being skipped.
            if (pool[i] == null)    // clean up lost objects and ignore lost references
            {
                pool.RemoveAt(i);
                i--;
            }
            else if (pool[i].isActiveAndEnabled)
            {
                pool[i].PoolObjUpdate(timePassed);
            }
        }

        // When the timer runs out, inactive entries are destroyed and dropped until the count is
        // back to overFlowCount, the peak active count seen. Example: 130 pooled with a peak of 110
        // drops up to 20 inactive entries.
        if (allowOverFlow && overFlowTimer > 0)
        {
            overFlowTimer -= timePassed;
            if (overFlowTimer <= 0)
            {
                int removeCount = pool.Count - overFlowCount;
                if (removeCount > 0)
                {
                    for (int i = 0; i < pool.Count; i++)
                    {
                        if (!pool[i].gameObject.activeSelf)
                        {
                            Destroy(pool[i].gameObject);
                            pool.RemoveAt(i);
                            removeCount--;
                            i--;
                            if (removeCount == 0) { break; }
                        }
                    }
                }

                // The target resets to the larger of maxPoolSize and the current active count.
                // With a cap of 100 and 110 active, it becomes 110. If the pool is still above the
                // cap, the countdown restarts for another pass.
                overFlowCount = Mathf.Max(maxPoolSize, activeAmount);
                if (pool.Count > maxPoolSize) { overFlowTimer = overFlowTime; }
            }
        }
    }

    /// <summary>
    /// Returns the first inactive entry and removes dead references along the way. Returns null
    /// when every entry is in use.
    /// </summary>
    public ObjectPoolObj GetNonUsedFromPool()
    {
        if (pool == null) { pool = new List<ObjectPoolObj>(); }
        for (int i = 0; i < pool.Count; i++)
        {
            // MissingReferenceException happens in the editor when we try to access an object we delete when changing scenes
            if (pool[i] != null)
            {
                if (!pool[i].gameObject.activeSelf)
                {
                    return pool[i];
                }
            }
            else
            {
                pool.RemoveAt(i);
                i--;
                if (pool.Count == 0) { break; }
            }
        }
        return null;
    }

    protected ObjectPoolObj CreateNewPoolObject()
    {
        if (pool == null) { pool = new List<ObjectPoolObj>(); }
        // A maxPoolSize of zero or less means no cap. Otherwise the pool grows past the cap only
        // when allowOverFlow is set.
        if (maxPoolSize <= 0 || pool.Count < maxPoolSize || allowOverFlow)
        {
            GameObject newObj = Instantiate(poolPrefab, Vector3.zero, Quaternion.identity);

            ObjectPoolObj poolObjInfo = newObj.GetComponent<ObjectPoolObj>();
            if (poolObjInfo == null) { poolObjInfo = newObj.AddComponent<ObjectPoolObj>(); }
            poolObjInfo.CreatedByPool(this);
            if (parentTo != null) { poolObjInfo.transform.parent = parentTo; }
            else { poolObjInfo.transform.parent = transform; }
            pool.Add(poolObjInfo);
            poolObjInfo.gameObject.SetActive(true);

            activeAmount++;
            if (activeAmount > overFlowCount) { overFlowCount = activeAmount; }
            // Passing the cap starts the countdown and sets the target to the current size. The
            // first expiry therefore trims nothing, and its reset sets the real target for the
            // next pass.
            if (pool.Count > maxPoolSize)
            {
                overFlowTimer = overFlowTime;
                overFlowCount = pool.Count;
            }

            return poolObjInfo;
        }
        // returns null if not under max pool size
        return null;
    }

    public T GetObject<T>(int i) where T : ObjectPoolObj
    {
        // An out-of-range index gives null, but an entry of the wrong type makes the cast throw.
        if (i < 0 || i >= pool.Count) { return null; }

        return (T)pool[i];
    }

    /// <summary>
    /// Each entry returns itself here through its own RemovePoolObject. Entries stay in the list.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].RemovePoolObject();
        }
    }

    /// <summary>
    /// Pull and Pull&lt;T&gt; take from the pool that the static instance getter returns, not
    /// directly from this component.
    /// </summary>
    protected ObjectPoolObj PullObjectInst()
    {
        return instance.PullObject();
    }

    protected ObjectPoolObj PullObject()
    {
        // edge case, escape null reference if called before assembled
        if (pool == null) { pool = new List<ObjectPoolObj>(); }

        ObjectPoolObj objPool = GetNonUsedFromPool();
        if (objPool != null)
        {
            activeAmount++;
            if (activeAmount > overFlowCount) { overFlowCount = activeAmount; }
            objPool.gameObject.SetActive(true);
            return objPool;
        }
        else
        {
            // Null when the pool is full and may not overflow.
            objPool = CreateNewPoolObject();
            if (objPool != null) { objPool.gameObject.SetActive(true); }
            return objPool;
        }
    }

    public ObjectPoolObj Pull()
    {
        return PullObjectInst();
    }

    public T Pull<T>() where T : ObjectPoolObj
    {
        return (T)Pull();
    }

    /// <summary>
    /// Drops the object from the list without changing activeAmount or destroying it.
    /// </summary>
    public void RemovePoolObject(ObjectPoolObj obj)
    {
        if (pool != null)
        {
            if (pool.Contains(obj)) { pool.Remove(obj); }
        }
    }

    /// <summary>
    /// Only entries of this pool are affected. The count drops only if the object was still active,
    /// so returning it twice counts once.
    /// </summary>
    public virtual void ReturnToPool(ObjectPoolObj obj)
    {
        if (pool != null)
        {
            if (pool.Contains(obj))
            {
                if (obj.gameObject.activeSelf)
                {
                    activeAmount--;
                    obj.gameObject.SetActive(false);
                }
                obj.transform.parent = (parentTo != null) ? parentTo : transform;
            }
        }
    }
}
