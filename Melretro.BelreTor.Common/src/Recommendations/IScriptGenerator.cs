/*
 * A contract that builds a T-SQL script string from the given SQL connection info.
 */
using Melretro.BelreTor.Common.Configuration;

namespace Melretro.BelreTor.Common.Recommendations
{
    public interface IScriptGenerator
    {
        string GetTSqlFix(SqlConnectionInfo connectionInfo);
    }
}
