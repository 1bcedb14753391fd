using System;

namespace ElbeRel.Licensing
{
    /// <summary>
    /// Rezultati i kontrollit të licencës (CheckLicense2).
    /// </summary>
    public sealed class LicenseStatusResult
    {
        /// <summary>Përdoruesi nuk u gjet.</summary>
        public bool UserNotFound;

        public bool Free;

        public DateTime Expiry;

        public bool Paid => !UserNotFound && !Free;
    }
}
