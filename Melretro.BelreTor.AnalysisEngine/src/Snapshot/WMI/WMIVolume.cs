/*
 * Reads a volume's name, file system and block size from a WMI property set. GetPropNames lists
 * the same three property names, so the set handed to the constructor is expected to hold them.
 */
#region

using System.Management;
using System.Text;

#endregion

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.WMI
{
    internal class WMIVolume
    {
        /// <summary>
        /// Outside code cannot create an empty instance, so every instance is built from a property
        /// set.
        /// </summary>
        private WMIVolume() {}

       

        #region Public properties

        /// <summary>
        /// Volume name
        /// </summary>
        public string Name { get; private set; }

       
        public ulong BlockSize { get; private set; }

        
        /// <summary>
        /// Volume file system
        /// </summary>
        public string FileSystem { get; private set; }

        

        #endregion

        #region Constructor

        public WMIVolume(WMIObjectProperties props)
        {
            Name = props.GetString("Name");            
            FileSystem = props.GetString("FileSystem");            
            BlockSize = props.GetUInt64("BlockSize");            
        }

        /// <summary>
        /// Fetch all of the property names that should be collected
        /// </summary>
        /// <returns></returns>
        internal static string[] GetPropNames()
        {
            // These names must match the keys the constructor reads; adding a property means
            // changing both places.
            return new[]
                       {
                           "Name",
                           "BlockSize", 
                           "FileSystem"                         
                       };
        }
        #endregion

       
    }
}
