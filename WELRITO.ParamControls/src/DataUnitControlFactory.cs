/*
 * Turns each ParamBase into a WPF row. CreateElement picks a layout by ElementMode, builds a grid
 * with the name label in column 0, and gets the field from CreateUIElementContent, which maps the
 * param's UiType to a builder. Each builder places a new control in column 1, usually tags it with
 * the param, and either binds UiValue or pushes edits back from focus and selection handlers that
 * also set validation state. The field then gets a one-way Enable binding and the row a one-way
 * Visiable binding. Other public methods wrap table controls and lay rows out in panels and grids,
 * all through one shared instance.
 */
using LanguageTypeEnum = DBService.Common.EnumsDefine.LanguageType;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.Controls;
using WELRITO.Data.Helpers;
using WELRITO.ParamControls.Extentions;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
using WELRITO.ParamControls.OTAR;
using Microsoft.Win32;
using WELRITO.Data.DialService;
using System.Text.RegularExpressions;
using DotNet.Language;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using ItemsControl = System.Windows.Controls.ItemsControl;
using WELRITO.MessageManager;
using System.Windows.Input;
using WELRITO.Controls.Control.DiaInput;
using WELRITO.Controls.Control.IPBox;
using WELRITO.Framework.Common;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// Holds no state apart from the shared instance. Each call builds new controls, and the
    /// lambdas it attaches capture the param while the named handlers read it back from Tag, so a
    /// control stays tied to the param it was built for. WPF controls belong to the thread that
    /// creates them, so the results can only be used on the calling thread's dispatcher.
    /// </summary>
    public class DataUnitControlFactory
    {
        /// <summary>
        /// The instance is created lazily under a lock, with a second null check inside so two
        /// threads arriving together still build only one factory.
        /// </summary>
        private static object _lockObj = new object();

        /// <summary>
        /// Assigned only inside the _Instance getter and never cleared, so every caller shares the
        /// same factory for the life of the process.
        /// </summary>
        private static DataUnitControlFactory _instance = null;

        /// <summary>
        /// The outer null test lets every call after the first return without taking the lock.
        /// </summary>
        public static DataUnitControlFactory _Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_lockObj)
                    {
                        if (null == _instance)
                        {
                            _instance = new DataUnitControlFactory();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Builds one labelled row for a param. Normal puts the label and field side by side,
        /// AttachElement uses the narrower two-column grid, MarkText highlights markText in the
        /// label, ContainImage uses the 0.2/0.5 grid, and SingleElement returns the bare input
        /// control. Returns null and logs an error if no control could be built.
        /// </summary>
        public FrameworkElement CreateElement(ParamBase param, ElementMode mode = ElementMode.Normal,string markText="")
        {
            // The UI type is resolved once, before the mode switch, so the chosen layout never
            // affects which field control is built.
            var paramType = GetParamUiType(param);
            FrameworkElement element = null;
            // A mode value outside the five cases leaves element null and falls through to the
            // error log below.
            switch (mode)
            {
                case ElementMode.Normal: // 左右结构
                    // Because paramType is a ParamUiType and not an ElementMode, this call
                    // resolves to the private two-argument overload rather than back to this
                    // method.
                    element = CreateElement(param, paramType);
                    break;
                case ElementMode.AttachElement:// 上下结构
                    element = CreateAttachElement(param, paramType);
                    break;
                case ElementMode.MarkText:// 标记结构
                    element = CreateElementMarked(param, paramType, markText);
                    break;
                case ElementMode.ContainImage:// 左(，右(输入框)上遵图)结?
                    element = CreateImageElement(param, paramType);
                    break;
                case ElementMode.SingleElement://记录内容
                    // SingleElement returns the field with no label and no grid. The field still
                    // carries Grid.Column 1 and the margin from CreateUIElementContent, so a
                    // caller that drops it into its own grid finds it in column 1.
                    element = CreateUIElementContent(param, paramType);
                    break;
            }
            // For the four grid modes the builders always return a grid, even when the field
            // failed, so this branch is reached only through SingleElement or an unknown mode.
            if (null == element)
            {
                LogBuilder.Logger.Error(string.Format("CreateElement@1 error, Param ID:{0} ,AliasEn:{1}", param.Id, param.AliasEn));
                return null;
            }
            // Tag and the Visiable binding go on the outer element, so the whole row, label
            // included, hides together.
            element.Tag = param;
            // In SingleElement mode the control now carries both this Visiable binding and the
            // Enable binding added during content creation.
            AttachVisualDependencyProperty(element, param);
            return element;
        }

        #region 各种类型力工厂
        /// <summary>
        /// With stars 0.2 and 0.5 the label takes 0.2 / 0.7, about 29 percent of the width, and the
        /// field about 71 percent.
        /// </summary>
        private FrameworkElement CreateImageElement(ParamBase param,ParamUiType type)
        {
            // Column 0 holds the label and column 1 the field, which every content builder places
            // in Grid column 1.
            var parent = CreateGrid2(0.2, 0.5);
            // The row's DataContext is inherited by the field, so any binding inside it that has
            // no Source resolves against this param.
            parent.DataContext = param;
            parent.Tag = param;
            parent.Children.Add(CreateTextBlockName(param));
            parent.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 5, 0, 5));
            // When content creation fails only the label is added and the row is still returned,
            // so CreateElement receives a non-null element and does not log its own error.
            FrameworkElement element = CreateUIElementContent(param, type);
            if (null != element)
            {
                parent.Children.Add(element);
            }
            else
            {
                LogBuilder.Logger.Error(string.Format("CreateElementMarked error, Param ID:{0} ,AliasEn:{1}", param.Id, param.AliasEn));
            }
            return parent;
        }

        /// <summary>
        /// Follows the same steps as CreateImageElement but uses the wider four-column grid: label
        /// 35 percent, field 55 percent, and two 5 percent columns that nothing here fills.
        /// </summary>
        private FrameworkElement CreateElement(ParamBase param, ParamUiType type)
        {
            // Four star columns of 0.35, 0.55, 0.05 and 0.05; the field takes the 0.55 column.
            var parent = CreateGrid();
            parent.DataContext = param;
            parent.Tag = param;
            parent.Children.Add(CreateTextBlockName(param));
            // A left indent of 35 and a right indent of 50 pixels set the row inside its
            // container, and the 5-pixel top and bottom margins space consecutive rows apart.
            parent.SetValue(FrameworkElement.MarginProperty, new Thickness(35, 5, 50, 5));
            FrameworkElement element = CreateUIElementContent(param, type);
            if (null != element)
            {
                parent.Children.Add(element);
            }
            else
            {
                LogBuilder.Logger.Error(string.Format("CreateElement@2 error, Param ID:{0} ,AliasEn:{1}", param.Id, param.AliasEn));
            }
            return parent;
        }

        /// <summary>
        /// Called from CreateAttachParamElements, which puts alternate params into two side-by-side
        /// grids. The row uses a two-column 30/70 split with no trailing columns.
        /// </summary>
        private FrameworkElement CreateAttachElement(ParamBase param, ParamUiType type)
        {
            // Two star columns of 0.30 and 0.70 for the label and field.
            var parent = CreateAttachGrid();
            parent.DataContext = param;
            parent.Tag = param;
            parent.Children.Add(CreateTextBlockName(param));
            // Only a 4-pixel top and bottom margin is applied, with no left or right indent,
            // unlike the Normal row.
            parent.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 4, 0, 4));
            FrameworkElement element = CreateUIElementContent(param, type);
            if (null != element)
            {
                element.SetValue(FrameworkElement.MarginProperty, new Thickness(8, 0, 0, 0));
                parent.Children.Add(element);
            }
            else
            {
                LogBuilder.Logger.Error(string.Format("CreateElement@2 error, Param ID:{0} ,AliasEn:{1}", param.Id, param.AliasEn));
            }
            return parent;
        }

        /// <summary>
        /// Identical to the Normal row except for the label, which comes from
        /// CreateTextBlockNameMarked with markText.
        /// </summary>
        private FrameworkElement CreateElementMarked(ParamBase param, ParamUiType type, string markText)
        {
            var parent = CreateGrid();
            parent.DataContext = param;
            parent.Tag = param;
            parent.Children.Add(CreateTextBlockNameMarked(param, markText));
            parent.SetValue(FrameworkElement.MarginProperty, new Thickness(35, 5, 50, 5));
            FrameworkElement element = CreateUIElementContent(param, type);
            if (null != element)
            {
                parent.Children.Add(element);
            }
            else
            {
                LogBuilder.Logger.Error(string.Format("CreateElementMarked error, Param ID:{0} ,AliasEn:{1}", param.Id, param.AliasEn));
            }
            return parent;
        }
        #endregion


        #region 获得控件
        private ParamUiType GetParamUiType(ParamBase param)
        {
            // Enum.ToObject accepts any integer, including ones with no named ParamUiType member.
            // Such values reach the default case and get a plain text box.
            return (ParamUiType)Enum.ToObject(typeof(ParamUiType), param.UiType);
        }

        /// <summary>
        /// Callers pass the type obtained from GetParamUiType. Each builder reads the param itself
        /// for bounds, ranges and binding sources.
        /// </summary>
        private FrameworkElement CreateUIElementContent(ParamBase param, ParamUiType type)
        {
            //配置的时候无效
            if (!param.UIValidateResult.IsCorrect)
            {
                // A UI validation error left over from an earlier control is reset before
                // building, so the new field does not open in an error state. Only
                // UIValidateResult is touched here; each builder handles ValidationResult on its
                // own.
                param.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
            }
            FrameworkElement element = null;
            // Any exception while building, for example Convert.ToInt32 overflowing on a Max
            // beyond int range, is only logged at Debug. The method then returns whatever element
            // already exists, which is null if the failure came before creation, and the callers
            // log an error with the param id.
            try
            {
                // Each case only chooses a builder. Bounds that need converting are converted here
                // from Min, Max and Increase, so a conversion failure stops before any control
                // exists.
                switch (type)
                {
                    case ParamUiType.BinaryBit:// 二进制输入（位输入）
                        element = CreateTextBoxForDataArray(param);
                        break;
                    case ParamUiType.Text:// 标准文本框
                    case ParamUiType.Ip:// Ip类型
                        // Ip shares the plain, length-limited text box with Text. The IPBox
                        // control is built only for ConnBandTypeInput.
                        element = CreateTextBox(param);
                        break;
                    case ParamUiType.TextNoLength: // 无长度限制的文本框
                        // Passing false skips MaxLength, so the box accepts text of any length.
                        // The Len-based height rule in CreateTextBox still applies.
                        element = CreateTextBox(param, false);
                        break;
                    case ParamUiType.TextSpecial:// 特殊验证的文本框
                        // TextSpecial keeps the param's current ValidationResult instead of
                        // resetting it as the plain text box does.
                        element = CreateSpecialValidateTextBox(param);
                        break;
                    case ParamUiType.IntUpDown:// 整型的UpDown(UiType.IntUpDown, UiType.Bool, UiType.IntLogicChannel)
                    case ParamUiType.Bool:
                    case ParamUiType.IntLogicChannel:
                        // Bool and IntLogicChannel share the long spinner. Min, Max and Increase
                        // are converted with Convert.ToInt64, so a non-numeric or out-of-range
                        // value throws and is caught below.
                        var l_max = Convert.ToInt64(param.Max);
                        var l_min = Convert.ToInt64(param.Min);
                        var l_increase = Convert.ToInt64(param.Increase);
                        element = CreateLongUpDown(param, l_min, l_max, l_increase);
                        break;
                    case ParamUiType.IntTuple://整型Tuple的LongUpDown（UiType.IntTuple）
                        // IntTuple converts to Int32. A bound outside int range throws
                        // OverflowException here rather than being clamped.
                        var max = Convert.ToInt32(param.Max);
                        var min = Convert.ToInt32(param.Min);
                        var increase = Convert.ToInt32(param.Increase);
                        // IntTuple gets the int spinner rather than the long spinner used by the
                        // three cases above.
                        element = CreateIntegerUpDown(param, min, max, increase);
                        break;
                    case ParamUiType.SingleRangeUpDown:// 单浮单精度的UpDown
                        // Single and double bounds are parsed with NumberExtension.Culture rather
                        // than the UI culture, so the decimal separator in the stored Min, Max and
                        // Increase does not depend on the user's locale.
                        var f_max = Convert.ToSingle(param.Max, NumberExtension.Culture);
                        var f_min = Convert.ToSingle(param.Min, NumberExtension.Culture);
                        var f_increase = Convert.ToSingle(param.Increase, NumberExtension.Culture);
                        // Float bounds feed a spinner whose buttons are hidden; see
                        // CreateSingleUpDown.
                        element = CreateSingleUpDown(param, f_min, f_max, f_increase);
                        break;
                    case ParamUiType.DoubleRangeUpDown:// 双精度的UpDown (UiType.DoubleRangeUpDown)
                    case ParamUiType.DoubleRangeUpDownNoButton:
                        var d_max = Convert.ToDouble(param.Max, NumberExtension.Culture);
                        var d_min = Convert.ToDouble(param.Min, NumberExtension.Culture);
                        var d_increase = Convert.ToDouble(param.Increase, NumberExtension.Culture);
                        // The UI type is passed on so that DoubleRangeUpDownNoButton can hide the
                        // buttons when CreateDoubleUpDown takes its spinner path.
                        element = CreateDoubleUpDown(param, d_min, d_max, d_increase, type );
                        break;
                    case ParamUiType.RangeComboBox:// 单音节组合框
                        element = CreateRangeComboBox(param);
                        break;
                    case ParamUiType.ComboBox:// 多音节组合框
                        // ComboBox and LimitedEditableComboBox share one builder. They differ only
                        // in the editable flag and its lost-focus fallback.
                        element = CreateComboBox(param);
                        break;
                    case ParamUiType.CommonEditCombo:
                        element = CreateCommonEditComboBox(param);
                        break;
                    case ParamUiType.LimitedEditableComboBox:// 可编辑的组合框
                        element = CreateComboBox(param, true);
                        break;
                    case ParamUiType.EditCombo://带选择范围的多音节可编辑组合框 (UiType.EditCombo, UiType.EditUnSelectCombo)
                    case ParamUiType.EditUnSelectCombo:
                        // EditCombo and EditUnSelectCombo get the same editable range combo;
                        // nothing here tells them apart.
                        element = CreateRangeEditComBoxCtl(param);
                        break;
                    case ParamUiType.Block:
                        // Block gets the same length-limited text box as Text.
                        element = CreateTextBox(param);
                        break;
                    case ParamUiType.DiaInputComboBox:
                        element = CreateDialInputBox(param);//Range UiType.DiaInputComboBox
                        break;
                    case ParamUiType.Regex:
                        // Regex, RegexStar and HexType all take their pattern from RegexString but
                        // bind different things: UiValue, the raw Value, or nothing.
                        element = CreateRegexTextBoxControl(param, param.RegexString);
                        break;
                    case ParamUiType.RegexStar:
                        element = CreateRegexStarTextBoxControl(param, param.RegexString);
                        break;
                    case ParamUiType.HexType:
                        element = CreateHexTypeControl(param, param.RegexString);
                        break;
                    case ParamUiType.BinaryNoLenLimit:
                        // Min and Max are converted here without NumberExtension.Culture, unlike
                        // the float and double cases, and no bit count is passed.
                        element = CreateBinaryTextBox(param, Convert.ToInt32(param.Min), Convert.ToInt32(param.Max));
                        break;
                    case ParamUiType.Tooggle:
                        element = CreateToggleCheckBoxControl(param);
                        break;
                    case ParamUiType.DGCEditCombox:
                        // DGCEditCombox binds the raw Value through a converter instead of
                        // UiValue; see CreatEditeComboBox.
                        element = CreatEditeComboBox(param);
                        break;
                    case ParamUiType.HttpRegexUpdateOptionalInput: //http server
                        // The HTTP server type reuses the Regex text box with the param's own
                        // pattern.
                        element = CreateRegexTextBoxControl(param, param.RegexString);
                        break;
                    case ParamUiType.DateRangeSelectInput: /// 定时关机
                        // DateRangeSelectInput binds only for a four-part VirtualParam; see
                        // CreateDateRangerControl.
                        element = CreateDateRangerControl(param);
                        break;
                    case ParamUiType.TimeInput: /// 定时关机
                        // TimeInput binds only for a six-part VirtualParam; see
                        // CreateUserDateTimerControl.
                        element = CreateUserDateTimerControl(param);
                        break;
                    case ParamUiType.DoublePWDInput: /// 密码输入框
                        element = CreatePasswordControl(param);
                        break;
                    case ParamUiType.ConnBandTypeInput: /// IP段设定控件类型
                        element = CreateIPBoxControl(param);
                        break;
                    case ParamUiType.OneTouchCallId: /// cc专用号码，只能输入数字
                        element = CreateOneTouchCallIdCombobox(param);
                        break;
                    case ParamUiType.NoneDisplay: /// 从参数设置界面过来的当前值
                        // NoneDisplay shows only a localized placeholder and never writes to the
                        // param.
                        element = CreateNoneDisplay(param);
                        break;
                    case ParamUiType.FullDialInput: /// 全呼的值
                        element = CreateFullCallComboBox(param);
                        break;
                    case ParamUiType.OtarParameterFile: /// OTAR parameters file comfiguration
                        // The OTAR row has browse and import buttons and no value binding.
                        element = CreateOTARBrowseButton(param);
                        break;
                    default:
                        element = CreateTextBox(param);
                        break;
                }
                // This margin is applied to every content control. CreateAttachElement later
                // overwrites it with its own 8-pixel left margin, so that assignment must stay
                // after this call.
                element.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 0, 5, 0));
                // 设置Enable依赖属性
                AttachEnableDependencyProperty(element, param);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Debug(string.Format("[{0}]", ex.InnerException));
            }
            // A null result makes the grid builders log and keep only the label, and makes
            // SingleElement mode return null from CreateElement.
            return  element;
        }

        /// <summary>
        /// ip box 
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private FrameworkElement CreateIPBoxControl(ParamBase param)
        {
            // The IP box edits UiValue as text, two way.
            var ipbBox = new IPBox();
            // Column 1 is the field column in all three row grids, and each row grid has one
            // implicit row, so every field builder places its control at column 1, row 0.
            ipbBox.SetValue(Grid.ColumnProperty, 1);
            ipbBox.SetValue(Grid.RowProperty, 0);
            ipbBox.Tag = param;
            Binding binding = new Binding("UiValue");
            binding.Source = param;
            binding.Mode = BindingMode.TwoWay;
            ipbBox.SetBinding(IPBox.TextProperty, binding);
            return ipbBox;
        }

        /// <summary>
        /// passwordbox 
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private FrameworkElement CreatePasswordControl(ParamBase param)
        {
            // param.Value is read for its length further down, so a null Value throws there.
            // CreateUIElementContent catches the exception and the row keeps only its label.
            var passWordboxControl = new PasswordControl();
            // For listed ids the eye button is hidden and a mouse press opens a separate password
            // dialog instead of revealing the text. The flag keeps the handler from being attached
            // twice to the same control.
            if (SpecialParamCenter.NeedHideEyeBtnPassWordPbs.Contains(param.Id))
            {
                passWordboxControl.IsEyeEnable = false;
                if (!passWordboxControl.IsMousDownChangedAdd)
                {
                    passWordboxControl.PreviewMouseDown += MouseDownChanged;
                    passWordboxControl.IsMousDownChangedAdd = true;
                }
            }
            passWordboxControl.SetValue(Grid.ColumnProperty, 1);
            passWordboxControl.SetValue(Grid.RowProperty, 0);
            // Tag must be set before the bindings below, because each one takes
            // passWordboxControl.Tag as its Source.
            passWordboxControl.Tag = param;
            // Unlike most builders here, the password text binds the raw Value, not UiValue, so
            // the control edits the stored string directly.
            Binding binding = new Binding("Value");
            binding.Source = passWordboxControl.Tag;
            binding.Mode = BindingMode.TwoWay;
            passWordboxControl.SetBinding(PasswordControl.TextProperty, binding);
            // MaxLength and the input pattern follow Len and RegexString through two-way bindings,
            // so a change to either on the param reaches the control after creation.
            Binding maxLengthBinding = new Binding("Len");
            maxLengthBinding.Source = passWordboxControl.Tag;
            maxLengthBinding.Mode = BindingMode.TwoWay;
            passWordboxControl.SetBinding(PasswordControl.MaxLengthProperty, maxLengthBinding);
            Binding patternBinding = new Binding("RegexString");
            patternBinding.Source = passWordboxControl.Tag;
            patternBinding.Mode = BindingMode.TwoWay;
            passWordboxControl.SetBinding(PasswordControl.PatternProperty, patternBinding);
            // Copied once rather than bound, so a later change to IsAllowValueEmpty does not reach
            // this control.
            passWordboxControl.IsAllowEmpty = param.IsAllowValueEmpty;
            // Control_ValidChanged finds the param through Tag, so Tag has to be set before this
            // handler can ever fire.
            passWordboxControl.ValidChangedEvent += Control_ValidChanged;
            Binding bindingPatterin = new Binding("EndInputRegexString");
            bindingPatterin.Source = passWordboxControl.Tag;
            bindingPatterin.Mode = BindingMode.TwoWay;
            passWordboxControl.SetBinding(PasswordControl.EndInputPatternProperty, bindingPatterin);
            // Default mode lets the target property's own metadata decide the direction of the
            // CanChangeInputMethod binding.
            Binding bindingchangeInput = new Binding();
            bindingchangeInput.Source = passWordboxControl.Tag;
            bindingchangeInput.Path = new PropertyPath("CanChangeInputMethod");
            bindingchangeInput.Mode = BindingMode.Default;
            passWordboxControl.SetBinding(PasswordControl.CanChangeInputMethodProperty, bindingchangeInput);
            passWordboxControl.CanShowPwd = true;
            // The height grows with the current value's length, measured once at creation. Lengths
            // 30 to 59 give height 60, 60 and above give 100, and shorter values keep the default.
            if (param.Value.Length >= 30 && param.Value.Length < 60)
            {
                passWordboxControl.Height = 60;
                passWordboxControl.VerticalContentAlignment = VerticalAlignment.Top;
            }
            if (param.Value.Length >= 60)
            {
                passWordboxControl.Height = 100;
                passWordboxControl.VerticalContentAlignment = VerticalAlignment.Top;
            }
            return passWordboxControl;
        }

        /// <summary>
        /// 弹出框的鼠标单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void MouseDownChanged(object sender, MouseButtonEventArgs args)
        {
            // This handler is attached only to PasswordControl instances in CreatePasswordControl,
            // so sender is one of them.
            PasswordControl selectControl = sender as PasswordControl;
            var param = (selectControl.Tag as ParamBase);
            if (null == param)
            {
                return;
            }
            // A confirmed dialog writes both the param and the control text directly, because the
            // value does not pass through the control's own input.
            var passwordResult = PassWordBoxHelper.Show(param.Alias, PopWinFun.EditTPD);
            // Any other result, such as a cancelled dialog, leaves both the param and the box
            // unchanged. args.Handled is never set, so the press still continues to the control
            // after the dialog closes.
            if (passwordResult.passWordResult == PassWordResult.OK)
            {
                param.Value = passwordResult.userInputePwd;
                selectControl.Text = passwordResult.userInputePwd;
            }
        }

        /// <summary>
        /// 密码框验证事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isCorrect"></param>
        void Control_ValidChanged(object sender, bool isCorrect)
        {
            // sender is the PasswordControl wired in CreatePasswordControl. Its Tag holds the
            // param whose UIValidateResult is updated.
            ParamBase control = (sender as PasswordControl).Tag as ParamBase;
            if (null == control)
            {
                return;
            }
            // The password control reports a pattern mismatch; it is recorded as a Regex error and
            // any other state returns to Normal.
            if (!isCorrect)
            {
                control.UIValidateResult.ErrorType = ErrorTypeEnum.Regex;
                return;
            }
            control.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
        }

        /// <summary>
        /// 日期输入框
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private FrameworkElement CreateDateRangerControl(ParamBase param)
        {
            // Tag is set before the type checks, so even an unbound span control carries its
            // param.
            var dataSpanControl = new DateSpanUserControl(); 
            dataSpanControl.SetValue(Grid.ColumnProperty, 1);
            dataSpanControl.SetValue(Grid.RowProperty, 0);
            dataSpanControl.Tag = param;
            if (!(param is VirtualParam))
            {
                return dataSpanControl;
            }
            var pb = (param as VirtualParam);
            // Binding happens only for a VirtualParam with exactly four parts, in order day, hour,
            // minute, second. Anything else gets an unbound control.
            if (pb.RealParams.Count != 4)
            {
                return dataSpanControl;
            }
            // Each of the four span fields binds two way to its own part's UiValue. The composite
            // param's UiValue is not bound here.
            Binding bindingDay = new Binding("UiValue");
            bindingDay.Source = pb.RealParams[0];
            bindingDay.Mode = BindingMode.TwoWay;
            dataSpanControl.SetBinding(DateSpanUserControl.DayProperty, bindingDay);
            Binding bindingHour = new Binding("UiValue");
            bindingHour.Source = pb.RealParams[1];
            bindingHour.Mode = BindingMode.TwoWay;
            dataSpanControl.SetBinding(DateSpanUserControl.HourProperty, bindingHour);
            Binding bindingMinute = new Binding("UiValue");
            bindingMinute.Source = pb.RealParams[2];
            bindingMinute.Mode = BindingMode.TwoWay;
            dataSpanControl.SetBinding(DateSpanUserControl.MinuteProperty, bindingMinute);
            Binding bindingSecond = new Binding("UiValue");
            bindingSecond.Source = pb.RealParams[3];
            bindingSecond.Mode = BindingMode.TwoWay;
            dataSpanControl.SetBinding(DateSpanUserControl.SecondProperty, bindingSecond);

            bool isVisible = false;
            // The composite is enabled only when every part is enabled; one disabled part disables
            // the whole control.
            isVisible = !pb.RealParams.Any(x => !x.Enable);
            // Writing Enable changes the composite param itself. The Enable binding is attached
            // after this method returns, so the control starts from the value computed here.
            pb.Enable = isVisible;

            // For example, part defaults 1, 2, 30 and 0 give "1d 2h 30m 0s".
            string value = string.Format("{0}d {1}h {2}m {3}s", pb.RealParams[0].DefaultValue, pb.RealParams[1].DefaultValue, pb.RealParams[2].DefaultValue, pb.RealParams[3].DefaultValue);
            // DefaultValue is overwritten each time the control is built, so it reflects the
            // parts' defaults at that moment.
            pb.DefaultValue = value;
            return dataSpanControl;
        }

        private FrameworkElement CreateUserDateTimerControl(ParamBase param)
        {
            // The picker edits the date through the composite param's UiValue, unlike the date
            // span, which binds each part separately.
            var userTimeControl = new CalendarPicker();
            userTimeControl.SetValue(Grid.ColumnProperty, 1);
            userTimeControl.SetValue(Grid.RowProperty, 0);
            if (!(param is VirtualParam))
            {
                return userTimeControl;
            }
            var pb = (param as VirtualParam);
            // The picker is returned unbound and untagged unless the param is a VirtualParam with
            // exactly six parts, in order year, month, day, hour, minute, second.
            if (pb.RealParams.Count != 6)
            {
                return userTimeControl;
            }
            userTimeControl.Tag = param;
            // The zero-date fill must happen before the binding is created, so the picker's first
            // read of UiValue already sees the filled parts.
            UpdateDateParam(pb, pb.RealParams);  
            // The picker reads and writes the composite's UiValue; none of the six parts is bound
            // individually.
            Binding bindingDateTime = new Binding("UiValue");
            bindingDateTime.Source = pb;
            bindingDateTime.Mode = BindingMode.TwoWay;
            userTimeControl.SetBinding(CalendarPicker.DateTimeProperty, bindingDateTime);

            bool isVisible = false;
            isVisible = !pb.RealParams.Any(x => !x.Enable);
            // The same all-parts-enabled rule as the date span applies: one disabled part disables
            // the whole picker.
            pb.Enable = isVisible;      
            // The default is built from the parts' own DefaultValue strings without padding. For
            // example, parts "2000", "1", "1", "0", "0", "0" give "2000-1-1 0:0:0".
            string value = string.Format("{0}-{1}-{2} {3}:{4}:{5}", pb.RealParams[0].DefaultValue,
                pb.RealParams[1].DefaultValue, pb.RealParams[2].DefaultValue, pb.RealParams[3].DefaultValue,pb.RealParams[4].DefaultValue, pb.RealParams[5].DefaultValue);
            // DefaultValue is rebuilt on every call, as in the date span.
            pb.DefaultValue = value; 
            return userTimeControl;
        }

        private void UpdateDateParam(VirtualParam virtualParam, List<ParamBase> parambases)
        {
            // A null list returns at once; no other input check is made.
            if (null == parambases) return;
            // The year, month and day are filled in only for six-part params whose first three raw
            // values are the zero strings "0000", "00" and "00". Four-part lists and any other
            // six-part values are left untouched.
            if ((parambases.Count != 4) &&
                (parambases.Count == 6 && parambases[0].Value == UInt32.MinValue.ToString("x4") &&
                 parambases[1].Value == byte.MinValue.ToString("x2") &&
                 parambases[2].Value == byte.MinValue.ToString("x2")))
            {
                // Only virtual ids -31 and -30 get the fixed fill values; any other id keeps its
                // zero date.
                if (virtualParam.Id == -31)// 进入待机时间
                {
                    // Both fills assign the raw Value of all six parts, including the hour, minute
                    // and second, which the zero test above does not look at.
                    parambases[0].Value = "2037";
                    parambases[1].Value = "12";
                    parambases[2].Value = "31";
                    parambases[3].Value = "23";
                    parambases[4].Value = "59";
                    parambases[5].Value = "59";
                }
                else if (virtualParam.Id == -30)// 进入载频跳频信道的时间
                {
                    parambases[0].Value = "2000";
                    parambases[1].Value = "1";
                    parambases[2].Value = "1";
                    parambases[3].Value = "0";
                    parambases[4].Value = "0";
                    parambases[5].Value = "0";
                }
            }
        }

        /// <summary>
        /// 拨号输入框
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private NewDiaInputBox CreateDialInputBox(ParamBase param)
        {
            // The dial box receives UiValue once; no binding is set, so later changes on either
            // side are not synced here.
            var dialControl = new NewDiaInputBox() { Tag = param, UIValue = param.UiValue };
            dialControl.SetValue(Grid.ColumnProperty, 1);
            dialControl.SetValue(Grid.RowProperty, 0);
            return dialControl;
        }

        private void setNormalHeight(ComboBox cboxContent)
        {
            // Despite the method name, only the vertical alignment is set, and only when
            // GlobalVraiable.nrmThemes is null.
            if(GlobalVraiable.nrmThemes!=null)
            {
                return;
            }
            cboxContent.VerticalAlignment = VerticalAlignment.Center;
        }

        private bool SetSelect(ParamBase param, string uiValue)
        {
            // The comparison trims both sides and is ordinal and case-sensitive, so " On" matches
            // "On" but "on" does not. A null uiValue gives false.
            if (uiValue != null && uiValue.Trim() == param.UiValue.Trim())
            {
                return true;
            }
            return false;
        }

        CheckBox CreateToggleCheckBoxControl(ParamBase param)
        {
            // The check box edits a two-label param: checked stands for one label and unchecked
            // for the other, and the converter maps between them and UiValue.
            CheckBox ctl = new CheckBox();
            
            var uirangeDatas = param.CollectionRange;
            var  uivalues = from p in uirangeDatas.Values orderby p.Key select p.Key;
            var uivaluesList = uirangeDatas.GetUIDatas();
            uivaluesList.Sort((m, n) => { return string.Compare(n, m, StringComparison.OrdinalIgnoreCase); });
            Dictionary<bool, string> dicTemp = new Dictionary<bool, string>();
            // When the range has raw keys "0" and "1", their labels are used for off and on.
            // Otherwise the UI labels are sorted descending, ignoring case, and the first becomes
            // the on label and the second the off label. At least two labels are expected either
            // way.
            if (uirangeDatas.Values.ContainsKey("0") && uirangeDatas.Values.ContainsKey("1"))
            {
                //下面UI值域中的"0"和"1"是为了别的功能用的，这主要是为了语言包显示
                dicTemp.Add(true, uirangeDatas.Values["1"]);
                dicTemp.Add(false, uirangeDatas.Values["0"]);
            }
            else
            {
                // For example, labels On and Off sort descending as On, Off, so checked means On.
                // With fewer than two labels this index throws, and CreateUIElementContent catches
                // it and returns null.
                dicTemp.Add(true, uivaluesList[0]);
                dicTemp.Add(false, uivaluesList[1]);
            }
            // Sorting rebuilds the dictionary with the same two key and label pairs, so looking up
            // true or false gives the same labels as before.
            dicTemp = dicTemp.OrderByDescending(data => data.Value).ToDictionary(x => x.Key, x => x.Value);
            // TryFindResource returns null when the key is missing, and the check box then keeps
            // its default style.
            var styleTemp = Application.Current.TryFindResource("ToggleCheckBoxStyle") as Style;
            ctl.Style = styleTemp;
            // The helper's attached properties make an open-and-close switch 50 wide and 20 high.
            // The checked background is parsed from the hex string by BrushConverter.
            CheckBoxHelper.SetCheckBoxStyle(ctl, CheckBoxStyle.OpenAndClose);
            CheckBoxHelper.SetBoxHeight(ctl, 20);
            CheckBoxHelper.SetBoxWidth(ctl, 50);
            var mainColorString = "#469FFF";
            CheckBoxHelper.SetCheckedBackground(ctl, (Brush)(new BrushConverter().ConvertFrom(mainColorString)));

            ctl.SetValue(Grid.ColumnProperty, 1);
            ctl.SetValue(Grid.RowProperty, 0);
            ctl.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            ctl.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);

            ctl.Tag = param;
            Binding binding = new Binding();
            binding.Source = param;
            binding.Path = new PropertyPath("UiValue");
            binding.Mode = BindingMode.TwoWay;
            // The bool-to-label map is passed as the converter parameter, so checking the box
            // writes the matching label to UiValue.
            binding.Converter = new Int2BoolConverter();
            binding.ConverterParameter = dicTemp;
            ctl.SetBinding(CheckBox.IsCheckedProperty, binding);

            return ctl;
        }

        RadioCheckBox CreateRadioItemsControl(ParamBase param)
        {
            // Here index 0 of the descending labels becomes the close content and false, and index
            // 1 the open content and true. This is the reverse of the toggle's fallback, which
            // maps index 0 to true. Fewer than two labels throws.
            RadioCheckBox ctl = new RadioCheckBox();
             
            var uirangeDatas  = param.CollectionRange;
            var  uivalues = from p in uirangeDatas.Values orderby p.Key select p.Key;
            var uivaluesList = uirangeDatas.GetUIDatas();
            uivaluesList.Sort((m, n) => { return string.Compare(n, m, StringComparison.OrdinalIgnoreCase); });
            Dictionary<bool, string> dicTemp = new Dictionary<bool, string>();
             
            ctl.OpenContent = uivaluesList[1];
            ctl.CloseContent = uivaluesList[0];
            dicTemp.Add(false, uivaluesList[0]);
            dicTemp.Add(true, uivaluesList[1]);
                
            dicTemp = dicTemp.OrderByDescending(data => data.Value).ToDictionary(x => x.Key, x => x.Value);
            // When the RadioCheckBox style is not found, the package's CheckBoxStyle.xaml is
            // merged into the application resources and looked up again. The merge stays in
            // Application.Current.Resources, so later calls find the style at once.
            var styleTemp = Application.Current.TryFindResource("RadioCheckBox") as Style;
            if (styleTemp == null)
            {
                Uri uri = new Uri("/WELRITO.ParamControls;component/Style/CheckBoxStyle.xaml", UriKind.Relative);
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = uri });
                styleTemp = Application.Current.TryFindResource("RadioCheckBox") as Style;
            }
            ctl.Style = styleTemp;

            ctl.SetValue(Grid.ColumnProperty, 1);
            ctl.SetValue(Grid.RowProperty, 0);
            ctl.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            ctl.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);

            ctl.Tag = param;
            Binding binding = new Binding();
            binding.Source = param;
            binding.Path = new PropertyPath("UiValue");
            binding.Mode = BindingMode.TwoWay;
            binding.Converter = new Int2BoolConverter();
            binding.ConverterParameter = dicTemp;
            ctl.SetBinding(CheckBox.IsCheckedProperty, binding);

            return ctl;
        }

        ItemsControl CreateItemsControl(ParamBase param)
        {
            // Builds one RadioItem per UI label, sorted descending, and checks the item whose
            // label equals UiValue. With no CollectionRange the list stays empty.
            var itemControls = new ItemsControl();

            var tempItems = new ObservableCollection<RadioItem>();

            // 复选框问题位置
             if (param.CollectionRange != null)
             {
                var uivaluesList = param.CollectionRange.GetUIDatas();
                uivaluesList.Sort((m, n) => { return string.Compare(n, m, StringComparison.OrdinalIgnoreCase); });
                foreach (var temp in uivaluesList)
                 {
                     // Each item is given the owning ItemsControl. Temp_SelectChangedEvent expects
                     // that control as its parent argument to reach the sibling items.
                     var readDeviceChannel = new RadioItem(itemControls)
                     {
                         IsChecked = SetSelect(param, temp),
                         Content = temp,
                         Tag = param
                     };
                     readDeviceChannel.SelectChangedEvent += Temp_SelectChangedEvent;
                     tempItems.Add(readDeviceChannel);
                 }
             }
             itemControls.ItemsSource = tempItems;

             // Uses the same on-demand merge as the radio style: ItemsControlStyles.xaml is added
             // to the application resources only when the template key is missing.
             var itemTemplate = Application.Current.TryFindResource("ItemTemplateKey") as DataTemplate;
             if (null == itemTemplate)
             {
                 Uri uri = new Uri("/WELRITO.ParamControls;component/Style/ItemsControlStyles.xaml", UriKind.Relative);
                 Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = uri });
                 itemTemplate = Application.Current.TryFindResource("ItemTemplateKey") as DataTemplate;
             }
             itemControls.ItemTemplate = itemTemplate;

             var itemsPanelTemplate = Application.Current.TryFindResource("ItemsPanelTemplateKey") as ItemsPanelTemplate;
             if (null == itemTemplate)
             {
                 Uri uri = new Uri("/WELRITO.ParamControls;component/Style/ItemsControlStyles.xaml", UriKind.Relative);
                 Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = uri });
                 itemsPanelTemplate = Application.Current.TryFindResource("ItemsPanelTemplateKey") as ItemsPanelTemplate;
             }
             itemControls.ItemsPanel = itemsPanelTemplate;

            itemControls.SetValue(Grid.ColumnProperty, 1);
            itemControls.SetValue(Grid.RowProperty, 0);
            itemControls.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            itemControls.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);

            itemControls.Tag = param;
            return itemControls;
        }

        /// <summary>
        /// RadioItem的事件,这是唯一的绕过TwoWay更新的地方,请确保text一个是有序的？
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="parent"></param>
        /// <param name="e"></param>
        void Temp_SelectChangedEvent(object sender, object parent, EventArgs e)
        {
            // Each null check returns quietly, so an item without a param in Tag, or without an
            // ItemsControl parent, changes nothing.
            RadioItem item = sender as RadioItem;
            if (null == item)
            {
                return;
            }
            var param = item.Tag as ParamBase;
            if (null == param)
            {
                return;
            }

            ItemsControl itemcontrol = parent as ItemsControl;

            if (null == itemcontrol)
            {
                return;
            }
            // UiValue is set straight from the clicked label. The check marks are then re-synced
            // from UiValue, not from the clicked item.
            param.UiValue = item.Content;
            var lisViews = itemcontrol.ItemsSource as ObservableCollection<RadioItem>;
            
            if ((null != lisViews) && (lisViews.Count > 0))
            {
                // The match uses whatever UiValue holds after the assignment. If the param stores
                // different text than the label, no item matches and no check mark changes.
                var selectItem= (from p in lisViews where p.Content == param.UiValue select p).FirstOrDefault();
                if (null != selectItem)
                { 
                    // 高代价处理
                    var selectTask = from p in lisViews.ToList() where p != selectItem select p;
                    // Selection is kept single by hand: for items A, B and C with B matched, A and
                    // C are unchecked and then B is checked.
                    selectTask.ToList().ForEach(x => x.IsChecked = false);
                    selectItem.IsChecked = true; 
                }
            }
        }

        /// <summary>
        /// 组合框
        /// </summary>
        /// <param name="param"></param>
        /// <param name="isEditable"></param>
        /// <returns></returns>
        private ComboBox CreateComboBox(ParamBase param, bool isEditable = false)
        {
            // Serves ComboBox and LimitedEditableComboBox. Virtual params are driven by index; all
            // others by a two-way UiValue binding.
            ComboBox cboxContent = new ComboBox();
            cboxContent.IsEditable = isEditable;
            setNormalHeight(cboxContent);
            //配置的时候无效
            if (null != param)
            {
                if (!param.UIValidateResult.IsCorrect)
                {
                    param.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
                }
            }
          
            // On leaving an editable combo: non-blank text is applied if SetUIValue accepts it. If
            // not, the current UiValue is re-applied, and if even that fails the value falls back
            // to Min. Blank text changes nothing.
            if (isEditable)
            {
                cboxContent.LostFocus += (s, e) =>
                {
                    bool res = true;
                    var control = e.Source as ComboBox;
                    // str holds the text exactly as typed, so the first SetUIValue attempt tries
                    // that text before any fallback.
                    string str = control.Text;
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        res = param.SetUIValue(str, true);
                    }
                 
                    // For example, the text abc is rejected, so the current UiValue, say 5, is
                    // applied again and shown. Only if 5 is rejected as well does Min replace both
                    // the param value and the text.
                    if (!res)
                    {
                        str = param.UiValue;
                        res = param.SetUIValue(str, true);
                        if (!res)
                        {
                            param.SetUIValue(param.Min.ToString(), true);
                            control.Text = param.Min.ToString();
                        }
                        else
                        {
                            control.Text = str;
                        }
                    }
                };
            }
            cboxContent.SelectionChanged += (s, e) =>
            {
                ComboBox control = s as ComboBox;
                if (null == control)
                {
                    return;
                }
                // Only virtual params are pushed from here, index first and then value.
                // Non-virtual params are updated through the TwoWay SelectedValue binding set
                // below.
                if (param is VirtualParam)
                {
                    (param as VirtualParam).SetSelectionIndex(control.SelectedIndex);

                    // The index has already been passed on at this point, so a cleared selection
                    // still gives index -1 to the virtual param even though the return below
                    // leaves UiValue unchanged.
                    object content = control.SelectedValue;
                    if (null == content)
                    {
                        return;
                    }
                    param.UiValue = content.ToString();
                }
            };
            cboxContent.SetValue(Grid.ColumnProperty, 1);
            cboxContent.SetValue(Grid.RowProperty, 0);
            cboxContent.Tag = param;
            if (!(param is VirtualParam))
            {
               
                // An out-of-range raw value is reset to the default before binding, so the combo
                // never first shows a value outside its list. LimitedEditableComboBox and params 1
                // and 77 keep their value as is.
                if (!param.IsRamValueInRange(param.Value) && 
                    param.UiType != ParamUiType.LimitedEditableComboBox &&
                    param.Id != 1 &&
                    param.Id != 77)
                {
                    param.Value = param.DefaultValue;
                }
                
                // With no SelectedValuePath the selected value is the item itself, here a label
                // from UIValues, so UiValue and the list must hold the same text for an item to be
                // selected.
                Binding uiValueBinging = new Binding();
                uiValueBinging.Source = param;
                uiValueBinging.Path = new PropertyPath("UiValue");
                uiValueBinging.Mode = BindingMode.TwoWay;
                cboxContent.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, uiValueBinging);
                Binding uiValuesBinding = new Binding();
                uiValuesBinding.Source = param;
                uiValuesBinding.Path = new PropertyPath("UIValues");
                uiValuesBinding.Mode = BindingMode.OneWay;
                cboxContent.SetBinding(ItemsControl.ItemsSourceProperty, uiValuesBinding);

                // Text is written from UiValue so that an editable combo shows the value even when
                // it is not among the items.
                cboxContent.Text = param.UiValue;
                //1.UImax值域取值和RAM值域编码不统一的时候，这段代码就显示不出来了
                if ((null == cboxContent.SelectedValue))
                {
                    cboxContent.Text = param.UiValue;
                }
            }
            else
            {
                // Virtual params are positioned by index alone; no value or item binding is set
                // for them here.
                cboxContent.SelectedIndex = (param as VirtualParam).CurrentIndexOnSource;
            }
            return cboxContent;
        }

        private CommonEditComboBox CreateCommonEditComboBox(ParamBase param)
        {
            // An always-editable combo whose list and length cap come from the param. Typed or
            // chosen text reaches UiValue only through PreText.
            CommonEditComboBox cboxContent = new CommonEditComboBox();
            cboxContent.IsEditable = true;
            // The length cap comes from Len, and empty input is allowed only when the param allows
            // an empty value.
            cboxContent.MaxLength = param.Len;
            // IsAllowValueEmpty is copied once, so changing it later does not reach the combo.
            cboxContent.IsAllowEmpty = param.IsAllowValueEmpty;
            setNormalHeight(cboxContent);
            //配置的时候无效
            if (null != param)
            {
                if (!param.UIValidateResult.IsCorrect)
                {
                    param.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
                }
            }

            cboxContent.SetValue(Grid.ColumnProperty, 1);
            cboxContent.SetValue(Grid.RowProperty, 0);
            cboxContent.Tag = param;
            Binding uiValueBinging = new Binding();
            uiValueBinging.Source = param;
            uiValueBinging.Path = new PropertyPath("UiValue");
            uiValueBinging.Mode = BindingMode.TwoWay;
            // UiValue goes through PreText rather than Text.
            cboxContent.SetBinding(CommonEditComboBox.PreTextProperty, uiValueBinging);
            Binding uiValuesBinding = new Binding();
            uiValuesBinding.Source = param;
            uiValuesBinding.Path = new PropertyPath("UIValues");
            uiValuesBinding.Mode = BindingMode.OneWay;
            // UIValues fills the drop-down one way; picking an item never changes the list.
            cboxContent.SetBinding(ItemsControl.ItemsSourceProperty, uiValuesBinding);
            return cboxContent;
        }

        /// <summary>
        /// 可选框
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private EditComboBox CreateRangeEditComBoxCtl(ParamBase param)
        {
            // An editable combo checked against the param's increase ranges and pattern. Typed
            // text is committed when keyboard focus is lost, and picked items are committed at
            // once.
            EditComboBox cboxContent = new EditComboBox();
            // The point-value popup follows the param's own setting.
            cboxContent.IsShowPointValuePopup = param.IsShowPointValueRange;
            setNormalHeight(cboxContent);
            //配置的时候无效
            if (null != param)
            {
                if (!param.UIValidateResult.IsCorrect)
                {
                    param.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
                }
            }

            // The pattern and the ranges are read once here. The pattern is also bound further
            // down but the ranges are not, so later changes to IncreaseRangeDatas do not reach
            // this control.
            cboxContent.RegexString = param.RegexString;  // 正则表达式用于输入框的验证
            // GetIncreaseRange also sets MatchIntervalRanges on the same combo, so both properties
            // end up holding the same MathRange objects.
            cboxContent.MathRanges = this.GetIncreaseRange(param, cboxContent);
            // A valid entry is committed and then written back from UiValue, so the box shows the
            // param's own formatting. An invalid one is an empty-value error when empty input is
            // not allowed, and a range error otherwise.
            cboxContent.LostKeyboardFocus += (s, e) =>
            {
                if (cboxContent.IsCorrect)
                {
                    param.UiValue = cboxContent.Text;
                    //修复光标停留在组合框内文本中间的bug
                    cboxContent.Text = param.UiValue;
                    param.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
                }
                else
                {
                    if (!param.IsAllowValueEmpty && string.IsNullOrEmpty(cboxContent.Text))
                    {
                        param.UIValidateResult.ErrorType = ErrorTypeEnum.Null;
                        return;
                    }
                    param.UIValidateResult.ErrorType = ErrorTypeEnum.Range;
                }
            };
            // Picking an item writes its value to UiValue immediately, without the IsCorrect check
            // used for typed text.
            cboxContent.SelectionChanged += (s, e) =>
            {
                if (null != cboxContent.SelectedValue)
                {
                    param.UiValue = cboxContent.SelectedValue.ToString();
                }

                //选中操作之后调用
                if (!string.IsNullOrEmpty(param.EndInputRegexString)) //存在选中时限制
                {
                    if (null != e.AddedItems)
                    {
                        if (e.AddedItems.Count > 0 && e.AddedItems[0].ToString() != param.EndInputRegexString)
                        {
                            if (e.AddedItems.Count > 0 )
                            {
                                // When EndInputRegexString is set and the picked label differs
                                // from it, the range entry with that label is found and its raw
                                // Key is written into the text part. For example, an entry with
                                // key 5 and label Off turns the text into 5.
                                var selectItem = from x in param.CollectionRange.Values where x.Value == e.AddedItems[0].ToString() select x;
                                if (null != selectItem)
                                {
                                    cboxContent.SelectSetTextBox(selectItem.FirstOrDefault().Key.ToString());
                                    cboxContent.IsCorrect = true;
                                }
                            }
                        }
                    }
                }
            };
            cboxContent.Tag = param; 
            // Because the pattern is also bound two way, a later change to the param's RegexString
            // reaches the combo.
            Binding bindingRegex = new Binding("RegexString");
            bindingRegex.Source = param;
            bindingRegex.Mode = BindingMode.TwoWay;
            cboxContent.SetBinding(EditComboBox.RegexStringProperty, bindingRegex);
            cboxContent.SetValue(Grid.ColumnProperty, 1);
            cboxContent.SetValue(Grid.RowProperty, 0);

            if (!(param is VirtualParam))
            {
                Binding uiValuesBinding = new Binding();
                uiValuesBinding.Source = param;
                uiValuesBinding.Path = new PropertyPath("UIValues");
                uiValuesBinding.Mode = BindingMode.OneWay;
                cboxContent.SetBinding(ItemsControl.ItemsSourceProperty, uiValuesBinding);
                // An out-of-range starting value leaves the text empty and marks the field invalid
                // with an empty-value error, instead of showing a value outside the ranges.
                if (!param.IsRamValueInRange(param.Value))
                {
                    param.UIValidateResult.ErrorType = ErrorTypeEnum.Null;
                    cboxContent.IsCorrect = false;
                }
                else
                {
                    // The starting text is the UI form of the value, and IsCorrect is set to true
                    // to match it.
                    cboxContent.Text = param.UiValue;
                    cboxContent.IsCorrect = true;
                }
              
            }
            else
            {
                // Virtual params get no item binding and no starting text; only the index is set.
                cboxContent.SelectedIndex = (param as VirtualParam).CurrentIndexOnSource;
            }
            return cboxContent;
        }

       private List<MathRange<double>> GetIncreaseRange(ParamBase param, EditComboBox cboxContent = null)
        {
            // Each UI increase range becomes one MathRange. For example, Min 1, Max 10 and
            // Increase 0.5 give a range from 1 to 10 in steps of 0.5.
            var increaseRanges=param.IncreaseRangeDatas.GetUIRanges();
            var rangeList = new List<MathRange<double>>();
            var matchrange = new List<MathRange<double>>();
            foreach (var temp in increaseRanges)
            {
                // Bounds are read through ToString and double.Parse, that is, with the current
                // culture, not NumberExtension.Culture.
                double min = double.Parse(temp.Min.Value.ToString());
                double max = double.Parse(temp.Max.Value.ToString());
                double step = double.Parse(temp.Increase.Value.ToString());
                var answer = new MathRange<double> { Min = min, Max = max, Step = step };
                rangeList.Add(answer);
                matchrange.Add(answer);
            }
            cboxContent.MatchIntervalRanges = matchrange;
            return rangeList;
        }

        /// <summary>
        /// 可选框
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private FrameworkElement CreateIntRangeCtl(ParamBase param)
        {
            // With no PBRanges the loop below runs zero times and MathRanges is set to an empty
            // list.
            IEnumerable<string> uivalues = null;
            if (param.PBRanges == null)
            {
                uivalues = new List<string>();
            }
            else
            {
                uivalues = param.PBRanges.Select(x => x.Value);
            }
            // Spinner for a param whose UI is IntUpDown, Bool or IntLogicChannel is not built
            // here; this control is driven only by the parsed range strings.
            IntRangeCtl intUpDown = new IntRangeCtl();
            //x-coord, min : xxx, max : xxx, step : xxx
            const string multiRegexString = @"RAM:\[(?'minRam'[^,]+),(?'maxRam'[^,]+)\],UI:\[(?'minUi'[^,]+),(?'maxUi'[^,]+)\],Step:(?'step'[^\]]+)";
            const string regexString = @"RAM:(?'ram'[^,]+),UI:(?'Ui'[^\.]*)";

            // For each entry the span form is tried first, and only when it fails is the
            // single-point form tried. Entries that match neither are skipped.
            Regex multiReg = new Regex(multiRegexString);
            Regex reg = new Regex(regexString);
            List<MathRange<long>> rangeList = new List<MathRange<long>>();
            foreach (var temp in uivalues)
            {
                MatchCollection matches = multiReg.Matches(temp);
                if (null != matches && matches.Count > 0)
                {
                    Match firstMatch = matches.Cast<Match>().FirstOrDefault();

                    //设置最大值
                    long ramMax = long.Parse(firstMatch.Groups["maxRam"].Value);
                    long uiMax = long.Parse(firstMatch.Groups["maxUi"].Value);
                    //设置最小值
                    long ramMin = long.Parse(firstMatch.Groups["minRam"].Value);
                    long uiMin = long.Parse(firstMatch.Groups["minUi"].Value);

                    //设置步长
                    long step = long.Parse(firstMatch.Groups["step"].Value);

                    // In the step formula below, long arithmetic divides before it multiplies, so
                    // the quotient is truncated. For example, UI 0 to 100 over RAM 0 to 50 with
                    // step 1 gives 100 / 50 * 1 = 2.
                    var mr = new MathRange<long> { Min = uiMin, Max = uiMax };
                    //系数乘以UI最大最小值和RAM的最大最小的比值
                    mr.Step = (uiMax - uiMin) / (ramMax - ramMin) * step;
                    rangeList.Add(mr);
                }
                else
                {
                    matches = reg.Matches(temp);
                    if (null != matches && matches.Count > 0)
                    {
                        Match firstMatch = matches.Cast<Match>().FirstOrDefault();
                        long ram = long.Parse(firstMatch.Groups["ram"].Value);
                        MathRange<long> mr = new MathRange<long>();
                        long longResult;
                        if (long.TryParse(firstMatch.Groups["Ui"].Value, out longResult))
                        {
                            // A numeric label keeps Min and Max at their defaults and records only
                            // the text.
                            mr.Value = firstMatch.Groups["Ui"].Value;
                        }
                        else
                        {
                            mr.Value = firstMatch.Groups["Ui"].Value;
                            mr.Max = mr.Min = ram;
                            // A non-numeric label such as Off is pinned to its raw value, with Min
                            // and Max both set to ram. It adds ([Off]*) to CharPattern and turns
                            // Pattern into the previous pattern followed by |(Off).
                            intUpDown.CharPattern += "([" + firstMatch.Groups["Ui"].Value + "]*)";
                            intUpDown.Pattern = string.Format("{0}|{1}", intUpDown.Pattern, "(" + firstMatch.Groups["Ui"].Value + ")");
                        }
                        rangeList.Add(mr);
                    }
                }
            }
            intUpDown.MathRanges = rangeList;
            // On losing keyboard focus a valid entry is copied to UiValue. An invalid one becomes
            // an empty-value error when empty input is not allowed and a range error otherwise,
            // and UiValue is left alone.
            intUpDown.LostKeyboardFocus += (s, e) =>
            {
                if (intUpDown.IsCorrect)
                {
                    param.UiValue = intUpDown.Text;
                    param.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
                }
                else
                {
                    if (!param.IsAllowValueEmpty && string.IsNullOrEmpty(intUpDown.Text))
                    {
                        param.UIValidateResult.ErrorType = ErrorTypeEnum.Null;
                        return;
                    }
                    param.UIValidateResult.ErrorType = ErrorTypeEnum.Range;
                }
            };
            intUpDown.VerticalAlignment = VerticalAlignment.Center;
            intUpDown.HorizontalAlignment = HorizontalAlignment.Stretch;
            intUpDown.SetValue(Grid.ColumnProperty, 1);
            intUpDown.SetValue(Grid.RowProperty, 0);
            intUpDown.Tag = param;
            // Text is filled once from UiValue; no binding keeps the two in step afterwards.
            intUpDown.Text = param.UiValue;
            return intUpDown;
        }

        private ComboBox CreateComboBoxMutyType2(ParamBase param, Dictionary<IComparable, IComparable> rangs, bool isEditable)
        {
            // The items are the range values as strings, in the dictionary's own order.
            ComboBox cboxContent = new ComboBox();
            List<string> list = new List<string>();
            if (rangs != null)
            {
                list = rangs.Values.Select(x => x.ToString()).ToList();
            }
            cboxContent.ItemsSource = list;// 值域非有序
            setNormalHeight(cboxContent);
            // Here UiValue is written before the virtual index, the reverse of CreateComboBox, and
            // a null selection changes neither.
            cboxContent.SelectionChanged += (s, e) =>
            {
                ComboBox control = s as ComboBox;
                if (null == control)
                {
                    return;
                }
                object content = control.SelectedValue;
                if (null == content)
                {
                    return;
                }
                param.UiValue = content.ToString();
                if (param is VirtualParam)
                {
                    (param as VirtualParam).SetSelectionIndex(control.SelectedIndex);
                }
            };
            cboxContent.SetValue(Grid.ColumnProperty, 1);
            cboxContent.SetValue(Grid.RowProperty, 0);
            cboxContent.Tag = param;
            if (!(param is VirtualParam))
            {
                // Out-of-range values are reset to DefaultValue here with no exceptions for UI
                // type or id.
                if (!param.IsRamValueInRange(param.Value))
                {
                    param.Value = param.DefaultValue;
                }
                /// 此处uivalue可能为空值
                cboxContent.SelectedValue = param.UiValue;
                if ((null == cboxContent.SelectedValue))
                {
                    cboxContent.Text = param.UiValue;
                }
               
            }
            else
            {
               cboxContent.SelectedIndex = (param as VirtualParam).CurrentIndexOnSource;
            }
            return cboxContent;
        }
        #endregion


        private OneTouchCallIdCombobox CreateOneTouchCallIdCombobox(ParamBase param)
        {
            // An editable call-id combo. Its bounds depend on the dial rule, its list shows labels
            // and selects raw keys, and its text is committed on losing focus.
            OneTouchCallIdCombobox combobox = new OneTouchCallIdCombobox();
            combobox.IsError = false;
            combobox.IsEditable = true;

            var dialRules = DialBaseHelper.GetDialBase(param.DialRuleType);
            // With a dial rule the number may run from 1 up to Int64.MaxValue. Otherwise the
            // bounds come from Min and Max, where an empty Min means 0 and an empty Max means
            // Int64.MaxValue.
            if (null != dialRules) // 集中点名
            {
                combobox.MinNumber = 1;
                combobox.MaxNumber = Int64.MaxValue;
            }
            else
            {
                if (param.DialIdType == DialIdType.Normal || param.DialIdType == DialIdType.Fixed || param.DialIdType == DialIdType.Temporary)
                {
                    // Min and Max are converted without a culture. A non-numeric bound throws, and
                    // CreateUIElementContent catches the exception.
                    combobox.MinNumber = string.IsNullOrEmpty(param.Min.ToString()) ? 0 : Convert.ToInt64(param.Min);
                    combobox.MaxNumber = string.IsNullOrEmpty(param.Max.ToString()) ? Int64.MaxValue : Convert.ToInt64(param.Max);
                }
                else if (param.DialIdType == DialIdType.Group)
                {
                    combobox.SelectText = "16777215";
                }
                else if (param.DialIdType == DialIdType.Special)
                {
                    // 专用号码0，数字部分匹配就好了 
                    combobox.SelectText = "0";
                }
            }

            // Entries show their label and select by raw key.
            combobox.ItemsSource = param.CollectionRange.Values;
            combobox.DisplayMemberPath = "Value";
            combobox.SelectedValuePath = "Key";
            // Without a param regex the input is limited to digits.
            combobox.PatternString = string.IsNullOrWhiteSpace(param.RegexString) ? @"[0-9]+" : param.RegexString;

            combobox.SetValue(Grid.ColumnProperty, 1);
            combobox.SetValue(Grid.RowProperty, 0);
            combobox.Tag = param;

            // The initial text is UiValue when it passes CheckUiValue, and otherwise the UI value
            // derived from the raw value.
            if (!param.CheckUiValue(param.UiValue))
            {
                combobox.SelectText = WELRITO.Data.Helpers.ParamBaseHelper.GetDefaultUiValueByRamValue(param);
            }
            else
            {
                combobox.SelectText = param.UiValue;
            }

            // Typing text that equals a list label selects that entry; any other text leaves the
            // selection alone.
            combobox.OnSelectTextChanged += (s, e) =>
            {
                if (!param.CollectionRange.ContainsUiValue(e.NewText))
                {
                    return;
                }
                var range = param.CollectionRange.GetUIDatas();
                // For labels A, B and C, typing B selects index 1.
                combobox.SelectedIndex = range.IndexOf(range.FirstOrDefault(p => p == e.NewText));
            };

            combobox.LostFocus += (s, e) =>
            {
                // While the box reports an input error, leaving it commits nothing.
                if (combobox.IsError) return;
                string str = combobox.SelectText;
                if (null != dialRules)
                {
                    // Under a dial rule, unchanged text only clears a stale validation error,
                    // while changed text is applied and the selection re-synced. Without a rule,
                    // the same fallback as the editable combo applies: new text, then the current
                    // UiValue, then Min.
                    if (str == param.UiValue)
                    {
                        if (!param.ValidationResult.IsCorrect)
                        {
                            param.ValidationResult.ErrorType = ErrorTypeEnum.Normal;
                        }
                    }
                    else
                    {
                        // This call passes no second argument, unlike the fallback path below,
                        // which passes true.
                        param.SetUIValue(combobox.SelectText);
                        List<string> range =  param.CollectionRange.GetUIDatas();
                        // After the value is applied, the selection follows the stored UiValue
                        // rather than the typed text.
                        combobox.SelectedIndex = range.IndexOf(range.FirstOrDefault(p => p == param.UiValue));
                    }
                }
                else
                {
                    bool res = true;
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        res = param.SetUIValue(str, true);
                    }
                    if (!res)
                    {
                        str = param.UiValue;
                        res = param.SetUIValue(str, true);
                        if (!res)
                        {
                            param.SetUIValue(param.Min.ToString(), true);
                            combobox.SelectText = param.Min.ToString();
                        }
                        else
                        {
                            combobox.SelectText = str;
                        }
                    }
                }
            };
            return combobox;
        }

        private AutoFillTextBox CreateAutoFillTextBox(ParamBase param)
        {
            // Point values are switched off before the control is built.
            param.IsShowPointValueRange = false;
            // The control's list, bounds and type code depend on the dial rule, and when no listed
            // rule applies, on the dial id type.
            AutoFillTextBox ctl =new AutoFillTextBox();
            ctl.IsEditable = true;
            if (param.DialRuleType == DialRuleType.NormalDiaRule1 || param.DialRuleType == DialRuleType.NormalDiaRule2 ||
                param.DialRuleType == DialRuleType.CEI)
            {
                // For these rules the list is keyed by the UI value that ContactHelper derives
                // from each raw key, with the label as the value. Two raw keys that give the same
                // UI value make Add throw.
                var data = new Dictionary< string, string>();
                foreach (var temp in param.CollectionRange.Values)
                {
                    data.Add(ContactHelper.GetUIValueByRamValue(param, temp.Key.ToString()), temp.Value);
                }
                // The range text is split at every dash, and bounds are set only when exactly two
                // parts result. For example, 1-9999 gives MinNumber 1 and MaxNumber 9999, while
                // text without a dash leaves the bounds as they were.
                var ruleDes = WELRITO.Data.Helpers.ParamBaseHelper.GetParamValueRangeDescription(param).Split('-');
                 if (ruleDes.Length == 2)
                 {
                     ctl.MinNumber = Convert.ToInt32(int.Parse(ruleDes[0]));
                     ctl.MaxNumber = Convert.ToInt32(int.Parse(ruleDes[1]));
                 }
                 ctl.DiaType = 3;
                 ctl.ItemsSource = data;
            }
            else if (param.DialRuleType == DialRuleType.NormalDiaRule5 || param.DialRuleType == DialRuleType.NormalDiaRule6)
            {
                // Rules 5 and 6 key the list by param.GetUIValue of each raw key and allow numbers
                // from 1 to int.MaxValue.
                var data = new Dictionary<string, string>();
                foreach (var temp in param.CollectionRange.Values)
                {
                    var res = param.GetUIValue(temp.Key.ToString());
                    data.Add(res, temp.Value);
                }
                ctl.MinNumber = 1;
                ctl.MaxNumber = int.MaxValue;
                ctl.DiaType = (int)param.DialIdType;
                ctl.ItemsSource = data;
            }
            else
            {
                // Normal and Temporary ids, like Fixed ids below, are bounded to 1 through
                // 16776415.
                if (param.DialIdType == DialIdType.Normal || param.DialIdType == DialIdType.Temporary)
                {
                    ctl.MinNumber = 1;
                    ctl.MaxNumber = 16776415;
                    ctl.DiaType = 1;
                }

                else if (param.DialIdType == DialIdType.Fixed)
                {
                    ctl.MinNumber = 1;
                    ctl.MaxNumber = 16776415;
                    ctl.DiaType = 2;
                }
                else if (param.DialIdType == DialIdType.Group)
                {
                    ctl.SelectText = "16777215";
                    ctl.DiaType = 3;
                }
                else if (param.DialIdType == DialIdType.Special)// 专用号码0，数字部分匹配就好了 
                {
                    ctl.SelectText = "0";
                    ctl.DiaType = 4;
                }
                ctl.DiaType = 3; // 组号
                ctl.ItemsSource = param.CollectionRange.Values;
            }
            // In the two rule branches Key is the converted UI value. In the last branch
            // ItemsSource is the range's own Values, and Key is the raw key.
            ctl.DisplayMemberPath = "Value";
            ctl.SelectedValuePath = "Key";
            ctl.SetValue(Grid.ColumnProperty, 1);
            ctl.SetValue(Grid.RowProperty, 0);
            ctl.Tag = param;
            ctl.SelectText = param.UiValue;
            // The UI labels are read once, and the handlers below keep using this list, so later
            // changes to the range are not seen.
            var uiValues = param.CollectionRange.GetUIDatas();
            ctl.SelectedIndex = uiValues.IndexOf(uiValues.FirstOrDefault(p => p == param.UiValue));
            ctl.OnSelectTextChanged += (s, e) =>
                {
                    if (!param.CollectionRange.ContainsUiValue(e.NewText))
                    {
                        return;
                    }
                    ctl.SelectedIndex = uiValues.IndexOf(uiValues.FirstOrDefault(p => p == e.NewText));
                };
            ctl.LostFocus += (s, e) =>
            {
                // Text that passes CheckUiValue clears the UI error. If the error remains, nothing
                // is committed.
                if (param.CheckUiValue(ctl.SelectText))
                {
                    param.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
                }
                if (!param.UIValidateResult.IsCorrect) return;
                // Only rules 1 and 2 take this path. CEI builds its list like them but falls to
                // the numeric path below.
                if (param.DialRuleType == DialRuleType.NormalDiaRule1 || param.DialRuleType == DialRuleType.NormalDiaRule2)
                {
                    if (ctl.SelectText == param.UiValue)
                    {
                        if (!param.ValidationResult.IsCorrect)
                        {
                            param.ValidationResult.ErrorType = ErrorTypeEnum.Normal;
                        }
                    }
                    else
                    {
                        param.SetUIValue(ctl.SelectText);
                        ctl.SelectedIndex = uiValues.IndexOf(uiValues.FirstOrDefault(p => p == param.UiValue));
                    }
                }
                //对于能否进行正常的编辑器组合框
                else
                {
                    bool res = true;
                    var combox = e.Source as AutoFillTextBox;
                    string str = combox.SelectText;
                    try
                    {
                        // The text must parse as an int and lie between MinNumber and MaxNumber,
                        // or the handler returns with nothing applied. For example, with MaxNumber
                        // 16776415 the text 20000000 is dropped.
                        if (ctl.MinNumber > int.Parse(str) || ctl.MaxNumber < int.Parse(str))
                        {
                            return;
                        }
                    }
                    catch { return; }
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        res = param.SetUIValue(str, true);
                    }
                    if (!res)
                    {
                        str = param.UiValue;
                        res = param.SetUIValue(str, true);
                        if (!res)
                        {
                            param.SetUIValue(param.Min.ToString(), true);
                            combox.SelectText = param.Min.ToString();
                        }
                        else
                        {
                            combox.SelectText = str;
                        }
                    }
                }
            };
            return ctl;
        }

        /// <summary>
        /// 可编辑的组合框
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private DGCEditableComboBox CreatEditeComboBox(ParamBase param)
        {
            //变成可以选择小数位的弹出数据了
            param.IsShowPointValueRange = false;
            // An editable combo for DGCEditCombox. The text binds the raw Value through a
            // converter and a range rule, and the list shows CollectionRange labels.
            DGCEditableComboBox cboxContent = new DGCEditableComboBox();

            // Value is the raw value, not UiValue. EditeCbxConverter translates between the two.
            // With UpdateSourceTrigger.PropertyChanged every keystroke is pushed back and checked
            // by the range rule.
            Binding binding = new Binding("Value")
            {
                Source = param,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new EditeCbxConverter(param),
                NotifyOnValidationError = true
            };
            var rangeRule = new ParamRangeValidationRule();
            binding.ValidationRules.Add(rangeRule);
            cboxContent.SetBinding(System.Windows.Controls.ComboBox.TextProperty, binding);

            // The list is the range's Values collection, and each entry shows its Value member, as
            // set by DisplayMemberPath below.
            Binding bindingItems = new Binding("Values") { Source = param.CollectionRange, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            cboxContent.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, bindingItems);

            // The ranges binding has no Source or Path, so it binds to the inherited DataContext.
            // The row grid built in CreateElement sets that DataContext to the param, so the
            // converter receives the whole ParamBase only once this combo sits inside such a row.
            Binding bingdingRanges = new Binding()
            {
                Converter = new ParamToComboBoxEditRangeConverter<decimal>()
            };
            cboxContent.SetBinding(DGCEditableComboBox.ControlRangesProperty, bingdingRanges);

            // Bound directly as well as through AttachEnableDependencyProperty; both read
            // param.Enable one way.
            Binding enableBinding = new Binding("Enable") { Source = param };
            cboxContent.SetBinding(System.Windows.Controls.Control.IsEnabledProperty, enableBinding);
    

            // The combo is always editable and has a transparent background and a fixed border
            // colour.
            cboxContent.SetValue(System.Windows.Controls.ComboBox.IsEditableProperty, true);
            cboxContent.SetValue(System.Windows.Controls.Control.BackgroundProperty, new SolidColorBrush(Colors.Transparent));
            cboxContent.SetValue(System.Windows.Controls.Control.BorderBrushProperty, new SolidColorBrush(Color.FromRgb(167, 181, 201)));
            // The validation rule gets its param only here, on Loaded. Any value that passes
            // through the binding before the control is loaded is checked by a rule with no
            // CurrentParamBase set. The regex pattern is likewise applied only at load time.
            cboxContent.AddHandler(FrameworkElement.LoadedEvent,new RoutedEventHandler((object sender, RoutedEventArgs e)=>
            {
                // Loaded fires again whenever the control re-enters a loaded tree, and these
                // assignments are repeated each time.
                var uc = sender as DGCEditableComboBox;
                DependencyObject yc = (DependencyObject)uc;
                rangeRule.CurrentParamBase = param;
                //设置不可切换输入法
                yc.SetValue(InputMethodHelper.InputMethodProperty, false);
                yc.SetValue(DGCEditableComboBox.RegexStringProperty, rangeRule.CurrentParamBase.RegexString);
            }));
            cboxContent.DisplayMemberPath = "Value";

            cboxContent.SetValue(Grid.ColumnProperty, 1);
            cboxContent.SetValue(Grid.RowProperty, 0);
            cboxContent.Tag = param;
            var value = param.CollectionRange.GetUIDatas();
            return cboxContent;
        }

        /// <summary>
        /// 下拉框
        /// </summary>
        /// <returns></returns>
        private ComboBox CreateRangeComboBox(ParamBase param)
        {
            // Writes the param to the console on every call, in addition to building the combo.
            System.Console.WriteLine("CreateRangeComboBox:" + param.ToString());
            ComboBox cboxContent = new ComboBox();
            
            cboxContent.SelectedValue = param.UiValue;
            cboxContent.SetValue(Grid.ColumnProperty, 1);
            cboxContent.SetValue(Grid.RowProperty, 0);
            cboxContent.Tag = param;         
            // A named handler is used here rather than a lambda. It reads the param back from the
            // Tag set just above.
            cboxContent.SelectionChanged += cboxContent_SelectionChanged;
            // No ItemsSource is set here, so the SelectedValue assignment cannot match an item and
            // the raw UiValue is shown as text. When items do exist and nothing matched, the first
            // item is selected.
            if (null == cboxContent.SelectedValue)
            {
                 cboxContent.Text = param.UiValue;
            }
            //当combobox中的item长度大于0，并且idex是-1(开始并没有出选中的值，也没有得到界面有序时)，将第一个值设定为默认值
            if ((cboxContent.Items.Count > 0) && (cboxContent.SelectedIndex == -1))
            {
                cboxContent.SelectedIndex = 0;
            }
            return cboxContent;
        }

        private void cboxContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A shared handler for range combos; it takes the param from Tag.
            ComboBox control = sender as ComboBox;
            if (null == control)
            {
                return;
            }
            ParamBase param = control.Tag as ParamBase;
            if (null == param)
            {
                return;
            }
            // 添加no data支持(空集合的判断)
            if(control.Items.Count ==0)
            {
                // An empty item list returns before any change to validation, so an empty combo
                // keeps its previous error state.
                return;
            }
            object content = control.SelectedValue;
            var res = param.ValidationResult;
            // No selection is recorded as an empty-value error, and UiValue keeps its previous
            // value.
            if (null == content)
            {
                param.SetValidateResult(ErrorTypeEnum.Null);
                return;
            }
            else
            {
                param.SetValidateResult(ErrorTypeEnum.Normal);
            }
            // Reached only when there is a selection; the item's text becomes UiValue.
            param.UiValue = content.ToString();
        }

        private SingleUpDown CreateSingleUpDown(ParamBase param, float min, float max, float  increase)
        {
            // A single-precision field whose value binds two way to UiValue.
            var numControl = new SingleUpDown();
            // Min, Max and Increase arrive already parsed with NumberExtension.Culture in
            // CreateUIElementContent.
            numControl.Maximum = max;
            // The spinner buttons are hidden; the value is entered as text only.
            numControl.Minimum = min;
            numControl.Increment = increase;
            numControl.ShowButtonSpinner = false;
            numControl.VerticalAlignment = VerticalAlignment.Center;
            numControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            numControl.SetValue(Grid.ColumnProperty, 1);
            numControl.SetValue(Grid.RowProperty, 0);

            numControl.TextAlignment = TextAlignment.Left;
            numControl.Tag = param;
            Binding binding = new Binding();
            binding.Source = param;
            binding.Path = new PropertyPath("UiValue");
            binding.Mode = BindingMode.TwoWay;
            numControl.SetBinding(SingleUpDown.ValueProperty, binding);
            return numControl;
        }

        /// <summary>
        /// Takes one of three paths. Exactly one PBRanges entry gives a DoubleUpDownEx spinner with
        /// the given bounds. Otherwise a non-empty CollectionRange gives the editable range combo.
        /// Otherwise DoubleRangeCtl parses PBRanges. For example, two PBRanges entries with an
        /// empty CollectionRange take the last path.
        /// </summary>
        private FrameworkElement CreateDoubleUpDown(ParamBase param, double min, double max, double increase, ParamUiType paramUiType= ParamUiType.DoubleRangeUpDown)
        {
            // 通过collectionRange复合参数范围和UpDown
            if (null != param.PBRanges && param.PBRanges.Count == 1)
            {
                var numControl = new DoubleUpDownEx(param);
                numControl.MaxValue = max;
                numControl.MinValue = min;
                numControl.Increment = increase;
                if (paramUiType == ParamUiType.DoubleRangeUpDownNoButton)
                {
                    // DoubleRangeUpDownNoButton differs from DoubleRangeUpDown only by hiding the
                    // up and down buttons.
                    numControl.IsShowUpDown = false;
                }
                numControl.VerticalAlignment = VerticalAlignment.Center;
                numControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                numControl.SetValue(Grid.ColumnProperty, 1);
                numControl.SetValue(Grid.RowProperty, 0);
                numControl.Tag = param;
                Binding binding = new Binding();
                binding.Source = param;
                binding.Path = new PropertyPath("UiValue");
                binding.Mode = BindingMode.TwoWay;
                numControl.SetBinding(MathUpDownBase<double>.ValueProperty, binding);
                return numControl;
            }
            else if (null != param.CollectionRange
                && null != param.CollectionRange.Values
                && param.CollectionRange.Values.Any())
            {
                // On this path the min, max and increase arguments are not used; the combo takes
                // its ranges from IncreaseRangeDatas.
                return CreateRangeEditComBoxCtl(param);
            }
            return CreateDoubleRangeCtl(param, min, max, increase, paramUiType);
        }

        private FrameworkElement CreateDoubleRangeCtl(ParamBase param, double min, double max, double increase, ParamUiType paramUiType = ParamUiType.DoubleRangeUpDown)
        {

            // A null PBRanges gives an empty list, so the control is built with no ranges.
            var uivalues = param.PBRanges == null ? new List<string>() : param.PBRanges.Select(x => x.Value);
            var doubleUpDown = new DoubleRangeCtl();
            // Each PBRanges entry is either a span, "RAM:[minRam,maxRam],UI:[minUi,maxUi],Step:s",
            // or a single point, "RAM:r,UI:label". The span form is tried first.
            const string multiRegexString = @"RAM:\[(?'minRam'[^,]+),(?'maxRam'[^,]+)\],UI:\[(?'minUi'[^,]+),(?'maxUi'[^,]+)\],Step:(?'step'[^\]]+)";
            // The UI group stops at the first '.', so for "RAM:3,UI:1.5" it captures "1".
            const string regexString = @"RAM:(?'ram'[^,]+),UI:(?'Ui'[^\.]*)";

            Regex multiReg = new Regex(multiRegexString);
            Regex reg = new Regex(regexString);
            List<MathRange<double>> rangeList = new List<MathRange<double>>();
            foreach (var temp in uivalues)
            {
                MatchCollection matches = multiReg.Matches(temp);
                if (null != matches && matches.Count > 0)
                {
                    Match firstMatch = matches.Cast<Match>().FirstOrDefault();
                    //设置最大值
                    double ramMax = double.Parse(firstMatch.Groups["maxRam"].Value);
                    double uiMax = double.Parse(firstMatch.Groups["maxUi"].Value);
                    //设置最小值
                    double ramMin = double.Parse(firstMatch.Groups["minRam"].Value);
                    double uiMin = double.Parse(firstMatch.Groups["minUi"].Value);
                    //设置步长 
                    double step = double.Parse(firstMatch.Groups["step"].Value);
                    // In the step formula below, the step is scaled by the UI span over the RAM
                    // span. For example, RAM 0 to 200, UI 0 to 100 and step 1 give 1 * (100 / 200)
                    // = 0.5.
                    var mr = new MathRange<double> { Min = uiMin, Max = uiMax };
                    //系数乘以UI最大最小值和RAM的最大最小的比值
                    mr.Step = step * ((uiMax - uiMin) / (ramMax - ramMin));
                    rangeList.Add(mr);
                }
                else
                {
                    matches = reg.Matches(temp);
                    if (null != matches && matches.Count > 0)
                    {
                        Match firstMatch = matches.Cast<Match>().FirstOrDefault();
                        double ram = double.Parse(firstMatch.Groups["ram"].Value);
                        MathRange<double> mr = new MathRange<double>();
                        double doubleResult;
                        // A numeric label only records the label text and leaves Min and Max at
                        // their defaults. A non-numeric label, such as "RAM:5,UI:Off", becomes a
                        // one-point range with Min = Max = 5. That label is also appended to the
                        // input patterns as a character class, "[Off]*".
                        if (double.TryParse(firstMatch.Groups["Ui"].Value, out doubleResult))
                        {
                            mr.Value = firstMatch.Groups["Ui"].Value;
                        }
                        else
                        {
                            mr.Value = firstMatch.Groups["Ui"].Value;
                            mr.Max = mr.Min = ram;
                            doubleUpDown.CharPattern += "[" + firstMatch.Groups["Ui"].Value + "]*";
                            doubleUpDown.Pattern += "[" + firstMatch.Groups["Ui"].Value + "]*";
                        }
                        rangeList.Add(mr);
                    }
                }
            }
            doubleUpDown.MathRanges = rangeList;
            // Valid text is copied to UiValue when keyboard focus is lost. Invalid text only sets
            // the error type and leaves UiValue alone.
            doubleUpDown.LostKeyboardFocus += (s, e) =>
            {
                if (doubleUpDown.IsCorrect)
                {
                    param.UiValue = doubleUpDown.Text;
                    param.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
                }
                else
                {
                    if (!param.IsAllowValueEmpty && string.IsNullOrEmpty(doubleUpDown.Text))
                    {
                        param.UIValidateResult.ErrorType = ErrorTypeEnum.Null;
                        return;
                    }
                    param.UIValidateResult.ErrorType = ErrorTypeEnum.Range;
                }
            };
            // Only params 7 and 84 get the copy button and the copy handler.
            if (param.Id == 7 || param.Id == 84)//是载波的时候
            {
                doubleUpDown.IsShowCopy = true;
                // Tag is set to COPY_VALUE before UiValue, so anything that reacts to the UiValue
                // change can already read the marker.
                doubleUpDown.CopyRxToTxFrequency += (o, text) =>
                {
                    (o as ParamBase).Tag = ParamBase.COPY_VALUE;//锁定写开关量
                    (o as ParamBase).UiValue = text;
                };
            }
            // Aligned to the bottom here, whereas the other spinners are centred.
            doubleUpDown.VerticalAlignment = VerticalAlignment.Bottom;
            doubleUpDown.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            doubleUpDown.SetValue(Grid.ColumnProperty, 1);
            doubleUpDown.SetValue(Grid.RowProperty, 0);
            doubleUpDown.Tag = param;
            doubleUpDown.Text = param.UiValue;
            return doubleUpDown;
        }

        private MathIntgerUpDown CreateIntegerUpDown(ParamBase param, int min, int max, int increase)
        {
            // The int spinner takes the param itself as well as its bounds.
            var numControl = new IntegerUpDownEx(param);
            numControl.MaxValue = max;
            numControl.MinValue = min;
            numControl.Increment = increase;
            numControl.VerticalAlignment = VerticalAlignment.Center;
            numControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            numControl.SetValue(Grid.ColumnProperty, 1);
            numControl.SetValue(Grid.RowProperty, 0);
            numControl.Tag = param;
            Binding binding = new Binding();
            binding.Source = param;
            binding.Path = new PropertyPath("UiValue");
            binding.Mode = BindingMode.TwoWay;
            numControl.SetBinding(MathUpDownBase<int>.ValueProperty, binding);
            return numControl;
        }

        private LongUpDownEx CreateLongUpDown(ParamBase param, long min, long max, long increase)
        {
            // The long-based twin of CreateIntegerUpDown, used for IntUpDown, Bool and
            // IntLogicChannel.
            var numControl = new LongUpDownEx(param);
            numControl.MaxValue = max;
            numControl.MinValue = min;
            numControl.Increment = increase;
            numControl.VerticalAlignment = VerticalAlignment.Center;
            numControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            numControl.SetValue(Grid.ColumnProperty, 1);
            numControl.SetValue(Grid.RowProperty, 0);
            numControl.Tag = param;
            Binding binding = new Binding();
            binding.Source = param;
            binding.Path = new PropertyPath("UiValue");
            binding.Mode = BindingMode.TwoWay;
            numControl.SetBinding(MathUpDownBase<long>.ValueProperty, binding);
            return numControl;
        }

        private TextBoxUserControl CreateSpecialValidateTextBox(ParamBase param)
        {
            // Differs from CreateTextBox by keeping the param's current ValidationResult and by
            // setting neither IsAllowEmpty nor the Len-based height.
            var textboxControl = new TextBoxUserControl();
            textboxControl.VerticalAlignment = VerticalAlignment.Center;
            textboxControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            
            textboxControl.MaxLength = param.Len;
            textboxControl.SetValue(Grid.ColumnProperty, 1);
            textboxControl.SetValue(Grid.RowProperty, 0);
            Binding binding = new Binding();
            binding.Source = param;
            binding.Path = new PropertyPath("UiValue");
            binding.Mode = BindingMode.TwoWay;
            textboxControl.SetBinding(TextBoxUserControl.TextProperty, binding);
            var value = param.UiValue;
            textboxControl.Text = value;
            textboxControl.Tag = param;
            Binding vlidateBingdin = new Binding();
            vlidateBingdin.Source = param;
            vlidateBingdin.Path = new PropertyPath("ValidationResult");
            vlidateBingdin.Mode = BindingMode.TwoWay;
            // ValidationResult is bound two way, so a check result can flow from the box back to
            // the param as well as the other way.
            textboxControl.SetBinding(TextBoxUserControl.CheckResultProperty, vlidateBingdin);
            // CheckResult is set directly as well as bound, so the initial result shows before the
            // binding first updates.
            textboxControl.CheckResult = param.ValidationResult;
            return textboxControl;
        }

        private TextBoxUserControl CreateTextBox(ParamBase param, bool isLimitLength = true)
        {
            // Used for most text types; isLimitLength is false only for TextNoLength.
            var textboxControl = new TextBoxUserControl();
            textboxControl.VerticalAlignment = VerticalAlignment.Center;
            textboxControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            // UiType=15和UiType=23的值域是正则表达式，值域类型为String，没有长度限制属性
            if (isLimitLength)
                textboxControl.MaxLength = param.Len;
            textboxControl.SetValue(Grid.ColumnProperty, 1);
            textboxControl.SetValue(Grid.RowProperty, 0);
            Binding binding = new Binding("UiValue");
            binding.Source = param;
            binding.Mode = BindingMode.TwoWay;
            textboxControl.SetBinding(TextBoxUserControl.TextProperty, binding);
            textboxControl.Text = param.UiValue;
            textboxControl.Tag = param;
            Binding vlidateBingdin = new Binding();
            vlidateBingdin.Source = param;
            vlidateBingdin.Path = new PropertyPath("ValidationResult");
            vlidateBingdin.Mode = BindingMode.TwoWay;
            textboxControl.SetBinding(TextBoxUserControl.CheckResultProperty, vlidateBingdin);
            // The validation state is reset before CheckResult is assigned, so the new box starts
            // without an error mark.
            param.ValidationResult.ErrorType = ErrorTypeEnum.Normal;
            textboxControl.CheckResult = param.ValidationResult;
            // Copied once, so later changes to IsAllowValueEmpty do not reach the box.
            textboxControl.IsAllowEmpty = param.IsAllowValueEmpty;
            // Height follows Len. Len 64 to 999 gives 80, above 1000 gives 120, and exactly 1000
            // keeps the default height.
            if (param.Len >= 64 && param.Len<1000)
            {
                textboxControl.Height = 80;
                textboxControl.VerticalContentAlignment = VerticalAlignment.Top;
            }
            if (param.Len > 1000)
            {
                textboxControl.Height = 120;
                textboxControl.VerticalContentAlignment = VerticalAlignment.Top;
            }
            return textboxControl;
        }

        /// <summary>
        /// 特殊处理：为用户自定义字节流显示框
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private TextBoxUserControl CreateTextBoxForDataArray(ParamBase param)
        {
            // A binary-bit box with no validation binding and no empty-input rule; only the length
            // cap and the UiValue binding are set.
            var textboxControl = new TextBoxUserControl();
            textboxControl.VerticalAlignment = VerticalAlignment.Center;
            textboxControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            // MaxLength is the total bit count, one character per bit.
            textboxControl.MaxLength = param.DBParam.GetTotalBitSize();
            textboxControl.SetValue(Grid.ColumnProperty, 1);
            textboxControl.SetValue(Grid.RowProperty, 0);
            textboxControl.Tag = param;
            Binding binding = new Binding();
            binding.Source = param;
            binding.Path = new PropertyPath("UiValue");
            binding.Mode = BindingMode.TwoWay;
            textboxControl.SetBinding(TextBoxUserControl.TextProperty, binding);
            textboxControl.Text = param.UiValue;
            return textboxControl;
        }

        private TextBoxUserControl CreateNoneDisplay(ParamBase param)
        {
            // MaxLength int.MaxValue removes the length cap on the placeholder text.
            var textbox = new TextBoxUserControl { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Stretch, MaxLength = int.MaxValue };
            textbox.SetValue(Grid.ColumnProperty, 1);
            textbox.SetValue(Grid.RowProperty, 0);
            textbox.Tag = param;
            // Shows the localized "None" text only; nothing is bound to the param.
            textbox.Text = LanguagePackage.FindKey("None");
            return textbox;
        }

        private TextBlock CreateTextBlockName(ParamBase param)
        {
            var textblock = new TextBlock();
            textblock.Text = GetParamBaseName(param);
            // GetParamBaseName returns "" for any language other than zh-CN and en-US. In that
            // case the alias is chosen from LanguageSetting instead.
            if (textblock.Text == string.Empty)
            {
                textblock.Text = LanguageSetting.CurrentLanguage == (int)LanguageTypeEnum.Chinese ? param.AliasCn : param.AliasEn;
            }
            string paramUnit = param.ParamUnit;
            if (!string.IsNullOrEmpty(paramUnit))
            {
                // A unit is appended in parentheses, for example "Power" with unit "W" becomes
                // "Power(W)". An empty unit adds nothing.
                paramUnit = string.Format("({0})", paramUnit);
            }
            textblock.Text += paramUnit;
            textblock.VerticalAlignment = VerticalAlignment.Center;
            // Right-aligned so that the label sits against the field column.
            textblock.HorizontalAlignment = HorizontalAlignment.Right;
            textblock.SetValue(Grid.ColumnProperty, 0);
            textblock.SetValue(Grid.RowProperty, 0);
            textblock.Foreground = Brushes.White;
            // A NaN width and height mean automatic size, so the label grows with its text and
            // wraps within column 0.
            textblock.Width = double.NaN;
            textblock.Height= double.NaN;
            textblock.TextWrapping = TextWrapping.Wrap;
            return textblock;
        }

        private SelectTextBlock CreateTextBlockNameMarked(ParamBase param,string markText)
        {
            // Builds the same name and unit text as CreateTextBlockName but sets no TextWrapping,
            // and it passes markText as SelectText.
            var textblock = new SelectTextBlock();
            textblock.Text = GetParamBaseName(param);
            if (textblock.Text == string.Empty)
            {
                textblock.Text = LanguageSetting.CurrentLanguage == (int)LanguageTypeEnum.Chinese ? param.AliasCn : param.AliasEn;
            }
            string paramUnit = param.ParamUnit;
            if (!string.IsNullOrEmpty(paramUnit))
            {
                paramUnit = string.Format("({0})", paramUnit);
            }
            textblock.Text += paramUnit;
            textblock.VerticalAlignment = VerticalAlignment.Center;
            textblock.HorizontalAlignment = HorizontalAlignment.Right;
            textblock.SetValue(Grid.ColumnProperty, 0);
            textblock.SetValue(Grid.RowProperty, 0);
            textblock.Foreground = Brushes.White;
            textblock.Width = double.NaN;
            textblock.Height = double.NaN;
            textblock.SelectText=markText;
            return textblock;
        }

        private string GetParamBaseName(ParamBase param)
        {
            var name = "";
            var default_language = "";
            // The language comes from nrmLanguages when present, and otherwise from
            // LanguagePackage.
            if (GlobalVraiable.nrmLanguages == null)
            {
                default_language = LanguagePackage.CurrentLanguageType;
            }
            else
            {
                default_language = GlobalVraiable.nrmLanguages.GetLanguage();
            }
            // The match is exact and case-sensitive, so a code such as zh-cn falls through to the
            // empty name.
            switch (default_language)
            {
                case "zh-CN":
                    name = param.AliasCn;
                    break;
                case "en-US":
                    name = param.AliasEn;
                    break;
            }
            return name;
        }

        /// <summary>
        /// star3 sets both trailing columns. With the defaults the widths are 0.35, 0.55, 0.05 and
        /// 0.05 of the row.
        /// </summary>
        private Grid CreateGrid(double star1 = 0.35, double star2 = 0.55, double star3 = 0.05)
        {
            var myGrid = new Grid();
            var width1 = new ColumnDefinition();
            width1.Width = new GridLength(star1, GridUnitType.Star);
            myGrid.ColumnDefinitions.Add(width1);
            var width2 = new ColumnDefinition();
            width2.Width = new GridLength(star2, GridUnitType.Star);
            myGrid.ColumnDefinitions.Add(width2);
            var width3 = new ColumnDefinition();
            width3.Width = new GridLength(star3, GridUnitType.Star);
            myGrid.ColumnDefinitions.Add(width3);
            var width4 = new ColumnDefinition();
            width4.Width = new GridLength(star3, GridUnitType.Star);
            myGrid.ColumnDefinitions.Add(width4);
            return myGrid;
        }

        private Grid CreateAttachGrid(double star1 = 0.30, double star2 = 0.70)
        {
            var myGrid = new Grid();
            var width1 = new ColumnDefinition();
            width1.Width = new GridLength(star1, GridUnitType.Star);
            myGrid.ColumnDefinitions.Add(width1);
            var width2 = new ColumnDefinition();
            width2.Width = new GridLength(star2, GridUnitType.Star);
            myGrid.ColumnDefinitions.Add(width2);
            return myGrid;
        }

        /// <summary>
        /// The defaults of 0.30 and 0.50 apply only when no arguments are given; CreateImageElement
        /// passes 0.2 and 0.5.
        /// </summary>
        private Grid CreateGrid2(double star1 = 0.30, double star2 = 0.50)
        {
            var myGrid = new Grid();
            var width1 = new ColumnDefinition();
            width1.Width = new GridLength(star1, GridUnitType.Star);
            myGrid.ColumnDefinitions.Add(width1);
            var width2 = new ColumnDefinition();
            width2.Width = new GridLength(star2, GridUnitType.Star);
            myGrid.ColumnDefinitions.Add(width2);
            return myGrid;
        }




        //http
        private RegexTextBoxEx CreateRegexTextBoxControl(ParamBase param, string regex)
        {
            // A regex box for Regex and the HTTP server type. The pattern comes from the argument,
            // UiValue is bound two way, and MaxLength follows Len.
            var regexTextboxControl = new RegexTextBoxEx();
            regexTextboxControl.Pattern = regex;
            regexTextboxControl.IsReservedSpecial = param.IsReservedSpecial;
            regexTextboxControl.VerticalAlignment = VerticalAlignment.Center;
            regexTextboxControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            regexTextboxControl.IsAllowEmpty = param.IsAllowValueEmpty;
            regexTextboxControl.SetValue(Grid.ColumnProperty, 1);
            regexTextboxControl.SetValue(Grid.RowProperty, 0);
            Binding binding = new Binding();
            binding.Source = param;
            binding.Path = new PropertyPath("UiValue");
            binding.Mode = BindingMode.TwoWay;
            regexTextboxControl.SetBinding(RegexTextBoxEx.ValueProperty, binding);
            regexTextboxControl.Text = param.UiValue;
            regexTextboxControl.Tag = param;

            Binding lenBinding = new Binding();
            lenBinding.Source = param;
            lenBinding.Path = new PropertyPath("Len");
            lenBinding.Mode = BindingMode.TwoWay;
            // Len is bound two way, so a change to the param's Len updates the box's length cap.
            regexTextboxControl.SetBinding(RegexTextBoxEx.MaxLengthProperty, lenBinding);

            Binding bindingchangeInput = new Binding();
            bindingchangeInput.Source = param;
            bindingchangeInput.Path = new PropertyPath("CanChangeInputMethod");
            bindingchangeInput.Mode = BindingMode.Default;
            regexTextboxControl.SetBinding(RegexTextBoxEx.CanChangeInputMethodProperty, bindingchangeInput);
            
            return regexTextboxControl;
        }

        private RegexTextBoxEx CreateRegexStarTextBoxControl(ParamBase param, string regex) //带*
        {
            // The starred regex box differs from CreateRegexTextBoxControl by binding Value and by
            // not setting IsAllowEmpty.
            var regexTextboxControl = new RegexTextBoxEx();
            regexTextboxControl.Pattern = regex;
            regexTextboxControl.IsReservedSpecial = param.IsReservedSpecial;
            regexTextboxControl.VerticalAlignment = VerticalAlignment.Center;
            regexTextboxControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            regexTextboxControl.SetValue(Grid.ColumnProperty, 1);
            regexTextboxControl.SetValue(Grid.RowProperty, 0);
            // 这种不需要改变值域显示的，可以绑定value，否则绑定Uivalue 
            Binding binding = new Binding();
            binding.Source = param;
            binding.Path = new PropertyPath("Value");
            binding.Mode = BindingMode.TwoWay;
            regexTextboxControl.SetBinding(RegexTextBoxEx.ValueProperty, binding);
            // This field binds the raw Value. When Value differs from UiValue the box is masked
            // with Len asterisks instead, for example Len 8 gives "********".
            if(param.Value!=param.UiValue)
            {
                regexTextboxControl.Text = new string('*', param.Len);
            }
            regexTextboxControl.Tag = param;

            Binding lenBinding = new Binding();
            lenBinding.Source = param;
            lenBinding.Path = new PropertyPath("Len");
            lenBinding.Mode = BindingMode.TwoWay;
            regexTextboxControl.SetBinding(RegexTextBoxEx.MaxLengthProperty, lenBinding);

            Binding bindingchangeInput = new Binding();
            bindingchangeInput.Source = param;
            bindingchangeInput.Path = new PropertyPath("CanChangeInputMethod");
            bindingchangeInput.Mode = BindingMode.Default;
            regexTextboxControl.SetBinding(RegexTextBoxEx.CanChangeInputMethodProperty, bindingchangeInput);

            return regexTextboxControl;
        }

        private RegexTextBoxEx CreateHexTypeControl(ParamBase param, string regex)
        {
            var regexTextboxControl = new RegexTextBoxEx();
            regexTextboxControl.Pattern = regex;
            regexTextboxControl.IsReservedSpecial = param.IsReservedSpecial;
            regexTextboxControl.VerticalAlignment = VerticalAlignment.Center;
            regexTextboxControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            regexTextboxControl.SetValue(Grid.ColumnProperty, 1);
            regexTextboxControl.SetValue(Grid.RowProperty, 0);
            // No value binding is set here; the text starts as UiValue, and only Len and
            // CanChangeInputMethod are bound.
            regexTextboxControl.Text = param.UiValue;
            regexTextboxControl.Tag = param;

            Binding lenBinding = new Binding();
            lenBinding.Source = param;
            lenBinding.Path = new PropertyPath("Len");
            lenBinding.Mode = BindingMode.TwoWay;
            regexTextboxControl.SetBinding(RegexTextBoxEx.MaxLengthProperty, lenBinding);

            Binding bindingchangeInput = new Binding();
            bindingchangeInput.Source = param;
            bindingchangeInput.Path = new PropertyPath("CanChangeInputMethod");
            bindingchangeInput.Mode = BindingMode.Default;
            regexTextboxControl.SetBinding(RegexTextBoxEx.CanChangeInputMethodProperty, bindingchangeInput);


            return regexTextboxControl;
        }

        private BinaryTextBoxUserControl CreateBinaryTextBox(ParamBase param, int min, int max, int bitCount = 0)
        {
            // Min and max come from the param's Min and Max. Edits flow to UiValue through
            // RealValue.
            var binTextboxControl = new BinaryTextBoxUserControl();
            binTextboxControl.MaxValue = max;
            binTextboxControl.MinValue = min;
            // BinaryNoLenLimit passes no bit count, so it stays 0.
            binTextboxControl.BitCount = bitCount;
            binTextboxControl.VerticalAlignment = VerticalAlignment.Center;
            binTextboxControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            binTextboxControl.SetValue(Grid.ColumnProperty, 1);
            binTextboxControl.SetValue(Grid.RowProperty, 0);
            binTextboxControl.Tag = param;
            Binding binding = new Binding();
            binding.Source = param;
            binding.Path = new PropertyPath("UiValue");
            binding.Mode = BindingMode.TwoWay;
            binTextboxControl.SetBinding(BinaryTextBoxUserControl.RealValueProperty, binding);
            return binTextboxControl;
        }

        /// <summary>
        /// Entry point for callers that build their own control but need the same Visiable and
        /// Enable bindings.
        /// </summary>
        public static void AttachDependencyProperty(FrameworkElement ele, ParamBase pb)
        {
            // Visibility is attached before Enable. The two bindings target different properties,
            // so the order does not change the result.
            AttachVisualDependencyProperty(ele, pb);
            AttachEnableDependencyProperty(ele, pb);
        }

        /// <summary>
        /// 附加Visual绑定属性
        /// </summary>
        /// <param name="ele"> 添加依赖属性控件</param>
        /// <param name="pb">参数</param>
        private static void AttachVisualDependencyProperty(FrameworkElement ele, ParamBase pb)
        {
            // Null control or param is ignored. Visibility follows Visiable through
            // IsCanShowConverter, one way only.
            if (null == ele || null == pb)
            {
                return;
            }
            // SetBinding replaces any earlier binding on Visibility, so attaching twice to the
            // same element still leaves a single binding.
            ele.SetBinding(FrameworkElement.VisibilityProperty, new Binding()
            {
                Source = pb,
                Path = new PropertyPath("Visiable"),
                Converter = new IsCanShowConverter(),
                Mode = BindingMode.OneWay,
            });
        }
        /// <summary>
        /// 附加Enable绑定属性
        /// </summary>
        /// <param name="ele"> 添加依赖属性控件</param>
        /// <param name="pb">参数</param>
        private static void AttachEnableDependencyProperty(FrameworkElement ele, ParamBase pb)
        {
            if (null == ele || null == pb)
            {
                return;
            }
            // Enable is bound one way, so the control never writes back to the param.
            ele.SetBinding(FrameworkElement.IsEnabledProperty, new Binding()
            {
                Source = pb,
                Path = new PropertyPath("Enable"),
                Mode = BindingMode.OneWay,
            });
        }

        #region Table导入OC require
        public FrameworkElement CreateElement(TableParam param, TemplateBase template = null)
        {
            // The template may be null; it is passed through unchanged.
            var tableCtl = new TableParamCtl(param, template);
            tableCtl.SetValue(FrameworkElement.MarginProperty, new Thickness(10, 5, 0, 5));
            tableCtl.Tag = param;
            // IsEnabled is copied once, not bound, so later changes to param.Enable do not reach
            // the table control.
            tableCtl.IsEnabled = param.Enable;
            return tableCtl;
        }

        public FrameworkElement CreateElement(TableParamCtl ctl, TableParam param)
        {
            // Reuses an existing table control. Only the margin, Tag and a one-time IsEnabled copy
            // are applied.
            ctl.SetValue(FrameworkElement.MarginProperty, new Thickness(10, 5, 0, 5));
            ctl.Tag = param;
            ctl.IsEnabled = param.Enable;
            return ctl;
        }

        public FrameworkElement CreateElement(TemplateBase template, DBService.DBData.DbUiGroup group)
        {
            // A group-based table; neither Tag nor IsEnabled is set here.
            var tableCtl = new TableParamCtl(template,group);
            tableCtl.SetValue(FrameworkElement.MarginProperty, new Thickness(10, 5, 0, 5));
            return tableCtl;
        }

        public Grid CreateAutoGrid()
        {
            // Two auto-height rows and no column definitions, so the grid has one implicit column.
            var autoGrid = new Grid();
            RowDefinition rd1 = new RowDefinition();
            rd1.Height = new GridLength(1, GridUnitType.Auto);
            autoGrid.RowDefinitions.Add(rd1);
            RowDefinition rd2 = new RowDefinition();
            rd2.Height = new GridLength(1, GridUnitType.Auto);
            autoGrid.RowDefinitions.Add(rd2);
            return autoGrid;
        }
        #endregion


        #region Table2D导入OC require
        public FrameworkElement CreateElement(Table2dParam param, TemplateBase template = null)
        {
            // Unlike the one-dimensional table, neither Tag nor IsEnabled is set here.
            var tableCtl = new Table2dParamCtl(param, template);
            tableCtl.SetValue(FrameworkElement.MarginProperty, new Thickness(10, 5, 0, 5));
            return tableCtl;
        }

        public FrameworkElement CreateElementTable2d(TemplateBase template, DBService.DBData.DbUiGroup group)
        {
            var tableCtl = new Table2dParamCtl(template,group);
            tableCtl.SetValue(FrameworkElement.MarginProperty, new Thickness(10, 5, 0, 5));
            return tableCtl;
        }

        public FrameworkElement CreateElement(Table2dParamCtl ctl, Table2dParam param)
        {
            ctl.SetValue(FrameworkElement.MarginProperty, new Thickness(10, 5, 0, 5));
            return ctl;
        }
        #endregion

        /// <param name="paramss"> UiType=14 穿越模式转换</param>
        /// <returns> UiType=14  穿越模式转换</returns>
        public FrameworkElement CreateMultiElement(List<ParamBase> paramss)
        {
            // Each param becomes a Normal-mode row, stacked top to bottom in list order.
            StackPanel pannel = new StackPanel();
            pannel.Orientation = System.Windows.Controls.Orientation.Vertical;
            pannel.HorizontalAlignment = HorizontalAlignment.Stretch;
            pannel.VerticalAlignment = VerticalAlignment.Stretch;
            paramss.ForEach(x => pannel.Children.Add(CreateElement(x)));
            pannel.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 5, 5, 5));
            return pannel;
        }

        public void CreateAttachParamElements(List<ParamBase> paramBases, Grid part1_Grid, Grid part2_Grid)
        {
            //UiType=30
            int rowCount = (paramBases.Count + 1) / 2;
            // The row count rounds up: 5 params need 3 rows. Params 0, 2 and 4 go to rows 0 to 2
            // of part1_Grid, and params 1 and 3 to rows 0 and 1 of part2_Grid.
            CreateGridRow(part1_Grid, rowCount);
            CreateGridRow(part2_Grid, rowCount);
            for (int i = 0; i < paramBases.Count; i++)
            {
                int uiRow = i / 2;
                FrameworkElement fe = CreateElement(paramBases[i], ElementMode.AttachElement);
                fe.SetValue(Grid.RowProperty, uiRow);
                if (i % 2 == 0)
                {
                    part1_Grid.Children.Add(fe);
                }
                else
                {
                    part2_Grid.Children.Add(fe);
                }
            }
        }

        /// <summary>
        /// Rows are appended, not replaced, so calling this twice on the same grid doubles its
        /// rows.
        /// </summary>
        internal void CreateGridRow(Grid grid, int rowCount)
        {
            for (int i = 0; i < rowCount; i++)
            {
                var rowDef = new RowDefinition();
                rowDef.Height = new GridLength(1, GridUnitType.Star);
                grid.RowDefinitions.Add(rowDef);
            }
        }

        public FrameworkElement CreateMultiRowElement(List<ParamBase> paramss)
        {
            int rowCount = (paramss.Count + 1) / 2;
            // This is the int overload, which builds a fixed two-column grid with rowCount star
            // rows. Element i goes to row i / 2, column i % 2.
            Grid pannel = CreateGrid(rowCount);
            pannel.VerticalAlignment = VerticalAlignment.Stretch;
            pannel.HorizontalAlignment = HorizontalAlignment.Stretch;
            for (int i = 0; i < paramss.Count; i++)
            {
                int uiRow = i / 2;
                int uiColumn = i % 2;
                // Each cell holds a full Normal row with its own four-column grid.
                FrameworkElement ele = CreateElement(paramss[i]);
                ele.SetValue(Grid.ColumnProperty, uiColumn);
                ele.SetValue(Grid.RowProperty, uiRow);
                pannel.Children.Add(ele);
            }
            return pannel;
        }

        #region Grid生成功能
        /// <summary>
        /// Despite the parameter name, the count sets the number of star rows; the grid always has
        /// exactly two columns.
        /// </summary>
        internal Grid CreateGrid(int columnCount)
        {
            Grid grid = new Grid();
            var cld1 = new ColumnDefinition();
            cld1.Width = new GridLength(1, GridUnitType.Star);
            grid.ColumnDefinitions.Add(cld1);
            var cld2 = new ColumnDefinition();
            cld2.Width = new GridLength(1, GridUnitType.Star);
            grid.ColumnDefinitions.Add(cld2);
            for (int i = 0; i < columnCount; i++)
            {
                var rowDef = new RowDefinition();
                rowDef.Height = new GridLength(1, GridUnitType.Star);
                grid.RowDefinitions.Add(rowDef);
            }
            return grid;
        }

        internal Grid CreateStandardGrid(int rowCount, int columnCount)
        {
            // Builds equal star columns and rows. With zero counts no definitions are added, and
            // WPF treats the grid as a single cell.
            Grid grid = new Grid();
            for (int i = 0; i < columnCount; i++)
            {
                var column = new ColumnDefinition();
                column.Width = new GridLength(1, GridUnitType.Star);
                grid.ColumnDefinitions.Add(column);
            }
            for (int i = 0; i < rowCount; i++)
            {
                var row = new RowDefinition();
                row.Height = new GridLength(1, GridUnitType.Star);
                grid.RowDefinitions.Add(row);
            }
            return grid;
        }
        #endregion

        #region 正则表达式解析值域

        /// <summary>
        /// Reads one range entry. For a UI span such as UI:[0,100] with Step:5, val 40 gives an
        /// item spanning 0 to 100 that holds 40 with step 5. Val 200 falls outside and gives an
        /// item holding the min text 0, with no step. Without a span, the UI:value text is used as
        /// a single value.
        /// </summary>
        private ComboboxSourceItem RegexGetDataListInt(string content, string val, Type type)
        {
            int paramVal;
            bool valBool = int.TryParse(val, out paramVal);
            //x-coord, min : xxx, max : xxx, step : xxx
            const string multiRegexString = @"UI:\[(?'min'[^,]+),(?'max'[^\]]+)\]";
            const string multiRegexStringVal = @"UI:(?'value'[^\]]+)";
            const string multiRegexSring = @"Step:(?'step'[^\]]+)";
            if (RegexHelper.GetRegexResult(content, multiRegexString) != null &&
                RegexHelper.GetRegexResult(content, multiRegexString).Length > 0)
            {
                var resultMatch = RegexHelper.GetRegexResult(content, multiRegexString);
                int max;
                bool isMax = int.TryParse(resultMatch.Groups["max"].Value, out max);
                int min;
                bool isMin = int.TryParse(resultMatch.Groups["min"].Value, out min);

                // Step defaults to 1, but a Step text that fails to parse sets it to 0, because
                // TryParse writes 0 on failure.
                int step = 1;
                var resultRangeMatch = RegexHelper.GetRegexResult(content, multiRegexSring);
                if (resultRangeMatch.Length > 0)
                {
                    int.TryParse(resultRangeMatch.Groups["step"].Value, out step);
                }

                if (valBool && isMax && isMin)
                {
                    if (paramVal >= min && paramVal <= max)
                    {
                        return new ComboboxSourceItem(min.ToString(), max.ToString(), val) { Step = step.ToString() };
                    }
                }
                
                return new ComboboxSourceItem(min.ToString(), max.ToString(), resultMatch.Groups["min"].Value);
            }
            return new ComboboxSourceItem(RegexHelper.GetRegexResult(content, multiRegexStringVal).Groups["value"].Value);
        }

        #endregion

        #region 下拉框（综合体）

        private MutyComboBox CreateComboBoxMutyType1(ParamBase param, bool isEditable)
        {
            // A composite combo. In editable mode the items come from PBRanges when Max is an int
            // or uint; otherwise the editable list stays empty.
            MutyComboBox cboxContent = new MutyComboBox();
            
            if (isEditable)
            {
                var objVal = param.Max.GetType();

                var lisControl = new ObservableCollection<ComboboxSourceItem>();
                
                var paramType = param.Max.GetType();
                if (paramType == typeof(int) || paramType == typeof(uint))
                {
                    if (null != param.PBRanges)
                    {
                        foreach (var val in param.PBRanges)
                        {
                            var itemVal = RegexGetDataListInt(val.Value, param.UiValue, paramType);
                            itemVal.PbData = param;
                            lisControl.Add(itemVal);
                        }
                    }
                }
                     
                cboxContent.ItemsSource = lisControl;
                cboxContent.Style = Application.Current.TryFindResource("MutyComboBoxStyle") as Style;
                cboxContent.SelectedIndex = lisControl.IndexOf(
                   lisControl.Where(p => p.ValueItem == param.UiValue).FirstOrDefault());
                // On losing focus the selected item's value is applied. If it is rejected, or the
                // param stores different text, the current UiValue is applied again and then Min,
                // and the item takes whichever text was kept.
                cboxContent.MutyComboBoxLostFocus += (s, e) =>
                    {
                        if (!param.UIValidateResult.IsCorrect)
                        {
                            return;
                        }
                        
                        var control = cboxContent;
                        bool res = true;
                        var str = null == control.SelectedItem ? "" : ((ComboboxSourceItem)control.SelectedItem).ValueItem;
                        if (!string.IsNullOrWhiteSpace(str))
                        {
                            res = param.SetUIValue(str, true);
                        }

                        if (!res || str != param.UiValue)
                        {
                            str = param.UiValue;
                            res = param.SetUIValue(str, true);
                            if (!res)
                            {
                                param.SetUIValue(param.Min.ToString(), true);
                                ((ComboboxSourceItem)control.SelectedItem).ValueItem = param.Min.ToString();
                            }
                            else
                            {
                                ((ComboboxSourceItem)control.SelectedItem).ValueItem = str;
                            }
                        }
                    };
            }

            // Only the non-editable mode reaches here without a source, because the editable mode
            // always assigns a collection, even an empty one.
            if (null == cboxContent.ItemsSource)
            {
                cboxContent.ItemsSource = param.UIValues;
            }

            cboxContent.SelectionChanged += (s, e) =>
                {
                    var control = s as MutyComboBox;
                    if (null == control)
                    {
                        return;
                    }
                    var content = control.SelectedValue;
                    var item = content as ComboboxSourceItem;
                    if (null == item || null== content)
                    {
                        return;
                    }
                    // If the param stores different text than the item holds, the item is updated
                    // to match.
                    param.UiValue = item.ValueItem;
                    if (item.ValueItem != param.UiValue)
                    {
                        item.ValueItem = param.UiValue;
                    }
                };
                
            cboxContent.SetValue(Grid.ColumnProperty, 1);
            cboxContent.SetValue(Grid.RowProperty, 0);
            cboxContent.Tag = param;
            return cboxContent;
        }

        #endregion

        #region OTAR_BrowseButton
        private OTARBrowseBtnUserControl CreateOTARBrowseButton(ParamBase param)
        {
            // Browse fills the path box from a file dialog, and Import broadcasts a message. The
            // text starts from UiValue and is not bound to it.
            var otarbrowseBtn = new OTARBrowseBtnUserControl();
            otarbrowseBtn.VerticalAlignment = VerticalAlignment.Center;
            otarbrowseBtn.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            otarbrowseBtn.Tag = param;

            otarbrowseBtn.Text = param.UiValue;

            otarbrowseBtn.SetValue(Grid.ColumnProperty, 1);
            otarbrowseBtn.SetValue(Grid.RowProperty, 0);

            otarbrowseBtn.BrowseBtn.Click += (s, e) => 
            {
                var dialog = new OpenFileDialog();
                // Browse only fills in the chosen .dat path; nothing is imported until the Import
                // button is pressed.
                dialog.DefaultExt = ".dat";
                dialog.Filter = "(.dat)|*.dat";
                // ShowDialog returns a nullable bool, so comparing with true treats both a cancel
                // and a null result as no choice.
                if (dialog.ShowDialog() == true)
                {
                    otarbrowseBtn.Text = dialog.FileName;
                }
            };

            otarbrowseBtn.ImportBtn.Click += (s, e) =>
                {
                    // The message carries no payload; receivers are selected only by the numeric
                    // token.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, MessageId.ImportOTAR);
                };

            return otarbrowseBtn;
        }
        #endregion
        #region 拨号全呼专用
        /// <summary>
        /// 全呼专用号码
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private FullCallCombobox CreateFullCallComboBox(ParamBase param, bool isEditable = false)
        {
            // A full-call combo with UiValue bound to the selection and UIValues bound to the
            // list.
            FullCallCombobox cboxContent = new FullCallCombobox();
            setNormalHeight(cboxContent);
            //配置的时候无效
            if (null != param.UIValidateResult)
            {
                if (!param.UIValidateResult.IsCorrect)
                {
                    param.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
                }
            }
            cboxContent.SelectionChanged += (s, e) =>
            {
                return;
            };
            cboxContent.SetValue(Grid.ColumnProperty, 1);
            cboxContent.SetValue(Grid.RowProperty, 0);
            cboxContent.Tag = param;
            // An out-of-range raw value is replaced by the Chinese or English default, depending
            // on the current language, before the bindings are created.
            if (!param.IsRamValueInRange(param.Value) && param.UiType != ParamUiType.LimitedEditableComboBox)
            {
                // Only the language-specific default is used here, not DefaultValue.
                param.Value = LanguageSetting.CurrentLanguage == (int)LanguageTypeEnum.Chinese ? param.DefaultValueCn : param.DefaultValueEn;
            }
            Binding uiValueBinging = new Binding();
            uiValueBinging.Source = param;
            uiValueBinging.Path = new PropertyPath("UiValue");
            uiValueBinging.Mode = BindingMode.TwoWay;
            // The selection binds two way to UiValue and the list binds one way to UIValues, so
            // picking an entry writes its label to the param.
            cboxContent.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, uiValueBinging);
            Binding bindingValues = new Binding();
            bindingValues.Source = param;
            bindingValues.Path = new PropertyPath("UIValues");
            bindingValues.Mode = BindingMode.OneWay;
            cboxContent.SetBinding(ItemsControl.ItemsSourceProperty, bindingValues);

            // Text is set so that the value shows even when it is not among the items.
            cboxContent.Text = param.UiValue;
            //1.UImax值域取值和RAM值域编码不统一的时候，这段代码就显示不出来了
            if ((null == cboxContent.SelectedValue))
            {
                cboxContent.Text = param.UiValue;
            }
            // A selection equal to the localized "None" text is shown as an error.
            if (null != cboxContent.SelectedValue && cboxContent.SelectedValue.Equals(LanguagePackage.FindKey("None")))
            {
                // This method sets IsError once, from the selection present at creation.
                cboxContent.IsError = true;
            }
            else
            {
                cboxContent.IsError = false;
            }
            return cboxContent;
        }
        #endregion
    }
}
