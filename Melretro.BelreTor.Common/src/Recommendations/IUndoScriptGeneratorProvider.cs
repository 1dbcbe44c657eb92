/*
 * Supplies an undo script generator and reports whether its undo script may be run.
 */
namespace Melretro.BelreTor.Common.Recommendations
{
    public interface IUndoScriptGeneratorProvider
    {
        IUndoScriptGenerator GetUndoScriptGenerator();
        bool IsUndoScriptRunnable { get; }
    }
}
