/*
 * A contract that builds a list of message strings from a recommendation execution status and SQL
 * connection info.
 */
using System.Collections.Generic;
using Melretro.BelreTor.Common.Configuration;

namespace Melretro.BelreTor.Common.Recommendations
{
    public interface IMessageGenerator
    {
        List<string> GetMessages(RecommendationExecutionStatus res, SqlConnectionInfo connectionInfo);
    }
}
