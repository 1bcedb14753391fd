/*
 * Gathers this machine's network card addresses, Windows user and machine name for the licence
 * check. GetMACAddress sends them to the server one address at a time, starting with the address
 * preferred by GetMacAddressActiveIp. It keeps the chosen address in
 * LicensingGlobals.GLOBAL_MAC_ADDRESS, so later calls return it without asking the server again.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace ElbeRel.Licensing
{
    /// <summary>Mjedisi i autentikimit të licencës (MAC, Windows user, machine).<br/></summary>
    public static class MachineIdentity
    {
        /// <summary>
        /// Picks the first interface that is up, is not loopback and has a gateway. If none has a
        /// gateway, it returns the first such interface's address, or "" when none qualifies or
        /// enumeration throws.
        /// </summary>
        public static string GetMacAddressActiveIp()
        {
            // fallback result je gjithmonë adresa e PARË e MAC-së (jo gateway-only)
            string firstMac = "";
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus != OperationalStatus.Up) { continue; }
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) { continue; }
                    string mac = FormatMac(ni.GetPhysicalAddress().GetAddressBytes());
                    if (mac == "") { continue; }
                    if (firstMac == "") firstMac = mac;
                    IPInterfaceProperties props = ni.GetIPProperties();
                    if (props.GatewayAddresses.Count > 0) return mac;
                }
            }
            catch
            {
            }
            return firstMac;
        }

        /// <summary>
        /// The preferred address comes first, then every other interface's address, including down
        /// or loopback ones. Duplicates are skipped, and matching them works because FormatMac
        /// always writes uppercase hex.
        /// </summary>
        public static List<string> GetMacAddressCol()
        {
            var result = new List<string>();
            string gateway = GetMacAddressActiveIp();
            if (gateway != "") result.Add(gateway);
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    string mac = FormatMac(ni.GetPhysicalAddress().GetAddressBytes());
                    if (mac != "" && !result.Contains(mac)) result.Add(mac);
                }
            }
            catch
            {
            }
            return result;
        }

        private static string FormatMac(byte[] bytes)
        {
            // Addresses shorter than six bytes become "", which callers treat as no address; bytes
            // 0A FF become "0A:FF".
            if (bytes == null || bytes.Length < 6) return "";
            return string.Join(":", Array.ConvertAll(bytes, b => b.ToString("X2")));
        }

        public static string GetWinLogin() => Environment.UserName;

        public static string MachineName() => Environment.MachineName;

        public static string GetMACAddress(LicenseApi reuse = null, string user = "")
        {
            if (LicensingGlobals.GLOBAL_MAC_ADDRESS != "")
                return LicensingGlobals.GLOBAL_MAC_ADDRESS;

            var license = new LicenseApi { PresetValue = LicenseApi.Preset.CheckLicense2 };
            // A caller-supplied user is sent as given, while the stored preference is URL-encoded.
            license.Properties["user"] = !string.IsNullOrEmpty(user) ? user : LicenseApi.UrlEncode(ElbeRel.Core.UserPreferences.Read("ElbeRel.User", ""));
            license.Properties["winlogin"] = LicenseApi.UrlEncode(GetWinLogin());
            license.Properties["machineName"] = LicenseApi.UrlEncode(MachineName());

            DateTime expiry = DateTime.MinValue;
            foreach (string mac in GetMacAddressCol())
            {
                license.Properties["mac"] = LicenseApi.UrlEncode(mac);
                // A failed request ends the search with "", leaving any address set by an earlier
                // pass in the global.
                if (!license.Run(false)) return "";
                LicensingGlobals.GLOBAL_MAC_ADDRESS = mac;
                Newtonsoft.Json.Linq.JToken? s = license.AnswerDic["stringDate"];
                if (s != null && DateTime.TryParse(s.ToString(), out DateTime parsed))
                {
                    expiry = parsed;
                    break;
                }
            }

            // When no reply carries a parseable stringDate, or there were no addresses at all, a
            // fixed placeholder is stored instead.
            if (expiry == DateTime.MinValue)
                LicensingGlobals.GLOBAL_MAC_ADDRESS = "00:00:00:00:00:00";

            return LicensingGlobals.GLOBAL_MAC_ADDRESS;
        }
    }
}
