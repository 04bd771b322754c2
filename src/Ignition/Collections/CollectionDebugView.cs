using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace Ignition.Collections
{
    /// <summary>
    /// Displays the contents of a collection.
    /// </summary>
    /// <typeparam name="T">The type of the items in the collection</typeparam>
    public class CollectionDebugView<T>
    {
        /// <summary>
        /// Debugger display proxy; the constructor takes the collection being inspected.
        /// </summary>
        private readonly ICollection<T> collection;

        /// <summary>
        /// Create new debug view for the indicated collection.
        /// </summary>
        /// <param name="collection">The collection the display.</param>
        /// <exception cref="System.ArgumentNullException">collection is null</exception>
        public CollectionDebugView(ICollection<T> collection) {
            if (collection == null)
                throw new ArgumentNullException("collection");

            this.collection = collection;
        }

        /// <summary>
        /// Gets the contents of the collection.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public T[] Items {
            get {
                // Copies the collection on every read. RootHidden shows the elements directly,
                // without an Items node.
                return this.collection.ToArray();
            }
        }
    }
}
