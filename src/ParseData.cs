/*
 * Wraps JsonUtility.FromJson so malformed input logs the exception and returns default(T), null
 * for reference types, instead of throwing.
 */
using UnityEngine;

public class ParseData 
{

    public ParseData()
    {

    }

    public static T ParseJsonDate<T>(string json)
    {
        try
        {
            return JsonUtility.FromJson<T>(json);
        }
        catch (System.Exception e)
        {

            Debug.Log("exception is: " + e);
            return default(T);
        }
    }

}
