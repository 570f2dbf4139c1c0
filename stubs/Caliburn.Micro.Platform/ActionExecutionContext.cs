// Part of a stand-in for the WPF half of Caliburn.Micro (Caliburn.Micro.Platform), which is not served; written from its callers.
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// What an action receives for the $executionContext argument.
    /// </summary>
    public class ActionExecutionContext
    {
        public FrameworkElement Source { get; set; }

        public object EventArgs { get; set; }
    }
}
