using PeldaRel;

/// <summary>
/// An object that an object pool reuses: Prepare when taken out, Recycle when given back,
/// OnInstantiate once when the pool creates it. The same members as IObjectPoolObject, so that
/// pools of IObjectPoolObject take it.
/// </summary>
public interface IRecyclable : IObjectPoolObject
{
}
