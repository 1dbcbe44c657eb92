/*
 * A read-only contract that exposes a user name as a string.
 */
namespace Melretro.BelreTor.Common.Recommendations
{
    public interface IProvideUserName
    {
        string UserName { get; }
    }
}
