using System;
using ElbeRel.Core;

namespace ElbeRel.Licensing
{
    /// <summary>Licence session state shared by the gate, the licence form and the dialogs.</summary>
    public static class LicensingGlobals
    {
        public static CapCulture Culture = CultureFromPreferences();

        public static DateTime LastLicenseCheckTime = DateTime.MinValue;

        public static bool Initialize_Elberel_;
        public static bool IS_SERVER_DOWN;
        public static bool ELBEREL_LICENSE_LAST;
        public static bool GLOBAL_TRY_TO_FIND_REMOTE_LICENSE_RUN;
        public static bool NewUser;

        public static ElberelLicenseType CAPCADLICENSE = ElberelLicenseType.Free_Elberel;

        public static string Global_getMacAddress = "";
        public static string GLOBAL_EXPIRE_INFO = "";
        public static string GLOBAL_MAC_ADDRESS = "";
        public static string Global_capId = "";

        /// <summary>Re-reads the culture after the language or the profile changed.</summary>
        public static void RefreshCulture() => Culture = CultureFromPreferences();

        /// <summary>Forgets the checked licence so that the next gated command initializes again.</summary>
        public static void ResetSession()
        {
            Initialize_Elberel_ = false;
            IS_SERVER_DOWN = false;
            ELBEREL_LICENSE_LAST = false;
            GLOBAL_TRY_TO_FIND_REMOTE_LICENSE_RUN = false;
            CAPCADLICENSE = ElberelLicenseType.Free_Elberel;
            GLOBAL_EXPIRE_INFO = "";
            Global_capId = "";
        }

        /// <summary>Profile and language sent with a code request.</summary>
        public static string ProfileExtraInfo() =>
            "profile=" + ActiveProfile() + ";language=" + UserPreferences.Read("Language", "") + ";culture=" + Culture;

        private static string ActiveProfile() =>
            UserPreferences.Read("subprofile", UserPreferences.Read("LastUsedProfile", ""));

        /// <summary>
        /// The "Language" preference wins ("Portuguese", "English"); otherwise the active profile's language:
        /// Brasil is Portuguese, the Latin-American profiles (menu group ELBEREL-LA) are Spanish, the rest English.
        /// </summary>
        private static CapCulture CultureFromPreferences()
        {
            string language = UserPreferences.Read("Language", "");
            if (language == "Portuguese") return CapCulture.Brazil;
            if (language == "English") return CapCulture.English;
            switch (ActiveProfile())
            {
                case "Brasil": case "Brazil": return CapCulture.Brazil;
                case "Mexico": case "Peru": case "Cuba": case "Latinoamérica general": case "Latinoamerica general": case "Colombia":
                case "Paraguay": case "Ecuador": case "Bolivia": case "Uruguay": case "Venezuela": case "Argentina": case "Chile":
                case "SIECA":
                    return CapCulture.Spanish;
                default: return CapCulture.English;
            }
        }
    }
}
