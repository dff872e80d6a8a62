using System;
using System.Linq;
using System.Reflection;

namespace LitJson
{
    /// <summary>
    /// The project's LitJson left members marked [IgnoreAttribute] out of the JSON it wrote. Each
    /// type of this assembly that has such a member gets an exporter that writes its members as
    /// JsonMapper does (properties, then fields), less the ignored ones.
    /// </summary>
    static class IgnoredMemberBindings
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            Type[] types;
            try { types = typeof(IgnoreAttribute).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var register = typeof(IgnoredMemberBindings).GetMethod(nameof(RegisterFor), BindingFlags.NonPublic | BindingFlags.Static);
            foreach (var type in types)
            {
                if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) continue;
                if (type.GetProperties().Cast<MemberInfo>().Concat(type.GetFields()).Any(IsIgnored))
                {
                    register.MakeGenericMethod(type).Invoke(null, null);
                }
            }
        }

        static bool IsIgnored(MemberInfo member) => Attribute.IsDefined(member, typeof(IgnoreAttribute), true);

        static void RegisterFor<T>()
        {
            var properties = typeof(T).GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && !IsIgnored(p)).ToArray();
            var fields = typeof(T).GetFields().Where(f => !IsIgnored(f)).ToArray();
            JsonMapper.RegisterExporter<T>((obj, writer) =>
            {
                writer.WriteObjectStart();
                foreach (var p in properties)
                {
                    writer.WritePropertyName(p.Name);
                    JsonMapper.ToJson(p.GetValue(obj, null), writer);
                }
                foreach (var f in fields)
                {
                    writer.WritePropertyName(f.Name);
                    JsonMapper.ToJson(f.GetValue(obj), writer);
                }
                writer.WriteObjectEnd();
            });
        }
    }
}
