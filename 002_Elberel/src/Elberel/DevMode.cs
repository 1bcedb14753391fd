/*
 * Two static flags that are true only under one exact machine name and user name, each computed
 * once when its class is initialized.
 */
using System;

namespace ElbeRel
{
    public static class DevMode
    {
        private static readonly bool _isMelranor = Environment.MachineName == "dev-workstation.example" && Environment.UserName == "devuser";

        public static bool IsMelranor { get { return _isMelranor; } }
    }

    // Dev switch, auto-detected from the machine hostname + logged-in Windows user.
    public static class DevModeDesktop
    {
        public static readonly bool IsDev =
            Environment.MachineName == "dev-workstation.example" &&
            Environment.UserName == "devuser";
    }
}
