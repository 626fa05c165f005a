/*
 * Message with a read-only name, a settable body and a settable type string.
 */
using UnityEngine;

public interface IMessage
{
    string Name
    {
        get;
    }
    object Body
    {
        get;
        set;
    }
    string Type
    {
        get;
        set;
    }


    string ToString();
}
