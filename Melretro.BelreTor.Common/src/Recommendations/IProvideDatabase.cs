/*
 * A read-only contract that exposes a database name as a string.
 */
namespace Melretro.BelreTor.Common.Recommendations
{
    public interface IProvideDatabase
    {
        string Database { get; }
    }
}
