using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Calnetro.Core.CommonBusiness
{
    /// <summary>
    /// This is a Json.NET contract resolver that skips chosen properties per declaring type.
    /// </summary>
    public class IgnorableSerializerContractResolver : DefaultContractResolver
    {
        protected readonly Dictionary<Type, HashSet<string>> Ignores;

        public IgnorableSerializerContractResolver()
        {
            Ignores = new Dictionary<Type, HashSet<string>>();
        }

        /// <summary>
        /// Explicitly ignore the given property(s) for the given type
        /// </summary>
        /// <param name="type">Type</param>
        /// <param name="propertyName">One or more properties to ignore.  Leave empty to ignore the type entirely.</param>
        public void Ignore(Type type, params string[] propertyName)
        {
            // start bucket if DNE
            if (!Ignores.ContainsKey(type))
                Ignores[type] = new HashSet<string>();

            // With no names given, the type's set stays empty, and IsIgnored treats an empty set
            // as "ignore every property of this type". Ignoring one property of a type whose set
            // is still empty therefore changes that type from fully ignored to partly ignored.
            foreach (var prop in propertyName)
                Ignores[type].Add(prop);
        }

        /// <summary>
        /// Is the given property for the given type ignored?
        /// </summary>
        /// <param name="type"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public bool IsIgnored(Type type, string propertyName)
        {
            if (!Ignores.ContainsKey(type)) return false;

            // if no properties provided, ignore the type entirely
            if (Ignores[type].Count == 0) return true;

            return Ignores[type].Contains(propertyName);
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var prop = base.CreateProperty(member, memberSerialization);

            // The match is on the declaring type. A property inherited from a base class is only
            // ignored when the base type is registered. The property name is the serialized JSON
            // name, not necessarily the CLR name.
            if (IsIgnored(prop.DeclaringType, prop.PropertyName))
                prop.ShouldSerialize = instance => false;

            return prop;
        }
    }
}
