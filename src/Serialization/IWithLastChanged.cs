/*
 * Declares a settable LastChanged timestamp for objects that track modification time.
 */
using System;

namespace Mivivik.Serialization
{
    public interface IWithLastChanged
    {
        DateTime LastChanged { get; set; }

    }
}
