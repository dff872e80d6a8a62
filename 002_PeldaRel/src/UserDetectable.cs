/// <summary>
/// Tells whether the pointer is over this rect (MouseOn); the same job as UserRect, under the name
/// its callers use.
/// </summary>
public class UserDetectable : UserRect
{
}
