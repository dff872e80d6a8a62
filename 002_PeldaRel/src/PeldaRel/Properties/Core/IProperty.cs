namespace PeldaRel.Properties.Core
{
    /// <summary>
    /// A value shown in the properties panel, read and written untyped by the panel.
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
