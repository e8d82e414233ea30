/*
 * Builds parameter editor rows that pair the standard editor with a combo box choosing a dial
 * rule, one builder for conventional radios and one for trunking radios. Each builder has the
 * factory create a Grid row for the parameter and copies the row's Tag to the combo box so the
 * handlers can find the parameter. The box goes in column 2. Changing the selection rewrites the
 * parameter's rule, value and UI type, then builds a new row and moves its editor into the
 * existing row. Loaded and Unloaded attach and detach the selection handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DotNet.Language;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.ParamControls;

namespace WELRITO.NRMService.Services
{
    internal class DifferenceParamHandler
    {
        /// <summary>
        /// These are the values written into a parameter when a rule is chosen; the conventional
        /// handler uses the numbers, and the trunking handler uses the string forms below.
        /// </summary>
        static int _c_DefaultP3Value = 1048577;
        static int _c_DefaultZJValue = 1048577;
        static int _c_DefaultNoneValue = 1;

        static string _defaultP3Dial = _c_DefaultP3Value.ToString();
        static string _defaultZJDial = _c_DefaultZJValue.ToString();
        /// <summary>
        /// Kept as a string so the leading zeros survive.
        /// </summary>
        static string _defaultFlatDial = "0000001";


        /// <summary>
        /// These are the display texts in the combo boxes; GetEnumType maps them back to rules, so
        /// changing a text affects both directions.
        /// </summary>
        static string _cps_p3 = "CPS-P3";
        static string _ixsanix_flat = "Flat";
        static string _cps_zj = "CPS-ZJ";

        /// <summary>
        /// Any text not equal to one of the three constants, including the localized None text,
        /// yields DialRuleType.None.
        /// </summary>
        private static DialRuleType GetEnumType(string display)
        {
            if (display == _cps_p3)
            {
                return DialRuleType.CPS;
            }
            else if (display == _ixsanix_flat)
            {
                return DialRuleType.IXSANIX;
            }
            else if (display == _cps_zj)
            {
                return DialRuleType.CPSZJ;
            }

            return DialRuleType.None;

        }
        /// <summary>
        /// None is shown in the current language while the other rules use fixed texts; a rule not
        /// listed gives an empty string.
        /// </summary>
        private static string GetEnumDisplayString(DialRuleType type)
        {
            switch (type)
            {
                case DialRuleType.None:
                    return LanguagePackage.FindKey("None");
                case DialRuleType.IXSANIX:
                    return _ixsanix_flat;
                case DialRuleType.CPS:
                    return _cps_p3;
                case DialRuleType.CPSZJ:
                    return _cps_zj;

            }
            return string.Empty;

        }

        /// <summary>
        /// The list has no Flat entry, so a parameter whose rule is IXSANIX, or any rule besides
        /// CPS and CPSZJ, opens with None selected and the Enum UI type.
        /// </summary>
        public static FrameworkElement CreateConventionalRadioId(ParamBase param)
        {

            ComboBox cb = new ComboBox();

            cb.ItemsSource = new List<string>() { 
                
                GetEnumDisplayString(DialRuleType.None), 
                GetEnumDisplayString(DialRuleType.CPS) ,
                GetEnumDisplayString(DialRuleType.CPSZJ) ,
            };

            if (param.DialRuleType == DialRuleType.CPS)
            {
                cb.SelectedIndex = 1;
            }
            else if (param.DialRuleType == DialRuleType.CPSZJ)
            {
                cb.SelectedIndex = 2;
            }
            else
            {
                cb.SelectedIndex = 0;
            }

            // The handler is attached here and again in Cb_Loaded, which removes it first so the
            // box never holds two subscriptions.
            cb.SelectionChanged += new SelectionChangedEventHandler(Cb_SelectionChanged);
            cb.Unloaded += new RoutedEventHandler(Cb_Unloaded);
            cb.Loaded += new RoutedEventHandler(Cb_Loaded);
            cb.Margin = new Thickness(5, 5, 0, 5);

            if (param.DialRuleType == DialRuleType.CPS || param.DialRuleType == DialRuleType.CPSZJ)
            {
                param.SetUiType(ParamUiType.NumberEdite);
            }
            else
            {
                param.SetUiType(ParamUiType.Enum);
            }

            // The factory result is used as a Grid with at least four column definitions; cb.Tag
            // copies its Tag so Cb_SelectionChanged can read the parameter.
            FrameworkElement ele = DataUnitControlFactory._Instance.CreateElement(param, ElementMode.RossesUpdate);
            cb.Tag = ele.Tag;
            cb.Width = 120;
            Grid grid = ele as Grid;
            // A default GridLength is Auto, so columns 2 and 3 size to their content, with column
            // 3 kept at least 15 units wide.
            grid.ColumnDefinitions[2].Width = new GridLength();
            grid.ColumnDefinitions[3].Width = new GridLength();
            grid.ColumnDefinitions[3].MinWidth = 15;

            // It is added after the factory's children, so the editor keeps child index 1, which
            // the selection handler relies on.
            grid.Children.Add(cb);
            cb.SetValue(Grid.ColumnProperty, 2);

            return grid;

        }

        static void Cb_Unloaded(object sender, RoutedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;

            if (cb == null)
            {
                return;
            }

            cb.SelectionChanged -= Cb_SelectionChanged;
        }

        static void Cb_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;

            if (cb == null)
            {
                return;
            }

            // Removing before adding keeps exactly one subscription; otherwise the first Loaded
            // after creation would add a second copy and the handler would run twice per change.
            cb.SelectionChanged -= Cb_SelectionChanged;
            cb.SelectionChanged += Cb_SelectionChanged;
        }

        static void Cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;

            if (cb == null)
            {
                return;
            }

            // A null selection counts as None, as does the localized None text, because
            // GetEnumType matches only the fixed rule texts.
            DialRuleType type = cb.SelectedValue == null ? DialRuleType.None : GetEnumType(cb.SelectedValue.ToString());
            ParamBase param = cb.Tag as ParamBase;
            if (param == null)
            {
                return;
            }

            // Every rule choice switches the dial id to decimal integer form before the value is
            // reset.
            param.DialIdType = DialIdType.DecInt;

            // Each branch discards the current value and writes the rule's default: None writes 1,
            // and CPS and CPSZJ both write 1048577.
            if (type == DialRuleType.None)
            {
                param.DialRuleType = DialRuleType.None;
                param.Value = _c_DefaultNoneValue.ToString();
                param.SetUiType(ParamUiType.Enum);
            }
            else if (type == DialRuleType.CPS)
            {
                param.DialRuleType = DialRuleType.CPS;

                param.Value = _c_DefaultP3Value.ToString();
                param.SetUiType(ParamUiType.NumberEdite);

            }
            else if (type == DialRuleType.CPSZJ)
            {
                param.DialRuleType = DialRuleType.CPSZJ;

                param.Value = _c_DefaultZJValue.ToString();
                param.SetUiType(ParamUiType.NumberEdite);

            }
          

            // A whole new row is built for the updated parameter only to take its editor at child
            // index 1.
            FrameworkElement ele = DataUnitControlFactory._Instance.CreateElement(param, ElementMode.RossesUpdate);
            Grid grid = ele as Grid;
            UIElement ui = grid.Children[1];
            // The editor must leave that grid first, because a WPF element can have only one
            // parent and inserting it elsewhere while still attached throws.
            grid.Children.RemoveAt(1);
            ele = null;
            // Child 1 of the combo box's own row is the old editor and is swapped in place;
            // without a Grid parent nothing is swapped, although the parameter has already
            // changed.
            Grid parentgrid = cb.Parent as Grid;
            if (parentgrid != null)
            {
                parentgrid.Children.RemoveAt(1);
                parentgrid.Children.Insert(1, ui);
            }



        }


        /// <summary>
        /// Trunking offers Flat instead of None and uses the NumberEdite UI type whatever rule is
        /// selected.
        /// </summary>
        public static FrameworkElement CreateTrunkingRadioId(ParamBase param)
        {

            ComboBox cb = new ComboBox();

            cb.ItemsSource = new List<string>() { 
                
                GetEnumDisplayString(DialRuleType.CPS) ,
                GetEnumDisplayString(DialRuleType.IXSANIX) ,
                GetEnumDisplayString(DialRuleType.CPSZJ) ,
            };

            // Any rule other than CPSZJ or IXSANIX, including None, shows as CPS.
            if (param.DialRuleType == DialRuleType.CPSZJ)
            {
                cb.SelectedIndex = 2;
            }
            else if (param.DialRuleType == DialRuleType.IXSANIX)
            {
                cb.SelectedIndex = 1;
            }
            else
            {
                cb.SelectedIndex = 0;
            }

            cb.SelectionChanged += new SelectionChangedEventHandler(Trunking_Cb_SelectionChanged);
            cb.Unloaded += new RoutedEventHandler(Trunking_Cb_Unloaded);
            cb.Loaded += new RoutedEventHandler(Trunking_Cb_Loaded);
            cb.Margin = new Thickness(5, 5, 0, 5);

            param.SetUiType(ParamUiType.NumberEdite);


            FrameworkElement ele = DataUnitControlFactory._Instance.CreateElement(param, ElementMode.RossesUpdate);
            cb.Tag = ele.Tag;
            cb.Width = 120;
            Grid grid = ele as Grid;
            grid.ColumnDefinitions[2].Width = new GridLength();
            grid.ColumnDefinitions[3].Width = new GridLength();
            grid.ColumnDefinitions[3].MinWidth = 15;

            grid.Children.Add(cb);
            cb.SetValue(Grid.ColumnProperty, 2);

            return grid;

        }

        static void Trunking_Cb_Unloaded(object sender, RoutedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;

            if (cb == null)
            {
                return;
            }

            cb.SelectionChanged -= Trunking_Cb_SelectionChanged;
        }

        static void Trunking_Cb_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;

            if (cb == null)
            {
                return;
            }

            cb.SelectionChanged -= Trunking_Cb_SelectionChanged;
            cb.SelectionChanged += Trunking_Cb_SelectionChanged;
        }

        static void Trunking_Cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;

            if (cb == null)
            {
                return;
            }

            // Here a null selection counts as CPS, matching the builder's fallback. A text that
            // matches no rule leaves the rule and value unchanged, but the row is still rebuilt.
            DialRuleType type = cb.SelectedValue == null ? DialRuleType.CPS : GetEnumType(cb.SelectedValue.ToString());
            ParamBase param = cb.Tag as ParamBase;
            if (param == null)
            {
                return;
            }

            param.DialIdType = DialIdType.DecInt;

            if (type == DialRuleType.CPS)
            {
                param.DialRuleType = DialRuleType.CPS;

                // Uses the string defaults: the P3 and ZJ strings are the text of the numbers
                // above, and Flat writes 0000001.
                param.Value = _defaultP3Dial;
                param.SetUiType(ParamUiType.NumberEdite);

            }
            else if (type == DialRuleType.IXSANIX)
            {
                param.DialRuleType = DialRuleType.IXSANIX;

                param.Value = _defaultFlatDial;
                param.SetUiType(ParamUiType.NumberEdite);

            }
            else if (type == DialRuleType.CPSZJ)
            {
                param.DialRuleType = DialRuleType.CPSZJ;

                param.Value = _defaultZJDial;
                param.SetUiType(ParamUiType.NumberEdite);

            }

            // This performs the same editor swap as Cb_SelectionChanged.
            FrameworkElement ele = DataUnitControlFactory._Instance.CreateElement(param, ElementMode.RossesUpdate);
            Grid grid = ele as Grid;
            UIElement ui = grid.Children[1];
            grid.Children.RemoveAt(1);
            ele = null;
            Grid parentgrid = cb.Parent as Grid;
            if (parentgrid != null)
            {
                parentgrid.Children.RemoveAt(1);
                parentgrid.Children.Insert(1, ui);
            }
        }



    }
}
