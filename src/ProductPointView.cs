/*
 * When this space point is disabled, its current screen marker goes back to the object pool named
 * in the marker's point data, but only if that pool exists.
 */
using UnityEngine;

public class ProductPointView : SpacePointBase
{

    private void OnDisable()
    {
        if (m_CurrScreenPointBase != null)
        {
            string poolName = m_CurrScreenPointBase.GetComponent<ScreenPointBase>().point_data.m_poolName;
            Debug.Log("屏幕点放入池子====池子类型==" + poolName);
            if (ObjectPoolMgr.GetPool(poolName)  != null)
            {
                ObjectPoolMgr.Release(poolName, m_CurrScreenPointBase.gameObject);
            }
        }
    }
}
