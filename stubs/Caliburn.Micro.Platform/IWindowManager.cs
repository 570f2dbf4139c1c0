// Part of a stand-in for the WPF half of Caliburn.Micro (Caliburn.Micro.Platform), which is not served; written from its callers.
namespace Caliburn.Micro
{
    /// <summary>
    /// Shows view models in windows. The settings are Window property names with their values.
    /// </summary>
    public interface IWindowManager
    {
        /// <summary>
        /// Shows the model's view as a modal window; the returned task is complete once the window has
        /// closed and holds its DialogResult.
        /// </summary>
        Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);

        Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }
}
