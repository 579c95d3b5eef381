using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Pritebex.P2PUIMain.Utils
{
    /// <summary>
    /// Accepts an existing folder whose path starts with the configured HTTP download path.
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

            // Prefix test only; the download folder itself passes, and so does a sibling sharing
            // its name prefix.
            if (!path.StartsWith(_sharedFolderName, StringComparison.OrdinalIgnoreCase))
            {
                return new ValidationResult(false, ErrorMessage);
            }
            #endregion
            return ValidationResult.ValidResult;
        }
        #endregion Validate
    }
}
