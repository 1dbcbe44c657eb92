/*
 * Adds one password-policy recommendation for each login the configuration collector listed, and
 * does so only after that collector ran.
 */
using Melretro.BelreTor.Common.Recommendations;
using Wintellect.PowerCollections;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Analyzers
{
    /// <summary>
    /// Looks at the server's configuration: SQL logins not held to the password policy.
    /// </summary>
    internal class ServerConfigurationAnalyzer : SnapshotAnalyzerBase
    {
        public ServerConfigurationAnalyzer() : base("Security") { }

        protected override void Analyze(SnapshotCommonRecommendations common, SnapshotCollector sc)
        {
            if (Collected(sc.ServerConfigurationCollector))
            {
                foreach (Triple<string, bool, bool> login in sc.ServerConfigurationCollector.VulnerableLogins)
                {
                    // Only the login name (First) is passed on; the two flags of each Triple are
                    // not used here.
                    Add(RecommendationType.LoginPasswordPolicyOff, login.First);
                }
            }
        }
    }
}
