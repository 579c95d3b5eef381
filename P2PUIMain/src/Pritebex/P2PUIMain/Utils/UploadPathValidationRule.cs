using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Pritebex.P2PUIMain.Utils
{
    /// <summary>
    /// Accepts an existing folder that is the configured HTTP download folder or lies inside it.
    /// </summary>
    public class UploadPathValidationRule : ValidationRule
    {
        #region Member Variables

        private string _errorMessage;
        private string _sharedFolderName;

        #endregion

        #region Properties

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        /// <summary>
        /// Any value set here is replaced on every Validate call by the configured path.
        /// </summary>
        public string SharedFolderPath
        {
            get { return _sharedFolderName; }
            set { _sharedFolderName = value; }
        }

        #endregion

        #region Validate

        /// <summary>
        /// Validate
        /// </summary>
        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            #region boundary cases

            string path = value as string;

            if (path == null || path == "")
            {
                return new ValidationResult(false, "Empty path not allowed, click on [...] button to select shared folder");
            }

            //if target folder is not a subfolder of shared folder, return false
            _sharedFolderName = DCSettings.ConfigurationManager.Instance.NetworkConfigurationManager.HttpDownloadFullPath;

            if (!Directory.Exists(path))
                return new ValidationResult(false, ErrorMessage);

            // Prefix test on whole folder names; the download folder itself passes, a sibling
            // sharing its name prefix does not.
            if (!(path + Path.DirectorySeparatorChar).StartsWith(_sharedFolderName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                return new ValidationResult(false, ErrorMessage);
            }
            #endregion
            return ValidationResult.ValidResult;
        }
        #endregion Validate
    }
}
