/*
 * A read-only contract that exposes a host name as a string.
 */
namespace Melretro.BelreTor.Common.Recommendations
{
    public interface IProvideHostName
    {
        string HostName { get; }
    }
}
