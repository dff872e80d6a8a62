/// <summary>
/// 选中的对象以组件的身份被访问 (ExposeToEditor 实现), 选择比较时用作共同的类型.
/// </summary>
public interface ICompositionComponentAccessor
{
}
