/*
 * A text box bound to a ParamBase in Tag that filters typed characters against its regular
 * expression, tracks in IsError whether the text is valid, and writes the text into the ParamBase
 * when keyboard focus leaves. Typing goes through OnTextChanged, which handles empty text first.
 * It then undoes any insertion that IsCanChanged refuses by restoring the last accepted text,
 * rates the result with checkText and stores it in base.Text. Setting Value copies it into
 * base.Text. SaveValue later reads IsError and base.Text, so the error state seen at focus loss is
 * the one left by the last text change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using WELRITO.Data.BusinessData;
using WELRITO.Controls;
using System.Windows;
using System.Text.RegularExpressions;
using System.Windows.Automation.Peers;
using DotNet.Language;
using System.Windows.Documents;
  
namespace WELRITO.ParamControls
{
    public class RegexTextBoxEx : RegexTextBoxControl
    {
        #region DependencyProperty
        /// <summary>
        /// Each change of Value is copied into base.Text by OnValueChanged.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string),
                                        typeof(RegexTextBoxEx),
                                        new PropertyMetadata(string.Empty, OnValuePropertyChanged));


        public static readonly DependencyProperty IsErrorProperty =
            DependencyProperty.Register("IsError", typeof(bool),
                                        typeof(RegexTextBoxEx), new PropertyMetadata(false));

        public static readonly DependencyProperty IsReservedSpecialProperty =
            DependencyProperty.Register("IsReservedSpecial", typeof(bool),
                                        typeof(RegexTextBoxEx), new PropertyMetadata(false));
        #endregion Properties
        static RegexTextBoxEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata
                (typeof(RegexTextBoxEx), new FrameworkPropertyMetadata(typeof(RegexTextBoxEx)));
        }
        #region Property


        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// A plain property, not a dependency property, so it cannot be bound. It decides whether
        /// empty text is valid and which error type an empty box reports on save.
        /// </summary>
        public bool IsAllowEmpty { get; set; }
        /// <summary>
        /// 输入是否有误
        /// </summary>
        public bool IsError
        {
            get { return (bool)GetValue(IsErrorProperty); }
            // Only this control sets the flag; bindings can read it.
            private set { SetValue(IsErrorProperty, value); }
        }
        /// <summary>
        /// 是否允许字母和数字以外的特殊字符
        /// </summary>
        public bool IsReservedSpecial
        {
            get { return (bool)GetValue(IsReservedSpecialProperty); }
            set { SetValue(IsReservedSpecialProperty, value); }
        }
        #endregion Property
        #region Override Function

        private static void OnValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {

            (sender as RegexTextBoxEx).OnValueChanged();
        }

        private void OnValueChanged()
        {
            base.Text = Value;
        }

        /// <summary>
        /// 初始化内容
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
           
             base.Unloaded -= RegexTextBoxEx_Unloaded;
             base.Unloaded += RegexTextBoxEx_Unloaded;
             var paramBase = base.Tag as ParamBase;
             if (paramBase == null)
             {
                 return;
             }
             // Value is copied into the text only when the ParamBase's Value and UiValue are
             // equal.
             if (paramBase.Value == paramBase.UiValue)
             {
                 base.Text = Value;
             }
             if (paramBase.UiValueFormatInfo != null)
             {
                 // The format info's casing rule is applied to the inner box, so typed letters are
                 // converted as they are entered.
                 textbox.CharacterCasing = paramBase.UiValueFormatInfo.CharacterCasing;
             }
        }

        private void RegexTextBoxEx_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 失去焦点时，保存数据
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            SaveValue();
        }
        /// <summary>
        /// 保存文本框的值
        /// </summary>
        private void SaveValue()
        {
            var paramBase = base.Tag as ParamBase;
            if (paramBase != null)
            {
                // Invalid text is not saved: the ParamBase keeps its previous UiValue and only the
                // error type changes. A blank box that may not be empty reports EmptyError; every
                // other error reports OtherError.
                if (this.IsError)
                {
                    if (!this.IsAllowEmpty && string.IsNullOrEmpty(base.Text))
                    {
                        paramBase.UIValidateResult.ErrorType = ErrorTypeEnum.EmptyError;
                    }
                    else
                    {
                        paramBase.UIValidateResult.ErrorType = ErrorTypeEnum.OtherError;
                    }
                    return;
                }
                else
                {
                    paramBase.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
                    if (paramBase.UiValueFormatInfo != null)
                    {
                        // The inner box is reformatted with the format info before UiValue is
                        // assigned from base.Text.
                        textbox.Text = paramBase.UiValueFormatInfo.SetUiFormat(base.Text);
                    }
                    paramBase.UiValue = base.Text;
                }
            }
        }
        /// <summary>
        /// 输入框的值改变时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
  
        public override void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            //文本为空
            if (IsAllowEmpty)
            {
                // Empty text skips the pattern checks. It is valid when IsAllowEmpty is set and an
                // error otherwise, and in both cases it becomes the stored text.
                if (string.IsNullOrEmpty(textbox.Text))
                {
                    this.IsError = false;
                    base.Text = textbox.Text;
                    return;
                }
            }
            else if (string.IsNullOrEmpty(textbox.Text))
            {
                this.IsError = true;
                base.Text = textbox.Text;
                return;
            }
            //模式匹配失败时
            if (!IsCanChanged(textbox.Text, e.Changes))
            {
                // A refused insertion is undone by putting back the last accepted text, and the
                // caret moves to the offset where the insertion began.
                textbox.Text = base.Text;
                //替换成文本修改前的光标位置
                if (e.Changes != null && e.Changes.Count > 0)
                {
                    TextChange change = e.Changes.FirstOrDefault();
                    textbox.CaretIndex = change.Offset;
                }
            }
            // The final IsError comes from checkText on the resulting text, whether or not an
            // insertion was undone.
            if (!checkText(textbox.Text))
            {
                this.IsError = true;
               
            }
            else 
            {
                this.IsError = false;
            }

            // base.Text holds the last accepted text, which a later refused insertion falls back
            // to.
            base.Text = textbox.Text;

        }

        /// <summary>
        /// 文本内容发生改变时匹配模式
        /// </summary>
        /// <param name="text"></param>
        /// <param name="textChangedArgs"></param>
        /// <returns></returns>
        private bool IsCanChanged(string text, ICollection<TextChange> textChangedArgs)
        {
            // Text with no pattern, no change, or a change that only removes characters is
            // accepted. Otherwise only the first change's inserted characters are checked, taken
            // from the new text at that change's offset.
            if (String.IsNullOrEmpty(base.Pattern))
                return true;

            // 说明无数据变更(未变更，变更前和变更后是一致的)
            if (textChangedArgs == null || !textChangedArgs.Any())
                return true;

            TextChange t = textChangedArgs.FirstOrDefault();

            if (t == null || t.AddedLength <= 0)
                return true;

            char[] inputContents = text.Substring(t.Offset, t.AddedLength).ToArray();
            // 添加可应用的特殊字符
            List<string> specialDic = GetSpecialChars(base.Pattern);
            Regex matchRegex = new Regex(base.Pattern);
            foreach (char c in inputContents)
            {
                // A character passes if the regex matches it on its own or if it is one of the
                // special characters named in the pattern. Any other character goes through the
                // fallback rules below.
                if ((!IsMatchChar(c, matchRegex)) && (!specialDic.Contains(c.ToString()))) //特殊字符输入后无法删除
                {
                    if (!IsReservedSpecial)
                    {
                        // Without IsReservedSpecial, only ASCII digits and letters get past this
                        // point.
                        if (c < '0' || (c > '9' && c < 'A') || (c > 'Z' && c < 'a') || c > 'z')
                        {
                            return false;
                        }
                    }
                    // A pattern naming A-F also refuses uppercase G to Z. With "[0-9A-F]", for
                    // example, a typed 'G' fails the regex and is refused here.
                    if (this.Pattern.Contains("A-F"))
                    {

                        if (c < '0' || (c > '9' && c < 'A') || (c > 'F' && c < 'a') || c > 'z')
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        private bool IsMatchChar(char c, Regex regex)
        {
            // Tests the character on its own, so a pattern that needs context fails it.
            // "^[0-9]{4}$" does not match "5", so digits then pass only through the fallback
            // rules.
            return regex.Matches(c.ToString()).Cast<Match>().Any(m => m.Value.Contains(c.ToString()));
        }
        private List<string> GetSpecialChars(string pattern)
        {
            // Reads the pattern text rather than parsing it. ':', '_' and '#' count wherever they
            // appear, while '-', '+' and '*' count only when escaped with a backslash; for
            // "[a-z\-]" the list holds just "-".
            List<string> s = new List<string>();
            if (pattern.Contains(":"))
            {
                s.Add(":");
            }
            if (pattern.Contains(@"\-"))
            {
                s.Add("-");
            }
            if (pattern.Contains("_"))
            {
                s.Add("_");
            }
            if (pattern.Contains(@"\+"))
            {
                s.Add("+");
            }
            if (pattern.Contains(@"\*"))
            {
                s.Add("*");
            }
            if (pattern.Contains("#"))
            {
                s.Add("#");
            }
            return s;
        }
        #endregion Override Function
    }
}
