/// <summary>
/// Pairs a 3D model file with import arguments of a chosen FileImportArgs subtype.
/// </summary>
public class ModelFile3D<T> : ModelFile3DBase where T : FileImportArgs
{
    public T ImportArgs;
}
