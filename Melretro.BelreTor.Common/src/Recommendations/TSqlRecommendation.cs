using System;
using System.Collections.Generic;

namespace Melretro.BelreTor.Common.Recommendations
{
    /// <summary>
    /// A finding in a T-SQL script, tied to the statement that shows it.
    /// </summary>
    [Serializable]
    public class TSqlRecommendation : Recommendation, IProvideDatabase, IProvideApplicationName, IProvideUserName, IProvideHostName
    {
        public TSqlRecommendation(RecommendationType type, string database, string application, string user, string host) : base(type)
        {
            Database = database;
            ApplicationName = application;
            UserName = user;
            HostName = host;
        }

        public string Database { get; private set; }
        public string ApplicationName { get; private set; }
        public string UserName { get; private set; }
        public string HostName { get; private set; }

        public OffendingSql Sql { get; set; }
    }

    /// <summary>
    /// A T-SQL finding about one table, with the database objects it concerns.
    /// </summary>
    [Serializable]
    public class TSqlRecommendationWithTable : TSqlRecommendation
    {
        private readonly List<DatabaseObjectName> _sourceObjects = new List<DatabaseObjectName>();

        public TSqlRecommendationWithTable(RecommendationType type, string database, string application, string user, string host)
            : base(type, database, application, user, host)
        {
        }

        public string TableName { get; set; }

        public void AddSourceObject(DatabaseObjectName objectName)
        {
            _sourceObjects.Add(objectName);
        }
    }

    /// <summary>
    /// The script a finding is in, the span of the offending statement and the spans inside it that
    /// show the fault.
    /// </summary>
    [Serializable]
    public class OffendingSql
    {
        private readonly List<SelectionRectangle> _focusSelections = new List<SelectionRectangle>();

        public string Script { get; set; }
        public SelectionRectangle StatementSelection { get; set; }

        public List<SelectionRectangle> FocusSelections
        {
            get { return _focusSelections; }
        }
    }

    /// <summary>
    /// A span of script text from its first to its last character, by line and column (1-based).
    /// </summary>
    [Serializable]
    public class SelectionRectangle
    {
        public int StartLine { get; set; }
        public int StartColumn { get; set; }
        public int EndLine { get; set; }
        public int EndColumn { get; set; }

        public override string ToString()
        {
            return string.Format("line {0}, column {1} to line {2}, column {3}", StartLine, StartColumn, EndLine, EndColumn);
        }
    }

    /// <summary>
    /// A database object by database, schema and name; the schema is null when the script gives none.
    /// </summary>
    [Serializable]
    public class DatabaseObjectName
    {
        public string DatabaseName { get; set; }
        public string SchemaName { get; set; }
        public string ObjectName { get; set; }
    }
}
