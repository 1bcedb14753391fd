/*
 * Downloads the native OpenCvSharpExtern library next to the executing assembly and checks it
 * against a SHA-256 digest. IsProvisioned reports whether the file exists at NativePath and, when
 * a digest is set, whether its hash matches. Download streams the blob into a ".part" sibling,
 * verifies that copy, and only then replaces any existing library. Both paths go through
 * HashMatches, which returns false on any read or hash error instead of throwing.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;

namespace ElbeRel.Vectorize;

public static class OpenCvNativeProvisioner
{
    // Blob that serves lib/native/OpenCvSharpExtern.dll (same-directory load on Windows).
    public const string BlobUrl = "https://storage.example/native/OpenCvSharpExtern.dll";

    // Optional integrity check (set once the final blob is uploaded). Empty => skip.
    public const string ExpectedSha256 = "D008F504D5F6156A33EFDBDC607E84CB23E18F596FE2FBECC263C5F4CA601741";

    public const string NativeFileName = "OpenCvSharpExtern.dll";

    public static string NativeDir
    {
        get
        {
            // If the location cannot be read, this returns an empty directory, so NativePath
            // becomes a bare file name resolved against the current directory.
            try { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? ""; }
            catch { return ""; }
        }
    }

    public static string NativePath => Path.Combine(NativeDir, NativeFileName);

    public static bool IsProvisioned()
    {
        if (!File.Exists(NativePath)) return false;
        if (string.IsNullOrEmpty(ExpectedSha256)) return true;
        return HashMatches(NativePath, ExpectedSha256);
    }

    /// Download to a sibling .part then move into place (atomic-ish). ct allows cancel.
    public static void Download(IProgress<DownloadProgress>? progress, CancellationToken ct)
    {
        if (string.IsNullOrWhiteSpace(BlobUrl) || BlobUrl.Contains("REPLACE-ME"))
            throw new InvalidOperationException("OpenCV download URL is not configured (OpenCvNativeProvisioner.BlobUrl).");

        Directory.CreateDirectory(NativeDir);
        var part = NativePath + ".part";

        // Adds TLS 1.2 to the process-wide protocol set without removing the others, and ignores
        // any failure.
        try { ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12; } catch { }
        var req = (HttpWebRequest)WebRequest.Create(BlobUrl);
        req.Method = "GET";
        req.AllowAutoRedirect = true;
        req.Timeout = 30000;          // connect
        req.ReadWriteTimeout = 60000;  // per read

        using (var resp = (HttpWebResponse)req.GetResponse())
        using (var input = resp.GetResponseStream())
        using (var output = new FileStream(part, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            // ContentLength is -1 when the server sends no length, and Percent then stays 0.
            long total = resp.ContentLength;
            long received = 0;
            byte[] buf = new byte[81920];
            int read;
            while (input != null && (read = input.Read(buf, 0, buf.Length)) > 0)
            {
                // A cancellation throws here and leaves the .part file on disk; the next Download
                // overwrites it because it opens the file with FileMode.Create.
                ct.ThrowIfCancellationRequested();
                output.Write(buf, 0, read);
                received += read;
                // For example, 40,960 bytes received of 81,920 gives a Percent of 50.
                progress?.Report(new DownloadProgress { BytesReceived = received, TotalBytes = total,
                    Percent = total > 0 ? received * 100.0 / total : 0 });
            }
        }

        if (!string.IsNullOrEmpty(ExpectedSha256) && !HashMatches(part, ExpectedSha256))
        {
            try { File.Delete(part); } catch { }
            throw new InvalidOperationException("Downloaded OpenCV native failed SHA-256 verification.");
        }

        // Errors from the delete are swallowed, so if the old file is still there, File.Move
        // throws.
        if (File.Exists(NativePath)) { try { File.Delete(NativePath); } catch { } }
        File.Move(part, NativePath);
    }

    private static bool HashMatches(string path, string expectedHex)
    {
        try
        {
            using (var sha = SHA256.Create())
            using (var s = File.OpenRead(path))
            {
                // Produces uppercase hex with the dashes removed, then compares it
                // case-insensitively to the trimmed expected value.
                string actual = BitConverter.ToString(sha.ComputeHash(s)).Replace("-", "");
                return string.Equals(actual, expectedHex.Trim(), StringComparison.OrdinalIgnoreCase);
            }
        }
        catch { return false; }
    }
}
