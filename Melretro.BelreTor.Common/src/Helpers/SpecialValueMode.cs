/*
 * Four named modes for special values, numbered 0 to 3 in declaration order.
 */
namespace Melretro.BelreTor.Common.Helpers
{
    public enum SpecialValueMode
    {
        Expand,
        Translate,
        Ignore,
        Strip
    }
}
