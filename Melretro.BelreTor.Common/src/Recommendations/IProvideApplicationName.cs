/*
 * A read-only contract that exposes an application name as a string.
 */
namespace Melretro.BelreTor.Common.Recommendations
{
    public interface IProvideApplicationName
    {
        string ApplicationName { get; }
    }
}
