/*
 * Exposes ten System.Type properties as extension methods of the same names, each returning the
 * property value unchanged, so code can write type.IsClass() or type.BaseType() in method form. C#
 * considers only invocable members when a name is called, so these calls bind here rather than to
 * the property. Nothing checks for null, so a null type throws inside the method.
 */
using System;
using System.Reflection;

namespace TinyIoC
{
    internal static class ReverseTypeExtender
    {
        public static bool IsClass(this Type type)
        {
            return type.IsClass;
        }

        public static bool IsAbstract(this Type type)
        {
            return type.IsAbstract;
        }

        public static bool IsInterface(this Type type)
        {
            return type.IsInterface;
        }

        public static bool IsPrimitive(this Type type)
        {
            return type.IsPrimitive;
        }

        public static bool IsValueType(this Type type)
        {
            return type.IsValueType;
        }

        public static bool IsGenericType(this Type type)
        {
            return type.IsGenericType;
        }

        public static bool IsGenericParameter(this Type type)
        {
            return type.IsGenericParameter;
        }

        public static bool IsGenericTypeDefinition(this Type type)
        {
            return type.IsGenericTypeDefinition;
        }

        /// <summary>
        /// Returns null for System.Object and for interface types, so a loop walking up the
        /// hierarchy must stop on null.
        /// </summary>
        public static Type BaseType(this Type type)
        {
            return type.BaseType;
        }

        public static Assembly Assembly(this Type type)
        {
            return type.Assembly;
        }
    }
}
