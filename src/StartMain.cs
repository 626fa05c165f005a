/*
 * Turns Unity logging off in Awake, then starts the app facade in Start.
 */
using UnityEngine;

public class StartMain : Base
{
    public StartMain()
    {

    }
    void Awake()
    {
        Debug.unityLogger.logEnabled = false;
    }
    void Start()
    {
        AppFacade.Instance.StartUp();
    }
}
