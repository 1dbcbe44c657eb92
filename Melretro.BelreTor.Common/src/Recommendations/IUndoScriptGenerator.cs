/*
 * A contract that builds an undo T-SQL script string from SQL connection info.
 */
using Melretro.BelreTor.Common.Configuration;

namespace Melretro.BelreTor.Common.Recommendations
{
    public interface IUndoScriptGenerator
    {
        string GetTSqlUndo(SqlConnectionInfo connectionInfo);
    }
}
