using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Melretro.BelreTor.Common.Helpers
{
    /// <summary>
    /// Tells SQL Server's own objects from the user's by the names a plan gives them.
    /// </summary>
    public class SqlSystemObjectManager
    {
        /// <summary>
        /// One part of a multi-part name: [bracketed] (]] for ]), "quoted", or plain.
        /// </summary>
        private static readonly Regex _namePart = new Regex(@"\[((?:[^\]]|\]\])*)\]|""([^""]*)""|([^.\[\]""]+)");

        /// <summary>
        /// True for a system stored procedure: one in the sys schema or the resource database, or an sp_ or
        /// xp_ procedure named without a schema or in master, which SQL Server takes from the system
        /// procedures (e.g. "sp_helpindex", "[sys].[sp_helpindex]", "master.dbo.xp_cmdshell"; not
        /// "[dbo].[sp_orders]").
        /// </summary>
        public bool IsSystemStoredProc(string procName)
        {
            if (string.IsNullOrEmpty(procName))
            {
                return false;
            }

            List<string> parts = new List<string>();
            foreach (Match m in _namePart.Matches(procName))
            {
                parts.Add(m.Groups[1].Success ? m.Groups[1].Value.Replace("]]", "]")
                          : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value.Trim());
            }
            if (parts.Count == 0)
            {
                return false;
            }

            string name = parts[parts.Count - 1];
            string schema = parts.Count > 1 ? parts[parts.Count - 2] : null;
            string database = parts.Count > 2 ? parts[parts.Count - 3] : null;
            if (IsName(schema, "sys") || IsName(database, "mssqlsystemresource"))
            {
                return true;
            }
            return (name.StartsWith("sp_", StringComparison.OrdinalIgnoreCase) || name.StartsWith("xp_", StringComparison.OrdinalIgnoreCase))
                   && (schema == null || IsName(database, "master"));
        }

        private static bool IsName(string part, string name)
        {
            return string.Equals(part, name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
