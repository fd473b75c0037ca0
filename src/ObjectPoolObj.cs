/*
 * The base component for pooled objects. It resolves or creates its pool, spawns copies through
 * it, and counts down an optional lifetime. Create methods call the pool's Pull, set position and
 * rotation, copy settings from the prefab they were called on with CopyPrefab, and then run
 * Initialize. A timeout or destruction calls RemovePoolObject, which hands the object back to its
 * home pool and deactivates it.
 */
using UnityEngine;

public class ObjectPoolObj : MonoBehaviour
{
    public ObjectPool prefabPool;
    protected ObjectPool homePool;
    /// <summary>
    /// Resolves the owning pool. It prefers the pool that created this object, then the prefabPool
    /// route. RawCreate returns null when this yields null or the pool is full.
    /// </summary>
    public ObjectPool pool
    {
        get 
        { 
            if (homePool != null) { return homePool; }
            if (prefabPool != null) { return AutoInstancer.Get<ObjectPool>(prefabPool); }
            // The fallback pool uses this GameObject as its prefab, parents spawns under itself
            // and caps at 100; it is kept as the home pool, so later calls reuse it.
            GameObject newObj = new GameObject(gameObject.name + "_Pool");
            ObjectPool pool = newObj.AddComponent<ObjectPool>();
            pool.poolPrefab = gameObject;
            pool.parentTo = pool.transform;
            pool.maxPoolSize = 100;
            homePool = pool;
            return homePool;
        }
    }

    protected ObjectPoolObj RawCreate(Vector3 position, Quaternion rotation)
    {
        ObjectPool pool = this.pool;
        if (pool == null) { return null; }

        ObjectPoolObj obj = pool.Pull();
        if (obj == null) { return null; }
        obj.transform.position = position;
        obj.transform.rotation = rotation;
        // CopyPrefab runs before Initialize, so setup in a subclass sees the values copied from
        // the prefab.
        obj.CopyPrefab(this);
        obj.Initialize();

        return obj;
    }
    public ObjectPoolObj Create()
    {
        return RawCreate(Vector3.zero, Quaternion.identity);
    }
    public ObjectPoolObj CreateAndPlace(Vector3 position)
    {
        return RawCreate(position, Quaternion.identity);
    }
    public ObjectPoolObj CreateAndPlace(Quaternion rotation)
    {
        return RawCreate(Vector3.zero, rotation);
    }
    public ObjectPoolObj CreateAndPlace(Vector3 position, Quaternion rotation)
    {
        return RawCreate(position, rotation);
    }

    /// <summary>
    /// These generic forms cast the result, so a spawned object of the wrong type throws.
    /// </summary>
    public T Create<T>() where T : ObjectPoolObj
    {
        return (T)Create();
    }
    public T CreateAndPlace<T>(Vector3 position) where T : ObjectPoolObj
    {
        return (T)CreateAndPlace(position);
    }
    public T CreateAndPlace<T>(Quaternion rotation) where T : ObjectPoolObj
    {
        return (T)CreateAndPlace(rotation);
    }
    public T CreateAndPlace<T>(Vector3 position, Quaternion rotation) where T : ObjectPoolObj
    {
        return (T)CreateAndPlace(position, rotation);
    }

    public float lifeTime;
    protected float lifeTimer;

    void OnDestroy()
    {
        PoolObjDestroyed();
    }

    protected virtual void PoolObjDestroyed()
    {
        RemovePoolObject();
    }

    public virtual void PoolObjUpdate(float timePassed)
    {
        // A timer of zero or less means the object never expires. With lifeTime 3, the object is
        // removed after three seconds of pool updates.
        if (lifeTimer > 0)
        {
            lifeTimer -= timePassed;
            if (lifeTimer <= 0)
            {
                OnLifeTimeOut();
                RemovePoolObject();
            }
        }
    }

    protected virtual void OnLifeTimeOut() { }

    /// <summary>
    /// Set by the pool when it adopts or instantiates this object, so the pool getter returns that
    /// pool first.
    /// </summary>
    public void CreatedByPool(ObjectPool home)
    {
        homePool = home;
    }

    protected virtual void Initialize()
    {
        lifeTimer = lifeTime;
    }

    protected virtual void CopyPrefab(ObjectPoolObj prefab)
    {
        lifeTime = prefab.lifeTime;
        lifeTimer = lifeTime;
    }

    /// <summary>
    /// With no home pool, the object is only deactivated.
    /// </summary>
    public virtual void RemovePoolObject()
    {
        if (homePool != null) { homePool.ReturnToPool(this); }
        gameObject.SetActive(false);
    }
}
