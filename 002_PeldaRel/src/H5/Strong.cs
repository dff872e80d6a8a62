/*
 * Turns a lambda that reads a field or property into its reflection object, so members are named
 * in checked code rather than in strings.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace H5
{
    /// <summary>
    /// Member lookups written as lambdas (x => x.member) instead of names.
    /// </summary>
    public static class Strong
    {
        public static MemberInfo MemberInfo<T, V>(Expression<Func<T, V>> expression)
        {
            var body = expression.Body;
            // When V differs from the member's type, a boxing or cast conversion wraps the member
            // access, and unwrapping one level reaches it.
            if (body is UnaryExpression unary) body = unary.Operand;
            return ((MemberExpression)body).Member;
        }

        public static PropertyInfo PropertyInfo<T, V>(Expression<Func<T, V>> expression, object target = null)
        {
            return (PropertyInfo)MemberInfo(expression);
        }
    }
}
