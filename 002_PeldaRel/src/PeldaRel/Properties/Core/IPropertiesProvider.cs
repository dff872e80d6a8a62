namespace PeldaRel.Properties.Core
{
    /// <summary>
    /// An object whose properties the properties panel lists while it is selected.
    /// </summary>
    public interface IPropertiesProvider
    {
        IProperty[] Properties { get; }

        object TargetObject { get; }

        string PropertyPanelName { get; }

        void OnActivePropertiesPanel();

        void OnDeactivedPropertiesPanel();
    }

    public interface IPropertiesProvider<T> : IPropertiesProvider
    {
        T Target { get; }
    }
}
