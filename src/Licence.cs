/*
 * Tracks the trial and activation state of one product in the registry, storing dates, remaining
 * runs and a licence key as encoded values. init must run first: it sets the product info every
 * other method uses, records the install date and run allowance on first launch, checks a keyed
 * hash over the stored values, derives days and runs left, and counts the current run down.
 * activate and deactivate rewrite the activation date and recompute the hash so the next init
 * check matches. If the hash does not match the stored values, activation is cleared.
 */
using System;
using System.Security.Cryptography;
using Microsoft.Win32;
using FlashPlayerCommons;

namespace TrialFlashPlayer
{
    public class Licence
    {
        private string _swf;
        private FlashProductInfo _info;
        private bool _activated = false;
        private string _licenceKey = null;
        /// <summary>
        /// Both counts stay -1 until resolveActivation runs, which never leaves them below zero.
        /// </summary>
        private int _daysLeft = -1;
        private int _runLeft = -1;

        public Licence(string swf)
        {
            _swf = swf;
        }

        public string SWFFileName
        {
            get { return _swf; }
        }

        public FlashProductInfo ProductInfo
        {
            get { return _info; }
        }

        public bool IsActivated
        {
            get { return _activated; }
        }

        public int DaysLeft
        {
            get { return _daysLeft; }
        }

        public int RunLeft
        {
            get { return _runLeft; }
        }

        public string LicenceKey
        {
            get { return _licenceKey; }
        }

        public void init(FlashProductInfo info)
        {
            _info = info;

            DateTime now = DateTime.UtcNow;
            // Dates are stored as the default string form of a UTC time and read back with
            // DateTime.Parse, so both sides rely on the same culture format.
            string nowString = now.ToString();

            RegistryKey productKey = FlashRegistry.OpenRegistry(info);
            if (productKey == null)
            {
                productKey = FlashRegistry.InitRegistry(info);
            }
            // Name, version and file name go in a writable subkey named by the sub-GUID, created
            // when absent.
            RegistryKey registryKey = productKey.OpenSubKey(_info.SubGUID.ToBracedString(), true);
            if (registryKey == null)
            {
                registryKey = productKey.CreateSubKey(_info.SubGUID.ToBracedString());
            }

            if (registryKey != null)
            {
                FlashRegistry.SetEncodedValue((string)_info.GUID, registryKey, FlashRegistry.FILENAME_DES3, SWFFileName);
                FlashRegistry.SetEncodedValue((string)_info.GUID, registryKey, FlashRegistry.PRODUCT_NAME_DES3, _info.Name);
                FlashRegistry.SetEncodedValue((string)_info.GUID, registryKey, FlashRegistry.PRODUCT_VERSION_DES3, _info.Version);
            }

            // The trial values are read from the product key itself, not the subkey; the null
            // checks below treat a null result as not yet stored.
            string registryInstallDate = FlashRegistry.GetEncodedValue((string)_info.GUID, productKey, FlashRegistry.INSTALL_DATE_DES3);
            string registryLastRunDate = FlashRegistry.GetEncodedValue((string)_info.GUID, productKey, FlashRegistry.LAST_RUN_DATE_DES3);
            string registryActivationDate = FlashRegistry.GetEncodedValue((string)_info.GUID, productKey, FlashRegistry.ACTIVATION_DATE_DES3);
            string registryRunLeft = FlashRegistry.GetEncodedValue((string)_info.GUID, productKey, FlashRegistry.RUN_COUNT_LEFT_DES3);

            // On first launch the install date is stamped now, so the trial period counts from
            // this run.
            if (registryInstallDate == null)
            {
                registryInstallDate = nowString;
                FlashRegistry.SetEncodedValue((string)_info.GUID, productKey, FlashRegistry.INSTALL_DATE_DES3, registryInstallDate);
            }

            // The last-run default is only held in memory here; it is written further down.
            if (registryLastRunDate == null)
            {
                registryLastRunDate = nowString;
            }

            // The run allowance starts at the product's RunCount and is decremented later in this
            // method.
            if (registryRunLeft == null)
            {
                registryRunLeft = info.RunCount.ToString();
                FlashRegistry.SetEncodedValue((string)_info.GUID, productKey, FlashRegistry.RUN_COUNT_LEFT_DES3, registryRunLeft);
            }

            string hash = computeHash(FlashRegistry.VERSION, registryInstallDate, registryLastRunDate, registryActivationDate, registryRunLeft, (string)info.GUID);

            string readHash = (string)productKey.GetValue(FlashRegistry.SECURITY_HASH);
            // A missing hash is written fresh, but the comparison below still uses the null
            // readHash, so on first launch the mismatch branch clears any stored activation date.
            if (readHash == null)
            {
                productKey.SetValue(FlashRegistry.SECURITY_HASH, hash);
            }

            // Any mismatch, such as a run count edited by hand, drops activation both in the
            // registry and for the resolve step.
            if (!hash.Equals(readHash))
            {
                if (productKey.GetValue(FlashRegistry.ACTIVATION_DATE_DES3) != null)
                {
                    productKey.DeleteValue(FlashRegistry.ACTIVATION_DATE_DES3);
                }
                registryActivationDate = null;
            }

            // Counts are resolved before the decrement, so a stored run count of 5 reports RunLeft
            // 5 and is then stored as 4.
            resolveActivation(registryInstallDate, registryLastRunDate, registryActivationDate, registryRunLeft, info, now);

            //  licence
            String activationKey = FlashRegistry.GetEncodedValue((string)_info.GUID, productKey, FlashRegistry.LICENCE_DES3);
            if (activationKey != null)
            {
                this._licenceKey = activationKey;
            }


            //  set last valid launch
            DateTime expires = DateTime.MaxValue;
            // Removing the time of day makes expires midnight of the last recorded run day.
            if (registryLastRunDate != null)
            {
                expires = DateTime.Parse(registryLastRunDate);
                expires = expires.AddTicks(-expires.TimeOfDay.Ticks);
            }

            // A midnight before now records now as the last run. A stored date at or after now, or
            // an earlier MaxValue, pins the value to DateTime.MaxValue. Once pinned it stays
            // pinned, and resolveActivation then reports zero days left on every later start.
            if (expires < now)
            {
                registryLastRunDate = nowString;
            }
            else
            {
                registryLastRunDate = DateTime.MaxValue.ToString();
            }

            FlashRegistry.SetEncodedValue((string)_info.GUID, productKey, FlashRegistry.LAST_RUN_DATE_DES3, registryLastRunDate);

            uint runLeft = 0;
                if(registryRunLeft != null) {
                    // The count floors at zero: "1" becomes "0" and "0" stays "0". A non-numeric
                    // stored value makes int.Parse throw.
                    runLeft = (uint)Math.Max(int.Parse(registryRunLeft) - 1, 0);
                }
                
            registryRunLeft = runLeft.ToString();
            FlashRegistry.SetEncodedValue((string)_info.GUID, productKey, FlashRegistry.RUN_COUNT_LEFT_DES3, registryRunLeft);

            // The hash is recomputed over the values just written, so the next init comparison
            // matches unless one of them changes between runs.
            hash = computeHash(FlashRegistry.VERSION, registryInstallDate, registryLastRunDate, registryActivationDate, registryRunLeft, (string)info.GUID);
	        productKey.SetValue(FlashRegistry.SECURITY_HASH, hash);
            readHash = hash;
        }

        /// <summary>
        /// Requires init to have set _info. Stamps the activation date as now, writes the matching
        /// hash, refreshes the in-memory state and stores the key; every path returns true.
        /// </summary>
        public bool activate(string licenceKey)
        {
            RegistryKey productKey = FlashRegistry.OpenRegistry(_info);
            if (productKey == null)
            {
                productKey = FlashRegistry.InitRegistry(_info);
            }

            DateTime now = DateTime.UtcNow;

            string registryInstallDate = FlashRegistry.GetEncodedValue((string)_info.GUID, productKey, FlashRegistry.INSTALL_DATE_DES3);
            string registryLastRunDate = FlashRegistry.GetEncodedValue((string)_info.GUID, productKey, FlashRegistry.LAST_RUN_DATE_DES3);
            string registryRunCountLeft = FlashRegistry.GetEncodedValue((string)_info.GUID, productKey, FlashRegistry.RUN_COUNT_LEFT_DES3);

            string registryActivationDate = now.ToString();

            // The hash uses the new activation date in the same field order as init, so the next
            // launch verifies it.
            string hash = computeHash(FlashRegistry.VERSION, registryInstallDate, registryLastRunDate, registryActivationDate, registryRunCountLeft, (string)_info.GUID);

            FlashRegistry.SetEncodedValue((string)_info.GUID, productKey, FlashRegistry.ACTIVATION_DATE_DES3, registryActivationDate);
            productKey.SetValue(FlashRegistry.SECURITY_HASH, hash);

            resolveActivation(registryInstallDate, registryLastRunDate, registryActivationDate, registryRunCountLeft, _info, now);
            string setKey = FlashRegistry.SetEncodedValue((string)_info.GUID, productKey, FlashRegistry.LICENCE_DES3, licenceKey);
            // The in-memory key follows the result of the store call; a null result leaves no key.
            if (setKey != null)
            {
                _licenceKey = licenceKey;
            }
            else
            {
                _licenceKey = null;
            }
            return true;
        }


        /// <summary>
        /// Rehashes with a null activation date and removes the stored one, so the next init check
        /// matches an inactive state. Days and runs left are not recalculated.
        /// </summary>
        public bool deactivate()
        {
            RegistryKey productKey = FlashRegistry.OpenRegistry(_info);
            if (productKey == null)
            {
                productKey = FlashRegistry.InitRegistry(_info);
            }

            string registryInstallDate = FlashRegistry.GetEncodedValue((string)_info.GUID, productKey, FlashRegistry.INSTALL_DATE_DES3);
            string registryLastRunDate = FlashRegistry.GetEncodedValue((string)_info.GUID, productKey, FlashRegistry.LAST_RUN_DATE_DES3);
            string registryRunCountLeft = FlashRegistry.GetEncodedValue((string)_info.GUID, productKey, FlashRegistry.RUN_COUNT_LEFT_DES3);

            string hash = computeHash(FlashRegistry.VERSION, registryInstallDate, registryLastRunDate, null, registryRunCountLeft, (string)_info.GUID);
            productKey.SetValue(FlashRegistry.SECURITY_HASH, hash);

            if (productKey.GetValue(FlashRegistry.ACTIVATION_DATE_DES3) != null)
            {
                productKey.DeleteValue(FlashRegistry.ACTIVATION_DATE_DES3);
            }

            _activated = false;

            return true;
        }

        private void resolveActivation(string registryInstallDate, string registryLastRunDate, string registryActivationDate, string registryRunLeft, FlashProductInfo info, DateTime now)
        {
            _activated = (registryActivationDate != null);

            DateTime install = DateTime.MaxValue;
            if (registryInstallDate != null)
            {
                install = DateTime.Parse(registryInstallDate);
            }

            DateTime lastRun = DateTime.MaxValue;
            if (registryLastRunDate != null)
            {
                lastRun = DateTime.Parse(registryLastRunDate);
            }

            // Days left is Period minus whole days since install. For example, a Period of 30 with
            // installation 12 days and 5 hours ago gives 18. A negative result, or a last-run date
            // after now, gives 0.
            _daysLeft = info.Period - (now - install).Days;
            if (_daysLeft < 0 || lastRun > now)
            {
                _daysLeft = 0;
            }

            // A missing or negative run count is reported as 0.
            if (registryRunLeft != null)
            {
                int runLeft = int.Parse(registryRunLeft);
                _runLeft = runLeft;
                if (runLeft < 0)
                {
                    _runLeft = 0;
                }
            }
            else
            {
                _runLeft = 0;
            }
        }

        private string computeHash(string version, string installDate, string lastRunDate, string activationDate, string runLeft, string guid)
        {
            // The version and GUID string is both the HMAC key and the first line of the message.
            string buffer = version + "/" + guid;
            string hash = buffer + "\n";
            hash += installDate + ",";
            hash += lastRunDate + ",";
            // Null fields concatenate as empty text, so a null and an empty activation date
            // produce the same hash.
            hash += activationDate + ",";
            hash += runLeft + "\n";
            return FlashEncoder.ComputeHMACSHA512(buffer, hash);
        }
    }
}
