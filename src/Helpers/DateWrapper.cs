/*
 * Immutable pair of a DateTime and the text chosen to display it, both set once in the
 * constructor.
 */
using System;

namespace Mivivik.Helpers
{
    public class DateWrapper
    {
        public DateTime DateTime { get; private set; }
        public string Visualization { get; private set; }

        public DateWrapper(DateTime dateTime, string visualization)
        {
            DateTime = dateTime;
            Visualization = visualization;
        }
    }
}
