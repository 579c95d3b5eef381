/*
 * Accepts a shared-folder path only if it is non-empty, names an existing directory, and starts
 * with the parent folder of the user's Personal (Documents) folder. An empty path gets a fixed
 * message, and the other failures return ErrorMessage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Pritebex.P2PUIMain.Utils
{
    public class ShareFolderValidationRule : ValidationRule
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
                return new ValidationResult(false, "Empty path not allowed, click on [...] button to select shared folder");
            }

            if (!Directory.Exists(path))
            {
                return new ValidationResult(false, ErrorMessage);
            }

            // If the Personal path is C:\Home\Documents, its parent C:\Home becomes the required
            // prefix, compared without regard to case.
            string s = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // When the Personal path is empty or has no parent, the location check is skipped and
            // any existing directory passes.
            if (!string.IsNullOrEmpty(s))
            {
                DirectoryInfo parent = Directory.GetParent(s);
                if (parent != null)
                {
                    string strParent = parent.FullName;
                    if (!string.IsNullOrEmpty(strParent))
                    {
                        if (!path.StartsWith(strParent, StringComparison.OrdinalIgnoreCase))
                        {
                            return new ValidationResult(false, ErrorMessage);
                        }
                    }
                }
            }

            return ValidationResult.ValidResult;
        }
    }
}
