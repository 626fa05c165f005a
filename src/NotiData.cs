/*
 * Carries an event name and parameter; evResult starts null.
 */
using UnityEngine;


public class NotiData
{
    public string evName;
    public object evParam;

    public string evResult;

    public NotiData(string name, object param)
    {
        evName = name;
        evParam = param;
    }

}
