using System;
using System.Linq;
using System.Reflection;

namespace LitJson
{
    /// <summary>
    /// The project's LitJson leaves members marked [Ignore] out of the JSON it writes (a parent
    /// link, a derived path ...), so that what it wrote reads back. Each type of the program with
    /// such a member gets an exporter that writes its other public fields and readable properties,
    /// as the library writes them. Registered when the program's assembly loads.
    /// </summary>
    static class IgnoredMembers
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            var register = typeof(IgnoredMembers).GetMethod(nameof(RegisterFor), BindingFlags.Static | BindingFlags.NonPublic);
            Type[] types;
            try { types = typeof(IgnoredMembers).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var type in types)
            {
                if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) continue;
                if (type.GetFields(Members).Cast<MemberInfo>().Concat(type.GetProperties(Members)).Any(m => m.IsDefined(typeof(IgnoreAttribute), true)))
                    register.MakeGenericMethod(type).Invoke(null, null);
            }
        }

        static void RegisterFor<T>()
        {
            JsonMapper.RegisterExporter<T>((obj, writer) =>
            {
                writer.WriteObjectStart();
                foreach (var field in typeof(T).GetFields(Members).Where(f => !f.IsDefined(typeof(IgnoreAttribute), true)))
                {
                    writer.WritePropertyName(field.Name);
                    JsonMapper.ToJson(field.GetValue(obj), writer);
                }
                foreach (var property in typeof(T).GetProperties(Members).Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && !p.IsDefined(typeof(IgnoreAttribute), true)))
                {
                    writer.WritePropertyName(property.Name);
                    JsonMapper.ToJson(property.GetValue(obj, null), writer);
                }
                writer.WriteObjectEnd();
            });
        }
    }
}
