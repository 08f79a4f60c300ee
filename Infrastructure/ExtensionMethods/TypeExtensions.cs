/*
 * Tells whether a Type is Nullable<T>: int? gives true, string false, and a null Type true.
 */
using System;

namespace Infrastructure.ExtensionMethods
{
    static class TypeExtensions
    {
        public static bool IsNullableType(this Type type)
        {
            if (type == null) return true;
            if (Nullable.GetUnderlyingType(type) != null) return true;
            return false;
        }
    }
}
