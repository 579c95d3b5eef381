/*
 * Stores and reads connection settings as named values under one fixed subkey of
 * HKEY_CURRENT_USER: the peer and requesting device names, a PIN code, a manual SSID and key, a
 * group-owner number and a WSC IE status. Each method opens the subkey itself and closes it before
 * returning, and every exception is caught and dropped. Readers fall back to an empty string or 0,
 * while writers create the subkey when it is missing. The only shared state is the set of constant
 * key and value names, so a getter sees only what a setter, or anything else writing that subkey,
 * stored earlier.
 */
using System;
using Microsoft.Win32;

namespace WiFiDirectApplication
{
    /// <summary>
    /// Holds no open handle between calls, so instances carry nothing but the name strings and any
    /// number of them act on the same registry data.
    /// </summary>
    internal class CRegisterManager
    {
        //レジストリキー（フルパス指定参照のみ、レジストリの新規作成は行わない）
        private String strKeyPath = "SOFTWARE\\Sony Corporation\\PELVOVAN Smart Network\\WiFiDirect";

        //接続相手、接続要求相手の機器名を取得
        private String strConnectDeviceKeyValue = "strConnectDeviceName";
        /// <summary>
        /// Each name field pairs with one getter or writer below; renaming one changes which
        /// registry value is used, and data stored under the old name is no longer read.
        /// </summary>
        private String strRequestConnectDeviceKeyValue = "strRequestDeviceName";

        //PINコードを取得
        private String strPinCodeKeyValue = "strPinCode";

        //Group Ownerの数値を取得（int : 15以下の数値）
        private string strGOIntentKeyValue = "dwGOValue";

        // 手動接続 SSID
        private String strManualSSIDKeyValue = "strSSID";
        // 手動接続 KEY
        private String strManualPSKKeyValue = "strKey";
        // WSC IE Connection Status
        private String strWSCIEConnectStatus = "dwWSCIEStatus";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CRegisterManager()
        {
        }

        /// <summary>
        /// Opens the subkey read-only and returns the stored peer device name, or "" when the
        /// subkey or value is missing or reading fails.
        /// </summary>
        public String GetConnectDeviceName()
        {
            String strConnectDeviceName = "";

            RegistryKey regkey = null;

            //----------------------
            // レジストリより情報を取得する
            //----------------------
            try
            {
                // OpenSubKey returns null rather than throwing when the subkey is absent, which is
                // why the null check follows instead of relying on the catch.
                regkey = Registry.CurrentUser.OpenSubKey(strKeyPath, false);

                //レジストリが存在するかどうかを確認する
                if (regkey != null)
                {
                    //機器名を取得する
                    strConnectDeviceName = regkey.GetValue(strConnectDeviceKeyValue).ToString();

                    // If the value is missing, GetValue returns null and ToString throws before
                    // this Close; the catch below then closes the key and the initial "" is
                    // returned.
                    regkey.Close();
                }
            }
            catch
            {
                if (regkey != null)
                {
                    regkey.Close();
                }
            }
            // Callers cannot tell a stored empty name from a missing value or a failed read.
            return strConnectDeviceName;
        }

        /// <summary>
        /// Returns the stored group-owner number, or 0 when the subkey is missing or the read
        /// fails.
        /// </summary>
        public int GetGOValue()
        {
            RegistryKey regkey = null;
            // 0 is also the result when the value is absent, because Convert.ToInt32 turns a null
            // object into 0 without throwing.
            int iGOValue = 0;

            //----------------------
            // レジストリより情報を取得する
            //----------------------
            try
            {
                // A non-numeric string in the value makes Convert.ToInt32 throw, and the catch
                // leaves 0 as the result.
                regkey = Registry.CurrentUser.OpenSubKey(strKeyPath, false);

                //レジストリが存在するかどうかを確認する
                if (regkey != null)
                {
                    //Group Ownerの数値を取得する
                    iGOValue = Convert.ToInt32(regkey.GetValue(strGOIntentKeyValue));
                    regkey.Close();
                }
            }
            catch
            {
                if (regkey != null)
                {
                    regkey.Close();
                }
            }
            return iGOValue;
        }

        /// <summary>
        /// Writes the PIN code as a string value, creating the subkey first if needed; a failure,
        /// such as a null argument rejected by SetValue, is silently swallowed.
        /// </summary>
        public void WritePinCodeToReg(String strPinCode)
        {
            RegistryKey regkey = null;
            //----------------------
            // レジストリにPINコードを書き込む
            //----------------------
            try
            {
                // Opened writable because SetValue fails on a key opened read-only.
                regkey = Registry.CurrentUser.OpenSubKey(strKeyPath, true);

                //レジストリが存在しない場合
                if (regkey == null)
                {
                    //----------------------
                    // レジストリ作成
                    //----------------------
                    regkey = Registry.CurrentUser.CreateSubKey(strKeyPath);
                }

                //PINコード書き込み
                regkey.SetValue(strPinCodeKeyValue, strPinCode);
                // Close is reached only when SetValue succeeds; on any exception the catch does
                // the closing instead.
                regkey.Close();
            }
            catch (Exception)
            {
                // The key can still be null here when CreateSubKey itself threw, hence the check.
                if (regkey != null)
                {
                    regkey.Close();
                }
            }
        }

        /// <summary>
        /// Stores the manual-connection SSID under the same create-if-missing pattern;
        /// DeleteSSIDKeyValue removes it again.
        /// </summary>
        public void WriteSSIDToReg(String strSSID)
        {
            RegistryKey regkey = null;
            //----------------------
            // レジストリにSSIDを書き込む
            //----------------------
            try
            {
                regkey = Registry.CurrentUser.OpenSubKey(strKeyPath, true);

                //レジストリが存在しない場合
                if (regkey == null)
                {
                    //----------------------
                    // レジストリ作成
                    //----------------------
                    regkey = Registry.CurrentUser.CreateSubKey(strKeyPath);
                }

                //SSID書き込み
                regkey.SetValue(strManualSSIDKeyValue, strSSID);
                regkey.Close();
            }
            catch (Exception)
            {
                if (regkey != null)
                {
                    regkey.Close();
                }
            }
        }

        /// <summary>
        /// Stores the manual-connection key alongside the SSID; like the SSID, it is removed by
        /// DeleteSSIDKeyValue.
        /// </summary>
        public void WriteKeyToReg(String strKey)
        {
            RegistryKey regkey = null;
            //----------------------
            // レジストリにKEYを書き込む
            //----------------------
            try
            {
                regkey = Registry.CurrentUser.OpenSubKey(strKeyPath, true);

                //レジストリが存在しない場合
                if (regkey == null)
                {
                    //----------------------
                    // レジストリ作成
                    //----------------------
                    regkey = Registry.CurrentUser.CreateSubKey(strKeyPath);
                }

                //KEY書き込み
                regkey.SetValue(strManualPSKKeyValue, strKey);
                regkey.Close();
            }
            catch (Exception)
            {
                if (regkey != null)
                {
                    regkey.Close();
                }
            }
        }

        /// <summary>
        /// 接続先機器名書き込み
        /// </summary>
        /// <param name="strConnectDevName"></param>
        public void WriteConnectDevNameToReg(String strConnectDevName)
        {
            // Feeds the value that GetConnectDeviceName reads back.
            RegistryKey regkey = null;
            //----------------------
            // レジストリに接続先機器名を書き込む
            //----------------------
            try
            {
                regkey = Registry.CurrentUser.OpenSubKey(strKeyPath, true);

                //レジストリが存在しない場合
                if (regkey == null)
                {
                    //----------------------
                    // レジストリ作成
                    //----------------------
                    regkey = Registry.CurrentUser.CreateSubKey(strKeyPath);
                }

                //接続先機器名書き込み
                regkey.SetValue(strConnectDeviceKeyValue, strConnectDevName);

                regkey.Close();
            }
            catch (Exception)
            {
                if (regkey != null)
                {
                    regkey.Close();
                }
            }
        }

        /// <summary>
        /// 接続元機器名書き込み
        /// </summary>
        /// <param name="strRequsetDevName"></param>
        public void WriteRequsetDevNameToReg(String strRequsetDevName)
        {
            // Feeds the value that GetRequsetDeviceName reads back.
            RegistryKey regkey = null;
            //----------------------
            // レジストリに接続元機器名を書き込む
            //----------------------
            try
            {
                regkey = Registry.CurrentUser.OpenSubKey(strKeyPath, true);

                //レジストリが存在しない場合
                if (regkey == null)
                {
                    //----------------------
                    // レジストリ作成
                    //----------------------
                    regkey = Registry.CurrentUser.CreateSubKey(strKeyPath);
                }

                //接続元機器名書き込み
                regkey.SetValue(strRequestConnectDeviceKeyValue, strRequsetDevName);

                regkey.Close();
            }
            catch (Exception)
            {
                if (regkey != null)
                {
                    regkey.Close();
                }
            }
        }

        //--------------------------------------
        // 接続要求機器名を取得
        //--------------------------------------
        public String GetRequsetDeviceName()
        {
            //レジストリに問合せる機器名
            string strRequestDeviceName = string.Empty;

            // Follows the same read-only pattern as GetConnectDeviceName: a missing value causes a
            // null ToString, which is caught, so the result stays empty.
            RegistryKey regkey = null;

            //----------------------
            // レジストリより情報を取得する
            //----------------------
            try
            {
                regkey = Registry.CurrentUser.OpenSubKey(strKeyPath, false);

                //レジストリが存在するかどうかを確認する
                if (regkey != null)
                {
                    //機器名を取得する
                    strRequestDeviceName = regkey.GetValue(strRequestConnectDeviceKeyValue).ToString();

                    regkey.Close();
                }
            }
            catch
            {
                if (regkey != null)
                {
                    regkey.Close();
                }
            }
            return strRequestDeviceName;
        }

        //--------------------------------------
        // 接続のためのPINコードを取得
        //--------------------------------------
        public String GetConnectPinCode()
        {
            // Starts as "" so that a missing subkey, a missing value or any read error all return
            // an empty PIN.
            String strPinCode = "";

            RegistryKey regkey = null;

            //----------------------
            // レジストリより情報を取得する
            //----------------------
            try
            {
                regkey = Registry.CurrentUser.OpenSubKey(strKeyPath, false);

                //レジストリが存在するかどうかを確認する
                if (regkey != null)
                {
                    //PINコードを取得する
                    strPinCode = regkey.GetValue(strPinCodeKeyValue).ToString();

                    regkey.Close();
                }
            }
            catch
            {
                if (regkey != null)
                {
                    regkey.Close();
                }
            }
            return strPinCode;
        }

        /// <summary>
        /// Clears both manual-connection values together and never creates the subkey; with no
        /// subkey it does nothing.
        /// </summary>
        public void DeleteSSIDKeyValue()
        {
            RegistryKey rk = null;

            try
            {
                // Opened writable because DeleteValue requires write access.
                rk = Registry.CurrentUser.OpenSubKey(strKeyPath, true);
                // Passing false as the second DeleteValue argument makes a missing value a no-op
                // instead of an exception, so either value may already be gone.
                if (rk != null)
                {
                    //存在チェックはメソッド内で行われているため事前の判定は不要
                    rk.DeleteValue(strManualSSIDKeyValue, false);

                    //存在チェックはメソッド内で行われているため事前の判定は不要
                    rk.DeleteValue(strManualPSKKeyValue, false);

                    rk.Close();
                }
            }
            catch
            {
                if (rk != null)
                {
                    rk.Close();
                }
            }
        }
        /// <summary>
        /// Writes the WSC IE status number, creating the subkey when it is absent; errors are
        /// dropped just as in the other writers.
        /// </summary>
        public void SetWSCIEConnectStatus(int iStatus)
        {
            RegistryKey regkey = null;

            try
            {
                regkey = Registry.CurrentUser.OpenSubKey(strKeyPath, true);

                //レジストリが存在しない場合
                if (regkey == null)
                {
                    //----------------------
                    // レジストリ作成
                    //----------------------
                    regkey = Registry.CurrentUser.CreateSubKey(strKeyPath);
                }

                // The explicit DWord kind stores a 32-bit REG_DWORD, the same kind of number
                // GetGOValue reads for its own value; an int would default to DWord anyway.
                regkey.SetValue(strWSCIEConnectStatus,iStatus, RegistryValueKind.DWord);

                regkey.Close();
            }
            catch (Exception)
            {
                if (regkey != null)
                {
                    regkey.Close();
                }
            }
        }
    }
}
