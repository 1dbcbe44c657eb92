/*
 * Loads per-database configuration from the "DBProperties" batch into a snapshot. The first result
 * set yields the product edition. The second yields one settings row per database, copied into the
 * ConfigurationSettings table by column position, with some values reshaped on the way. The name
 * in column 0 of each row is appended to the Databases list, which callers can read or replace.
 * GetDefaultProperties lists thirteen database options with their expected defaults and display
 * texts.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using BBS.TracerX;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.BelreTor.AnalysisEngine.Batches;

namespace Melretro.BelreTor.AnalysisEngine.DBObject.Analyzers
{
    internal class DBPropertiesAnalyzer : BaseDBOAnalyzer
    {
        /// <summary>
        /// Describes one database option: the column it comes from, the name to display, its
        /// expected default value, and the texts to show for true and false.
        /// </summary>
        private class DatabasePropertySettings
        {
            internal string ColumnName { get; set; }
            internal string DisplayName { get; set; }
            internal bool DefaultValue { get; set; }
            internal string TrueText { get; set; }
            internal string FalseText { get; set; }

            /// <summary>
            /// Uses "TRUE" and "FALSE" as the display texts.
            /// </summary>
            public DatabasePropertySettings(string displayName, string columnName, bool defaultValue)
                : this(displayName, columnName, defaultValue, "TRUE", "FALSE")
            {
            }

            public DatabasePropertySettings(string displayName, string columnName, bool defaultValue, string trueText, string falseText)
            {
                ColumnName = columnName;
                DisplayName = displayName;
                DefaultValue = defaultValue;
                TrueText = trueText;
                FalseText = falseText;
            }
        }

        private static Logger _logX = Logger.GetLogger("DBPropertiesAnalyzer");

        /// <summary>
        /// Gets or sets the analysis options.
        /// </summary>
        /// <value> The analysis options. </value>
        internal DBObjectAnalyzerOptions Options { get; set; }

        /// <summary>
        /// Names taken from column 0 of each settings row. It is never null once the constructor or
        /// the Databases setter has run.
        /// </summary>
        private List<string> databases;
        private bool isFiltered;
        private ServerVersion ver;
        private DBPropertiesAnalyzer(){}
        /// <summary>
        /// Initializes a new instance of the <see cref="DBPropertiesAnalyzer"/> class.
        /// </summary>
        /// <param name="ver"> The version. </param>
        /// <param name="conn"> The connection. </param>
        public DBPropertiesAnalyzer(ServerVersion ver, SqlConnection conn, SQLSchemaNameHelper ssnh)
            : base(BatchFinder.GetBatch("DBProperties", ver), conn, ssnh)
        {
            this.ver = ver;
            // databases is null when the constructor runs, so it always becomes an empty list
            // here, and isFiltered keeps its default of false.
            if (databases == null)
            {
                databases = new List<string>();
            }

            if (databases.Count > 0)
            {
                isFiltered = true;
            }
        }

        /// <summary>
        /// Interprets the database configuration.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        private void InterpretDatabaseConfiguration(SqlDataReader dataReader)
        {
            using (LOG.DebugCall("InterpretDatabaseConfiguration"))
            {
                try
                {
                    // Setup snapshot
                    DatabaseConfigurationSnapshot snapshot = new DatabaseConfigurationSnapshot(_ssnh.Info);
                    TextInfo ti = CultureInfo.InvariantCulture.TextInfo;
                    // Suspends notifications, index maintenance and constraints during the load.
                    // The EndLoadData call below turns them back on, so the two calls must stay
                    // paired.
                    snapshot.ConfigurationSettings.BeginLoadData();

                    // If the first result set has several rows, the first column of the last row
                    // becomes ProductEdition.
                    while (dataReader.Read())
                    {
                        snapshot.ProductEdition = DataHelper.ToString(dataReader, 0);
                    }
                    // Moves to the per-database result set; this call is made even when the first
                    // set was empty.
                    dataReader.NextResult();

                    while (dataReader.Read())
                    {
                        var dataRow = snapshot.ConfigurationSettings.NewRow();
                        // Field i of the reader goes into column i of the table, so the batch's
                        // column order and count must match the table schema. NULL fields are left
                        // unset.
                        for (var i = 0; i < dataReader.FieldCount; i++)
                        {
                            if (!dataReader.IsDBNull(i))
                            {
                                // Field 30 is stored divided by ten; for example, a reader value
                                // of 250 is stored as 25.0.
                                if (i == 30)
                                {
                                    var value = dataReader.GetValue(i).ToString();
                                    dataRow[i] = Convert.ToDouble(value) / 10.0;
                                }
                                else if (i > 1 && snapshot.ConfigurationSettings.Columns[i].DataType == typeof(string))
                                {
                                    // String columns after the first two are lowercased, then
                                    // title-cased with the invariant culture, and then underscores
                                    // become spaces. For example, "SIMPLE" becomes "Simple", and
                                    // an empty string is stored as null.
                                    string newValue = ti.ToTitleCase(((string) dataReader.GetValue(i)).ToLowerInvariant());

                                    dataRow[i] = newValue.Length > 0 ? newValue.Replace('_', ' ') : null;
                                }
                                else
                                {
                                    dataRow[i] = dataReader.GetValue(i);

                                    // Column 0 also feeds the Databases list in row order; a NULL
                                    // name is skipped along with the other NULL fields.
                                    if (i == 0)
                                    {
                                        databases.Add(DataHelper.ToString(dataRow,0));
                                    }
                                }
                            }
                        }

                        snapshot.ConfigurationSettings.Rows.Add(dataRow);
                    }

                    snapshot.ConfigurationSettings.EndLoadData();

                    // Save snapshot
                    snapshots.Add(snapshot);
                }
                catch (Exception ex)
                {
                    // Any exception, such as field 30 holding non-numeric text, discards the whole
                    // snapshot, but names already added to databases remain.
                    AddException(ex);
                }
            }
        }

        protected override void CommandComplete(SqlDataReader r)
        {
            CheckCancelled();
            InterpretDatabaseConfiguration(r);
        }

        internal List<string> Databases
        {
            set
            {
                // Assigning null resets the list to empty instead of storing null.
                if(value!=null)
                {
                    databases = value;
                }
                else
                {
                    databases = new List<string>();
                }
            }
            get
            {
                return databases;
            }
        }

        /// <summary>
        /// Yields the options lazily in a fixed order. AUTO_CLOSE is expected to default to true
        /// only when the edition name contains "express" in any letter case; every other option is
        /// expected to default to false.
        /// </summary>
        private static IEnumerable<DatabasePropertySettings> GetDefaultProperties(string Edition)
        {
            bool IsExpress = !string.IsNullOrEmpty(Edition) && Edition.ToLower().Contains("express");
            yield return new DatabasePropertySettings("AUTO_CLOSE", "auto_close", IsExpress, "ON", "OFF");
            yield return new DatabasePropertySettings("CURSOR_CLOSE_ON_COMMIT", "is_cursor_close_on_commit_on", false, "ON", "OFF");
            yield return new DatabasePropertySettings("CURSOR_DEFAULT", "is_local_cursor_default", false, "LOCAL", "GLOBAL");
            yield return new DatabasePropertySettings("DATE_CORRELATION_OPTIMIZATION", "is_date_correlation_on", false, "ON", "OFF");
            yield return new DatabasePropertySettings("PARAMETERIZATION", "is_parameterization_forced", false, "FORCED", "SIMPLE");
            yield return new DatabasePropertySettings("ANSI_NULL_DEFAULT", "is_ansi_null_default_on", false, "ON", "OFF");
            yield return new DatabasePropertySettings("ANSI_NULLS", "is_ansi_nulls_on", false, "ON", "OFF");
            yield return new DatabasePropertySettings("ANSI_PADDING", "is_ansi_padding_on", false, "ON", "OFF");
            yield return new DatabasePropertySettings("ANSI_WARNINGS", "is_ansi_warnings_on", false, "ON", "OFF");
            yield return new DatabasePropertySettings("ARITHABORT", "is_arithabort_on", false, "ON", "OFF");
            yield return new DatabasePropertySettings("QUOTED_IDENTIFIER", "is_quoted_identifier_on", false, "ON", "OFF");
            yield return new DatabasePropertySettings("NUMERIC_ROUNDABORT", "is_numeric_roundabort_on", false, "ON", "OFF");
            yield return new DatabasePropertySettings("RECURSIVE_TRIGGERS", "is_recursive_triggers_on", false, "ON", "OFF");
        }
    }

}
