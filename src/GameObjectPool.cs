/*
 * Keeps inactive GameObjects made from one prefab in a stack, so they can be handed out and taken
 * back instead of instantiated each time. The constructor fills the stack. NextAvailableObject
 * pops an object and sets its active state, and ReturnObjectToPool or AddObjectToPool deactivates
 * an object and pushes it back. The pool does not grow by itself: on an empty stack a warning is
 * logged and null is returned. PoolInfo only holds the settings such a pool is described by.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
///GameObject缓存池
/// </summary>
[Serializable]
public class PoolInfo
{
    public string poolName;
    public GameObject prefab;
    public int poolSize;
    public bool fixedSize;
}

public class GameObjectPool
{

    private string poolName;
    private GameObject poolObjectPrefab;
    private Stack<GameObject> availableObjStack = new Stack<GameObject>();

    public GameObjectPool(string poolName, GameObject poolObjectPrefab, int initCount, Transform root)
    {
        this.poolName = poolName;
        this.poolObjectPrefab = poolObjectPrefab;
        // For a count of 0 or 1 no copy is made, so the first NextAvailableObject call hands out
        // the prefab reference itself; a negative count leaves the stack empty.
        if (initCount == 0 || initCount == 1)
        {
            //先把模板放进去
            AddObjectToPool(poolObjectPrefab);
        }
        else if (initCount > 1)
        {
            for (int i = 0; i < initCount; i++)
            {
                GameObject go = NewObjectInstance();
                // With initCount 3 the stack ends up holding three inactive copies parented under
                // root.
                go.transform.SetParent(root);
                AddObjectToPool(go);
            }
        }
    }
    /// <summary>
    /// 新增对象缓存
    /// </summary>
    /// <param name="go"></param>
    public void AddObjectToPool(GameObject go)
    {
        // Contains scans the whole stack, so returning an object twice is logged and ignored and
        // the object cannot come out twice.
        if (availableObjStack.Contains(go))
        {
            Debug.Log("对象已存在");
            return;
        }
        go.SetActive(false);
        availableObjStack.Push(go);
    }
    /// <summary>
    /// 获得缓存池大小
    /// </summary>
    /// <returns></returns>
    public int GetPoolCount()
    {
        return availableObjStack.Count;
    }

    /// <summary>
    /// 新增或复制一个缓存实例
    /// </summary>
    /// <returns></returns>
    public GameObject NewObjectInstance()
    {
        return GameObject.Instantiate(poolObjectPrefab);
    }

    /// <summary>
    /// 获得下一个缓存对象
    /// </summary>
    /// <returns></returns>
    public GameObject NextAvailableObject(bool isdisPlay = true)
    {
        GameObject go = null;
        if (availableObjStack.Count > 0)
        {
            go = availableObjStack.Pop();
        }
        else
        {
            UnityEngine.Debug.LogWarning("No object available & cannot grow pool: " + poolName);
        }
        if (go != null)
        {
            go.SetActive(isdisPlay);
        }
        return go;
    }

    /// <summary>
    /// 将对象放入缓存池
    /// </summary>
    /// <param name="pool">Pool.</param>
    /// <param name="po">Po.</param>
    public void ReturnObjectToPool(string pool, GameObject po)
    {
        // Only the name given to the constructor is accepted; on a mismatch an error is logged and
        // the object stays out of the pool.
        if (poolName.Equals(pool))
        {
            AddObjectToPool(po);
        }
        else
        {
            Debug.LogError(string.Format("Trying to add object to incorrect pool {0} ", poolName));
        }
    }

    /// <summary>
    /// 清除缓存池 销毁对象
    /// </summary>
    public void ClearObjectPool()
    {
        if (availableObjStack.Count > 0)
        {
            while (availableObjStack.Count > 0)
            {
                GameObject.Destroy(availableObjStack.Pop());
            }
        }
    }
}
