/*
 * Keeps a step history of callbacks in two stacks. AddStackStup records a step, StupUndo pops and
 * runs the newest step, and StupReverseUndo moves the latest run step back so another StupUndo can
 * run it. A non-reversing step goes to the reverse stack once it has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
public class StupPackage
{
    public bool isRevers;
    public Action stupfunc;
    public StupPackage(Action callback, bool revers = false)
    {
        this.isRevers = revers;
        this.stupfunc = callback;
    }
}
public class StupUndoManager:Singleton<StupUndoManager>
{

    private Stack<StupPackage> m_StupUndoStack = new Stack<StupPackage>();
    private Stack<StupPackage> m_StupReverseUndoStack = new Stack<StupPackage>();


    public void AddStackStup(Action stupfunc, bool isrevers = false)
    {
        StupPackage stupPackage = new StupPackage(stupfunc, isrevers);
        m_StupUndoStack.Push(stupPackage);
    }

    public void StupUndo()
    {
        if (m_StupUndoStack.Count > 0)
        {
            StupPackage stupPackage = m_StupUndoStack.Pop();
            // For a reversing step, the reverse stack's top is first restored onto the undo stack;
            // the callback then runs, and the reversing step itself is not stored anywhere.
            if (stupPackage.isRevers&&this.m_StupReverseUndoStack.Count>0)
            {
                Debug.Log("Revers=====isPop===");
                StupPackage stupReversePackage= m_StupReverseUndoStack.Pop();
                m_StupUndoStack.Push(stupReversePackage);
            }
            if (stupPackage != null)
            {            
                stupPackage.stupfunc();
                if(!stupPackage.isRevers)
                {
                    m_StupReverseUndoStack.Push(stupPackage);
                }
                
            }
        }
    }

    /// <summary>
    /// Only moves a step back onto the undo stack; nothing runs until the next StupUndo.
    /// </summary>
    public void StupReverseUndo()
    {
        if (m_StupReverseUndoStack.Count > 0)
        {
          StupPackage nextStupReverse = m_StupReverseUndoStack.Pop();
            m_StupUndoStack.Push(nextStupReverse);
        }
    }

    public int GetStupReverseCount()
    {
        return m_StupReverseUndoStack.Count;
    }
    public int GetStupCount()
    {
        return m_StupUndoStack.Count;
    }

    public void ClearStupStack()
    {
        this.m_StupUndoStack.Clear();
        m_StupReverseUndoStack.Clear();
    }
}
