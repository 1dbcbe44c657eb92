namespace Melretro.BelreTor.AnalysisEngine.Snapshot
{
    /// <summary>
    /// The follow-up checks the analyzers ask for; the snapshot analyzer runs each one asked for
    /// after every analyzer has run.
    /// </summary>
    internal class SnapshotCommonRecommendations
    {
        public bool EncryptedConnections { get; set; }

        public bool MultipleInstances { get; set; }

        public bool ThemesService { get; set; }

        public bool PageCompression { get; set; }
    }
}
