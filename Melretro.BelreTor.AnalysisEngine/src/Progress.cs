/*
 * Tracks an analysis as one percentage made of two halves. One half is monitoring progress,
 * estimated from stopwatch time against an expected runtime in seconds; the other is analysis
 * progress, from completed against total work units. Each half is capped at 0.5. A one-shot timer,
 * armed by each monitoring-time call, recomputes the figure every second and rearms itself until
 * the run is cancelled or reaches 100; if no monitoring-time call is ever made, only SetComplete
 * reports. When the percentage or the step name changes, subscribers receive a Pair of the two,
 * and cancel or completion forces 100.
 */
using System;
using System.Threading;
using System.Data.SqlClient;
using BBS.TracerX;
using Melretro.BelreTor.AnalysisEngine.Cancel;
using Melretro.BelreTor.Common;
using System.Diagnostics;
using System.Collections.Generic;
using Wintellect.PowerCollections;

namespace Melretro.BelreTor.AnalysisEngine
{
   public class Progress : ICancelable
   {
      private BBS.TracerX.Logger Log = BBS.TracerX.Logger.GetLogger("Progress");
      private int    pctComplete;
      private string lastStep    = string.Empty;

      /// <summary>
      /// Weight of each half and also its cap, so the two halves never add up to more than 1.
      /// </summary>
      private const double MONITOR_PCT_OF_TOTAL = 0.5;
      private long approxRuntimeSeconds; // time, in seconds, the monitoring portion of the analysis ran during the last monitoring session.  Accessed via Interlocked. Only high if last session was long running
      /// <summary>
      /// Started on the first monitoring-time call and never stopped or reset, so its elapsed time
      /// covers all monitoring in this object's life.
      /// </summary>
      private readonly Stopwatch monitorStopwatch;
      /// <summary>
      /// Created disabled; armed one tick at a time by StartStopWatch and TimerCallback.
      /// </summary>
      private readonly Timer timer;

      public delegate void ProgressChangedHandler(Object status);
      private ProgressChangedHandler progressChanged;
      private string stepName;
      private long totalWork;
      private long workComplete;

      /// <summary>
      /// Subscribing and unsubscribing take no lock: the combined delegate is swapped in with
      /// CompareExchange, and the loop retries if another thread changed the field in between.
      /// </summary>
      public event ProgressChangedHandler ProgressChanged
      {
         add
         {
            ProgressChangedHandler oldval, newval;
            do
            {
               oldval = progressChanged;
               newval = (ProgressChangedHandler)Delegate.Combine(oldval, value);
            } while (oldval != Interlocked.CompareExchange(ref progressChanged, newval, oldval));
         }
         remove
         {
            ProgressChangedHandler oldval, newval;
            do
            {
               oldval = progressChanged;
               newval = (ProgressChangedHandler)Delegate.Remove(oldval, value);
            } while (oldval != Interlocked.CompareExchange(ref progressChanged, newval, oldval));
         }
      }

      private bool cancelled;
      private bool cancelledByUser;
      internal Progress()
      {
         pctComplete = 0;
         monitorStopwatch = new Stopwatch();
         timer = new Timer(TimerCallback, null, Timeout.Infinite, Timeout.Infinite); //-1 is Timeout.Infinite   
      }

      public void SetComplete()
      {
         // Setting cancelled forces the next update to 100% and stops the timer from rescheduling
         // itself, before the timer is disposed. Only Cancel names the step as cancelled by the user.
         cancelled = true;
         UpdatePercentComplete();
         timer.Dispose();
      }

      public bool IsCancelled
      {
         get { return cancelled; }
      }

      /// <summary>
      /// Sets both flags but raises no event itself; the next update, from the timer or
      /// SetComplete, reports 100 with the step "Cancelled by user".
      /// </summary>
      public void Cancel()
      {
         using (Log.DebugCall("Cancel"))
         {
            cancelled = true;
            cancelledByUser = true;
         }
      }


      public void SetMonitoringTime(TimeSpan time)
      {
         // Only ever raises the expected runtime: with 600 stored, a time of 300 leaves 600, while
         // 900 replaces it.
         if (Interlocked.Read(ref approxRuntimeSeconds) < time.TotalSeconds)
         {
            Interlocked.Exchange(ref approxRuntimeSeconds, (long)time.TotalSeconds);
            Log.DebugFormat("Monitoring time set to {0}", time);
         }
         else
         {
            Log.DebugFormat("Monitoring time not changed to {0}", time);
         }
         StartStopWatch();
      }

      public void AddMonitoringTime(TimeSpan additionalTime)
      {
         // Adds to the expected runtime regardless of how much time has already passed.
         long newMonTime = Interlocked.Add(ref approxRuntimeSeconds, (long)additionalTime.TotalSeconds);
         Log.DebugFormat("Monitoring time changed to {0}", newMonTime);
         StartStopWatch();
      }

      public void AddMonitoringTimeStartBased(TimeSpan additionalTime)
      {
         // Substract out time that already went by in this analysis step. 
         long nmt = (long)additionalTime.TotalSeconds;
         // With 100 s expected and 40 s elapsed, 60 s remain; an additional 90 s gives nmt 30, so
         // the total becomes 130 and monitoring is expected to end 90 s from now. If the addition
         // is no more than the time remaining, nothing changes.
         long timeRemaining = Interlocked.Read(ref approxRuntimeSeconds) - (long)monitorStopwatch.Elapsed.TotalSeconds;
         nmt = nmt - timeRemaining;

         if (nmt > 0)
         {
            long newMonTime = Interlocked.Add(ref approxRuntimeSeconds, nmt);
            Log.DebugFormat("Monitoring time changed to {0}", newMonTime);
         }
         StartStopWatch();
      }


      private void StartStopWatch()
      {
         // The stopwatch is started once; later calls only rearm the timer for a single tick after
         // 1000 ms.
         if (!monitorStopwatch.IsRunning)
         {
            monitorStopwatch.Start();
         }
         timer.Change(1000, Timeout.Infinite);
      }

      private void TimerCallback(object state)
      {
         UpdatePercentComplete();
         // Rearms only while the run is neither cancelled nor at 100 percent, which ends the chain
         // of ticks.
         if (!cancelled && (pctComplete < 100) )
         {
            timer.Change(1000, Timeout.Infinite);
         }
      }

      public void AddAnalysisWork(int additionalWork)
      {
         Interlocked.Add(ref totalWork, additionalWork);
      }

      public void SetStepName(string step)
      {
         // Writes and reads of the step name share the lock on this instance.
         lock (this)
         {
            stepName = step;
         }
      }

      public void AnalysisWorkCompleted(int work)
      {
         Interlocked.Add(ref workComplete, work);
      }

      private double MonitorPercentComplete
      {
         get
         {

            // If there is no monitoring, as during cloud analysis, skip to analysis percent complete.
            if (approxRuntimeSeconds == 0)
                return 0;

            // We can't get a great percentage because we only know how long monitoring lasted last time
            // and sometimes, it took longer.
            double elapsed = monitorStopwatch.Elapsed.TotalSeconds;
            long runTime = Interlocked.Read(ref approxRuntimeSeconds);

            // For example, 30 s elapsed of an expected 120 s gives 30 / 120 × 0.5 = 0.125; after
            // 120 s the value is held at 0.5.
            double monPerComp = (elapsed / runTime) * MONITOR_PCT_OF_TOTAL;

            if (monPerComp < 0)
            {
                Log.DebugFormat("Monitor precent complete is {0} elapsed={1} runtime={2}", monPerComp, elapsed, runTime);
            }

            // Say we've completed no more than the proper percent.
            if (monPerComp > MONITOR_PCT_OF_TOTAL)
                return MONITOR_PCT_OF_TOTAL; // keep at 50 percent until user actually canceled or it ends.

            return monPerComp;
         }
      }

      private double AnalysisPercentComplete
      {
         get
         {
             // If work is completed while totalWork is still zero, the division below gives
             // infinity, which the cap turns into 0.5.
             if (workComplete == 0)
             {
                 return 0;
             }

            // For example, 3 of 4 work units gives 3 / 4 × 0.5 = 0.375.
            double anPerComp = Interlocked.Read(ref workComplete) / (double)Interlocked.Read(ref totalWork) * MONITOR_PCT_OF_TOTAL;

            if (anPerComp < 0)
            {
                Log.DebugFormat("Analysis precent complete is {0}", anPerComp);
            }

             if (anPerComp > MONITOR_PCT_OF_TOTAL)
                 return MONITOR_PCT_OF_TOTAL; // keep at 50 percent until user actually canceled or it ends.

            return anPerComp;
         }
      }

      private double PercentComplete
      {
         get
         {
            // For example, 0.5 + 0.375 = 0.875, which UpdatePercentComplete reports as 87.
            double pctTot = MonitorPercentComplete + AnalysisPercentComplete;
            // Say we've completed no more than 100%
            if (pctTot > 1) return 1;
            return pctTot;
         }
      }

      private void UpdatePercentComplete()
      {
         string step;
         // A cancelled or completed run reports 100 whatever the halves say; the cast truncates,
         // so 0.999 shows as 99.
         int newPct = (int)((cancelled ? 1.0 : PercentComplete) * 100);
         lock (this)
         {
            step = stepName == null ? string.Empty : stepName;
         }
         if (cancelledByUser)
         {
            step = "Cancelled by user";
         }
         Log.DebugFormat("Updating percent complete from {0} to {1}", pctComplete, newPct);
         // Subscribers are called only when the percentage or the step changes; a negative value
         // still updates the step but keeps the old percentage.
         if ((newPct != pctComplete) || (step != lastStep))
         {
            lastStep = step;
            if (newPct >= 0)
            {
               pctComplete = newPct;  // Ignore negative percentages.
            }
            else
            {
               Log.DebugFormat("Skip percent complete update from {0} to {1}", pctComplete, newPct);
            }
            if (progressChanged != null)
            {
               try
               {
                  // Handlers run on the calling thread, which is a pool thread when the timer
                  // fires; an exception from one handler stops the rest for that update and is
                  // logged, not rethrown.
                  progressChanged(new Pair<int, string>(pctComplete, step));
               }
               catch (Exception e)
               {
                  ExceptionLogger.Log(Log, string.Format("Exception on percent complete update from {0} to {1}", pctComplete, newPct), e);
               }
            }
         }
      }
   }
}
