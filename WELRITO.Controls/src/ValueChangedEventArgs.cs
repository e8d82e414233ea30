/*
 * Carries the old and new value of a change, typed by T.
 */
using System;

namespace WELRITO.Controls
{
    public class ValueChangedEventArgs<T>:EventArgs
    {
        public T OldValue { get; set; }

        public T NewValue { get; set; }
    }
}
