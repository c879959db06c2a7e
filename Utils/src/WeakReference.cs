using System;

namespace Utils
{
    /// <summary>
    /// Represents a weak reference, which references an object while still allowing that object to be reclaimed by Garbage Collection.
    /// </summary>
    /// <typeparam name="T">The type of the referenced object</typeparam>
    public class WeakReference<T> where T : class
    {
        /// <summary>
        /// Wraps the untyped WeakReference so callers get T without casting.
        /// </summary>
        private readonly WeakReference _weakReference;
        /// <summary>
        /// Initializes an instance of the WeakReference class, referencing the specified object.
        /// </summary>
        /// <param name="target">The object to reference.</param>
        public WeakReference(T target)
        {
            _weakReference = new WeakReference(target);
        }

        /// <summary>
        /// Initializes an instance of the <see cref="WeakReference{T}"/> class, referencing the specified object.         
        /// </summary>
        /// <param name="target">The object to reference</param>
        /// <param name="trackResurrection">Indicates when to track object resurrection.</param>
        public WeakReference(T target, bool trackResurrection)
        {
            _weakReference = new WeakReference(target, trackResurrection);
        }

        /// <summary>
        /// Gets the target of the weak reference.
        /// </summary>
        public T Target
        {
            get
            {
                // Read Target once into a local so the null check and the cast see the same object
                // even if collection happens in between.
                object target = _weakReference.Target;

                // A collected target reads as null rather than failing the cast; a live target
                // always casts because only a T is ever stored.
                return target == null ? null : (T)target;
            }
        }        
    }
}
