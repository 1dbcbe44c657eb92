/*
 * Adds schema and table names to the inherited database name, which together locate one table.
 */
namespace Melretro.BelreTor.Common.Recommendations
{
    public interface IProvideTableName : IProvideDatabase
    {
        string Schema { get; }
        string Table { get; }
    }
}
