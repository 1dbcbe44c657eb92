namespace Melretro.BelreTor.Common.Update
{
    /// <summary>
    /// Where a product update stands: download, then install, or an error in either.
    /// </summary>
    public enum InstallPhase
    {
        Downloading,
        DownloadComplete,
        Installing,
        InstallComplete,
        Error
    }
}
