using System.Resources;

namespace Melretro.BelreTor.Common.Resources
{
    /// <summary>
    /// Texts shown to users, from BelreTorResources.resx.
    /// </summary>
    public static class BelreTorResources
    {
        private static readonly ResourceManager _resources = new ResourceManager("Melretro.BelreTor.Common.Resources.BelreTorResources", typeof(BelreTorResources).Assembly);

        /// <summary>
        /// The description of the recommendation with the given ID, or null when it has none.
        /// </summary>
        public static string GetDescription(string id)
        {
            return _resources.GetString(id);
        }
    }
}
