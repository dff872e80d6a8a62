/*
 * Runs a chain of states. Process enters the current state and updates it while its quit condition
 * is false; once the condition is true, it exits that state and enters the one named by NextIs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 有限状态机的实现
/// </summary>
/// <typeparam name="T"></typeparam>
public class HFSM<T>
{
    IDictionary<T, HObjectState<T>> states;

    T m_currentState;

    HObjectState<T> m_currentBehaviour;

    public HFSM()
    {
        states = new Dictionary<T, HObjectState<T>>();
    }

    public HObjectState<T> Add(T state)
    {
        if (!states.ContainsKey(state))
        {
            states.Add(state, new HObjectState<T>(state));
        }
        else
        {
            // Duplicates throw. The returned state lets Add be chained with OnEnter, ShouldLeave
            // and NextIs.
            throw new Exception(string.Format("State {0} already exist,cannot addite to fsm", state));
        }

        return states[state];
    }
    /// <summary>
    /// 处理过程
    /// </summary>
    public void Process()
    {
        //当前状态没有实现
        if (m_currentBehaviour == null)
        {
            //进入插入状态
            m_currentBehaviour = states[m_currentState];
            // The first call looks up default(T), zero for an enum, so that state must have been
            // added. A state with no quit condition passes through within the same call, and at
            // least one state reached must report not done, or the recursion never stops.
            m_currentBehaviour.Enter();
            Process();
        }
        else
        {
            //当前状态实现已经完成
            if (m_currentBehaviour.isDone())
            {
                //退出该状态
                //提前转移状态
                m_currentBehaviour.Exit();
                //切换到下一个正在运行的状态

                m_currentState = m_currentBehaviour.GetNextState();
                //重置当前状态
                m_currentBehaviour = null;
                //继续操作
                Process();

            }
            else
            {
                //状态没有进行完毕，继续搞
                m_currentBehaviour.Update();
            }
        }
    }
}
