/*
 * Rejects null, empty or non-string values with ErrorMessage and accepts any other string,
 * including one that holds only whitespace; `as string` turns a non-string value into null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace Pritebex.P2PUIMain.Utils
{
    public class StringValidationRule : ValidationRule
    {
        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            string path = value as string;

            if (path == null || path == "")
            {
                return new ValidationResult(false, ErrorMessage);
            }

            return ValidationResult.ValidResult;
        }
    }
}
