/*
 * Holds shared session state: the current folder, announced through PropertyChanged, and a bit set
 * of enabled features. Project is not stored here but read from the Project.Instance singleton on
 * each access.
 */
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Enums;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZENVERO.BusinessLogic.Services
{
	public class ContextService : IContextService, INotifyPropertyChanged
	{
		private Folder _currentFolder;
		public Project Project => Project.Instance;

		public event PropertyChangedEventHandler PropertyChanged;

		public Folder CurrentFolder
		{
			get
			{
				return _currentFolder;
			}
			set
			{
				// Reassigning the same folder raises no event.
				if (CurrentFolder != value)
				{
					_currentFolder = value;
					OnPropertyChanged(nameof(CurrentFolder));
				}
			}
		}

		public void SetFeatureFlags(FeatureFlagsEnum featureFlags)
		{
			FeatureFlags = featureFlags;
		}

		public bool IsFeatureEnabled(FeatureFlagsEnum featureFlags)
		{
			// True only when every bit of the argument is set: with flags 5 (0101), asking 4 gives
			// 5&4=4, true; asking 6 gives 5&6=4, which is not 6, false; asking 0 is always true.
			return (FeatureFlags & featureFlags) == featureFlags;
		}

		public FeatureFlagsEnum FeatureFlags { get; set; }

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = default)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
