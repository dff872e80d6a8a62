/*
 * Models one timed animation: StartTime plus Length divided by Speed gives its span, and Seek
 * passes time relative to StartTime to a subclass. Speed is kept as an unsigned integer in
 * thousandths.
 */
using System;
using PeldaRel.UI;

/// <summary>
/// 动画
/// </summary>
public class ICanvasAnimate
{
    //记录当前动画的开始时间,可以调节
    public float StartTime = 0;

    //记录当前动画要执行的时间
    public float Length = 0;
    //记录动画的速度

    private uint m_StoredSpeed = 1000;

    public float Speed { get { return m_StoredSpeed / SpeedMutiple; } }
    public float Duration { get { return Length / Speed; } }
    public float End { get { return StartTime + Duration; } }

    public string targetGuid;
    public string DisplayName = "图形动画";

    private const float SpeedMutiple = 1000.0f;

    /// <summary>
    /// 返回处理后的速度
    /// </summary>
    /// <param name="speed">要设置的速度</param>
    /// <returns></returns>
    public float SetSpeed(float speed)
    {
        // Non-positive speed becomes 1 after a message box. After scaling, values below 5
        // thousandths are raised to 5, so Speed never drops under 0.005 and Duration never divides
        // by zero.
        if (speed <= 0)
        {
            speed = 1;
            GlobalCanvas.MessageBox("播放速度不能为负数", "参数错误");
        }

        m_StoredSpeed = (uint)(speed * SpeedMutiple);

        if (m_StoredSpeed < 5)
        {
            m_StoredSpeed = 5;
        }

        return Speed;
    }

    public virtual bool TimeInterest(float time)
    {
        return time >= StartTime && time <= End;
    }

    public virtual void GetReady()
    {

    }

    public virtual void Seek(float globalTime)
    {
        try
        {
            float relativeTime = globalTime - StartTime;
            // Exceptions from a subclass are logged under DisplayName instead of escaping the
            // timeline seek.
            SeekRelative(relativeTime);
        }
        catch (Exception ex)
        {
            EvravelDebug.LogError(DisplayName + " seek time error " + ex?.Message);
        }
    }
    /// <summary>
    /// 相对动画的时间计算的Seek,子类实现内容
    /// </summary>
    /// <param name="relativeTime"></param>
    protected virtual void SeekRelative(float relativeTime)
    {
    }

    public virtual void OnExit()
    {

    }

    /// <summary>
    /// Inverts Duration = Length / Speed, so Duration then reads back the given value.
    /// </summary>
    internal void SetDuration(float duration)
    {
        //时间=长度/速度
        this.Length = duration * Speed;
    }
}

/// <summary>
/// 一个管理动画的集合
/// </summary>
public class ICanvasAnimateData : VisionAsset<ICanvasAnimate>
{  
    
}
