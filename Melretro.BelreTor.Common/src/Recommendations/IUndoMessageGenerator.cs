/*
 * A contract that builds undo message strings from a recommendation execution status and SQL
 * connection info.
 */
using System.Collections.Generic;
using Melretro.BelreTor.Common.Configuration;

namespace Melretro.BelreTor.Common.Recommendations
{
    public interface IUndoMessageGenerator
    {
        List<string> GetUndoMessages(RecommendationExecutionStatus res, SqlConnectionInfo connectionInfo);
    }
}
