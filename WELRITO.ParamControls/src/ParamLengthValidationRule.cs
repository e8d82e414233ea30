/*
 * Rejects a value whose trimmed text, encoded with the chosen encoding, needs more bytes than the
 * limit, and returns a localized over-length message.
 */
using DotNet.Language;
using WELRITO.Controls;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Controls;
using ValidationResult = System.Windows.Controls.ValidationResult;

namespace WELRITO.ParamControls
{
    public class ParamLengthValidationRule:ValidationRule
    {
        private int _length;
        private Encode _encode;

        public ParamLengthValidationRule(int length, Encode encode)
        {
            _length = length;
            _encode = encode;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string sv =Convert.ToString(value)?.Trim();

            // The Encode member's name is passed as the encoding name, and bytes are counted, not
            // characters: with a limit of 4, two characters of three UTF-8 bytes each (6 bytes)
            // fail.
            byte[] bytes = Encoding.GetEncoding(_encode.ToString()).GetBytes(sv);
            // A byte count equal to the limit still passes.
            if (bytes.Length>_length)
            {
                return new ValidationResult(false, LanguagePackage.FindKey("overLenth"));
            }
            return new ValidationResult(true, null);

        }
    }
}
