/*
 * A VerifyControl that sets IsError whenever Value is null or lies outside MinNumber to MaxNumber
 * inclusive, rechecking after each change to any of the three. Value is NumericBox.ValueProperty
 * shared through AddOwner, so both types use the same property identifier. Changing a bound also
 * rewrites ErrorMsg as min-max.
 */
using System.Windows;

namespace WELRITO.Controls
{
   public  class NumericRangeBox:VerifyControl
    {
       public static readonly DependencyProperty MinNumberProperty =
           DependencyProperty.Register("MinNumber",
                                       typeof(decimal),
                                       typeof(NumericRangeBox),
                                       new PropertyMetadata(decimal.MinValue, OnRangeChanged));

       public static readonly DependencyProperty MaxNumberProperty = DependencyProperty.Register("MaxNumber", typeof(decimal), 
           typeof(NumericRangeBox), new PropertyMetadata(decimal.MaxValue,OnRangeChanged));



       public static readonly DependencyProperty ValueProperty =
           NumericBox.ValueProperty.AddOwner(typeof(NumericRangeBox),
                                       new PropertyMetadata(null, OnValueChanged));

        public NumericRangeBox()
        {
            // Value is still null here, so a new box starts with IsError true.
            ReVerify();
        }


       public decimal MinNumber
        {
            get { return (decimal)GetValue(MinNumberProperty); }
            set { this.SetValue(MinNumberProperty, value); }
        }

        public decimal MaxNumber
        {
            get { return (decimal)GetValue(MaxNumberProperty); }
            set { this.SetValue(MaxNumberProperty, value); }
        }


        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }


        private static void OnRangeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is NumericRangeBox))
                return;
            NumericRangeBox rangeBox = sender as NumericRangeBox;
            if (e.Property == MinNumberProperty)
            {
                // A bound that would cross the other is set back to its old value, which re-enters
                // this callback. Example: with Min 0 and Max 10, setting Min 20 restores 0, and
                // both passes write ErrorMsg 0-10.
                if (rangeBox.MinNumber > rangeBox.MaxNumber)
                    rangeBox.MinNumber = (decimal)e.OldValue;
            }
            else if (e.Property == MaxNumberProperty)
            {
                if (rangeBox.MaxNumber < rangeBox.MinNumber)
                    rangeBox.MaxNumber = (decimal)e.OldValue;
            }

            // ErrorMsg is only set here, so it stays unset until a bound changes.
            rangeBox.ErrorMsg = string.Format("{0}-{1}", rangeBox.MinNumber, rangeBox.MaxNumber);

            rangeBox.ReVerify();
        }

        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is NumericRangeBox))
                return;
            NumericRangeBox rangeBox = sender as NumericRangeBox;
            rangeBox.ReVerify();
        }

        private void ReVerify()
        {
            // Values equal to either bound pass: with bounds 0 and 10, a Value of 10 clears
            // IsError.
            if (Value == null)
                IsError = true;
            else if (MinNumber > Value || MaxNumber < Value)
                IsError = true;
            else
                IsError = false;
        }
    }
}
