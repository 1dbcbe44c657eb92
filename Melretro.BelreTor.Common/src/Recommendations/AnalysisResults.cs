/*
 * Holds the recommendations, exceptions and values from one instance analysis. It derives
 * per-category summaries and an overall server state from them, and saves everything to binary
 * results files in the configured results folder. The main constructor calls BuildMetadata, which
 * fills the category list and then calls CalculateServerState, which takes the worst of six metric
 * scores. Save writes a version tag, a length-prefixed header and the length-prefixed serialized
 * object. GetHeader reads only the header so GetExistingResults can list files cheaply, while
 * LoadFile skips the header and deserializes the full object. Grooming deletes old files along
 * with their sibling state files, and flag, status and optimization calls go through the state
 * object from PersistenceManager.
 */
using Melretro.BelreTor.Common.Helpers;
using Melretro.BelreTor.Common.Persistence;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Wintellect.PowerCollections;
using Melretro.BelreTor.Common.Resources;

namespace Melretro.BelreTor.Common.Recommendations
{
  /// <summary>
  /// Contains all output of a single database server instance analysis. This class is the root for output from all analyses that execute.
  /// </summary>
  [Serializable]
  public class AnalysisResults : ISerializable
  {
    #region Constructors

    /// <summary>
    /// Delegates to the full constructor with scheduled set to false and the task type set to
    /// ScheduledTaskType.Analysis.
    /// </summary>
    public AnalysisResults(
        string instanceName,
        DateTime analysisStartTime,
        DateTime analysisCompleteTime,
        IList<IRecommendation> recommendations,
        IList<Exception> exceptions,
        Melretro.BelreTor.Common.Values.AnalysisValues analysisValues) : this(instanceName, analysisStartTime, analysisCompleteTime, recommendations, exceptions, analysisValues, false, ScheduledTaskType.Analysis)
    {
    }

    /// <summary>
    /// Stores the given list references without copying them, so later changes to those lists by
    /// the caller show through Recommendations and Exceptions.
    /// </summary>
    public AnalysisResults(
        string instanceName,
        DateTime analysisStartTime,
        DateTime analysisCompleteTime,
        IList<IRecommendation> recommendations,
        IList<Exception> exceptions,
        Melretro.BelreTor.Common.Values.AnalysisValues analysisValues,
        bool scheduled,
        ScheduledTaskType taskType)
    {
      _instanceName          = instanceName;
      _analysisStartTime     = analysisStartTime;
      _analysisCompleteTime  = analysisCompleteTime;
      _recommendations       = recommendations;
      _exceptions            = exceptions;
      // AnalysisValues must be assigned before BuildMetadata runs, because the server state
      // calculation it triggers reads AnalysisValues.
      AnalysisValues         = analysisValues;
      Scheduled              = scheduled;
      TaskType               = taskType;
      // With a null recommendations list this computes nothing, so the category info stays null,
      // the count stays 0 and the server state keeps its default.
      BuildMetadata();
      _assemblyVersion       = ApplicationHelper.AssemblyVersion;
    }

    /// <summary>
    /// Rebuilds an instance from stored entries, and each key must match exactly the name used in
    /// GetObjectData. Server state, count and category info are read back as stored rather than
    /// recalculated.
    /// </summary>
    protected AnalysisResults(SerializationInfo info, StreamingContext context)
    {
      using (Log.DebugCall("AnalysisResults(SerializationInfo info, StreamingContext context)"))
      {
        _instanceName = info.GetString("_instanceName");
        _analysisStartTime = info.GetDateTime("_analysisStartTime");
        _analysisCompleteTime = info.GetDateTime("_analysisCompleteTime");
        Log.Debug("Loading _serverState");
        _serverState = (ServerState)info.GetValue("_serverState", typeof(ServerState));
        Log.Debug("Loading _recommendations");
        _recommendations = (IList<IRecommendation>)info.GetValue("_recommendations", typeof(IList<IRecommendation>));
        Log.Debug("Loading _exceptions");
        _exceptions = (IList<Exception>)info.GetValue("_exceptions", typeof(IList<Exception>));
        Log.Debug("Loading _recommendationCount");
        _recommendationCount = info.GetInt32("_recommendationCount");
        Log.Debug("Loading _categoryInfo");
        _categoryInfo = (IList<CategoryInfo>)info.GetValue("_categoryInfo", typeof(IList<CategoryInfo>));
        Log.Debug("Loading <AnalysisValues>k__BackingField");
        AnalysisValues = (Melretro.BelreTor.Common.Values.AnalysisValues)info.GetValue("<AnalysisValues>k__BackingField", typeof(Melretro.BelreTor.Common.Values.AnalysisValues));
        // GetObjectData writes twelve entries. A stream with nine or fewer carries only the
        // entries read above, so Scheduled, TaskType and the assembly version keep their defaults.
        // Each of the three later reads is guarded separately, so one missing entry does not stop
        // the others.
        if (info.MemberCount > 9)
        {
          try
          {
            Scheduled = info.GetBoolean("<Scheduled>k__BackingField");
          }
          catch (Exception)
          {
          }
          try
          {
            TaskType = (ScheduledTaskType)info.GetValue("<TaskType>k__BackingField", typeof(ScheduledTaskType));
          }
          catch (Exception)
          {
          }
          try
          {
            _assemblyVersion = info.GetString("AssemblyVersion");
          }
          catch (Exception)
          {
            // When the later entries exist but the assembly version entry does not, a fixed
            // version string is recorded instead of leaving the field null.
            _assemblyVersion = "1.1.3057.0";
          }
        }
      }
    }
    #endregion Constructors

    #region ISerializable Members

    /// <summary>
    /// Writes the twelve entries that the serialization constructor reads. The exceptions list goes
    /// through GetSerializableExceptions, so entries that fail a trial serialization are replaced
    /// in the stored copy while the in-memory list is left unchanged.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      using (Log.DebugCall("AnalysisResults.GetObjectData"))
      {
        info.AddValue("_instanceName", _instanceName);
        info.AddValue("_analysisStartTime", _analysisStartTime);
        info.AddValue("_analysisCompleteTime", _analysisCompleteTime);
        info.AddValue("_serverState", _serverState);
        info.AddValue("_recommendations", _recommendations);
        info.AddValue("_exceptions", GetSerializableExceptions(_exceptions));
        info.AddValue("_recommendationCount", _recommendationCount);
        info.AddValue("_categoryInfo", _categoryInfo);
        info.AddValue("<AnalysisValues>k__BackingField", AnalysisValues);
        info.AddValue("<Scheduled>k__BackingField", Scheduled);
        info.AddValue("<TaskType>k__BackingField", TaskType);
        info.AddValue("AssemblyVersion", AssemblyVersion);
      }
    }

    /// <summary>
    /// Remove non-serializable exceptions
    /// </summary>
    /// <param name="l"></param>
    /// <returns></returns>
    private IList<Exception> GetSerializableExceptions(IList<System.Exception> l)
    {
      // A null or empty list is returned as is. Otherwise a new list of the same length is built
      // with each entry either the original or its replacement, so positions are kept.
      if (l == null) { return l; }
      if (l.Count <= 0) { return l; }
      List<Exception> nl = new List<Exception>(l.Count);
      foreach(Exception e in l)
      {
        nl.Add(GetSerializableException(e));
      }
      return nl;
    }

    /// <summary>
    /// Tests an exception by serializing it with ApplicationHelper. If that throws, the failure is
    /// logged and a plain Exception carrying only the original message takes its place, losing the
    /// original type, stack trace and inner exception. Null entries stay null.
    /// </summary>
    private Exception GetSerializableException(Exception e)
    {
      if (e == null) { return null; }
      try
      {
        ApplicationHelper.Serialize(e, true);
      }
      catch(Exception ex)
      {
        ExceptionLogger.Log(Log, string.Format("GetSerializableException({0})", e), ex);
        return new Exception(e.Message);
      }
      return e;
    }
    #endregion ISerializable Members

    #region Properties

    public string InstanceName
    { 
      get { return _instanceName; }
    }

    public DateTime StartTime
    { 
      get { return _analysisStartTime; }
    }

    public DateTime CompleteTime
    { 
      get { return _analysisCompleteTime; }
    }

    /// <summary>
    /// The setter lets callers replace the state that CalculateServerState computed.
    /// </summary>
    public ServerState ServerState
    { 
      get { return _serverState; }
      set { _serverState = value; }
    }

    public IList<IRecommendation> Recommendations
    {
      get { return _recommendations; }
    }

    public IList<Exception> Exceptions
    {
      get { return _exceptions; }
    }

    /// <summary>
    /// Set from the list's count by BuildMetadata or read back from storage, and not recomputed
    /// when the list changes.
    /// </summary>
    public int RecommendationCount
    { 
      get { return _recommendationCount; }
    }

    /// <summary>
    /// Sorted by CategoryPriorityComparer when built, and null when the recommendations list was
    /// null at construction.
    /// </summary>
    public IList<CategoryInfo> CategoryInfo
    { 
      get { return _categoryInfo; }
    }

    /// <summary>
    /// Taken from ApplicationHelper at construction or read from storage on load, so a loaded
    /// object reports the version stored in its file.
    /// </summary>
    public string AssemblyVersion
    {
      get { return _assemblyVersion; }
    }

    private string _instanceName;

    private DateTime _analysisStartTime;

    private DateTime _analysisCompleteTime;

    private ServerState _serverState;

    private IList<IRecommendation> _recommendations;

    private IList<Exception> _exceptions;

    private int _recommendationCount;

    private IList<CategoryInfo> _categoryInfo;

    private string _assemblyVersion;

    public bool Scheduled { get; set; }

    public ScheduledTaskType TaskType { get; set; }

    /// <summary>
    /// Settable only inside this class, and the server state calculation does nothing while it is
    /// null.
    /// </summary>
    public Melretro.BelreTor.Common.Values.AnalysisValues AnalysisValues { get; private set; }

    /// <summary>
    /// The file the results were saved to or loaded from; its state file lies beside it.
    /// </summary>
    internal string FilePath { get; private set; }

    #endregion Properties

    #region Helper Methods

    /// <summary>
    /// Builds the metadataproperties based from the recommendations list.
    /// </summary>
    private void BuildMetadata()
    {
      using (Log.InfoCall("BuildMetadata"))
      {
        if (_recommendations == null)
        {
          return;
        }

        // Groups recommendations by category name, and null or empty categories share the key "<
        // Not Defined >". For example, three recommendations with no category and two in "Index"
        // give "< Not Defined >" a count of 3 and "Index" a count of 2. Each category also keeps
        // the larger of its running value and each recommendation's ImpactFactor and
        // ComputedRankFactor.
        Dictionary<string, CategoryInfo> cinf = new Dictionary<string, CategoryInfo>();

        // populate category information
        _recommendationCount = _recommendations.Count;
        foreach (IRecommendation r in _recommendations)
        {
          string key = (string.IsNullOrEmpty(r.Category)) ? "< Not Defined >" : r.Category;
          CategoryInfo cat;
          if (!cinf.TryGetValue(key, out cat))
          {
            cat = new CategoryInfo(key);
            cinf.Add(key, cat);
          }
          cat.RecommendationCount += 1;
          cat.HighestEstimatedImpact = (cat.HighestEstimatedImpact < r.ImpactFactor) ? r.ImpactFactor : cat.HighestEstimatedImpact;
          cat.HighestPriority = (cat.HighestPriority < r.ComputedRankFactor) ? r.ComputedRankFactor : cat.HighestPriority;
        }
        // convert to list and put in desired order
        List<CategoryInfo> cats = new List<CategoryInfo>(cinf.Values);
        // Highest priority first, with ties broken by recommendation count (see
        // CategoryPriorityComparer).
        cats.Sort(new CategoryPriorityComparer());
        _categoryInfo = cats;

        // Runs only after _categoryInfo is set, because the default branch of the state
        // calculation inspects CategoryInfo.
        CalculateServerState();
      }
    }

    private void CalculateServerState()
    {
      using (Log.InfoCall("CalculateServerState"))
      {
        // Without analysis values no state is calculated, and _serverState keeps its current
        // value.
        if (AnalysisValues != null)
        {
          int netScore = CalculateNetworkScore();
          int cpuScore = CalculateProcessorScore();
          int memScore = CalculateMemoryScore();
          int diskScore = CalculateDiskScore();
          int blockScore = CalculateBlockingScore();
          int openScore = CalculateOpenTransactionScore();
          // Starting at 0 means the -1 that every scorer returns when no snapshot metrics exist
          // can never be the maximum. For example, CPU at 80 percent scores 2 and a page life
          // expectancy of 90 scores 3, so highScore is 3 and the state becomes Critical.
          int highScore = 0;
          if (netScore > highScore) { highScore = netScore; }
          if (cpuScore > highScore) { highScore = cpuScore; }
          if (memScore > highScore) { highScore = memScore; }
          if (diskScore > highScore) { highScore = diskScore; }
          if (blockScore > highScore) { highScore = blockScore; }
          if (openScore > highScore) { highScore = openScore; }
          Log.InfoFormat("Highest Score = {0}", highScore);

          switch (highScore)
          {
            case 3:
              _serverState = ServerState.Critical; 
              break;
            case 2:
              _serverState = ServerState.Severe; 
              break;
            case 1:
              _serverState = ServerState.Fair; 
              break;
            // A high score of 0 covers both healthy metrics and absent metrics. The checks below
            // run in order and the first match wins. Ad hoc batch or targeted-category runs are
            // NotApplicable, any category with High estimated impact forces Fair, and a run with
            // no analyses, no recommendations and at least one exception is Undetermined.
            // Otherwise the state is Good only when snapshot metrics exist.
            default:
              if (AnalysisValues.AdHocBatchAnalysis || !string.IsNullOrEmpty(AnalysisValues.TargetCategory))
              {
                _serverState = ServerState.NotApplicable;
              }
              else if (// worst case, developer error, High Impact Recommendation added with No assessment check
                       CategoryInfo != null && CategoryInfo.Any(c => c.HighestEstimatedImpact == (int)ImpactFactor.High))
              {
                _serverState = ServerState.Fair; // make obvious
                Log.Info("Highest Score is 0, but highest estimated impact is High, so assessing Fair state.");
              }
              else if (!AnalysisValues.RanDBObjectAnalysis && !AnalysisValues.RanSnapshotAnalysis && 
                       !AnalysisValues.RanWorkloadAnalysis && RecommendationCount == 0 && Exceptions.Count > 0)
              {
                _serverState = ServerState.Undetermined;
              }
              else
              {
                _serverState = (AnalysisValues.SnapshotMetrics == null) ? ServerState.NotApplicable : ServerState.Good;
              }
              break;
          }
          Log.InfoFormat("Server State = {0}", _serverState);
        }
      }
    }

    /// <summary>
    /// Uses processor metrics from snapshot analysis if available.
    /// </summary>
    /// <returns>0 for good, 1 for fair, 2 for severe, 3 for critical</returns>
    private int CalculateProcessorScore()
    {
      using (Log.InfoCall("CalculateProcessorScore"))
      {
        // -1 signals that there are no snapshot metrics, and 0 means metrics exist but no
        // threshold was reached. Thresholds are checked from the highest down, so 80 percent fails
        // the 90 test and scores 2 at the 75 test.
        int cpuScore = -1;
        if (AnalysisValues != null && AnalysisValues.SnapshotMetrics != null)
        {
          cpuScore = 0;
          if (AnalysisValues.SnapshotMetrics.ProcessorUsagePercent >= 90)
          {
            cpuScore = 3;
          }
          else if (AnalysisValues.SnapshotMetrics.ProcessorUsagePercent >= 75)
          {
            cpuScore = 2;
          }
          else if (AnalysisValues.SnapshotMetrics.ProcessorUsagePercent >= 50)
          {
            cpuScore = 1;
          }
          Log.InfoFormat("ProcessorUsagePercent = {0}, ProcessorScore = {1}", AnalysisValues.SnapshotMetrics.ProcessorUsagePercent, cpuScore);
        }
        return cpuScore;
      }
    }

    /// <summary>
    /// Uses network metrics from snapshot analysis if available.
    /// </summary>
    /// <returns>0 for good, 1 for fair, 2 for severe, 3 for critical</returns>
    private int CalculateNetworkScore()
    {
      using (Log.InfoCall("CalculateNetworkScore"))
      {
        // Network reaches only the severe or critical levels. From 4 up to just under 10 percent
        // retransmits scores 2, 10 or more scores 3, and anything lower scores 0, so there is no
        // fair level. For example, 6 percent scores 2.
        int netScore = -1;
        if (AnalysisValues != null && AnalysisValues.SnapshotMetrics != null)
        {
          netScore = 0;
          if (AnalysisValues.SnapshotMetrics.RetransmitPercent >= 10)
          {
            netScore = 3;
          }
          else if (AnalysisValues.SnapshotMetrics.RetransmitPercent >= 4) // enough evidence to go to the switch or router
          {
            netScore = 2;
          }
          Log.InfoFormat("RetransmitPercent = {0}, NetworkScore = {1}", AnalysisValues.SnapshotMetrics.RetransmitPercent, netScore);
        }
        return netScore;
      }
    }

    private int CalculateDiskScore()
    {
      using (Log.InfoCall("CalculateDiskScore"))
      {
        // The thresholds apply to the high value of the average disk queue length: 10 scores 1, 15
        // scores 2 and 25 scores 3, each inclusive. So a value of 12 scores 1 and a value of 25
        // scores 3.
        int diskScore = -1; 
        if (AnalysisValues != null && AnalysisValues.SnapshotMetrics != null)
        {
          diskScore = 0;
          if (AnalysisValues.SnapshotMetrics.AverageDiskQueueLengthHigh >= 25)
          {
            diskScore = 3;
          }
          else if (AnalysisValues.SnapshotMetrics.AverageDiskQueueLengthHigh >= 15)
          {
            diskScore = 2;
          }
          else if (AnalysisValues.SnapshotMetrics.AverageDiskQueueLengthHigh >= 10)
          {
            diskScore = 1;
          }
          Log.InfoFormat("AverageDiskQueueLengthHigh = {0}, DiskScore = {1}", AnalysisValues.SnapshotMetrics.AverageDiskQueueLengthHigh, diskScore);
        }
        return diskScore;
      }
    }

    /// <summary>
    /// Uses memory metrics from snapshot analysis if available.
    /// </summary>
    /// <returns>0 for good, 1 for fair, 2 for severe, 3 for critical</returns>
    private int CalculateMemoryScore()
    {
      using (Log.InfoCall("CalculateMemoryScore"))
      {
        // Lower page life expectancy is worse, so the tests use less-than. Below 100 scores 3,
        // from 100 up to below 300 scores 2, and 300 or more scores 0, so there is no fair level.
        int memScore = -1;
        if (AnalysisValues != null && AnalysisValues.SnapshotMetrics != null)
        {
          memScore = 0;
          if (AnalysisValues.SnapshotMetrics.PageLifeExpectancy < 100)
          {
            memScore = 3;
          }
          else if (AnalysisValues.SnapshotMetrics.PageLifeExpectancy < 300)
          {
            memScore = 2;
          }
          Log.InfoFormat("PageLifeExpectancy = {0}, MemoryScore = {1}", AnalysisValues.SnapshotMetrics.PageLifeExpectancy, memScore);
        }
        return memScore;
      }
    }

    private int CalculateBlockingScore()
    {
      using (Log.InfoCall("CalculateBlockingScore"))
      {
        // Both levels need the longest block to exceed 30 seconds, and the score becomes critical
        // only when more than one process is blocking. Exactly 30 seconds scores 0, while 45
        // seconds scores 2 with one blocking process and 3 with two.
        int blockScore = -1;
        if (AnalysisValues != null && AnalysisValues.SnapshotMetrics != null)
        {
          blockScore = 0;
          if (AnalysisValues.SnapshotMetrics.LongestBlockingTimeInSeconds > 30 && AnalysisValues.SnapshotMetrics.BlockingProcessCount > 1)
          {
            blockScore = 3;
          }
          else if (AnalysisValues.SnapshotMetrics.LongestBlockingTimeInSeconds > 30)
          {
            blockScore = 2;
          }
          Log.InfoFormat("LongestBlockingTimeInSeconds = {0}, BlockingScore = {1}", AnalysisValues.SnapshotMetrics.LongestBlockingTimeInSeconds, blockScore);
        }
        return blockScore;
      }
    }

    private int CalculateOpenTransactionScore()
    {
      using (Log.InfoCall("CalculateOpenTransactionScore"))
      {
        int openScore = -1;
        if (AnalysisValues != null && AnalysisValues.SnapshotMetrics != null)
        {
          openScore = 0;
          // Limits are in seconds and both are exclusive: over 21600 (six hours) scores 3 and over
          // 3600 (one hour) scores 2. A transaction open for 7200 seconds scores 2, and one open
          // exactly 3600 seconds scores 0.
          if (AnalysisValues.SnapshotMetrics.LongestRunningTransactionInSeconds > (6*60*60))
          {
            openScore = 3;
          }
          else if (AnalysisValues.SnapshotMetrics.LongestRunningTransactionInSeconds > (1*60*60))
          {
            openScore = 2;
          }
          Log.InfoFormat("LongestRunningTransactionInSeconds = {0}, OpenTransactionScore = {1}", AnalysisValues.SnapshotMetrics.LongestBlockingTimeInSeconds, openScore);
        }
        return openScore;
      }
    }
    #endregion Helper Methods

    #region Methods

    /// <summary>
    /// Shared logger for every instance and static method in this class.
    /// </summary>
    private static readonly BBS.TracerX.Logger Log = BBS.TracerX.Logger.GetLogger("AnalysisResults");

    /// <summary>
    /// Versioning tag.
    /// </summary>
    private static byte[] magic = Encoding.ASCII.GetBytes("SDR1.0");

    
    /// <summary>
    /// Serialize the results.
    /// </summary>
    /// <returns></returns>
    public string Save()
    {
      using (Log.InfoCall("Save"))
      {
        try
        {
          // Creates the results folder on first use.
          string baseFolder = CommonSettings.Default.GetAnalysisResultsFolder();
          if (!Directory.Exists(baseFolder))
          {
            Directory.CreateDirectory(baseFolder);
          }
          // The file name comes from the instance name and completion time, so saving the same
          // results again targets the same file, which the next step deletes before rewriting.
          string file = Path.Combine(baseFolder, 
            GenerateFileName()
            );
          if (File.Exists(file))
          {
            Log.InfoFormat("Existing file deleted on Save:{0}",file);
            File.Delete(file); // should never happen, but just in case.
          }
          Log.DebugFormat("Create file: {0}", file);
          // Recorded before writing so the state file beside it can be found by path. If the write
          // then fails, the property still holds this path even though null is returned.
          FilePath = file;
          FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write);
          BinaryWriter writer = null; // deferred close below
          try
          {
            writer = new BinaryWriter(fs);
            // The layout is the version tag bytes, a 4-byte header length, the header bytes, a
            // 4-byte results length, then the results bytes. LoadFile and GetHeader read in
            // exactly this order, so any change here must be matched there.
            writer.Write(magic);

            // serialize the header
            AnalysisResultsHeader header = new AnalysisResultsHeader(this);
            Log.Debug("Serialize header");
            byte[] headerBytes = ApplicationHelper.Serialize(header, true); 
            Log.DebugFormat("Write header length: {0}", headerBytes.Length);
            writer.Write(headerBytes.Length);
            fs.Write(headerBytes, 0, headerBytes.Length);
            
            Log.Debug("Serialize results");
            byte[] analysisBytes = ApplicationHelper.Serialize(this, true);
            Log.DebugFormat("Write results length: {0}", analysisBytes.Length);
            writer.Write(analysisBytes.Length);
            writer.Write(analysisBytes);
            writer.Flush();

            return file;
          }
          finally
          {
            // Closing the writer also closes the file stream, and if the writer was never created
            // the stream is closed directly.
            if (writer != null) { writer.Close(); // closes fs
            }
            else { fs.Close(); }
          }
        }
        catch (Exception ex)
        {
          // Errors are logged and swallowed, so callers get null instead of a path.
          Log.Error(string.Format("An error occurred while saving analysis results for instance {0}.", _instanceName), ex);
        }
        return null;
      }
    }

    /// <summary>
    /// Turns a null from GetMostRecentResultsPath into an empty string, and roots a relative path
    /// in the results folder.
    /// </summary>
    public static string GetMostRecentResultsFilename(string instanceName)
    {
      using (Log.InfoCall(string.Format("GetMostRecentResultsFilename({0})",instanceName)))
      {      
        string path = GetMostRecentResultsPath(instanceName);
        if (string.IsNullOrEmpty(path)) {return string.Empty; }
        if(!Path.IsPathRooted(path))
        {
          path = Path.Combine(CommonSettings.Default.GetAnalysisResultsFolder(), path); 
        }
        return path; 
      }
    }

    public static string GetMostRecentResultsPath(string instanceName)
    {
      using (Log.InfoCall("GetMostRecentResultsPath"))
      {
        // Each call scans the folder and reads the header of every results file.
        IDictionary<string, List<Pair<string, AnalysisResultsHeader>>> list = GetExistingResults();
        if (list != null)
        {
          List<Pair<string, AnalysisResultsHeader>> instanceResults;
          if (list.TryGetValue(instanceName, out instanceResults) && instanceResults.Count > 0)
          {
            // Pair comparison in PowerCollections orders by First, the file path, before Second.
            // GenerateFileName puts a sortable completion time after the instance name, so for
            // files named that way the last path is the latest result.
            instanceResults.Sort();
            return instanceResults.Last().First;
          }
          // Reached when the dictionary exists but has no entries for the instance. A missing
          // results folder returns null without this message.
          Log.InfoFormat("No analysis results exist for instance {0}.", instanceName);
        }
        return null;
      }
    }

    /// <summary>
    /// Manufacture results from file.
    /// </summary>
    /// <returns></returns>
    public static AnalysisResults Load(string instanceName)
    {
      using (Log.InfoCall("Load"))
      {
        try
        {
          // Any failure in finding or reading the file is logged and turned into null. An instance
          // with no results gives a null path, which LoadFile answers with null.
          return LoadFile(GetMostRecentResultsPath(instanceName));
        }
        catch (Exception ex)
        {
          Log.Error(string.Format("An error occurred while loading anaylsis results for instance {0}.", instanceName), ex);
        }
        return null;
      }
    }

    /// <summary>
    /// Manufacture results from file.
    /// </summary>
    public static AnalysisResults LoadFile(string filePath)
    {
      using (Log.InfoCall("LoadFile"))
      {
        Log.Debug("Verify filename given");
        // A null or empty path yields null without touching the disk.
        if (string.IsNullOrEmpty(filePath))
        {
          Log.Debug("Exit - no file name");
          return null; 
        }
        Log.Debug("loading file: " + filePath);
        Log.Debug("Verify rooted path");
        if (!Path.IsPathRooted(filePath)) // should never happen, but just in case.
        {
          Log.Debug("No root, use analysis results folder");
          filePath = Path.Combine(CommonSettings.Default.GetAnalysisResultsFolder(), filePath); 
          Log.Debug("New rooted file: " + filePath);
        }
        FileStream fs = null; BinaryReader reader = null; // deferred close below
        try
        {
          // setup reader
          Log.Debug("Initialize file stream");
          fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
          Log.Debug("Initialize binary reader");
          reader = new BinaryReader(fs);

          // verify file type
          Log.Debug("Read file version");
          // Throws InvalidDataException if the tag differs from the one Save writes. Unlike in
          // Load, errors here reach the caller.
          byte[] fileID = GetFileVersion(reader);
          Log.Debug("verify file version");
          ValidateFileVersion(fileID);
        Log.Debug("read header length");
          int headerLen = reader.ReadInt32();
          Log.Debug("header length:" + headerLen.ToString());

        // skip the header - don't deserialize (e.g. don't perform a GetHeader)
          reader.BaseStream.Seek(headerLen, SeekOrigin.Current);

        // Read the analysis themselves and any other needed properties.
        Log.Debug("read analysis results length");
          // The seek above moves past the header bytes without deserializing them, which leaves
          // the stream on the results length prefix.
          int resultsLen = reader.ReadInt32();
          Log.Debug("analysis results length:" + resultsLen.ToString());
          byte[] resultsBytes = reader.ReadBytes(resultsLen);
          Log.DebugFormat("needed:{0} read:{1}", resultsLen, resultsBytes.Length);
          // A short read means the file is truncated. It is reported as InvalidDataException
          // rather than passing partial bytes to the deserializer.
          if (resultsBytes.Length != resultsLen) { throw new InvalidDataException(); }
          
          {
            Log.Debug("Deserialize AnalysisResults");
            AnalysisResults results = ApplicationHelper.Deserialize(resultsBytes, true) as AnalysisResults;
            // Storing the path lets the persistence calls find the state file beside it.
            results.FilePath = filePath;
            return results;
          }
        }
        finally
        {
          // Uses the same close rule as Save, and fs is checked too because the stream constructor
          // itself may throw.
          if (reader != null) { reader.Close(); // closes fs
          }
          else if (fs != null) { fs.Close(); }
        }
      }
    }

    /// <summary>
    /// Maps instance name, compared case-insensitively, to every (file path, header) pair for the
    /// .sdr files in the top level of the results folder. Files whose header cannot be read are
    /// logged and left out. Returns null when the folder does not exist, and an empty dictionary
    /// when it holds no readable files.
    /// </summary>
    public static IDictionary<string, List<Pair<string, AnalysisResultsHeader>>> GetExistingResults()
    {
      using (Log.InfoCall("GetExistingResults"))
      {
        string baseFolder = CommonSettings.Default.GetAnalysisResultsFolder();
        if (Directory.Exists(baseFolder))
        {
          Dictionary<string, List<Pair<string, AnalysisResultsHeader>>> instances = new Dictionary<string, List<Pair<string, AnalysisResultsHeader>>>(StringComparer.InvariantCultureIgnoreCase);
          string[] files = Directory.GetFiles(baseFolder, "*.sdr", SearchOption.TopDirectoryOnly);
          foreach (string file in files)
          {
            string filename = Path.GetFileName(file);
            try
            {
              AnalysisResultsHeader header = GetHeader(file);
              // Grouping uses the instance name stored in the header, not the one in the file
              // name.
              string instanceName = header.InstanceName;
              List<Pair<string, AnalysisResultsHeader>> instanceResults;
              if (!instances.TryGetValue(instanceName, out instanceResults))
              {
                instanceResults = new List<Pair<string, AnalysisResultsHeader>>();
                instances.Add(instanceName, instanceResults);
              }
              instanceResults.Add(new Pair<string, AnalysisResultsHeader>(file, header));
            }
            catch(InvalidDataException ide)
            {
              ExceptionLogger.Log(Log, "GetExistingResults InvalidDataException:", ide);
            }
            catch (Exception ex)
            {
              ExceptionLogger.Log(Log, "GetExistingResults Exception:", ex);
            }
          }
          return instances;
        }
        else
        {
          Log.Info("The analysis results folder does not exist.");
        }
        return null;
      }
    }

    /// <summary>
    /// Opens the file read-only just long enough to read the header, then closes it.
    /// </summary>
    internal static AnalysisResultsHeader GetHeader(string filePath)
    {
      FileStream fs = null; BinaryReader reader = null; // deferred close below
      try
      {
        fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        reader = new BinaryReader(fs);
        return GetHeader(reader);
      }
      finally
      {
        if (reader != null) { reader.Close(); // closes fs
        }
        else if (fs != null) { fs.Close(); }
      }
    }

    private static byte[] GetFileVersion(BinaryReader reader)
    {
      // Reads as many bytes as the tag holds. Near the end of the file fewer may come back, which
      // the length check in ValidateFileVersion rejects.
      return reader.ReadBytes(magic.Length);
    }

    /// <summary>
    /// Version verification for single results file.
    /// </summary>
    /// <param name="fileVersion"></param>
    private static void ValidateFileVersion(byte[] fileVersion)
    {
      // Requires equal length and identical bytes at every position, and anything else throws
      // InvalidDataException, which GetExistingResults logs and skips.
      if (!(fileVersion == null) & (fileVersion.Length == magic.Length))
      {
        for (int cx = 0; cx < magic.Length; cx++)
        {
          if (magic[cx] != fileVersion[cx])
          {
            throw new InvalidDataException();
          }
        }
      }
      else
      {
        throw new InvalidDataException();
      }
    }

    /// <summary>
    /// Reads a fixed sized header that describes the results only.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    private static AnalysisResultsHeader GetHeader(BinaryReader reader)
    {
      // verify file type
      byte[] fileVersion = GetFileVersion(reader);
      ValidateFileVersion(fileVersion);

      // Read the header data.
      int headerLen = reader.ReadInt32();
      byte[] headerBytes = reader.ReadBytes(headerLen);
      // Applies the same truncation check as LoadFile. Only the header is deserialized, and the
      // results bytes after it are never read.
      if (headerBytes.Length != headerLen) { throw new InvalidDataException(); }
      return ApplicationHelper.Deserialize(headerBytes, true) as AnalysisResultsHeader;
    }

    /// <summary>
    /// Builds the results file name from the instance name and the analysis completion time.
    /// </summary>
    private string GenerateFileName()
    {
      // Backslashes in a named instance become '@' and colons in the time become dots, since
      // neither can appear in a Windows file name, so "HOST\SQL1" becomes "HOST@SQL1". The "u"
      // format writes the year first, so one instance's names sort by completion time.
      return string.Format("{0}_{1}.sdr", _instanceName.Replace('\\', '@'), _analysisCompleteTime.ToString("u").Replace(':', '.'));
    }
    #endregion Methods

    /// <summary>
    /// Orders categories by priority.
    /// </summary>
    private class CategoryPriorityComparer : IComparer<CategoryInfo>
    {
      #region IComparer<CategoryInfo> Members

      /// <summary>
      /// Sort by Highest Priority desc then by recommendation count desc
      /// </summary>
      /// <param name="x"></param>
      /// <param name="y"></param>
      /// <returns></returns>
      public int Compare(CategoryInfo x, CategoryInfo y)
      {
        // Sorts descending by HighestPriority, and descending by RecommendationCount on ties. For
        // example, A (priority 5, count 2), B (5, 7) and C (9, 1) sort as C, B, A.
        if (y.HighestPriority == x.HighestPriority)
        {
          return y.RecommendationCount.CompareTo(x.RecommendationCount);
        }
        else
        {
          return y.HighestPriority.CompareTo(x.HighestPriority);
        }
      }

      #endregion
    }
    
    /// <summary>
    /// Uses the same ordering rule as CategoryPriorityComparer but keyed on HighestEstimatedImpact.
    /// For example, an impact of 3 sorts ahead of an impact of 1 whatever their counts.
    /// </summary>
    private class CategoryImpactComparer : IComparer<CategoryInfo>
    {
      #region IComparer<CategoryInfo> Members

      /// <summary>
      /// Sort by Highest Estimated Impact desc then by recommendation count desc
      /// </summary>
      /// <param name="x"></param>
      /// <param name="y"></param>
      /// <returns></returns>
      public int Compare(CategoryInfo x, CategoryInfo y)
      {
        if (y.HighestEstimatedImpact == x.HighestEstimatedImpact)
        {
          return y.RecommendationCount.CompareTo(x.RecommendationCount);
        }
        else
        {
          return y.HighestEstimatedImpact.CompareTo(x.HighestEstimatedImpact);
        }
      }

      #endregion
    }
        
    #region Optimization

    /// <summary>
    /// Records an execution status against the matching recommendation in the state object. Nothing
    /// happens when the state, the status or the recommendation list is missing, or when no
    /// recommendation has the status's RankID.
    /// </summary>
    internal void OptimizationUpdate(RecommendationExecutionStatus res)
    {
      AnalysisResultsState state = GetState();
      if (state == null) { return; }
      if (res == null) { return; }
      if (_recommendations == null) { return; }
      // attempt fast get
      int recommendationIndex = res.RankID - 1; // as saved by the engine
      if (recommendationIndex >= 0 && recommendationIndex < _recommendations.Count && _recommendations[recommendationIndex].RankID == res.RankID)
      {
        state.UpdateOptimizationState(_recommendations[recommendationIndex], res);
        return;
      }

      // the recommendation order has changed, scan for the key and do the update
      foreach (IRecommendation r in _recommendations)
      {
        if (r != null && r.RankID == res.RankID)
        {
          state.UpdateOptimizationState(r, res);
          return;
        }
      }
    }

    #endregion Optimization

    #region Grooming Methods
    /// <summary>
    /// Deletes every results file whose completion time is more than the configured number of days
    /// before now, and returns how many files were passed to deletion. An error outside the
    /// deletion calls ends the run and is logged, so the count covers only files handled before
    /// that point.
    /// </summary>
    public static int GroomResults()
    {
      int cnt = 0;
      try
      {
        // get limit        
        int limit = CommonSettings.Default.GetAnalysisResultsHistoryLimitInDays();

        // all files        
        DateTime today = DateTime.Now;
        // instance list
        IDictionary<string, List<Pair<string, AnalysisResultsHeader>>> allResults = AnalysisResults.GetExistingResults();
        if (allResults != null)
        {
          // per instance
          foreach (KeyValuePair<string, List<Pair<string, AnalysisResultsHeader>>> instanceResults in allResults)
          {
            // per file information
            foreach (Pair<string, AnalysisResultsHeader> data in instanceResults.Value)
            {
              // determine file age
              TimeSpan ts = today.Subtract(data.Second.AnalysisCompleteTime);
              // calculate difference and then delete if too old
              if (ts.TotalDays > limit)
              {
                Log.InfoFormat("File is {0} days old and being deleted based on limit of {1} days. File:{2}", ts.TotalDays, limit, data.First);
                DeleteAnalysisResults(data.First);
                cnt++;
              }
            }
          }
        }        
      }
      catch (Exception ex)
      {
        Log.Error("An error occurred while grooming historical analysis results.", ex);
      }
      return cnt;
    }

    /// <summary>
    /// Removes the results file and its state file, each in its own try block so a failure on one
    /// does not stop the other. Errors are logged, not thrown.
    /// </summary>
    public static void DeleteAnalysisResults(string file)
    {
      using (Log.InfoCall(string.Format("AnalysisResults.DeleteAnalysisResults({0}) Exception:",file)))
      {
        // delete assessment file
        try
        {
          if (File.Exists(file))
          {
            Log.InfoFormat("Deleting file: {0}",file);
            File.Delete(file);
          }
        }
        catch (Exception ex)
        {
          Log.Error("Error deleting analysis result file ({0}) - {1}", file, ex.Message);
          ExceptionLogger.Log(Log, string.Format("AnalysisResults.DeleteAnalysisResults({0}) Exception:", file), ex);
        }
        // delete state file
        String stateFile = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + ".sds");
        try
        {
          if (File.Exists(stateFile))
          {
            Log.InfoFormat("Deleting analysis results state file: {0}", stateFile);
            File.Delete(stateFile);
          }
        }
        catch (Exception ex)
        {
          Log.Error("Error deleting analysis result state file ({0}) - {1}", stateFile, ex.Message);
          ExceptionLogger.Log(Log, string.Format("AnalysisResults.DeleteAnalysisResults({0}) Exception:", stateFile), ex);
        }
      }
    }

    #endregion Grooming Methods

    #region Persistence Code
    /// <summary>
    /// Fetched from PersistenceManager on each call, and the methods below treat a null state as
    /// having no persisted data.
    /// </summary>
    internal AnalysisResultsState GetState()
    {
      return PersistenceManager.GetState(this);
    }

    #region Flags
    internal Boolean IsFlagged(IRecommendation r)
    {
      AnalysisResultsState state = GetState();
      // With no state, nothing counts as flagged.
      if (state == null) { return false; }
      return state.IsFlagged(r); 
    }

    internal void SetFlagged(IRecommendation r, Boolean v)
    {
      // Without state the flag value is dropped without error.
      AnalysisResultsState state = GetState();
      if (state != null)
      {
        state.SetFlagged(r, v);
      }
    }

    #endregion Flags

    #region ExecutionStatus

    internal RecommendationExecutionStatus GetExecutionStatus(IRecommendation r)
    {
      AnalysisResultsState state = GetState();
      // Without state, a new status built from the recommendation alone is returned.
      if (state != null) { return state.GetExecutionStatus(r); }
      return new RecommendationExecutionStatus(r);
    }

    #endregion ExecutionStatus
    #endregion Persistence Code


    #region Filtering
    /// <summary>
    /// Returns the recommendations that match a filter kind and value, comparing text
    /// case-insensitively.
    /// </summary>
    internal IList<IRecommendation> GetFilterRecommendations(FilterAnalysisResults filter, String value)
    {
      // Unknown returns the stored list itself rather than a copy.
      if (filter == FilterAnalysisResults.Unknown) { return Recommendations; }
      List<IRecommendation> r = new List<IRecommendation>();
      // A null or empty value matches every recommendation that has a non-empty value for the
      // chosen field. Recommendations that lack the field's interface, or have it empty, are never
      // included.
      Boolean searchForAll = String.IsNullOrEmpty(value);
      foreach (IRecommendation i in _recommendations)
      {
        // Filter kinds without a case below add nothing, so they produce an empty list.
        switch (filter)
        {
          case FilterAnalysisResults.Applications:   
            IProvideApplicationName app = i as IProvideApplicationName;
            if (app != null && !String.IsNullOrEmpty(app.ApplicationName))
            {
              if (searchForAll || (string.Compare(value, app.ApplicationName, true) == 0))
              {
                r.Add(i);
              }
            }
            break;
          case FilterAnalysisResults.Categories:
            if (!String.IsNullOrEmpty(i.Category))
            {
              if (searchForAll || (string.Compare(value, i.Category, true) == 0))
              {
                r.Add(i);
              }
            }
            break;
          case FilterAnalysisResults.Databases:
            IProvideDatabase db = i as IProvideDatabase;
            if (db != null && !String.IsNullOrEmpty(db.Database))
            {
              if (searchForAll || (string.Compare(value, db.Database, true) == 0))
              {
                r.Add(i);
              }
            }
            break;
          case FilterAnalysisResults.Logins:
            IProvideUserName login = i as IProvideUserName;
            if (login != null && !String.IsNullOrEmpty(login.UserName))
            {
              if (searchForAll || (string.Compare(value, login.UserName, true) == 0))
              {
                r.Add(i);
              }
            }
            break;
          // Description filters match against the resource description looked up by recommendation
          // ID. With an empty value every recommendation is included, because this case has no
          // non-empty check.
          case FilterAnalysisResults.RecommendationDescription:
          case FilterAnalysisResults.PrioritizedRecommendationDescription:
            if (searchForAll || String.Compare(value, BelreTorResources.GetDescription(i.ID), true) == 0)
            {
              r.Add(i);
            }
            break;
          case FilterAnalysisResults.Workstations:
            IProvideHostName host = i as IProvideHostName;
            if (host != null && !String.IsNullOrEmpty(host.HostName))
            {
              if (searchForAll || (string.Compare(value, host.HostName, true) == 0))
              {
                r.Add(i);
              }
            }
            break;
        }
      }
      return r;
    }
    #endregion Filtering
  }
}
