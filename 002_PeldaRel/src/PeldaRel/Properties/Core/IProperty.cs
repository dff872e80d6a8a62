namespace PeldaRel.Properties.Core
{
    /// <summary>
    /// A value that the properties panel shows and edits, untyped.
    /// </summary>
    public interface IProperty
    {
        string PropertyType { get; }
        void Set(object val);
    }

    public interface IProperty<T> : IProperty
    {
        T Value { get; set; }
    }
}
