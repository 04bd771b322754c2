using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Collections;
using System.Reflection;
using Ignition.Linq;

namespace Ignition.Reflection
{
    /// <summary>
    /// Provides methods for dynamic invocation of methods from arbitrary objects.
    /// </summary>
    public static class DynamicInvoke
    {
        #region Private Fields
        /// <summary>
        /// Compiled call delegates, keyed by runtime type, method name and the chosen overload's
        /// parameter type names, so each overload gets its own entry.
        /// </summary>
        private static readonly Dictionary<Tuple<Type, string, string>, Func<object, object[], object>> members = new Dictionary<Tuple<Type, string, string>, Func<object, object[], object>>();
        #endregion

        #region Private Methods
        /// <summary>
        /// The namespace-qualified FullName is used when building the cache key.
        /// </summary>
        private static string GetTypeString(IEnumerable<Type> types) {
            return types.Select(a => a.FullName).Join(",");
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Invokes the indicated property from the indicated object.
        /// </summary>
        /// <param name="self">The object used to get the property.</param>
        /// <param name="name">The name of the property.</param>
        /// <returns>The value of the indicated property.</returns>
        public static object GetProperty(this object self, string name) {
            return self.GetProperty<object>(name);
        }

        /// <summary>
        /// Invokes the indicated property from the indicated object.
        /// </summary>
        /// <typeparam name="T">The type of property to get.</typeparam>
        /// <param name="self">The object used to get the property.</param>
        /// <param name="name">The name of the property.</param>
        /// <returns>The value of the indicated property.</returns>
        public static T GetProperty<T>(this object self, string name) {
            // A property getter is reached through its accessor method, named "get_" plus the
            // property name.
            return self.InvokeMethod<T>("get_" + name);
        }

        /// <summary>
        /// Invokes the indicated set property method from the indicated object.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="self">The object used to set the property.</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="value">The value of the property.</param>
        /// <returns>The value of the property.</returns>
        public static object SetProperty<T>(this object self, string name, T value) {
            self.InvokeMethod("set_" + name, value);

            // Returns the value passed in, not a re-read of the property.
            return value;
        }
        /// <summary>
        /// Invokes the indicated method from the indicated object.
        /// </summary>
        /// <param name="self">The object to invoke the method on.</param>
        /// <param name="name">The name of the method to invoke.</param>
        /// <param name="args">The arguments to be passed into the method.</param>
        /// <returns>If the method returns a value, it will be returned.</returns>
        public static object InvokeMethod(this object self, string name, params object[] args)
        {
            return self.InvokeMethod<object>(name, args);
        }

        /// <summary>
        /// Invokes the indicated method from the indicated object.
        /// </summary>
        /// <param name="self">The object to invoke the method on.</param>
        /// <param name="name">The name of the method to invoke.</param>
        /// <param name="args">The arguments to be passed into the method.</param>
        /// <returns>If the method returns a value, it will be returned.</returns>
        public static T InvokeMethod<T>(this object self, string name, params object[] args) {
            // Single and First throw InvalidOperationException when no overload or more than one
            // matches; the catch below turns that into MissingMethodException.
            try {
                var source = self.GetType();
                var methods = source.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .Where(a => a.Name == name)
                    .Freeze();
                MethodInfo method;
                IList<Type> types;
                // With one overload its parameter types are used as they are, without checking
                // them against the runtime types of args.
                if (methods.Count == 1) {
                    method = methods.Single();
                    types = method.GetParameters()
                        .Select(a => a.ParameterType)
                        .ToArray();
                } else if (args.All(a => a != null)) {
                    method = methods.Single(a => a.GetParameters().Select(p => p.ParameterType).SequenceEqual(args.Select(p => p == null ? null : p.GetType())));
                    types = method.GetParameters()
                        .Select(a => a.ParameterType)
                        .ToArray();
                } else {
                    // With null arguments, only overloads with the same parameter count are
                    // ranked. Each argument scores 0 if null or unrelated, 2 for an exact type and
                    // 1 for an assignable type. The highest total wins, and on a tie the overload
                    // listed first by GetMethods wins.
                    var best = methods.Select(a => new {
                            Key = a,
                            Parameters = a.GetParameters()
                        })
                        .Where(a => a.Parameters.Length == args.Length)
                        .Select(a => new {
                            Key = a.Key,
                            Parameters = a.Parameters.Select(p => p.ParameterType).ToArray()
                        })
                        .OrderByDescending(a => a.Parameters.Select((p, i) => args[i] == null ? 0 : args[i].GetType() == p ? 2 : p.IsAssignableFrom(args[i].GetType()) ? 1 : 0).Sum())
                        .First();
                    method = best.Key;
                    types = best.Parameters;
                }

                // Built from the overload's parameter types, so overloads are only known after
                // resolution.
                var key = Tuple.Create(source, name, GetTypeString(types));
                Func<object, object[], object> call;
                // The cache is shared by all threads, so it is only read and written under its lock.
                lock (members)
                    members.TryGetValue(key, out call);
                if (call != null)
                    return (T)call.Invoke(self, args);

                var inputs = Expression.Parameter(typeof(object[]));
                // Arguments beyond the parameter count are dropped. A null element is replaced by
                // the default of the parameter type before it is converted to that type.
                var evals = types
                    .Take(Math.Min(types.Count, args.Length))
                    .Select((a, i) => Expression.Convert(Expression.Coalesce(Expression.ArrayIndex(inputs, Expression.Constant(i)), Expression.Default(a)), a));
                var target = Expression.Parameter(typeof(object));
                // The target is cast to the runtime type stored in the key, so a cached delegate
                // only serves instances of that exact type.
                Expression expression = Expression.Call(Expression.Convert(target, source), method, evals);
                // Void methods return null, so every delegate has the same Func<object, object[],
                // object> shape.
                if (method.ReturnType == typeof(void))
                    expression = Expression.Block(expression, Expression.Constant(null));
                else
                    expression = Expression.Convert(expression, typeof(object));

                var lambda = Expression.Lambda<Func<object, object[], object>>(expression, target, inputs);
                call = lambda.Compile();
                lock (members)
                    members[key] = call;
                return (T)call.Invoke(self, args);
            } catch (InvalidOperationException ex) {
                throw new MissingMethodException(name + " not found.", ex);
            }
        }
        #endregion
    }
}
