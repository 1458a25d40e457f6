/*
 * Stores a product's trial and licence values under HKEY_CURRENT_USER\Software\<GUID>. Values
 * written through SetEncodedValue are Triple DES encrypted with that same GUID as the key source.
 * InitRegistry creates or opens the key, while OpenRegistry only opens one that already exists.
 */
using System;
using Microsoft.Win32;

namespace FlashPlayerCommons
{
    public static class FlashRegistry
    {
        public const string VERSION = "1";
        public const string SECURITY_HASH = "SecurityHash";
        public const string INSTALL_DATE_DES3 = "InstallDate";
        public const string LAST_RUN_DATE_DES3 = "LastRunDate";
        public const string ACTIVATION_DATE_DES3 = "ActivationDate";
        public const string RUN_COUNT_LEFT_DES3 = "RunCountLeft";
        public const string LICENCE_DES3 = "Licence";
        public const string FILENAME_DES3 = "FileName";
        public const string PRODUCT_NAME_DES3 = "ProductName";
        public const string PRODUCT_VERSION_DES3 = "ProductVersion";

        public static RegistryKey OpenRegistry(FlashProductInfo info)
        {
            // OpenSubKey returns null when the key does not exist yet, so InitRegistry must run
            // first; true asks for write access.
            return Registry.CurrentUser.OpenSubKey(@"Software\" + info.GUID, true);
        }

        public static RegistryKey InitRegistry(FlashProductInfo info)
        {
            return Registry.CurrentUser.CreateSubKey(@"Software\" + info.GUID);
        }

        public static string SetEncodedValue(string guid, RegistryKey key, string name, string value)
        {
            try
            {
                // A failure while encrypting or writing is caught and reported as null instead of
                // the encoded text.
                string encoded = FlashEncoder.EncryptDES3(guid, value);
                key.SetValue(name, encoded);
                return encoded;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string GetEncodedValue(string guid, RegistryKey key, string name)
        {
            // A missing value, or one that is not a string, gives null; a stored string that is
            // not valid Base64 can still throw in DecryptDES3, since nothing is caught here.
            string encoded = key.GetValue(name) as string;
            if (encoded == null)
            {
                return null;
            }
            return FlashEncoder.DecryptDES3(guid, encoded);
        }
    }
}
