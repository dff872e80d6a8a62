/*
 * One state in HFSM. It holds its own key, the next state's key, an optional quit condition and up
 * to three HObjectBehaviour handlers for enter, update and exit, all set through chained setters.
 * State reports which phase last ran.
 */
using System;
/// <summary>
/// 过程的集合，占位符
/// </summary>
/// <typeparam name="T"></typeparam>
public class HObjectState<T>
{
    /// <summary>
    /// 当前过程
    /// </summary>
    T m_State;

    /// <summary>
    /// 下一个过程
    /// </summary>
    T m_NextState;

    public FSMStateState State
    {
        get
        {
            return m_statestate;
        }
    }

    FSMStateState m_statestate = FSMStateState.None;

    //三个过程

    HObjectBehaviour m_Enter;
    HObjectBehaviour m_Update;
    HObjectBehaviour m_Exit;

    Func<bool> quitCondition;

    public HObjectState(T state)
    {
        m_State = state;
    }

    public enum FSMStateState
    {
        None,
        Enter,
        Update,
        Exit
    }

    public HObjectState<T> ShouldLeave(Func<bool> shouldLeave)
    {
        quitCondition = shouldLeave;
        return this;
    }

    /// <summary>
    /// 挂载3个方法
    /// </summary>
    /// <param name="handler"></param>
    public HObjectState<T> OnEnter(HObjectBehaviour handler)
    {
        m_Enter = handler;
        return this;
    }

    public HObjectState<T> OnUpdate(HObjectBehaviour handler)
    {
        m_Update = handler;
        return this;
    }
    public HObjectState<T> OnExit(HObjectBehaviour handler)
    {
        m_Exit = handler;
        return this;
    }

    /// <summary>
    /// 下一个过程是哪一个
    /// </summary>
    /// <param name="state"></param>
    public HObjectState<T> NextIs(T state)
    {
        m_NextState = state;
        return this;
    }

    public T GetNextState()
    {
        return m_NextState;
    }

    //按顺序执行这3个过程

    #region 

    /// <summary>
    /// 执行这个过程
    /// </summary>
    internal void Enter()
    {
        // Null handlers are skipped. The phase flag changes between running and after here, before
        // running in Update, and after all three in Exit.
        m_Enter?.before();
        m_Enter?.running();
        m_statestate = FSMStateState.Enter;
        m_Enter?.after();
    }

    internal void Update()
    {
        m_Update?.before();
        m_statestate = FSMStateState.Update;
        m_Update?.running();
        m_Update?.after();
    }

    internal void Exit()
    {
        m_Exit?.before();
        m_Exit?.running();
        m_Exit?.after();

        m_statestate = FSMStateState.Exit;
    }

    internal bool isDone()
    {
        // With no quit condition the state counts as done at once, so HFSM exits it on the same
        // Process call that entered it.
        return quitCondition == null || quitCondition();
    }

    #endregion

    public override string ToString()
    {
        // Shows the state and its next state, as in State - A -> B.
        return string.Format("State - {0} -> {1}", m_State, m_NextState);
    }
}
