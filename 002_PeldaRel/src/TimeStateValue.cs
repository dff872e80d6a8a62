/// <summary>
/// A time value of a TimeStateClip: seconds for a static clip, frames for a dynamic one. It
/// converts to and from float.
/// </summary>
public struct TimeStateValue
{
    private float value;

    public TimeStateValue(float value)
    {
        this.value = value;
    }

    public static implicit operator float(TimeStateValue v) => v.value;

    public static implicit operator TimeStateValue(float v) => new TimeStateValue(v);

    public override string ToString() => value.ToString();
}
