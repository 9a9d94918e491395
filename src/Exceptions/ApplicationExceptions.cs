/*
 * Exception types that carry fixed user-facing Czech messages, most of them deriving from
 * ReadableAplicationException, whose ToString yields only message text.
 */
using System;

namespace Mivivik.Exceptions
{
    public class ReadableAplicationException: ApplicationException
    {
        public ReadableAplicationException(string message, Exception inner)
            : base(message, inner) { }
        public ReadableAplicationException(string message)
            : base(message) { }

        /// <summary>
        /// Returns the message alone, or the message, two CRLFs and the inner exception's message,
        /// with no stack trace. Example: Message "A" with inner message "B" gives A, CRLF, CRLF, B.
        /// </summary>
        public override string ToString()
        {
            if (InnerException != null)
                return string.Format("{0}{1}{1}{2}",
                    Message,
                    "\r\n",
                    InnerException.Message);
            else
                return Message;
        }
    }

    public class BadDataException : ReadableAplicationException
    {
        /// <summary>
        /// Prefix put before every BadDataException message; it ends with a space so the caller's
        /// text follows directly.
        /// </summary>
        const string TEXT_CHYBY = "Server vám zaslal chybná data. ";
        public BadDataException(string message, Exception inner)
            : base(TEXT_CHYBY + message, inner) { }
        public BadDataException(string message)
            : base(TEXT_CHYBY + message) {  }

        /// <summary>
        /// Formats message with par before adding the prefix, so placeholders such as {0} are
        /// filled from the arguments.
        /// </summary>
        public BadDataException(string message, params object[] par): base(
            TEXT_CHYBY + string.Format(message, par)
            ) { }
    }

    /// <summary>
    /// Derives from ApplicationException directly, so its ToString keeps the standard form with a
    /// stack trace.
    /// </summary>
    public class Bug : ApplicationException
    {
        public Bug() : base("Chyba aplikace.") { }
    }

    public class FileError : ReadableAplicationException
    {
        public FileError(Exception innerException)
            : base("Nelze zapisovat.", innerException) { }
    }

    public class OutOfMemory : ReadableAplicationException
    {
        public OutOfMemory(Exception innerException)
            : base("Není dostatek paměti.", innerException) { }
    }

    public class ServerConnectionFailed : ReadableAplicationException
    {
        public ServerConnectionFailed(Exception innerException)
            : base("Nepodařilo se připojit k serveru. Zkontrolujte připojení k internetu nebo to zkuste znovu později.", innerException) { }
    }
    public class ServerFailed : ReadableAplicationException
    {
        public ServerFailed(Exception innerException)
            : base("Na serveru došlo k chybě. Zkontrolujte připojení k internetu nebo to zkuste znovu později.", innerException) { }
    }
}
