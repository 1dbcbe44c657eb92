/*
 * Counters that keep the latest WMI sample as UInt64 and, from the second update on, the sample
 * before it. Each subclass's UpdateValue shifts current to previous, stores the new value, then
 * calls the base to raise the update count. The three rate counters divide their sample change by
 * the change in the Timestamp_Sys100NS counter of the given RealTimeGridData. That timestamp must
 * therefore be updated in step with them.
 */
using System;

namespace Melretro.BelreTor.Common.WMI
{
    [Serializable]
    internal class WmiCounterBase
    {
        /// <summary>
        /// Subclasses read this count through SaveCurrentValue before calling the base, so the
        /// count does not yet include the sample being stored.
        /// </summary>
        private int _updateCount = 0;
        public virtual void UpdateValue(object data)
        {
            ++_updateCount;
        }

        /// <summary>
        /// True once there is a sample, so each update moves the current sample to the earlier one.
        /// </summary>
        protected bool SaveCurrentValue
        {
            get{return _updateCount >= 1;}
        }

        /// <summary>
        /// Null input, and any conversion that throws, gives 0.
        /// </summary>
        public static UInt64 ToUInt64(object data)
        {
            if (data == null) return 0;
            try
            {
                string rv = data.ToString();
                if (rv.Contains("-"))
                {
                    // Every '-' is removed and 2^63 is added, so "-5" gives 5 +
                    // 9223372036854775807 + 1 = 9223372036854775813.
                    return Convert.ToUInt64(rv.Replace("-", "")) + (UInt64)Int64.MaxValue + 1;
                }
                else
                {
                    // Convert.ToUInt64(object) goes through IConvertible, and values it cannot
                    // convert throw and are caught below.
                    return Convert.ToUInt64(data);
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }
    }

    [Serializable]
    internal class WmiCounterUint64 : WmiCounterBase
    {
        public UInt64 Previous { get; private set; }
        public UInt64 Current { get; private set; }

        public override void UpdateValue(object data)
        {
            // On the first update the count is 0, so Previous keeps its default of 0 until the
            // second update.
            if (this.SaveCurrentValue) this.Previous = this.Current;
            this.Current = ToUInt64(data);
            base.UpdateValue(data);
        }
    }

    [Serializable]
    internal class WmiPerf100NSecTimer : WmiCounterBase
    {
        UInt64 _old = 0;
        UInt64 _new = 0;

        public override void UpdateValue(object data)
        {
            if (this.SaveCurrentValue) _old = _new;
            _new = ToUInt64(data);
            base.UpdateValue(data);
        }

        public UInt64 GetCurrentValue()
        {
            return _new;
        }

        public UInt64 GetValue(Melretro.BelreTor.Common.RealTime.GridData.RealTimeGridData rtgd)
        {
            Double oldValue = _old;
            Double oldTime = rtgd.Timestamp_Sys100NS.Previous;

            Double newValue = _new;
            Double newTime = rtgd.Timestamp_Sys100NS.Current;

            // This gives the percent of elapsed time: a sample rise of 500,000 over a timestamp
            // rise of 1,000,000 gives 0.5 × 100 = 50. Equal timestamps make the divisor zero.
            return (UInt64)Math.Round(((newValue - oldValue) / (newTime - oldTime)) * 100);
        }
    }

    [Serializable]
    internal class WmiPerf100NSecTimerInv : WmiCounterBase
    {
        UInt64 _old = 0;
        UInt64 _new = 0;

        public override void UpdateValue(object data)
        {
            if (this.SaveCurrentValue) _old = _new;
            _new = ToUInt64(data);
            base.UpdateValue(data);
        }

        public UInt64 GetCurrentValue()
        {
            return _new;
        }

        public UInt64 GetValue(Melretro.BelreTor.Common.RealTime.GridData.RealTimeGridData rtgd)
        {
            Double oldValue = _old;
            Double oldTime = rtgd.Timestamp_Sys100NS.Previous;

            Double newValue = _new;
            Double newTime = rtgd.Timestamp_Sys100NS.Current;

            // This gives the complement percent: a ratio of 0.2 gives (1 − 0.2) × 100 = 80.
            return (UInt64)Math.Round(((1- ((newValue - oldValue) / (newTime - oldTime)))) * 100);
        }
    }

    [Serializable]
    internal class WmiPerfCounterBulkCount : WmiCounterBase
    {
        UInt64 _old = 0;
        UInt64 _new = 0;
        public override void UpdateValue(object data)
        {
            if (this.SaveCurrentValue) _old = _new;
            _new = ToUInt64(data);
            base.UpdateValue(data);
        }

        public UInt64 GetCurrentValue()
        {
            return _new;
        }

        public UInt64 GetValue(Melretro.BelreTor.Common.RealTime.GridData.RealTimeGridData rtgd)
        {
            Double oldValue = _old;
            Double oldTime = rtgd.Timestamp_Sys100NS.Previous;

            Double newValue = _new;
            Double newTime = rtgd.Timestamp_Sys100NS.Current;

            // When the grid data reports a zero frequency, 100 is used instead.
            double frequency = rtgd.GetFrequency_Sys100NS();
            if (0 == frequency)
            {
                frequency = 100;
            }

            // This gives the rate per second of timestamp: a rise of 300 over a timestamp rise of
            // 20,000,000 at frequency 10,000,000 gives 300 / 2 = 150.
            return (UInt64)Math.Round(((newValue - oldValue) / ((newTime - oldTime) / frequency)));
        }
    }
}
