#region

using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

#endregion

namespace Melretro.BelreTor.AnalysisEngine.DTA
{
    /// <summary>
    /// Writes tuning advisor input files; static methods only.
    /// </summary>
    public class DTAHelper
    {
        #region Constructor

        private DTAHelper() { }

        #endregion

        #region Public functions
        
        /// <summary>
        /// Create a DTA input xml file
        /// </summary>
        /// <param name="filename">Filename to create</param>
        /// <param name="server">Server instance name</param>
        /// <param name="pair">The db name and the queries to include in input file</param>
        public static void WriteXMLFile(string filename, string server, KeyValuePair<string, List<string>> pair)
        {
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            using (FileStream fs = File.Create(filename))
            {
                DTAXML inputXML = new DTAXML();

                //Create tuning options
                inputXML.DTAInput = new DTAInputType();
                inputXML.DTAInput.TuningOptions = new TuningOptionsType();
                // XmlSerializer writes each limit only when its Specified flag is true; without
                // the flag the element is left out.
                inputXML.DTAInput.TuningOptions.StorageBoundInMBSpecified = true;
                inputXML.DTAInput.TuningOptions.StorageBoundInMB = 100;
                inputXML.DTAInput.TuningOptions.TuningTimeInMinSpecified = true;
                inputXML.DTAInput.TuningOptions.TuningTimeInMin = 5;
                inputXML.DTAInput.TuningOptions.MaxKeyColumnsInIndexSpecified = true;
                inputXML.DTAInput.TuningOptions.MaxKeyColumnsInIndex = 15;
                inputXML.DTAInput.TuningOptions.MaxColumnsInIndexSpecified = true;
                inputXML.DTAInput.TuningOptions.MaxColumnsInIndex = 1023;

                //ASSUMPTIONS:
                // Items length IS THE SAME AS ItemsElementName.Length
                //
                // FeatureSet comes before Partitioning comes before KeepExisting
                inputXML.DTAInput.TuningOptions.ItemsElementName = new ItemsChoiceType3[] { ItemsChoiceType3.FeatureSet,
                                                                                            ItemsChoiceType3.Partitioning,
                                                                                            ItemsChoiceType3.KeepExisting};
                // XmlChoiceIdentifier pairs Items[i] with ItemsElementName[i] to pick the element
                // name, so both arrays are read by index.
                inputXML.DTAInput.TuningOptions.Items = new object[] {TuningOptionsTypeFeatureSet.IDX_IV,
                                                                        TuningOptionsTypePartitioning.NONE,
                                                                        TuningOptionsTypeKeepExisting.NONE};


                //Create the server   
                inputXML.DTAInput.Server = new DTAInputTypeServer();
                inputXML.DTAInput.Server.Name = server;
                // Each file targets exactly one database, the dictionary key.
                inputXML.DTAInput.Server.Database = new DTAInputTypeServerDatabase[] { new DTAInputTypeServerDatabase() };
                inputXML.DTAInput.Server.Database[0].Name = pair.Key;


                //Assign the workload array
                inputXML.DTAInput.Workload = new WorkloadType();
                
                // One EventString per query, written as element text; an empty list yields an
                // empty workload.
                WorkloadTypeEventString[] currlist = new WorkloadTypeEventString[pair.Value.Count];
                int i = 0;
                foreach (string q in pair.Value)
                {
                    currlist[i] = new WorkloadTypeEventString();
                    currlist[i++].Value = q;                  
                }
                
                inputXML.DTAInput.Workload.Items = currlist;

                //Write the file
                XmlSerializer ser = new XmlSerializer(inputXML.GetType());
                // The using block closes the stream even if serialization throws, which can leave
                // a partial file.
                ser.Serialize(fs, inputXML);
            
            }
        }

        /// <summary>
        /// Write multiple xml input files
        /// </summary>
        /// <param name="folder">Folder to put files in</param>
        /// <param name="server">The server name</param>
        /// <param name="queries">Queries per database name</param>
        public static void WriteXMLFiles(string folder, string server, Dictionary<string, List< string >> queries)
        {
            foreach (KeyValuePair<string, List<string>> q in queries)
            {
                // Distinct names can clean to the same file, e.g. "a:b" and "a/b" both give
                // DTA_a_b.xml, and the later one replaces the earlier.
                WriteXMLFile(Path.Combine(folder, string.Format("DTA_{0}.xml", FixFilename(q.Key))), server, q);
            }
        }      

        #endregion

        #region Private functions

        /// <summary>
        /// Fix the filename so it only has valid characters
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static string FixFilename(string filename)
        {
            string fixedFilename = filename;
            // Every character invalid in a file name becomes '_', e.g. "my:db" gives "my_db"; path
            // separators are replaced too.
            foreach (char invalidChar in Path.GetInvalidFileNameChars())
            {
                fixedFilename = fixedFilename.Replace(invalidChar, '_');
            }
            return fixedFilename;
        }

        #endregion     
    }   
}
