/*
 * Pairs a delegate with its owning Unity object, so callers can test whether the owner still lives
 * and match listeners by exact reference.
 */
using System;
using UnityEngine;

public class UnityEventListener<T> where T : Delegate
{
    private UnityEngine.Object m_listener;
    public readonly T Callback;
    
    public UnityEngine.Object listener => m_listener;

    public bool workable
    {
        get
        {
            try
            {
                // Unity's implicit bool conversion is false once the object is destroyed, not only
                // when null.
                return listener;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public T Invoke => Callback;

    public UnityEventListener(UnityEngine.Object holder, T action)
    {
        m_listener = holder;
        Callback = action;
    }
    
    public bool isListener(UnityEngine.Object obj)
    {
        // ReferenceEquals bypasses Unity's overloaded equality, so a destroyed owner still
        // matches.
        return ReferenceEquals(m_listener, obj);
    }
}
