// Stand-in for the licence server (ElbeRel.Licensing.LicenseApi): it holds no users and no licences, so every
// call is refused in the form its caller reads: no user, no trial, no key, no licence.
using System;
using System.Net;

namespace Stubs.Servers
{
    public static class LicenseServer
    {
        public static (int, string) Handle(HttpListenerRequest request, string service)
        {
            switch (service.Trim('/'))
            {
                case "GetUserFromMac": return (200, "");                                      // no user linked to this MAC
                case "KeyUserMatch": return (200, "false");
                case "CheckLicense2": return (200, "{\"stringDate\":\"user not found\"}");
                case "SendNewMac2": return (200, "{\"success\":false,\"report\":\"user not found\"}");
                case "CheckLicense": case "CommandLog": case "WriteLog": case "trial":
                case "GetCode": case "FreeUpSlot": case "GetLicenses":
                    return (200, "{\"success\":false}");
                default: return (404, "unknown service " + service);
            }
        }
    }
}
