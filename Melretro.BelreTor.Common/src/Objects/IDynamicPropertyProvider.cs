/*
 * A contract for objects that expose extra name/value properties and accept new ones.
 */
namespace Melretro.BelreTor.Common.Objects
{
    public interface IDynamicPropertyProvider
    {
        System.Collections.Specialized.NameValueCollection DynamicProperties { get; }
        void AddDynamicProperty(string name, string value);
    }
}
