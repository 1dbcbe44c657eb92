/*
 * Event arguments that name a changed property, as PropertyChangedEventArgs does, and add its old
 * and new values and the IProgressMonitor that raised it.
 */
using System.ComponentModel;

namespace Melretro.BelreTor.AnalysisEngine
{
   public class ProgressChangedEventArgs : PropertyChangedEventArgs
   {
      private IProgressMonitor source;

      public ProgressChangedEventArgs(IProgressMonitor source, string propName, object oldValue, object newValue) : base(propName)
      {
         this.source = source;
         OldValue    = oldValue;
         NewValue    = newValue;
      }

      public object OldValue { get; set; }
      public object NewValue { get; set; }

      public IProgressMonitor Source
      {
         get { return source; }
      }
   }
}
