/*
 * Reads and writes setup settings stored as values under a vendor's DTMSetupMSI\Settings key in
 * HKLM, and manages Windows Installer upgrade-code blocks. The Get, Set and Remove wrappers all go
 * through GetValue, SetValue and RemoveValue, which open the key via GetSettingsKey and close it
 * again; reads can be served from MockedValues instead. The block methods turn braced GUIDs into
 * the packed form used in installer registry keys with ConvertGuid, then create or delete subkeys
 * under Classes\Installer\UpgradeCodes for each entry of RegistryBlocks.upgradeCodes.
 * GetInstalledProductCodes moves product codes found for a listed upgrade code into those blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Security.Principal;

namespace DTMSetup.Registry
{
    public class RegistryHelper
    {
        /// <summary>
        /// Shared by all callers; when non-null and holding the key, GetValue returns this entry
        /// without touching the registry. Only reads are redirected: SetValue and RemoveValue
        /// always go to the registry.
        /// </summary>
        public static Dictionary<string, object> MockedValues { get; set; }

        public static string GetRegistryInstallationPath() => GetValue("InstallationPath", string.Empty);

        public static string GetInstallationRootPath() => GetValue("InstallationRootPath", string.Empty);
        public static string GetRegistryContainerPath() => GetValue("ContainerPath", string.Empty);

        /// <summary>
        /// SetRegistrySetupLanguage writes this as an int, which RegistryKey stores as a DWORD, so
        /// it reads back as a boxed int and the cast in GetValue succeeds.
        /// </summary>
        public static int GetRegistrySetupLanguage() => GetValue("Language", 0);

        public static string GetRegistryMigrationState() => GetValue("Migration", string.Empty);

        public static void SetRegistryContainerPath(string path) => SetValue("ContainerPath", path);

        public static void SetRegistrySetupLanguage(int language) => SetValue<int>("Language", language);

        public static void SetRegistryMigrationState(string state) => SetValue("Migration", state);

        public static void RemoveRegistryContainerPath() => RemoveValue("ContainerPath");

        public static void RemoveRegistrySetupLanguage() => RemoveValue("Language");

        public static void RemoveRegistryMigrationState() => RemoveValue("Migration");


        private static T GetValue<T>(string key, T defaultValue = default(T))
        {
            T value = default(T);

            // The cast of a mocked entry sits outside the try, so an entry of another type, such
            // as a boxed long when T is int, throws InvalidCastException to the caller instead of
            // falling back.
            if (MockedValues != null && MockedValues.ContainsKey(key))
            {
                value = (T)MockedValues[key];
            }
            else
            {
                try
                {
                    var regKey = GetSettingsKey(false);
                    if (regKey != null)
                    {
                        // The registry supplies defaultValue when the name is absent; a stored
                        // value of another type makes the cast throw, and the catch returns
                        // defaultValue.
                        value = (T)regKey.GetValue(key, defaultValue);
                        regKey.Close();
                    }
                }
                catch
                {
                    value = defaultValue;
                }
            }

            return value;
        }

        private static void SetValue<T>(string key, T value)
        {
            try
            {
                var regKey = GetSettingsKey(true);
                if (regKey != null)
                {
                    // SetValue picks the registry kind from the runtime type: a string becomes
                    // REG_SZ and an int REG_DWORD.
                    regKey.SetValue(key, value);
                    regKey.Close();
                }
            }
            catch
            {
                // Ignore - it will be ~0 written
            }
        }

        private static void RemoveValue(string key)
        {
            try
            {
                var regKey = GetSettingsKey(true);
                if (regKey != null)
                {
                    // DeleteValue throws when the name is missing; the catch turns removing an
                    // absent value into a no-op.
                    regKey.DeleteValue(key);
                    regKey.Close();
                }
            }
            catch
            {
                // Ignore
            }
        }

        /// <summary>
        /// Gets the settings key of install registry branch.
        /// </summary>
        /// <param name="writable">if set to <c>true</c> [writable].</param>
        /// <returns></returns>
        private static RegistryKey GetSettingsKey(bool writable = false)
        {
            // The caller owns the returned key and must close it; null means no matching vendor
            // subkey holds a Settings key.
            RegistryKey RegKey = null;
            RegistryKey Software = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software", RegistryKeyPermissionCheck.ReadSubTree);
            // Subkey names are compared ignoring case, and the first matching vendor key that
            // contains DTMSetupMSI\Settings wins.
            foreach (string subkeyname in Software.GetSubKeyNames())
            {
                if (string.Compare(subkeyname, @"Landezo+Dradalio Process Solutions AG", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    RegistryKey EHKey = Software.OpenSubKey(subkeyname, RegistryKeyPermissionCheck.ReadSubTree);
                    // Only this inner key gets write access when requested; its parent keys are
                    // opened read-only and closed before returning.
                    RegistryKey DTMKey = EHKey.OpenSubKey("DTMSetupMSI\\Settings", writable ? RegistryKeyPermissionCheck.ReadWriteSubTree : RegistryKeyPermissionCheck.ReadSubTree);
                    EHKey.Close();
                    if (DTMKey != null)
                    {
                        RegKey = DTMKey;
                        break;
                    }
                }
            }
            Software.Close();
            return RegKey;
        }

        /// <summary>
        /// Create an new Upgrade-code registry Key for blocking an old FieldCare Version (replaces the msi program remove action)
        /// </summary>
        /// <param name="upgradeCode"></param>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public static string CreatePreviousSetupBlock(string upgradeCode, string productCode)
        {
            string result = string.Empty;
            // Needs write access to HKLM. CreateSubKey opens the key if it already exists, so
            // calling again for the same pair just rewrites the empty value.
            RegistryKey backup = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Classes\Installer\UpgradeCodes", true);
            RegistryKey block = backup.CreateSubKey(upgradeCode);
            block.SetValue(productCode, "");
            // The returned string is the full registry path of the block key, as
            // RegistryKey.ToString yields it.
            result = block.ToString();
            block.Close();
            backup.Close();
            return result;
        }

        public static string CreatePreviousSetupBlockEx(string upgradeCode, string productCode)
        {
            // Both arguments are expected in GUID form and are packed first; an already packed
            // code has no hyphens, so it would come back reversed.
            return CreatePreviousSetupBlock(ConvertGuid(upgradeCode), ConvertGuid(productCode));
        }

        /// <summary>
        /// Removes a previously created Block (normally is not needed)
        /// </summary>
        /// <param name="upgradeCode"></param>
        /// <returns></returns>
        public static bool RemovePreviousSetupBlock(string upgradeCode)
        {
            bool result = true;
            RegistryKey backup = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Classes\Installer\UpgradeCodes", true);
            // The upgrade code must already be packed here; the match ignores case and at most one
            // subkey is deleted.
            foreach (string subkeyname in backup.GetSubKeyNames())
            {
                if (string.Compare(subkeyname, upgradeCode, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    backup.DeleteSubKey(upgradeCode);
                    break;
                }
            }
            backup.Close();
            return result;
        }

        public static bool RemovePreviousSetupBlockEx(string upgradeCode)
        {
            return RemovePreviousSetupBlock(ConvertGuid(upgradeCode));
        }
        /// <summary>
        /// function to convert a guid from <b>"{EEFB711C-6687-48D7-B3E9-333AF70A6059}"</b> to <b>C117BFEE78667D843B9E33A37FA00695</b>
        /// the second example is needed if an MSI-Script-snippet needs to block an old version. By magic the Installer "MSICode.TagBits.\
        /// .Installer.Product.Dependencies" is changing the blocking-code to the real guid (see registry for details)
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static string ConvertGuid(string guid)
        {
            string result = string.Empty;
            // Null or empty input gives an empty string. Otherwise braces are stripped and the
            // text is split at hyphens; the first three groups are reversed character by
            // character, later groups have each pair of characters swapped, and all groups are
            // joined. For {12345678-9ABC-DEF0-1234-56789ABCDEF0}: 87654321 + CBA9 + 0FED + 2143 +
            // 6587A9CBED0F gives 87654321CBA90FED21436587A9CBED0F.
            if (!string.IsNullOrEmpty(guid))
            {
                result = guid;
                if (guid.StartsWith("{")) result = guid.Substring(1);
                // Cutting at the first closing brace drops it along with anything after it.
                if (result.EndsWith("}")) result = result.Substring(0, result.IndexOf("}"));
                string[] parts = result.Split('-');
                if (parts.Count() > 0)
                {
                    result = string.Empty;
                    int i = 0;
                    foreach (string subpart in parts)
                    {
                        i++;
                        string wert = string.Empty;
                        char[] Buffer = subpart.ToCharArray();
                        if (i == 1 || i == 2 || i == 3)
                        {
                            Array.Reverse(Buffer);
                            wert = new string(Buffer);
                        }
                        else
                        {
                            int n = subpart.Length;
                            char[] cswap = new char[n];
                            for (int j = 0; j < n - 1; j = j + 2)
                            {
                                cswap[j] = Buffer[j + 1];
                                cswap[j + 1] = Buffer[j];
                            }
                            wert = new string(cswap);
                        }
                        result = result + wert;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes all Previous Setup Blocks
        /// </summary>
        public static void RemovePreviousSetupBlocks()
        {
            // Entries are passed through ConvertGuid on the way, so the list holds them in
            // unpacked GUID form.
            foreach (string uuid in RegistryBlocks.upgradeCodes)
            {
                RemovePreviousSetupBlockEx(uuid);
            }
        }

        /// <summary>
        /// Creates all Previous Setup Blocks (FieldCare newGenSetup)
        /// </summary>
        public static void CreatePreviousSetupBlocks(string productCode)
        {
            foreach (string uuid in RegistryBlocks.upgradeCodes)
            {
                // Every listed upgrade code gets a block holding the same product code.
                CreatePreviousSetupBlockEx(uuid, productCode);
            }
        }

        /// <summary>
        /// Moves the product codes of an installed old Fieldcare version from its upgrade-code entry to the old Fieldcare blocks
        /// </summary>
        /// <returns>The packed product codes of the installed old Fieldcare version.</returns>
        public static List<string> GetInstalledProductCodes()
        {
            List<string> result = new List<string>();

            const string keyName = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UpgradeCodes";
            // Opens the installer's own upgrade-code table writable because the matching subkey is
            // deleted below.
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            foreach (string s in key.GetSubKeyNames())
            {
                // Only the first subkey matching a listed upgrade code is handled; its value names
                // are the packed product codes registered for it.
                if (IsInBlockList(s))
                {
                    RegistryKey blocked = key.OpenSubKey(s, RegistryKeyPermissionCheck.ReadSubTree);
                    result.AddRange(blocked.GetValueNames());
                    blocked.Close();
                    key.DeleteSubKey(s);
                    break;
                }
            }
            key.Close();
            foreach (string uuid in RegistryBlocks.upgradeCodes)
            {
                foreach (string productCode in result)
                {
                    // Product codes are already packed here, so only the upgrade code is
                    // converted; each listed upgrade code receives every product found, and
                    // nothing is written when there was no match.
                    CreatePreviousSetupBlock(ConvertGuid(uuid), productCode);
                }
            }
            return result;
        }
        /// <summary>
        /// search if the new Bundle Upgrade Codes is listed in an installed version in the uninstall ist
        /// </summary>
        /// <param name="currentVersion">check a version bigger then this</param>
        /// <returns></returns>
        public static bool NewVersionAlreadyInstalled(Version currentVersion)
        {
            bool result = false;

            string uninstallPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            string bundleGuid = @"1F7F02E4-DC29-4748-B2A1-F9B0B6B793D1";
            // Get the registry in readonly mode
            using (var uninstallRKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(uninstallPath, RegistryKeyPermissionCheck.ReadSubTree))
            {
                // Scans every uninstall entry; BundleUpgradeCode is read as a multi-string value,
                // and any other type makes the as-cast yield null so the foreach throws and the
                // catch skips that entry.
                foreach (var productName in uninstallRKey.GetSubKeyNames())
                {
                    using (var productKey = uninstallRKey.OpenSubKey(productName, RegistryKeyPermissionCheck.ReadSubTree))
                    {
                        try
                        {
                            var upgradeCodes = productKey.GetValue("BundleUpgradeCode");
                            if (upgradeCodes != null)
                            {
                                foreach (var upgradeCode in upgradeCodes as string[])
                                {
                                    // Contains is a substring test, so the stored code may carry
                                    // braces around the GUID.
                                    if (upgradeCode.Contains(bundleGuid))
                                    {
                                        var foundVersion = productKey.GetValue("BundleVersion");
                                        if (foundVersion != null)
                                        {
                                            // check if Version is already installed
                                            Version installVersion = new Version(foundVersion.ToString());
                                            // The Version constructor above throws on text it
                                            // can't parse, which also skips the entry; only a
                                            // strictly greater version counts, e.g. 2.1 against
                                            // 2.0.5 is true while an equal version is false.
                                            if (installVersion > currentVersion)
                                            {
                                                result = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // ignore this product
                        }
                    }
                    // The break inside leaves only the loop over upgrade codes; this one stops the
                    // scan of further products.
                    if (result) break;
                }
            }
            return result;
        }

        private static bool IsInBlockList(string upgradeCode)
        {
            bool result = false;
            foreach (string test in RegistryBlocks.upgradeCodes)
            {
                // Compares the packed form of each listed code with the installer's key name,
                // ignoring case.
                if (ConvertGuid(test).Equals(upgradeCode, StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
    }
}
