/*
 * Checks that text typed into a WPF binding parses as an int and lies within
 * MinimumLength..MaximumLength, both ends inclusive.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace Pritebex.P2PUIMain.Utils
{
    public class NumberRangeValidationRule : ValidationRule
    {
        /// <summary>
        /// Both bounds start at -1, so until they are set only -1 passes the range check.
        /// </summary>
        private int _min = -1;
        private int _max = -1;
        private string _errorMessage;

        /// <summary>
        /// Compared against the parsed number itself, not against the length of the text.
        /// </summary>
        public int MinimumLength
        {
            get { return _min; }
            set { _min = value; }
        }

        public int MaximumLength
        {
            get { return _max; }
            set { _max = value; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        public override ValidationResult Validate(Object value, CultureInfo cultureInfo) 
        { 
            int inputVal = 0; 

            // Empty or non-numeric text fails with a fixed message before the range check runs.
            if (!int.TryParse((string)value, out inputVal))
            { 
                return new ValidationResult(false, "Invalid number format"); 
            } 

            // With MinimumLength 1 and MaximumLength 10, "0" and "11" return ErrorMessage while
            // "1" and "10" pass.
            if (inputVal > _max || inputVal < _min) 
            { 
                return new ValidationResult(false, ErrorMessage); 
            } 

            return ValidationResult.ValidResult; 
        } 
    }
}
