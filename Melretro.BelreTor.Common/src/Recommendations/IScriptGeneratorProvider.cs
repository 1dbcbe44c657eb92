/*
 * Supplies a script generator and reports whether its script may be run.
 */
namespace Melretro.BelreTor.Common.Recommendations
{
    public interface IScriptGeneratorProvider
    {
        IScriptGenerator GetScriptGenerator();
        bool IsScriptRunnable { get; }
    }
}
