/*
 * Instance finds or creates the component T on first access. It looks for a scene object named
 * after the type and takes that object's T, or adds a new T to a new GameObject that keeps Unity's
 * default name. It then marks the object to survive scene loads.
 */
using System;
using UnityEngine;

/// <summary>
/// Mono单例类
/// </summary>
public abstract class SingletonMono<T> : Base where T : SingletonMono<T>
{

    protected static T _Instance;
    protected SingletonMono()
    {

    }
    public static T Instance
    {
        get
        {

            if (null == _Instance)
            {
                GameObject _mgrobj = GameObject.Find(typeof(T).Name);

                if (_mgrobj == null)
                {

                    _mgrobj = new GameObject();

                    _Instance = _mgrobj.AddComponent<T>();

                }
                else
                {
                    _Instance = _mgrobj.GetComponent<T>();
                }
                UnityEngine.Object.DontDestroyOnLoad(_mgrobj);
            }

            return _Instance;
        }
    }

}
