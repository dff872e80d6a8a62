// Stand-in for Odin Inspector's utilities (Sirenix.Utilities): the reflection extension that the
// program calls to find attributed methods.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Sirenix.Utilities
{
    public static class MemberInfoExtensions
    {
        /// <summary>The member's attributes of type T, inherited ones included.</summary>
        public static IEnumerable<T> GetAttributes<T>(this ICustomAttributeProvider member) where T : Attribute =>
            member.GetCustomAttributes(typeof(T), true).Cast<T>();
    }
}
