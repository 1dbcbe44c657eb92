/*
 * A contract for objects that return their AffectedBatches when asked.
 */
namespace Melretro.BelreTor.Common.Recommendations
{
    public interface IProvideAffectedBatches
    {
        AffectedBatches GetAffectedBatches();
    }
}
