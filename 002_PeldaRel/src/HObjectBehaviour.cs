/*
 * Three overridable hooks that HObjectState calls in before, running, after order.
 */
using UnityEngine;

/// <summary>
/// 一个目标过程接口
/// </summary>
public class HObjectBehaviour
{
    public virtual void before() { }
    public virtual void running() { }
    public virtual void after() { }
}
