/*
 * Declares handlers for value changes that pass the old value, and for yes-or-no confirmations.
 */
using System;
using System.Windows;

namespace WELRITO.Controls
{
    public delegate void ValueChangedEventHandler(object sender, object oldValue);
    public delegate bool IsSureEventHandler<TEventArgs>(object sender, TEventArgs e) where TEventArgs : EventArgs;  
}
