using System;
using System.Linq;
using System.Reflection;

namespace Ignition
{
    /// <summary>
    /// Provides extension methods for implement equatable members.
    /// </summary>
    public static class Equatable
    {
        /// <summary>
        /// Generate a hash code by combining the hash codes of all readable instance properties.
        /// </summary>
        /// <param name="obj">The object get the hash code for.</param>
        public static int GetMemberwiseHashCode(Object obj) {
            // XOR of the hashes of public readable non-indexed properties; a null value adds 0.
            // Equal hashes cancel, so 5 ^ 5 gives 0. With no such properties, Aggregate throws
            // InvalidOperationException.
            return obj.GetType()
                .GetProperties()
                .Where(a => a.CanRead && !a.GetIndexParameters().Any())
                .Select(a => a.GetValue(obj, null))
                .Select(a => a == null ? 0 : a.GetHashCode())
                .Aggregate((hash, next) => hash ^ next);
        }
        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <typeparam name="T">The type of object to be compare to this instance.</typeparam>
        /// <param name="self">The source object to use to for the comparison.</param>
        /// <param name="target">The object to compare with the current object.</param>
        /// <param name="where">Filters the properties that will be included in the comparison.</param>
        /// <returns>True if the specified object is equal to this instance, otherwise false.</returns>
        public static bool MemberwiseEquals<T>(this T self, T target, Func<PropertyInfo, bool> where) {
            // Properties come from self's runtime type, so self must not be null. The query runs
            // once for each object.
            var properties = self.GetType()
                .GetProperties().Where(where)
                .Where(a => a.CanRead && !a.GetIndexParameters().Any());
            // A null target is unequal. The target must be assignable to self's type so the same
            // getters apply. Values are compared in order with the default Equals.
            return (target != null)
                && self.GetType().IsAssignableFrom(target.GetType())
                && properties.Select(a => a.GetValue(self, null)).SequenceEqual(properties.Where(where).Select(a => a.GetValue(target, null)));
        }
        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <typeparam name="T">The type of object to be compare to this instance.</typeparam>
        /// <param name="self">The source object to use to for the comparison.</param>
        /// <param name="target">The object to compare with the current object.</param>
        /// <returns>True if the specified object is equal to this instance, otherwise false.</returns>
        public static bool MemberwiseEquals<T>(this T self, T target) {
            // Compares every readable non-indexed public property.
            return MemberwiseEquals(self, target, _ => true);
        }
    }
}
