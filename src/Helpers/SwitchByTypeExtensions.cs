using System;

namespace Mivivik.Helpers
{
    /// <summary>
    /// Each Case returns null once it has matched, and every later call on null does nothing. This
    /// gives first-match-wins semantics.
    /// </summary>
    public static class SwitchByTypeExtensions
    {
        /// <summary>
        /// Checks if Switch type equals case type.
        /// </summary>
        /// <typeparam name="T">Type for comparsion</typeparam>
        /// <param name="s">Switch</param>
        /// <param name="a">Action which is executed if Switch type equals case type.</param>
        /// <returns>Null if Switch type equals case type otherwise input Switch</returns>
        public static Switch Case<T>(this Switch s, Action<T> a)
        {
            // Casts Object, which is null for a switch built from a Type.
            return s.Case<T>(() => a((T)s.Object));
        }

        public static Switch Case<T>(this Switch s, Action a)
        {
            if (s == null)
                return null;
            // With inheritance, T matches when it is assignable from Type. Without it, the types
            // must be equal.
            if ((s.IsInheritanceAllowed ? typeof(T).IsAssignableFrom((s.Type)) : s.Type == typeof(T))
                || s.FallThrought)
            {
                if (a != null)
                    a();
                return null;
            }
            else
            {
                s.FallThrought = false;
                return s;
            }
        }

        /// <summary>
        /// Takes no action; it only marks fall-through into the next Case. With inheritance, a
        /// Type-built switch is decided by IsSubclassOf alone.
        /// </summary>
        public static Switch Case<T>(this Switch s)
        {
            if (s == null)
                return null;
            var isCase = s.IsInheritanceAllowed
                ? s.Type.IsSubclassOf(typeof(T)) || s.Object is T
                : s.Type == typeof(T);
            s.FallThrought = isCase || s.FallThrought;
            return s;
        }

        /// <summary>
        /// Runs only when no earlier Case has matched.
        /// </summary>
        public static void Default(this Switch s, Action a)
        {
            if (s == null)
                return;
            a();
        }
    }
}
