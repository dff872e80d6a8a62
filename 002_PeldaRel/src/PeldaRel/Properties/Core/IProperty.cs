namespace PeldaRel.Properties.Core
{
    /// <summary>
    /// A value that the properties panel shows and edits, untyped.
    /// </summary>
    public interface IProperty
    {
        string PropertyType { get; }
        int Height { get; }
        int Location { get; set; }
        object Get();
        void Set(object val);
        void OnValueChanged();
    }

    public interface IProperty<T> : IProperty
    {
        T Value { get; set; }
    }
}
