/*
 * Declares an internal class with no members.
 */
namespace Melretro.BelreTor.Common
{
    class LoginInfo
    {

    }
}
