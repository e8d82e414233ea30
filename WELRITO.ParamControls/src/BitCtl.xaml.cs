/*
 * Shows a UInt32 Value as a row of spin boxes, one per bit, each limited to 0 or 1, with box 0
 * holding the most significant of Length bits. Setting Length rebuilds the boxes from the current
 * Value. Setting Value pushes each bit into the existing boxes and raises the bubbling
 * ValueChanged event. Spinning a box rewrites that bit in the binary string and assigns the result
 * back to Value, which then refreshes the boxes. MatchLength pads every binary string with leading
 * zeros to Length, so a box's Tag can be used as an index into that string.
 */
using WELRITO.Data.BusinessData;
using WELRITO.ParamControls;
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace WELRITO.ParamControls
{
    public partial class BitCtl : UserControl
    {
        public BitCtl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty ValueProperty =
         DependencyProperty.Register("Value", typeof(UInt32), typeof(BitCtl), new PropertyMetadata(OnValueChanged));

        public event RoutedPropertyChangedEventHandler<UInt32> ValueChanged
        {
            add
            {
                this.AddHandler(ValueChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(ValueChangedEvent, value);
            }
        }

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<UInt32>), typeof(BitCtl));

        public UInt32 Value
        {
            get { return (UInt32)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The boxes are refreshed before ValueChanged is raised. Example: with Length 4, Value 5
        /// gives "101", which is padded to "0101", so boxes 0 to 3 get 0, 1, 0, 1.
        /// </summary>
        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BitCtl ctl = (BitCtl)sender;

            String str = Convert.ToString((Int64)(UInt32)e.NewValue, 2);
            str = ctl.MatchLength(str);
            // Only ByteUpDown children are touched; each one carries its bit position in Tag, set
            // by CreateByteUpDown.
            foreach (var child in ctl.ParentBits.Children)
            {
                if (child is ByteUpDown)
                {
                    ByteUpDown updown = child as ByteUpDown;
                    var index = (int)updown.Tag;
                    byte val = Convert.ToByte((str.Substring(index, 1)));
                    // Writing the bit back triggers updown_ValueChanged, which rebuilds the same
                    // Value. The dependency property does not call OnValueChanged again for an
                    // unchanged value, so the round trip stops here.
                    updown.Value = val;
                }
            }
           
            RoutedPropertyChangedEventArgs<UInt32> arg = new RoutedPropertyChangedEventArgs<UInt32>((UInt32)e.OldValue, (UInt32)e.NewValue);
            arg.RoutedEvent = BitCtl.ValueChangedEvent;
            ctl.RaiseEvent(arg);
        }

        public static readonly DependencyProperty LengthProperty =
         DependencyProperty.Register("Length", typeof(UInt16), typeof(BitCtl), new PropertyMetadata(OnLengthChanged));

        public UInt16 Length
        {
            get { return (UInt16)GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }

        private static void OnLengthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BitCtl ctl = (BitCtl)sender;

            String str = Convert.ToString((Int64)ctl.Value, 2);
            str = ctl.MatchLength(str);
            // The old boxes are discarded and Length new ones are created, each seeded from the
            // padded bits of the current Value.
            ctl.ParentBits.Children.Clear();
            for (int i = 0; i < ctl.Length; i++)
            {
                byte val = 0;
                val = Convert.ToByte((str.Substring(i, 1)));
                ctl.ParentBits.Children.Add(ctl.CreateByteUpDown(i, val));
            }
        }

        private Xceed.Wpf.Toolkit.ByteUpDown CreateByteUpDown(int index, byte value)
        {            
            Xceed.Wpf.Toolkit.ByteUpDown updown = new Xceed.Wpf.Toolkit.ByteUpDown()
            {
                Width = 30,
            };
            // With text input off and a range of 0 to 1, a box can only be toggled with its
            // spinner. Tag keeps the bit position that updown_ValueChanged reads back.
            updown.AllowTextInput = false;
            updown.Maximum = 1;
            updown.Minimum = 0;
            updown.Value = value;
            updown.Tag = index;
            updown.Name = "ByteUpDown_" + index;
            updown.TextAlignment = TextAlignment.Justify;

            updown.SetValue(Control.MarginProperty, new Thickness(2, 2, 2, 2));

            updown.ValueChanged += new RoutedPropertyChangedEventHandler<object>(updown_ValueChanged);
            return updown;
        }

        private void updown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Xceed.Wpf.Toolkit.ByteUpDown currentUpdown = sender as Xceed.Wpf.Toolkit.ByteUpDown;
            var index = (int)currentUpdown.Tag;
            byte val = currentUpdown.Value.Value;

            // Example: with Length 4 and Value 5 ("0101"), spinning box 0 to 1 gives "1101", so
            // Value becomes 13.
            String str = Convert.ToString((Int64)Value, 2);
            str = MatchLength(str);
            str = str.Remove(index, 1);
            str = str.Insert(index, val.ToString());
            Value = Convert.ToUInt32(str, 2);
      }

        /// <summary>
        /// Leading zeros are added until the string is Length characters long; a string already
        /// that long or longer comes back unchanged.
        /// </summary>
        private String MatchLength(String bits)
        {
            int nCount = bits.Length; 
            if (nCount < Length)
            {
                for (int i = 0; i < (Length - nCount); i++)
                {
                    bits = bits.Insert(0, "0");
                }
            }

            return bits;
        }
    }
}
