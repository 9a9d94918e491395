/*
 * Two authentication exceptions with fixed Czech messages, one for a wrong password and one for a
 * wrong user, both built on ReadableAplicationException.
 */
using Mivivik.Helpers;
using Mivivik.Logging;

namespace Mivivik.Exceptions
{
    public class BadPasswordException : ReadableAplicationException
    {
        public BadPasswordException()
            : base("Chybné heslo.") { }
    }

    public class BadUserException : ReadableAplicationException
    {
        public BadUserException()
            : base("Nesprávný uživatel.") { }
    }
}
