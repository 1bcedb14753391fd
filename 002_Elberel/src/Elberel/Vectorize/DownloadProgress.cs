namespace ElbeRel.Vectorize;

// Snapshot do progresso do download — só bytes, sem callback de UI
// (o host decide como apresentar).
public struct DownloadProgress
{
    public long BytesReceived;
    public long TotalBytes;
    public double Percent;
}
