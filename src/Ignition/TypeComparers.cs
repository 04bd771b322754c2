/*
 * Adapts delegates to the comparer interfaces, so hashed collections and sorts can take equality
 * or ordering rules written as lambdas. InstantEqualityComparer forwards both of its calls to the
 * given functions. InstantComparer forwards Compare and can swap the arguments.
 */
using  System;
using  System.Collections;
using  System.Collections.Generic;

namespace Ignition
{
    public class InstantEqualityComparer<T>
        :  IEqualityComparer<T>
    {
        /// <summary>
        /// Hashing falls back to the object's own GetHashCode, with null hashing to 0. The equals
        /// function must agree with that hash, or hashed collections will not find items it
        /// considers equal.
        /// </summary>
        public InstantEqualityComparer(Func<T, T, bool> equals)
            : this(equals, a => a == null ? 0 : a.GetHashCode())
        {
        }

        public InstantEqualityComparer(Func<T, T, bool> equals, Func<T, int> getHashCode)
        {
            this.equals = equals;
            this.getHashCode = getHashCode;
        }

        public bool Equals(T x, T y)
        {
            return equals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return getHashCode(obj);
        }

        private Func<T, T, bool> equals;
        private Func<T, int> getHashCode;
    }

    public class InstantComparer<T>
        :  IComparer<T>
    {
        public bool Reverse { get; set; }

        public InstantComparer(Func<T, T, int> compare)
        {
            this.compare = compare;
        }

        /// <summary>
        /// Reverse swaps the arguments rather than negating the result. For example, compare(1, 2)
        /// = -1 becomes compare(2, 1) = 1.
        /// </summary>
        public int Compare(T x, T y)
        {
            if (Reverse)
                return compare(y, x);
            else
                return compare(x, y);
        }

        private Func<T, T, int> compare;
    }

}
