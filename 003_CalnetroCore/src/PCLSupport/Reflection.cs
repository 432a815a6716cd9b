/*
 * Type checks for the configurator, each passing straight to the TypeInfo flag of the same name,
 * read through GetTypeInfo.
 */
using System;
using System.Reflection;

namespace Calnetro.Core.PCLSupport
{
    /// <summary>
    /// Type checks written against TypeInfo, for the configurator.
    /// </summary>
    public static class Reflection
    {
        public static bool IsPrimitive(Type type)
        {
            // False for string, decimal and enums.
            return type.GetTypeInfo().IsPrimitive;
        }

        public static bool IsGenericType(Type type)
        {
            return type.GetTypeInfo().IsGenericType;
        }

        /// <summary>
        /// True for arrays and delegates too.
        /// </summary>
        public static bool IsClass(Type type)
        {
            return type.GetTypeInfo().IsClass;
        }

        public static bool IsInterface(Type type)
        {
            return type.GetTypeInfo().IsInterface;
        }
    }
}
