/*
 * Named GameObjectPools. GetObj grows an empty pool with a copy of its template, which
 * GameObjectPool.NextAvailableObject alone cannot do.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolManager : Manager
{
    private Dictionary<string, GameObjectPool> m_GameObjectPools = new Dictionary<string, GameObjectPool>();

    /// <summary>
    /// Null until the facade has added this manager with AddManager.
    /// </summary>
    public static ObjectPoolManager Ins
    {
        get { return AppFacade.Instance.GetManager<ObjectPoolManager>(); }
    }

    public GameObjectPool CreatePool(string poolName, int initSize, GameObject prefab)
    {
        GameObjectPool pool = new GameObjectPool(poolName, prefab, initSize, transform);
        // An existing name is overwritten, and the old pool is not cleared here.
        m_GameObjectPools[poolName] = pool;
        return pool;
    }

    public GameObjectPool GetPool(string poolName)
    {
        GameObjectPool pool;
        // An unknown name leaves pool null, which is what callers get back.
        m_GameObjectPools.TryGetValue(poolName, out pool);
        return pool;
    }

    public GameObject GetObj(string poolName, bool isDisplay = true)
    {
        GameObjectPool pool = GetPool(poolName);
        if (pool == null)
        {
            // An unknown pool gives a warning and null, so callers must check the result.
            Debug.LogWarning("没有对象池==" + poolName);
            return null;
        }
        // An empty pool first gets one new instance, so NextAvailableObject has something to hand
        // out; for example, a pool created with initSize 0 grows by one on the first GetObj.
        if (pool.GetPoolCount() == 0)
        {
            pool.AddObjectToPool(pool.NewObjectInstance());
        }
        return pool.NextAvailableObject(isDisplay);
    }

    public void Release(string poolName, GameObject go)
    {
        GameObjectPool pool = GetPool(poolName);
        // An unknown pool or a null object is silently ignored.
        if (pool != null && go != null)
        {
            pool.ReturnObjectToPool(poolName, go);
        }
    }

    public void RemovePoolByName(string poolName)
    {
        GameObjectPool pool = GetPool(poolName);
        if (pool != null)
        {
            pool.ClearObjectPool();
            m_GameObjectPools.Remove(poolName);
        }
    }

    /// <summary>
    /// Destroys the pooled (idle) objects of every pool; objects in use stay where they are.
    /// </summary>
    public void RemoveAllPool()
    {
        foreach (var pool in m_GameObjectPools.Values)
        {
            pool.ClearObjectPool();
        }
        // The map is cleared after the loop, because removing entries inside the foreach would
        // throw InvalidOperationException.
        m_GameObjectPools.Clear();
    }
}
