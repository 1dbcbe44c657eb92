/*
 * Each test calls Analyze, which starts a StandInServer on a folder under Data/DBObject with a
 * request log, runs DBObjectAnalyzer on it with some databases blocked, and collects the state
 * messages it raises. After the server stops, the log is parsed as one JSON object per line into
 * Run.Requests. Run's Rules and Findings filter those requests and the analyzer's snapshots per
 * database. The tests then compare the number of rule requests, their @azure, @aws and @dbname
 * values, and the snapshots that have rows against each folder's data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.Json;
using Melretro.BelreTor.AnalysisEngine;
using Melretro.BelreTor.AnalysisEngine.DBObject;
using Melretro.BelreTor.AnalysisEngine.Properties;
using Melretro.BelreTor.Common.Configuration;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.State;
using SqlServerStandIn;
using Xunit;

namespace Melretro.BelreTor.Tests
{
    /// <summary>
    /// The database object analysis, driven as the Analyze command drives it, against the SQL Server
    /// stand-in answering from tests/Data/DBObject/&lt;folder&gt; (per database where the folder says so).
    /// </summary>
    public class DBObjectAnalyzerTests
    {
        private class Run
        {
            /// <summary>
            /// Kept so the tests can read its snapshots and exceptions after the server has
            /// stopped.
            /// </summary>
            public DBObjectAnalyzer Analyzer;
            public List<string> States = new List<string>();
            /// <summary>
            /// Filled only after the server is disposed, once the log is complete.
            /// </summary>
            public List<JsonElement> Requests;

            /// <summary>
            /// Asked of the analyzer again on each access.
            /// </summary>
            public List<Snapshot> Snapshots => Analyzer.GetSnapshots();

            /// <summary>The requests of the rules (not of the schema lookups) in a database.</summary>
            public List<JsonElement> Rules(string database) => Requests.Where(r => r.GetProperty("kind").GetString() == "rpc"
                && r.GetProperty("database").GetString() == database && !r.GetProperty("text").GetString().Contains("OBJECT_SCHEMA_NAME")).ToList();

            /// <summary>What the Analyze command prints of each snapshot with findings: kind, database and row count.</summary>
            public IEnumerable<string> Findings(string database) => Snapshots.Where(s => s.DatabaseName == database && s.RowCount > 0)
                .Select(s => s.GetType().Name + " " + s.RowCount).OrderBy(f => f, StringComparer.Ordinal);
        }

        private static Run Analyze(string folder, string host, params string[] blocked)
        {
            // Deleted in finally, so the log goes even if the analysis or the JSON parsing throws.
            string log = Path.GetTempFileName();
            try
            {
                Run run = new Run { Analyzer = new DBObjectAnalyzer() };
                using (StandInServer server = new StandInServer(Path.Combine(AppContext.BaseDirectory, "Data", "DBObject", folder), log))
                {
                    AnalysisState state = new AnalysisState();
                    // Attached before Analyze, so messages such as "Skipping database Archive."
                    // are captured.
                    state.Changed += s => run.States.Add(s.Message);
                    DBObjectAnalyzerOptions options = new DBObjectAnalyzerOptions(state)
                    {
                        ConnectionInfo = new SqlConnectionInfo { InstanceName = host + "," + server.Port, UserName = "sa", Password = "StandIn-Passw0rd" }
                    };
                    options.BlockedDatabases.AddRange(blocked);
                    run.Analyzer.Analyze(options, new Progress());
                    // Empties the client connection pools before the using block stops the server,
                    // so no pooled connection to it is left behind for later tests.
                    SqlConnection.ClearAllPools();
                }
                // Each log line is parsed on its own; a line that is not valid JSON throws here.
                run.Requests = File.ReadAllLines(log).Select(line => JsonDocument.Parse(line).RootElement).ToList();
                return run;
            }
            finally
            {
                File.Delete(log);
            }
        }

        /// <summary>
        /// Gives the three values as one string, for example "0 0 tempdb"; GetProperty throws if a
        /// request lacks any of them.
        /// </summary>
        private static string Parameters(JsonElement request)
        {
            JsonElement p = request.GetProperty("parameters");
            return p.GetProperty("@azure").GetString() + " " + p.GetProperty("@aws").GetString() + " " + p.GetProperty("@dbname").GetString();
        }

        [Fact]
        public void AnalyzeRunsEveryRuleInEachUserDatabaseThatIsNotBlocked()
        {
            // Archive is blocked, so only Inventory and Sales are analyzed.
            Run run = Analyze("Server", "127.0.0.1", "Archive");

            Assert.Empty(run.Analyzer.GetExceptions());
            DatabaseConfigurationSnapshot config = Assert.Single(run.Snapshots.OfType<DatabaseConfigurationSnapshot>());
            Assert.Equal("Enterprise Edition (64-bit)", config.ProductEdition);
            // Rows are taken by position, so the order of the configuration settings in the data
            // matters.
            DataRow inventory = config.ConfigurationSettings.Rows[1], sales = config.ConfigurationSettings.Rows[2];
            // Compatibility levels come back as doubles, so 12.0 rather than 12.
            Assert.Equal(new object[] { "Inventory", "sa", "Bulk Logged", "Checksum", true, 12.0 },
                new[] { inventory["name"], inventory["owner"], inventory["recovery_model_desc"], inventory["page_verify_option_desc"], inventory["is_auto_shrink_on"], inventory["compatibility_level"] });
            Assert.Equal(new object[] { "Sales", "Full", false, 13.0, "None" },
                new[] { sales["name"], sales["recovery_model_desc"], sales["is_auto_shrink_on"], sales["compatibility_level"], sales["containment_desc"] });

            // Each of the 19 rules asked once per analyzed database, with the values the on-premises server gets.
            foreach (string database in new[] { "Inventory", "Sales" })
            {
                Assert.Equal(19, run.Rules(database).Count);
                // On-premises, every rule request carries @azure 0, @aws 0 and @dbname tempdb,
                // whichever database it runs in.
                Assert.All(run.Rules(database), r => Assert.Equal("0 0 tempdb", Parameters(r)));
            }
            // Findings sorts with an ordinal comparer, so expected lists must follow ordinal
            // order.
            Assert.Equal(new[] { "DBSecuritySnapshot 5", "EnterpriseDatabaseSnapshot 2", "FragmentedIndexesSnapshot 2", "HighIndexUpdatesSnapshot 1",
                "OverlappingIndexesSnapshot 2", "SQLModuleOptionsSnapshot 1" }, run.Findings("Sales"));
            Assert.Equal(new[] { "BackupAndRecoverySnapshot 1", "DBSecuritySnapshot 5", "FragmentedIndexesSnapshot 1", "IndexContentionSnapshot 2",
                "OutOfDateStatsSnapshot 1" }, run.Findings("Inventory"));
            Assert.DoesNotContain(run.Snapshots, s => s.DatabaseName == "Archive");

            // Schemas of objects named by id come from the server, in the database analyzed.
            OverlappingIndexesSnapshot overlapping = run.Snapshots.OfType<OverlappingIndexesSnapshot>().Single(s => s.DatabaseName == "Sales");
            // IndexUsage comes back as a long, so 1500L is needed for Assert.Equal to match.
            Assert.Equal(new object[] { "Orders", "IX_OrderLines_Product", 1500L, "IX_OrderLines_Product2" },
                new[] { overlapping.DuplicateIndexInfo.Rows[0]["Schema"], overlapping.DuplicateIndexInfo.Rows[0]["IndexName"], overlapping.DuplicateIndexInfo.Rows[0]["IndexUsage"], overlapping.DuplicateIndexInfo.Rows[0]["DupIndexName"] });
            Assert.Equal(new object[] { "Orders", 12L, "OrderID,OrderDate" },
                new[] { overlapping.PartialDuplicateIndexInfo.Rows[0]["Schema"], overlapping.PartialDuplicateIndexInfo.Rows[0]["DupIndexKeySize"], overlapping.PartialDuplicateIndexInfo.Rows[0]["DupIndexCols"] });
            Assert.Equal("dbo", run.Snapshots.OfType<SQLModuleOptionsSnapshot>().Single(s => s.DatabaseName == "Sales").SQLModuleOptions.Rows[0]["Schema"]);
            DataRow rowLock = run.Snapshots.OfType<IndexContentionSnapshot>().Single(s => s.DatabaseName == "Inventory").RowLockIndexContention.Rows[0];
            Assert.Equal(new object[] { "PK_Stock", 10000L, 20m }, new[] { rowLock["IndexName"], rowLock["RowLockCount"], rowLock["AvgRowLockWaitInMs"] });
            DataRow backup = run.Snapshots.OfType<BackupAndRecoverySnapshot>().Single(s => s.DatabaseName == "Inventory").BackupAndRecovery.Rows[0];
            // A database with no log backup keeps DBNull in LastLogBackup instead of a date.
            Assert.Equal(new object[] { new DateTime(2024, 3, 10, 22, 0, 0), DBNull.Value }, new[] { backup["LastFullBackup"], backup["LastLogBackup"] });
        }

        [Fact]
        public void AnalyzeRunsTheAzureRulesOnAnAzureSqlDatabaseServer()
        {
            Run run = Analyze("Azure", "standin.database.windows.net");

            Assert.Empty(run.Analyzer.GetExceptions());
            // The server's own firewall and Query Store rules first, then the Azure set and the index rules per database.
            Assert.Equal(4, run.Requests.Count(r => r.GetProperty("kind").GetString() == "rpc" && r.GetProperty("database").GetString() == "master"));
            // The Orders database gets 29 rule requests, against 19 per database on-premises.
            Assert.Equal(29, run.Rules("Orders").Count);
            // Even the rules for the Orders database are sent with @dbname master, and with @azure
            // 1 and @aws 0.
            Assert.All(run.Requests.Where(r => r.GetProperty("kind").GetString() == "rpc" && !r.GetProperty("text").GetString().Contains("OBJECT_SCHEMA_NAME")),
                r => Assert.Equal("1 0 master", Parameters(r)));
            Assert.Equal(new[] { "AzureAccessAllIPsSnapshot 1", "AzureDatabaseDTUCapacitySnapshot 3",
                "AzureQueryStoreDefaultsChangedSnapshot 2", "FragmentedIndexesSnapshot 1" }, run.Findings("Orders"));
            // The security, backup and Enterprise feature rules give no snapshots at all on Azure.
            Assert.DoesNotContain(run.Snapshots, s => s is DBSecuritySnapshot || s is BackupAndRecoverySnapshot || s is EnterpriseDatabaseSnapshot);

            AzureDatabaseServiceTierSnapshot tier = run.Snapshots.OfType<AzureDatabaseServiceTierSnapshot>().Single();
            Assert.Equal((EditionType.Standard, EditionType.Standard, "Orders"), (tier.ServiceObjective, tier.Edition, tier.DatabaseName));
            // DTU usage values are kept in the order they were read.
            Assert.Equal(new[] { 35.5, 80.25, 99.0 }, run.Snapshots.OfType<AzureDatabaseDTUCapacitySnapshot>().Single().DTUUsage);
            // On Azure the schema is looked up by object id rather than read from the result.
            Assert.Equal("Billing", run.Snapshots.OfType<FragmentedIndexesSnapshot>().Single().FragmentedIndexes.Rows[0]["Schema"]);
            Assert.Equal(new object[] { "AllowAll", "0.0.0.0", "255.255.255.255", "Orders" },
                run.Snapshots.OfType<AzureAccessAllIPsSnapshot>().First(s => s.DatabaseName == "Orders").AzureAccessServerIPs.Rows[0].ItemArray);
            // The blockers the rule read are kept in its snapshot.
            Assert.Equal(new object[] { 61, 12500L, 3 }, run.Snapshots.OfType<BlockingProcessSnapshot>().Single().BlockingProcess.Rows[0].ItemArray);
        }

        [Fact]
        public void AnalyzeTakesTheBatchesOfTheServerVersionSkipsBlockedDatabasesAndGoesOnAfterAFailingRule()
        {
            // Blocked as ARCHIVE while the database is Archive, so the match on blocked names
            // ignores case.
            Run run = Analyze("Rules", "127.0.0.1", "ARCHIVE");

            // Version 14: the newest batch not above it, else the plain one.
            HashSet<string> sent = run.Requests.Select(r => r.GetProperty("text").GetString()).ToHashSet();
            // These are the batch resources for version 14; the older DBProperties and
            // OverlappingIndexes batches must not be sent.
            Assert.All(new[] { "DBProperties2012", "OverlappingIndexes2008", "HashIndex2014", "QueryStore2016", "DisabledIndexes" },
                name => Assert.Contains(BatchResources.ResourceManager.GetString(name), sent));
            Assert.DoesNotContain(BatchResources.ResourceManager.GetString("DBProperties"), sent);
            Assert.DoesNotContain(BatchResources.ResourceManager.GetString("OverlappingIndexes"), sent);

            // A blocked database (named in any case) is not asked anything.
            Assert.DoesNotContain(run.Requests, r => r.GetProperty("database").GetString() == "Archive" && r.GetProperty("kind").GetString() != "login");
            Assert.Contains("Skipping database Archive.", run.States);

            // The failing rule is tried again on a new connection with the same values, then recorded; the rules after it still run.
            SqlException failure = Assert.IsType<SqlException>(Assert.Single(run.Analyzer.GetExceptions()));
            Assert.Equal(208, failure.Number);
            // The failing batch appears twice in the log, and both times with the same parameters.
            Assert.Equal(new[] { "0 0 tempdb", "0 0 tempdb" }, run.Requests.Where(r => r.GetProperty("text").GetString().Contains("sys.dm_db_index_physical_stats")).Select(Parameters));
            // The failed rule leaves no snapshot behind.
            Assert.DoesNotContain(run.Snapshots, s => s is FragmentedIndexesSnapshot);
            // No exact duplicate index: the partial duplicate that follows is still read.
            Assert.Equal(new[] { "IndexContentionSnapshot 1", "OverlappingIndexesSnapshot 1" }, run.Findings("Sales"));
            // The server started less than 6 days ago: no high index update rule (18 rules, the failing one sent twice).
            Assert.Equal(19, run.Rules("Sales").Count);
            Assert.DoesNotContain(run.Snapshots, s => s is HighIndexUpdatesSnapshot);
        }
    }
}
