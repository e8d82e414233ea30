/*
 * Carries the old and new text of a user's text change.
 */
using System;

namespace WELRITO.Controls
{
    public class UserTextChangedEventArgs : EventArgs
    {
        public string OldText { get; set; }

        public string NewText { get; set; }
    }
}
