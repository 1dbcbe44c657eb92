/*
 * Tracks a task's progress as work units turned into a whole percent, and averages that percent
 * across several monitors. ProgressMonitor counts units credited through Worked, or by a
 * one-second timer that spreads a timed wait's units over its length, and raises PropertyChanged
 * with old and new values when the percent, description or cancel state changes.
 * MultiProgressMonitor subscribes to each added monitor and adds each percent change to a running
 * sum, from which it derives the average. Descriptions pass through it unchanged. BeginTask or
 * BeginWait sets the unit total before units are credited, and Done or SetCancelled fill the
 * remaining units.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Threading;

namespace Melretro.BelreTor.AnalysisEngine.Engine
{
    public class ProgressMonitor : IProgressMonitor
    {
        /// <summary>
        /// These names are the PropertyName of each raised event, and MultiProgressMonitor switches
        /// on them.
        /// </summary>
        public const string PROP_DESCRIPTION = "Description";
        public const string PROP_PERCENTCOMPLETE = "PercentComplete";
        public const string PROP_CANCELLED = "Cancelled";

        public event EventHandler<ProgressChangedEventArgs> PropertyChanged;

        public ProgressMonitor()
        {
            totalWork = 0;
            totalWorked = 100;
        }

        /// <summary>
        /// The count is reset without raising an event, so the percent keeps its old value until
        /// the next credited unit recomputes it.
        /// </summary>
        public void BeginTask(string description, int totalWork)
        {
            stepDesc = description;
            this.totalWork = totalWork;
            this.totalWorked = 0;
        }

        public void BeginWait(string description, int totalWork, TimeSpan waitFor)
        {
            // A wait still running is ended first, so its units are credited now and its timer let go.
            if (timer != null) EndWait();
            if (totalWork <= 0) return;

            // Only when no total is set do the wait's units become the total; otherwise they are
            // credited against the existing total.
            if (this.totalWork == 0)
            {
                this.totalWork = totalWork;
                this.totalWorked = 0;
            }

            waitStartTime = DateTime.UtcNow;
            waitTime = waitFor;
            waitWork = totalWork;
            waitWorked = 0;
            // Integer division, at least one tick, so a wait of fewer ticks than units does not make
            // TimeTick divide by zero. Example: a 10 s wait (100,000,000 ticks) over 50 units is
            // 2,000,000 ticks per unit.
            waitTickPerUnit = Math.Max(1, waitFor.Ticks / totalWork);

            // Fires at once and then every second on a pool thread.
            timer = new System.Threading.Timer(new TimerCallback(TimeTick), totalWork, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1));
        }

        private void TimeTick(object state)
        {
            // The tick runs on a pool thread: the lock keeps it and the caller's Worked, EndWait
            // and Done from updating the counts at the same time.
            lock (sync)
            {
                TimeSpan elapsed = DateTime.UtcNow - waitStartTime;
                // Once the wait has run over, EndWait credits all remaining units and zeroes
                // waitWork and waitWorked, so the lines below credit nothing. Monitor locks are
                // re-entrant, so calling EndWait inside this lock does not block.
                if (elapsed > waitTime)
                    EndWait();

                // Example: at 2,000,000 ticks per unit, 7 s elapsed (70,000,000 ticks) is 35
                // units; if 30 were already credited, 5 go to Worked.
                long work = (elapsed.Ticks / waitTickPerUnit);
                if (work > waitWork) work = waitWork;

                int w = (int)(work - waitWorked);
                if (w > 0) this.Worked(w);
                waitWorked += w;
            }
        }

        public void EndWait()
        {
            lock (sync)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }

                // Credits whatever the timer had not yet credited, so an ended wait counts as its
                // full units, then clears the wait counts so a second EndWait adds nothing.
                int rest = waitWork - waitWorked;
                if (rest > 0) Worked(rest);
                waitWorked = waitWork = 0;
            }
        }

        public void Done()
        {
            lock (sync)
            {
                if (timer != null) EndWait();

                totalWorked = totalWork;
                UpdatePercentComplete();
            }
        }

        public string Description
        {
            get { return stepDesc ?? String.Empty; }
            set
            {
                string old = stepDesc ?? String.Empty;
                if (old != value)
                {
                    stepDesc = value ?? String.Empty;
                    FirePropertyChanged(PROP_DESCRIPTION, old, stepDesc);
                }
            }
        }

        public bool IsCancelled
        {
            get { return cancelled; }
        }

        public void SetCancelled()
        {
            if (!this.IsCancelled)
            {
                cancelled = true;
                // No PercentComplete event is raised here; the Cancelled event carries the percent
                // change instead.
                totalWorked = totalWork;
                // Reports the move from the current percent to 100 so the aggregate adds the
                // remaining share; percent moves with it, so a later Worked reports no change.
                int old = percent;
                percent = 100;
                FirePropertyChanged(PROP_CANCELLED, old, 100);
            }
        }

        public void Worked(int workCompleted)
        {
            lock (sync)
            {
                totalWorked += workCompleted;
                // Credits are capped at the total, so units past the end change nothing.
                if (totalWorked > totalWork) totalWorked = totalWork;

                UpdatePercentComplete();
            }
        }

        public int PercentComplete
        {
            get { return percent; }
        }

        protected void UpdatePercentComplete()
        {
            int oldValue = percent;
            // The float division gives a fraction, truncated to a whole percent: 37 of 50 units is
            // 0.74, so 74. With nothing worked or no total, percent keeps its previous value.
            if (totalWorked > totalWork)
                percent = 100;
            else if (totalWorked > 0 && totalWork > 0)
                percent = (int)((totalWorked / totalWork) * 100);

            if (oldValue != percent) FirePropertyChanged(PROP_PERCENTCOMPLETE, oldValue, percent);
        }

        protected void FirePropertyChanged(string property, object oldValue, object newValue)
        {
            // Handlers run on the caller's thread, which for a wait's timer tick is a pool thread
            // holding the lock.
            if (PropertyChanged != null)
                PropertyChanged(this, new ProgressChangedEventArgs(this, property, oldValue, newValue));
        }

        private string stepDesc;
        private float totalWork;
        private float totalWorked;
        private bool cancelled = false;
        private int percent = 0;

        //for BeginWait function
        private System.Threading.Timer timer;
        private DateTime waitStartTime;
        private TimeSpan waitTime;
        private int waitWork = 0, waitWorked = 0;
        private long waitTickPerUnit = 0;
        private readonly object sync = new object();
    }

    /// <summary>
    /// Averages the percents of its monitors, each weighted equally whatever its unit total.
    /// </summary>
    public class MultiProgressMonitor
    {
        public event EventHandler<ProgressChangedEventArgs> PropertyChanged;

        public MultiProgressMonitor()
        {
            sync = new object();
            monitors = new List<IProgressMonitor>();
        }

        public void AddProgressMonitor(IProgressMonitor progressMonitor)
        {
            // The Contains check keeps a monitor from being subscribed twice, which would add each
            // of its changes twice. A new monitor's current percent is not added to the sum; only
            // its later changes count.
            if (!monitors.Contains(progressMonitor))
            {
                monitors.Add(progressMonitor);
                progressMonitor.PropertyChanged += progressMonitor_PropertyChanged;
            }
        }

        void progressMonitor_PropertyChanged(object sender, ProgressChangedEventArgs e)
        {
            // The total is kept whether or not anyone listens, so a caller may only poll PercentComplete.
            switch (e.PropertyName)
            {
                case ProgressMonitor.PROP_PERCENTCOMPLETE:
                case ProgressMonitor.PROP_CANCELLED:
                    int delta, oldComp;
                    
                    // Each change is applied as a difference, so the sum holds the latest percent
                    // of every monitor: a monitor going from 40 to 65 adds 25.
                    oldComp = Convert.ToInt32(e.OldValue);
                    delta = Convert.ToInt32(e.NewValue) - oldComp;
                    lock (sync)
                    {
                        totalComplete += delta;

                        this.UpdatePercentComplete(e.Source);
                    }
                    break;

                // Description changes are forwarded with their original source; only the sender
                // becomes this aggregate.
                case ProgressMonitor.PROP_DESCRIPTION: FirePropertyChanged(e); break;
            }
        }

        protected void FirePropertyChanged(ProgressChangedEventArgs args)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, args);
        }

        protected void FirePropertyChanged(IProgressMonitor source, string property, object oldValue, object newValue)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new ProgressChangedEventArgs(source, property, oldValue, newValue));
        }

        public int PercentComplete
        {
            get
            {
                int p;
                lock (sync) { p = percentComplete; }
                return p;
            }
        }

        private void UpdatePercentComplete(IProgressMonitor source)
        {
            int oldValue = percentComplete;
            // Each monitor adds at most 100 to the sum, so dividing by count times 100 gives the
            // average: three monitors at 100, 50 and 0 sum to 150, and 150 / 300 * 100 is 50.
            if (monitors.Count == 0)
                percentComplete = 0;
            else
                percentComplete = (int)(((float)totalComplete / ((float)monitors.Count * 100)) * 100);

            if (oldValue != percentComplete)
                FirePropertyChanged(source, ProgressMonitor.PROP_PERCENTCOMPLETE, oldValue, percentComplete);
        }

        private List<IProgressMonitor> monitors;
        private int totalComplete, percentComplete;
        private object sync;
    }
}
