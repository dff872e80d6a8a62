using UnityEngine;

namespace LitJson
{
    /// <summary>
    /// The project's LitJson writes Unity's vectors, quaternions and colours as objects of their
    /// components ({"x":..,"y":..}); read back, their public fields take the values. Without these
    /// exporters their derived properties (normalized, ...) recurse without end. Registered when the
    /// program's assembly loads, as the library's own mappings are.
    /// </summary>
    static class UnityTypeBindings
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            JsonMapper.RegisterExporter<Vector2>((v, w) => Write(w, ("x", v.x), ("y", v.y)));
            JsonMapper.RegisterExporter<Vector3>((v, w) => Write(w, ("x", v.x), ("y", v.y), ("z", v.z)));
            JsonMapper.RegisterExporter<Vector4>((v, w) => Write(w, ("x", v.x), ("y", v.y), ("z", v.z), ("w", v.w)));
            JsonMapper.RegisterExporter<Quaternion>((v, w) => Write(w, ("x", v.x), ("y", v.y), ("z", v.z), ("w", v.w)));
            JsonMapper.RegisterExporter<Color>((v, w) => Write(w, ("r", v.r), ("g", v.g), ("b", v.b), ("a", v.a)));
        }

        static void Write(JsonWriter writer, params (string name, float value)[] members)
        {
            writer.WriteObjectStart();
            foreach (var (name, value) in members)
            {
                writer.WritePropertyName(name);
                writer.Write(value);
            }
            writer.WriteObjectEnd();
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>The C# module initializer marker, which .NET Framework 4.8 does not declare.</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
