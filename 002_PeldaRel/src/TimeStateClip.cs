/// <summary>
/// 时间状态片段
/// </summary>
public class TimeStateClip
{
    /// <summary>
    /// 访问开始时间
    /// 如果是静态片段，则时间是秒
    /// 如果是动态片段，则值得是第几帧
    /// </summary>
    public TimeStateValue Start = 0.0f;

    /// <summary>
    /// 这是访问长度
    /// 如果是静态片段，则时间是秒
    /// 如果是动态片段，则值得是帧数
    /// </summary>
    public TimeStateValue Length = 1.0f;

    public float End
    {
        get
        {
            return Start + Length;
        }
    }

    /// <summary>
    /// 检查时间是否属于该片段
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public bool TimeInterest(float time)
    {
        return time >= Start && time <= End;
    }


    public virtual void OnEnter()
    {

    }

    public virtual void Seek(float time)
    {

    }

    public virtual void OnExit()
    {

    }
}
