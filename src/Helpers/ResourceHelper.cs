/*
 * Opens a named embedded resource stream from the assembly that defines the given type.
 */
using System;
using System.IO;
using System.Reflection;

namespace Mivivik.Helpers
{
    public static class ResourceHelper
    {
        public static Stream Get(Type type, string fullName)
        {
            return type.Assembly.GetManifestResourceStream(fullName);
        }
    }
}
