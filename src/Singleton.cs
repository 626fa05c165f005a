/*
 * Generic lazy singleton: Instance creates T with its parameterless constructor on first use. The
 * base constructor throws SingletonException once an instance is stored, so direct construction
 * succeeds only before Instance is first read. Init runs before the derived constructor's body.
 */
using System;
using UnityEngine;

/// <summary>
/// 任何类都可以继承这个类实现单例，但是可以实例化，使用上与单例不同。
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class Singleton<T> where T : class, new()
{
    protected static T _Instance = default(T); //不能是null值类型,null
    protected Singleton()
    {
        if (Singleton<T>._Instance != null)
        {
            throw new SingletonException("This " + typeof(T).ToString() + " Singleton is not null !");
        }
        Init();
    }

    public static T Instance
    {
        get
        {
            if (Singleton<T>._Instance == null)
            {
                Singleton<T>._Instance = new T();
            }
            return Singleton<T>._Instance;
        }
    }

    public virtual void Init()
    {
    }

}

public class SingletonException : Exception
{
    public SingletonException(string msg) : base(msg)
    {

    }
}
