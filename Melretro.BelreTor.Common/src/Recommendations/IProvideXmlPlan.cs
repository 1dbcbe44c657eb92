/*
 * A read-only contract that exposes a plan held as an XML string.
 */
namespace Melretro.BelreTor.Common.Recommendations
{
    public interface IProvideXmlPlan
    {
        string XmlPlan { get; }
    }
}
