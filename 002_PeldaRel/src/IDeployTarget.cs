/// <summary>
/// Transform target that additionally exposes a Cancel operation.
/// </summary>
public interface IDeployTarget : ITransformTarget
{
      void Cancel();
}
