/*
 * Holds the state of a type switch: the type under test, an optional object handed to case
 * actions, whether base types and interfaces also match, and a fall-through flag. Instances come
 * only from the static factories. The overloads that take an object use its runtime type and keep
 * the object, while the Type and generic overloads leave Object null. The Case and Default
 * extension methods read and update this state as a chain.
 */
using System;

namespace Mivivik.Helpers
{
    public class Switch
    {
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public Type Type { get; private set; }

        private bool isInheritanceAllowed;

        /// <summary>
        /// When true, cases match by assignability instead of by exact type equality.
        /// </summary>
        public bool IsInheritanceAllowed
        {
            get { return isInheritanceAllowed; }
            set { isInheritanceAllowed = value; }
        }

        /// <summary>
        /// Gets the object.
        /// </summary>
        /// <value>The object.</value>
        public object Object { get; private set; }

        private bool isFallThrought;

        /// <summary>
        /// Set by a case that matched without an action, so that the next case with an action runs
        /// as well.
        /// </summary>
        public bool FallThrought
        {
            get { return isFallThrought; }
            set { isFallThrought = value; }
        }

        /// <summary>
        /// Switches the on type.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns></returns>
        public static Switch ByType(Type o)
        {
            return new Switch(o, false, null);
        }

        public static Switch ByType(object o)
        {
            // o must not be null, because its runtime type is read here.
            return new Switch(o.GetType(), false, o);
        }

        public static Switch ByType<T>()
        {
            return new Switch(typeof(T), false, null);
        }

        /// <summary>
        /// Switches the on type.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns></returns>
        public static Switch ByTypeWithInheritance(Type o)
        {
            return new Switch(o, true, null);
        }

        public static Switch ByTypeWithInheritance(object o)
        {
            return new Switch(o.GetType(), true, o);
        }

        public static Switch ByTypeWithInheritance<T>()
        {
            return new Switch(typeof(T), true, null);
        }

        private Switch(Type type, bool isInheritanceAllowed, object o)
        {
            Type = type;
            IsInheritanceAllowed = isInheritanceAllowed;
            Object = o;
        }
    }
}
