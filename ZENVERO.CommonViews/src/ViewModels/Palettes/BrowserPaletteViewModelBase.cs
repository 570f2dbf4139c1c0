/*
 * Drives an abstract WPF browser palette over the current project's tree of folders, plans and
 * zones: it tracks which folder or plan is open and which items are checked, and it handles
 * navigation, moves, reorders, deletes, file uploads and drag and drop as the IDropTarget. The
 * project and the open folder live in the context service, while the open plan is kept here, and
 * the CurrentFolder and CurrentPlan setters clear each other whenever a non-null value is set.
 * Check state is cached in private flags: TestAllChecked recomputes them from the open folder's
 * Locations, and ThenCheckChanged then announces them to bindings. A project change reloads the
 * locations, reopens the root and rebuilds the zone and non-zone filtered views through
 * InitFilters, which must run again whenever the open folder changes. Derived classes supply
 * navigation through MoveInsideFolder, renaming, folder deletion, publishing and layer work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Exceptions;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.CommonViews.ViewModels.PlansAndFolders;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Enums;
using ZENVERO.Utils.Adorners;
using ZENVERO.Utils.ViewModels;
using GongSolutions.Wpf.DragDrop;

namespace ZENVERO.CommonViews.ViewModels.Palettes;

public abstract partial class BrowserPaletteViewModelBase : ViewModelBase, IDropTarget
{
	private readonly IContextService _contextService;
	private readonly IFolderService _folderService;
	private readonly IProjectService _projectService;
	private readonly ILoginService _loginService;
	private readonly IMultiLanguagesService _languagesService;
	private readonly ILayerService _layerService;
	private readonly IPlanService _planService;
	private readonly IPluginContextService _pluginContextService;
	private readonly IMediaService _mediaService;
	private readonly IFC1Logger _fc1Logger;

	private bool _searchMode;
	/// <summary>
	/// Only the open plan is stored here; the project and the open folder are read from and written
	/// to the context service.
	/// </summary>
	private Plan _currentPlan;
	/// <summary>
	/// Cached three-state values for the two check-all boxes. ThenChangeAllZonesChecked and
	/// ThenChangeAllChecked write them directly and TestAllChecked recomputes them; null stands for
	/// a partly checked list.
	/// </summary>
	private bool? _isAllZonesChecked;
	private bool? _isAllChecked;
	/// <summary>
	/// These flags are snapshots of the selection: the public getters return them as they are, so
	/// they stay stale until TestAllChecked runs again, either directly or through a change of
	/// CurrentFolder.
	/// </summary>
	private bool _isOnlyFolderChecked = false;
	private bool _isOnlyOneNoGedChecked = false;
	private bool _isSomeOnlyGedChecked = false;
	private bool _isOneOnlyChecked = false;

	private bool _isOnlyZoneChecked = false;
	private bool _isOnlyPlanChecked = false;

	private bool _isZoneChecked = false;

	private string _backgroundTabColor;
	private string _backgroundColor;
	private string _titleColor;
	private string _textColor;
	private string _textColorGray;
	private string _borderColor;
	private string _blueColor;
	private string _backButtonBackGround;

	private string _textSearch = "";

	/// <summary>
	/// Two views over the same CurrentFolder.Locations collection, one filtered to zones and one to
	/// everything else; InitFilters replaces both.
	/// </summary>
	private ICollectionView _localisationsZonesFilters;
	private ICollectionView _localisationsNoZonesFilters;

	public BrowserPaletteViewModelBase(IWindowManager windowManager, IContextService contextService, IFolderService folderService, IPlanService planService, IProjectService projectService, ILoginService loginService, IMultiLanguagesService languagesService, IPluginContextService pluginContextService, ILayerService layerService, IMediaService mediaService, IFC1Logger fC1Logger)
		: base(windowManager)
	{
		_contextService = contextService;
		_folderService = folderService;
		_planService = planService;
		_projectService = projectService;
		_loginService = loginService;
		_languagesService = languagesService;
		_pluginContextService = pluginContextService;
		_layerService = layerService;
		_mediaService = mediaService;
		_fc1Logger = fC1Logger;

		// Every raise of the static Project.InstanceChangedEvent reloads this palette through
		// CurrentProjectChanged.
		Project.InstanceChangedEvent += CurrentProjectChanged;

		// Sets DropFromIO during construction, so it exists before any binding reads it.
		InitDropFromIO();
	}

	public bool SearchMode
	{
		get => _searchMode;
		set
		{
			if (_searchMode != value)
			{
				_searchMode = value;
				OnPropertyChanged("SearchMode");
			}
		}
	}

	public FeatureFlagsEnum CurrentFlags => _contextService.FeatureFlags;

	public bool CanPartitioning => _contextService.IsFeatureEnabled(FeatureFlagsEnum.Partitioning);

	/// <summary>
	/// False when partitioning is off or no plan is open. Otherwise any plan type except "bim",
	/// compared ignoring case, allows it, so a type of "BIM" gives false.
	/// </summary>
	public bool CanPartitioningCurrentPlan
	{
		get
		{
			if (CanPartitioning && CurrentPlan != null)
			{
				return !CurrentPlan.PlanType.Equals("bim", StringComparison.InvariantCultureIgnoreCase);
			}
			return false;
		}
	}

	public string TextSearch
	{
		get => _textSearch;
		set
		{
			if (_textSearch != value)
			{
				_textSearch = value;
				OnPropertyChanged("SearchMode");
			}
		}
	}

	public Project CurrentProject
	{
		get => _contextService.Project;
		set
		{
			// Only a project with a different Id is assigned. The assignment goes through the
			// static Project.Instance, while the getter reads the context service. Both the
			// current project and value must be non-null, because both Ids are read.
			if (_contextService.Project.Id != value.Id)
			{
				Project.Instance = value;
				OnPropertyChanged("CurrentProject");
			}
		}
	}

	public Folder CurrentFolder
	{
		get => _contextService.CurrentFolder;
		set
		{
			// This is a reference comparison: reopening the same folder object skips the reset of
			// checks below, but the notifications after it still run.
			if (_contextService.CurrentFolder != value)
			{
				_contextService.CurrentFolder = value;

				// With false, the search filter in CheckUncheckAll is bypassed, so every item of
				// the newly opened folder is unchecked, hidden or not. Both calls return at once
				// when the new folder is null, and TestAllChecked then resets every cached flag to
				// false.
				CheckUncheckAll(false);
				CheckUncheckAll(false, forZones: true);
				TestAllChecked();
			}
			if (value != null)
			{
				// This does not loop back, because the CurrentPlan setter only clears the folder
				// when it is given a non-null plan.
				CurrentPlan = null;
				OnPropertyChanged("CurrentPlan");
			}
			OnPropertyChanged("CurrentFolder");
			OnPropertyChanged("IsFolderRoot");
			OnPropertyChanged("IsCurrentAFolder");
			OnPropertyChanged("IsCurrentAFolderZoning");
			OnPropertyChanged("IsCurrentAFolderZoningWithHatches");
			OnPropertyChanged("IsCurrentAFolderZoningWithoutHatches");
			OnPropertyChanged("IsNotCurrentFolderPublished");
			OnPropertyChanged("CurrentFolder");
		}
	}

	/// <summary>
	/// A folder counts as published once it has ZoningMedia; with no open folder this gives false.
	/// </summary>
	public bool IsNotCurrentFolderPublished => CurrentFolder != null && CurrentFolder.ZoningMedia == null;

	public Plan CurrentPlan
	{
		get => _currentPlan;
		set
		{
			if (_currentPlan != value)
			{
				_currentPlan = value;
				OnPropertyChanged("CurrentPlan");
				if (value != null)
				{
					// Opening a plan closes the folder. The CurrentFolder setter then resets all
					// cached check flags to false, since there is no folder to read them from.
					CurrentFolder = null;
					OnPropertyChanged("CurrentFolder");
				}
				OnPropertyChanged("IsCurrentAFolder");
				OnPropertyChanged("IsCurrentAFolderZoning");
				OnPropertyChanged("CanPartitioningCurrentPlan");
			}
		}
	}

	public bool IsFromGed
	{
		get
		{
			// A GED plan gives true at once. Otherwise the open folder's flag decides, and the
			// result is false when neither a GED plan nor a folder is open.
			if (CurrentPlan == null || !CurrentPlan.IsFromGed)
			{
				return CurrentFolder?.IsFromGed ?? false;
			}
			return true;
		}
	}

	public bool IsCurrentAFolder => CurrentFolder != null;

	public bool IsCurrentAFolderZoning
	{
		get
		{
			// True only when the open folder has zoning and its DrawingFile reports that it
			// exists.
			if (CurrentFolder != null && CurrentFolder.Zoning != null)
			{
				return CurrentFolder.Zoning.DrawingFile.Exists;
			}
			return false;
		}
	}

	/// <summary>
	/// Recomputed through CheckHasHatch on every read. The base version returns false, so here the
	/// "without hatches" property equals IsCurrentAFolderZoning and the "with hatches" property is
	/// false.
	/// </summary>
	public bool HasHatches => CheckHasHatch();

	public bool IsCurrentAFolderZoningWithoutHatches =>
		IsCurrentAFolderZoning && !HasHatches;

	public bool IsCurrentAFolderZoningWithHatches =>
		IsCurrentAFolderZoning && HasHatches;

	public bool? IsAllZonesChecked
	{
		get => _isAllZonesChecked;
		set => ThenChangeAllZonesChecked(value);
	}

	/// <summary>
	/// Backs the zone check-all box and is ignored when no folder is open. A null from the
	/// three-state box is taken as unchecking. Checking every zone also unchecks every non-zone
	/// item and sets the other box to false, so ticking the zone box while two plans are checked
	/// leaves only zones selected. Only the two box fields are updated here; the other cached flags
	/// keep their values until TestAllChecked runs.
	/// </summary>
	public void ThenChangeAllZonesChecked(bool? value)
	{
		if (CurrentFolder == null)
		{
			return;
		}
		if (!value.HasValue)
		{
			value = false;
		}
		_isAllZonesChecked = value;
		CheckUncheckAll(value.Value, forZones: true);
		if (value.Value)
		{
			_isAllChecked = false;
			CheckUncheckAll(false);
		}
	}

	public bool? IsAllChecked
	{
		get => _isAllChecked;
		set => ThenChangeAllChecked(value);
	}

	/// <summary>
	/// Mirror of ThenChangeAllZonesChecked for the non-zone items. Checking them all unchecks every
	/// zone and sets the zone box to false, and a null value is taken as false.
	/// </summary>
	public void ThenChangeAllChecked(bool? value)
	{
		if (CurrentFolder == null)
		{
			return;
		}
		if (!value.HasValue)
		{
			value = false;
		}
		_isAllChecked = value;
		CheckUncheckAll(value.Value);
		if (value.Value)
		{
			_isAllZonesChecked = false;
			CheckUncheckAll(false, forZones: true);
		}
	}

	/// <summary>
	/// Applies value to one group, zones when forZones is set and every other item otherwise,
	/// writing only items whose Selected differs. Checking honours search mode, so only names
	/// containing TextSearch (ignoring case) are selected, while unchecking applies to the whole
	/// group. For example, with TextSearch "lvl" in search mode, checking selects "Lvl 2" but
	/// leaves "Roof" alone, and unchecking clears both.
	/// </summary>
	public void CheckUncheckAll(bool value, bool forZones = false)
	{
		if (CurrentFolder == null)
		{
			return;
		}
		foreach (Localisation location in CurrentFolder.Locations)
		{
			if ((!value || !SearchMode || location.Name.IndexOf(TextSearch, StringComparison.OrdinalIgnoreCase) >= 0) && ((forZones && location is Zone && location.Selected != value) || (!forZones && !(location is Zone) && location.Selected != value)))
			{
				location.Selected = value;
			}
		}
		// Only notifies bindings; the cached flags behind most of them are not recomputed here.
		ThenCheckChanged();
	}

	protected void ThenCheckChanged()
	{
		// Bindings re-read these getters, most of which return cached fields, so the fields must
		// be refreshed first; TestAllChecked does both in that order.
		OnPropertyChanged("IsAllChecked");
		OnPropertyChanged("IsAllZonesChecked");
		OnPropertyChanged("IsSomeChecked");
		OnPropertyChanged("IsOneOnlyChecked");
		OnPropertyChanged("IsOnlyOneZoneChecked");
		OnPropertyChanged("IsOnlyOnePlanChecked");
		OnPropertyChanged("IsZoneChecked");
		OnPropertyChanged("IsCheckedExceptZone");
		OnPropertyChanged("IsOnlyFolderChecked");
		OnPropertyChanged("HasZonePlan");
		OnPropertyChanged("IsOnlyOneNoGedChecked");
		OnPropertyChanged("IsSomeOnlyGedChecked");
	}


	/// <summary>
	/// True when exactly one item is checked, every checked item is a zone, and a plan with the Id
	/// of SelectedLocation exists. It therefore depends on SelectedLocation pointing at that zone.
	/// </summary>
	public bool HasZonePlan => _isOnlyZoneChecked && _isOneOnlyChecked && CheckIfPlanExist(SelectedLocation);

	private bool CheckIfPlanExist(Localisation loc)
	{
		// A zone is linked to its plan by sharing the same Id, which is looked up across the whole
		// project tree from the root.
		if (loc != null && loc is Zone zone && _planService.GetPlanFromId(CurrentProject.Root, zone.Id) != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The cached flag is also true when nothing is checked, so IsSomeChecked is needed to rule out
	/// an empty selection.
	/// </summary>
	public bool IsOnlyFolderChecked => _isOnlyFolderChecked && IsSomeChecked;

	/// <summary>
	/// Derived only from the two box fields, so it is true when either box is true or partly
	/// checked. For example, false for non-zones and null for zones gives true. In search mode,
	/// checked items hidden by the filter do not count.
	/// </summary>
	public bool IsSomeChecked => _isAllChecked.GetValueOrDefault() || !_isAllChecked.HasValue || _isAllZonesChecked.GetValueOrDefault() || !_isAllZonesChecked.HasValue;

	public bool IsOnlyOneNoGedChecked => _isOnlyOneNoGedChecked;

	public bool IsSomeOnlyGedChecked => _isSomeOnlyGedChecked;

	public bool IsOneOnlyChecked => _isOneOnlyChecked;

	/// <summary>
	/// Recomputes the check state from CurrentFolder.Locations, then notifies the bindings. Each
	/// check-all box is true when all its visible entries (zones, or the other items) are
	/// selected, false when none is, and null (partly checked) otherwise.
	/// </summary>
	public void TestAllChecked()
	{
		// Both boxes are computed before the other tests, and the notifications come last, so
		// bindings see every field already updated.
		_isAllChecked = TestAllChecked(forZones: false);
		_isAllZonesChecked = TestAllChecked(forZones: true);
		TestOneChecked();
		TestOnlyZoneChecked();
		TestOnlyPlanChecked();
		TestOnlyFolderChecked();
		TestZoneChecked();
		ThenCheckChanged();
	}

	/// <summary>
	/// Visible entries are those CheckUncheckAll would check: in search mode, the names holding
	/// TextSearch.
	/// </summary>
	private bool? TestAllChecked(bool forZones)
	{
		if (CurrentFolder == null)
		{
			return false;
		}
		// The test parses as (e is Zone) == forZones, picking zones or non-zones, and search mode
		// keeps only names containing TextSearch, ignoring case.
		var locations = CurrentFolder.Locations.Where((Localisation e) => e is Zone == forZones && (!SearchMode || e.Name.IndexOf(TextSearch, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
		// An empty list has no checked entry, so an empty group reads as false rather than as all
		// checked.
		if (!locations.Any((Localisation e) => e.Selected))
		{
			return false;
		}
		// Example: three visible zones with two checked gives null; with all three checked it
		// gives true.
		return locations.All((Localisation e) => e.Selected) ? true : null;
	}

	/// <summary>
	/// Unlike TestAllChecked, these counts run over every item in the folder, whether the search
	/// hides it or not. _isOnlyOneNoGedChecked holds when the single checked item is a folder or is
	/// not from GED. _isSomeOnlyGedChecked holds when no checked item is from GED, which includes
	/// the case where nothing is checked.
	/// </summary>
	private void TestOneChecked()
	{
		if (CurrentFolder == null)
		{
			_isOneOnlyChecked = false;
		}
		else if (CurrentFolder.Locations.Count((Localisation e) => e.Selected) == 1)
		{
			_isOneOnlyChecked = true;
		}
		else
		{
			_isOneOnlyChecked = false;
		}
		if (!_isOneOnlyChecked)
		{
			_isOnlyOneNoGedChecked = false;
		}
		else
		{
			_isOnlyOneNoGedChecked = CurrentFolder.Locations.Count((Localisation e) => e.Selected && (!e.IsFromGed || e is Folder)) == 1;
		}
		if (CurrentFolder == null)
		{
			_isSomeOnlyGedChecked = false;
		}
		else if (CurrentFolder.Locations.Count((Localisation e) => e.Selected && e.IsFromGed) > 0)
		{
			_isSomeOnlyGedChecked = false;
		}
		else
		{
			_isSomeOnlyGedChecked = true;
		}
	}

	/// <summary>
	/// True when no non-zone item is checked and a check-all box is true or partly checked.
	/// </summary>
	public bool IsOnlyOneZoneChecked => _isOnlyZoneChecked && IsSomeChecked;

	/// <summary>
	/// True when exactly one item is checked and it is a plan.
	/// </summary>
	public bool IsOnlyOnePlanChecked => _isOnlyPlanChecked && IsOneOnlyChecked;

	/// <summary>
	/// Like TestOnlyPlanChecked and TestOnlyFolderChecked, this yields true whenever no item of
	/// another kind is checked, including when nothing at all is checked. The public getters
	/// therefore pair it with IsSomeChecked or IsOneOnlyChecked.
	/// </summary>
	private void TestOnlyZoneChecked()
	{
		if (CurrentFolder == null)
		{
			_isOnlyZoneChecked = false;
		}
		else if (CurrentFolder.Locations.Count((Localisation e) => e.Selected && !(e is Zone)) > 0)
		{
			_isOnlyZoneChecked = false;
		}
		else
		{
			_isOnlyZoneChecked = true;
		}
	}

	private void TestOnlyPlanChecked()
	{
		if (CurrentFolder == null)
		{
			_isOnlyPlanChecked = false;
		}
		else if (CurrentFolder.Locations.Count((Localisation e) => e.Selected && !(e is Plan)) > 0)
		{
			_isOnlyPlanChecked = false;
		}
		else
		{
			_isOnlyPlanChecked = true;
		}
	}

	private void TestOnlyFolderChecked()
	{
		if (CurrentFolder == null)
		{
			_isOnlyFolderChecked = false;
		}
		else if (CurrentFolder.Locations.Count((Localisation e) => e.Selected && !(e is Folder)) > 0)
		{
			_isOnlyFolderChecked = false;
		}
		else
		{
			_isOnlyFolderChecked = true;
		}
	}


	public bool IsZoneChecked => _isZoneChecked;

	/// <summary>
	/// True as soon as at least one zone in the folder is checked, whatever the search.
	/// </summary>
	private void TestZoneChecked()
	{
		if (CurrentFolder == null)
		{
			_isZoneChecked = false;
		}
		else if (CurrentFolder.Locations.Count((Localisation e) => e.Selected && e is Zone) > 0)
		{
			_isZoneChecked = true;
		}
		else
		{
			_isZoneChecked = false;
		}
	}

	/// <summary>
	/// True when the non-zone box is true or partly checked and no zone is checked anywhere in the
	/// folder.
	/// </summary>
	public bool IsCheckedExceptZone => (_isAllChecked.GetValueOrDefault() || !_isAllChecked.HasValue) && !_isZoneChecked;

	public Localisation SelectedLocation { get; set; }

	/// <summary>
	/// Compared by Id with the project root, not by reference.
	/// </summary>
	public bool IsFolderRoot => CurrentFolder != null && CurrentFolder.Id == CurrentProject.Root.Id;

	/// <summary>
	/// A plain auto-property: every writer raises the "Waiting" notification itself right after
	/// setting it.
	/// </summary>
	public bool Waiting { get; set; }
	/// <summary>
	/// A project with an empty Id is treated as no project; CurrentProjectChanged and
	/// RefreshProject apply the same test before loading.
	/// </summary>
	public bool IsCurrentProjectNotEmpty => !string.IsNullOrEmpty(CurrentProject.Id);

	/// <summary>
	/// These colour setters notify on every assignment, even when the value is unchanged.
	/// </summary>
	public string BackButtonBackGround
	{
		get
		{
			return _backButtonBackGround;
		}
		set
		{
			_backButtonBackGround = value;
			OnPropertyChanged("BackButtonBackGround");
		}
	}
	public string BackgroundTabColor
	{
		get
		{
			return _backgroundTabColor;
		}
		set
		{
			_backgroundTabColor = value;
			OnPropertyChanged("BackgroundTabColor");
		}
	}

	public string BackgroundColor
	{
		get
		{
			return _backgroundColor;
		}
		set
		{
			_backgroundColor = value;
			OnPropertyChanged("BackgroundColor");
		}
	}

	public string TitleColor
	{
		get
		{
			return _titleColor;
		}
		set
		{
			_titleColor = value;
			OnPropertyChanged("TitleColor");
		}
	}

	public string TextColor
	{
		get
		{
			return _textColor;
		}
		set
		{
			_textColor = value;
			OnPropertyChanged("TextColor");
		}
	}

	public string TextColorGray
	{
		get
		{
			return _textColorGray;
		}
		set
		{
			_textColorGray = value;
			OnPropertyChanged("TextColorGray");
		}
	}
	public string BorderColor
	{
		get
		{
			return _borderColor;
		}
		set
		{
			_borderColor = value;
			OnPropertyChanged("BorderColor");
		}
	}

	public string BlueColor
	{
		get
		{
			return _blueColor;
		}
		set
		{
			_blueColor = value;
			OnPropertyChanged("BlueColor");
		}
	}

	/// <summary>
	/// The same fixed colours are assigned whatever isDarkTheme says; the flag is only stored in
	/// IsDarkTheme, and overrides can supply other colours.
	/// </summary>
	public virtual void UpdateTheme(bool isDarkTheme)
	{
		BackButtonBackGround = "#194CABF2";
		BackgroundTabColor = "#B3B3B3";
		BackgroundColor = "#F0F0F0";
		TitleColor = "#071D49";
		TextColor = "#071D49";
		TextColorGray = "#848F9D";
		BorderColor = "#F0F0F0";
		BlueColor = "#4CABF2";
		IsDarkTheme = isDarkTheme;
		OnPropertyChanged("IsDarkTheme");
	}

	public bool IsDarkTheme { get; set; }

	/// <summary>
	/// An async void handler, so the try catches load failures itself. The finally block runs after
	/// success or failure: it ends the waiting state, reopens the root folder (which clears checks
	/// and any open plan) and rebuilds the filtered views over the root's Locations. Logging begins
	/// before the empty-project test, so an empty project still logs both Begin and End.
	/// </summary>
	protected virtual async void CurrentProjectChanged(object sender, EventArgs e)
	{
		_fc1Logger.Begin("BrowserPaletteViewModelBase/CurrentProjectChanged", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
		OnPropertyChanged("CurrentProject");
		OnPropertyChanged("IsCurrentProjectNotEmpty");
		if (!string.IsNullOrEmpty(CurrentProject.Id))
		{
			Waiting = true;
			OnPropertyChanged("Waiting");
			try
			{
				Waiting = true;
				OnPropertyChanged("Waiting");
				await _projectService.GetLocations(CurrentProject, true, noZip: false);
			}
			catch (Exception ex)
			{
				ExceptionManager.HandleException(ex, withProjectInfos: true);
				Project.Instance = null;
			}
			finally
			{
				Waiting = false;
				OnPropertyChanged("Waiting");
				OnPropertyChanged("CurrentProject");
				// Must come before InitFilters, because the views are built over
				// CurrentFolder.Locations and would otherwise wrap the previous folder's
				// collection.
				CurrentFolder = CurrentProject.Root;
				OnPropertyChanged("CurrentFolder");
				OnPropertyChanged("IsFolderRoot");
				InitFilters();
			}
		}
		_fc1Logger.End();
	}

	protected string GetMimeType(string fileName)
	{
		// Falls back to a generic binary type. The .dwg and .pdf extensions are matched ignoring
		// case, and every other file is opened and probed by a WPF bitmap decoder.
		string result = "application/octet-stream";
		string extension = Path.GetExtension(fileName);
		if (string.IsNullOrEmpty(extension))
		{
			result = "application/octet-stream";
			return result;
		}
		if (extension.ToLower() == ".dwg")
		{
			result = "application/acad";
			return result;
		}
		if (extension.ToLower() == ".pdf")
		{
			result = "application/pdf";
			return result;
		}
		using FileStream fileStream = File.OpenRead(fileName);
		// Create throws when no installed decoder reads the file, and that exception reaches the
		// caller.
		BitmapDecoder bitmapDecoder =
			BitmapDecoder.Create(fileStream, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.Default);
		if (bitmapDecoder.CodecInfo != null)
		{
			result = bitmapDecoder.CodecInfo.MimeTypes;
			// MimeTypes is a comma-separated list and the last entry is kept, so a list "a/x,a/y"
			// yields "a/y".
			result = result.Split(',').Last();
		}

		return result;
	}

	/// <summary>
	/// Refuses a move that would put a folder inside itself or one of its own subfolders. Plans and
	/// zones are skipped, and with verifySelected only checked folders are tested; without it every
	/// folder in the open folder is tested. From the target it walks up through Parent to the
	/// project root and fails when it meets the tested folder: moving A into A/B/C visits C, then
	/// B, then A, and fails. The target's Parent chain must reach the root, and the first conflict
	/// shows one error and stops.
	/// </summary>
	protected bool VerifyMovePossible(Folder newFolder, bool verifySelected = true)
	{
		var result = true;
		foreach (Localisation location in CurrentFolder.Locations)
		{
			if (location is Plan || location is Zone || (!location.Selected && verifySelected))
			{
				continue;
			}

			var verify = true;
			var currentFolder = newFolder;
			while (verify)
			{
				if (currentFolder.Id == location.Id)
				{
					result = false;
				}

				if (currentFolder.Id == CurrentProject.Root.Id || !result)
				{
					verify = false;
				}
				else
				{
					currentFolder = currentFolder.Parent;
				}
			}

			if (!result)
			{
				// The three localised pieces surround {0}, the folder being moved, and {1}, the
				// target.
				var messageFormat = _languagesService.GetString("Plan.Modal.Moveto.Reject.Message1") + " {0} " + _languagesService.GetString("Plan.Modal.Moveto.Reject.Message2") + " {1} " + _languagesService.GetString("Plan.Modal.Moveto.Reject.Message3");
				var message = string.Format(messageFormat, location.Name, newFolder.Name);
				if (!verifySelected)
				{
					// When the open folder itself is being moved, the message names it instead of
					// the child folder that matched.
					message = string.Format(messageFormat, CurrentFolder.Name, newFolder.Name);
				}

				var errorViewModel = IoC.Get<ErrorViewModel>();
				errorViewModel.Init();
				errorViewModel.Title = _languagesService.GetString("Plan.Modal.Moveto.Reject.Title");
				errorViewModel.Error = _languagesService.GetString("Plan.Modal.Moveto.Reject.endMessage");
				errorViewModel.Description = message;
				errorViewModel.Show();
				break;
			}
		}

		return result;
	}

	public void MoveLocalisation()
	{
		_fc1Logger.Begin("BrowserPaletteViewModelBase/MoveLocalisation", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
		try
		{
			// The picker starts in the open folder when it has subfolders, and otherwise at the
			// project root.
			var moveToViewModel = IoC.Get<MoveToViewModel>();
			if (CurrentFolder.Locations.Where((Localisation l) => l is Folder).Any())
			{
				moveToViewModel.Initialize(CurrentProject.Root.Id, CurrentFolder);
			}
			else
			{
				moveToViewModel.Initialize(CurrentProject.Root.Id, CurrentProject.Root);
			}
			moveToViewModel.ShowDialog();
			if (moveToViewModel.DialogResult == true)
			{
				Folder currentFolder = moveToViewModel.CurrentFolder;
				// Choosing the folder that is already open does nothing. The early returns close
				// the log scope themselves, since the End at the bottom is skipped.
				if (currentFolder.Id == CurrentFolder.Id)
				{
					_fc1Logger.End();
					return;
				}

				if (!VerifyMovePossible(currentFolder))
				{
					_fc1Logger.End();
					return;
				}

				var folderList = new List<Folder>();
				var planList = new List<Plan>();

				foreach (Localisation location in CurrentFolder.Locations)
				{
					// The target folder itself is skipped if it is among the checked items, and
					// every checked item that is not a folder is treated as a plan.
					if (!location.Selected || location.Id == currentFolder.Id)
					{
						continue;
					}

					if (location is Folder folder)
					{
						folderList.Add(folder);
					}
					else
					{
						planList.Add((Plan)location);
					}
				}

				// Folders move before plans, so an exception during the folder move leaves the
				// plans where they were.
				if (folderList.Any())
				{
					MoveFolders(folderList, currentFolder);
				}

				if (planList.Any())
				{
					MovePlans(planList, currentFolder);
				}

				// Keeps the target's items in position order after the additions.
				_folderService.SortByPosition(currentFolder, false);
				OnPropertyChanged("CurrentFolder");
			}
		}
		catch (FolderMaxDepthException)
		{
			var viewModel = IoC.Get<AvertViewModel>();
			viewModel.Title = _languagesService.GetString("folder.rso.max_depth.title");
			viewModel.Message = _languagesService.GetString("folder.rso.max_depth.title");
			viewModel.Description = _languagesService.GetString("folder.rso.max_depth.description");
			viewModel.DisplayCancel = false;

			var windowManager = IoC.Get<IWindowManager>();

			_ = windowManager.ShowDialogAsync(viewModel);
		}
		catch (Exception ex)
		{
			ExceptionManager.HandleException(ex, withProjectInfos: true);
		}
		_fc1Logger.End();
	}
	/// <summary>
	/// The open folder wins when both are set.
	/// </summary>
	public void MoveCurrentLocalisation()
	{
		_fc1Logger.Begin("BrowserPaletteViewModelBase/MoveCurrentLocalisation", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
		if (CurrentFolder != null)
		{
			MoveCurrentFolder();
		}
		else if (CurrentPlan != null)
		{
			MoveCurrentPlan();
		}
		_fc1Logger.End();
	}

	/// <summary>
	/// Moves the open plan without VerifyMovePossible, since only folders can hold other locations.
	/// The server returns the moved plans: the old entry is removed from the previous parent, the
	/// returned plans are added to the target, and the open plan becomes the first returned copy,
	/// so an empty result ends in the exception handler.
	/// </summary>
	private void MoveCurrentPlan()
	{
		try
		{
			var moveToViewModel = IoC.Get<MoveToViewModel>();
			moveToViewModel.Initialize(CurrentProject.Root.Id, CurrentPlan.Parent);
			moveToViewModel.ShowDialog();
			if (moveToViewModel.DialogResult != true)
			{
				return;
			}
			Folder currentFolder = moveToViewModel.CurrentFolder;
			if (currentFolder.Id == CurrentPlan.Parent.Id)
			{
				return;
			}

			var planList = new List<Plan>();
			planList.Add(CurrentPlan);

			if (planList.Any())
			{
				List<Plan> list;
				// The project root is passed to the service as a null folder; MovePlans and
				// MoveFolders follow the same rule.
				if (currentFolder.Id == CurrentProject.Root.Id)
				{
					list = _planService.MoveToFolderSave(CurrentProject.Id, planList, null, _loginService.CurrentUser.AccessToken);
				}
				else
				{
					list = _planService.MoveToFolderSave(CurrentProject.Id, planList, currentFolder, _loginService.CurrentUser.AccessToken);
				}
				foreach (Plan plan in planList)
				{
					_planService.Remove(CurrentPlan.Parent, plan);
				}
				foreach (Plan plan2 in list)
				{
					_folderService.AddPlan(currentFolder, plan2);
				}
				_folderService.SortByPosition(currentFolder, false);
				CurrentPlan = list.First();
			}
			OnPropertyChanged("CurrentPlan");
		}
		catch (Exception ex)
		{
			ExceptionManager.HandleException(ex, withProjectInfos: true);
		}
	}

	/// <summary>
	/// Moves the open folder itself. A target equal to the open folder returns early, and
	/// VerifyMovePossible with verifySelected false then tests every child folder, which refuses
	/// any target inside the open folder.
	/// </summary>
	private void MoveCurrentFolder()
	{
		try
		{
			var moveToViewModel = IoC.Get<MoveToViewModel>();
			if (CurrentFolder.Locations.Where((Localisation l) => l is Folder).Any())
			{
				moveToViewModel.Initialize(CurrentProject.Root.Id, CurrentFolder);
			}
			else
			{
				moveToViewModel.Initialize(CurrentProject.Root.Id, CurrentProject.Root);
			}
			moveToViewModel.ShowDialog();
			if (moveToViewModel.DialogResult != true)
			{
				return;
			}
			Folder currentFolder = moveToViewModel.CurrentFolder;
			if (currentFolder.Id == CurrentFolder.Id)
			{
				return;
			}

			if (!VerifyMovePossible(currentFolder, false))
			{
				return;
			}

			var folderList = new List<Folder>();
			folderList.Add(CurrentFolder);

			if (folderList.Any())
			{
				MoveFolders(folderList, currentFolder);
			}

			_folderService.SortByPosition(currentFolder, false);
			OnPropertyChanged("CurrentFolder");
		}
		catch (FolderMaxDepthException)
		{
			var viewModel = IoC.Get<AvertViewModel>();
			viewModel.Title = _languagesService.GetString("folder.rso.max_depth.title");
			viewModel.Message = _languagesService.GetString("folder.rso.max_depth.title");
			viewModel.Description = _languagesService.GetString("folder.rso.max_depth.description");
			viewModel.DisplayCancel = false;

			var windowManager = IoC.Get<IWindowManager>();

			_ = windowManager.ShowDialogAsync(viewModel);
		}
		catch (Exception ex)
		{
			ExceptionManager.HandleException(ex, withProjectInfos: true);
		}
	}

	public void DeleteCurrentLocalisation()
	{
		_fc1Logger.Begin("BrowserPaletteViewModelBase/DeleteCurrentLocalisation", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
		if (CurrentFolder != null)
		{
			DeleteCurrentFolder();
		}
		else if (CurrentPlan != null)
		{
			DeleteCurrentPlan();
		}
		_fc1Logger.End();
	}

	/// <summary>
	/// Asks for confirmation first, then shows a second warning when the plan carries forms or
	/// observations; for example, 0 forms and 2 observations sum to 2 and trigger it. The plan is
	/// removed from its parent locally before the server delete. If that delete throws, the inner
	/// handler reports it and the palette does not move back to the parent.
	/// </summary>
	protected virtual void DeleteCurrentPlan()
	{
		try
		{
			var deleteViewModel = IoC.Get<DeleteViewModel>();
			deleteViewModel.Title = _languagesService.GetString("plans.modal.delete_localisation.title");
			deleteViewModel.Message = _languagesService.GetString("plans.modal.delete_localisation.description");
			var windowManager = IoC.Get<IWindowManager>();
			_ = windowManager.ShowDialogAsync(deleteViewModel);
			if (deleteViewModel.DialogResult != true)
			{
				return;
			}
			int numberOfForms = CurrentPlan.NumberOfForms;
			int numberOfObservations = CurrentPlan.NumberOfObservations;
			if (numberOfForms + numberOfObservations > 0)
			{
				var itemsWarningViewModel = IoC.Get<AvertViewModel>();
				itemsWarningViewModel.Title = _languagesService.GetString("plans.modal.delete_plan_with_items.modal_title");
				itemsWarningViewModel.Message = _languagesService.GetString("plans.modal.delete_plan_with_items.title");
				itemsWarningViewModel.Description = _languagesService.GetString("plans.modal.delete_plan_with_items.description");
				var windowManager2 = IoC.Get<IWindowManager>();
				_ = windowManager2.ShowDialogAsync(itemsWarningViewModel);
				if (itemsWarningViewModel.DialogResult != true)
				{
					return;
				}
			}
			var parent = CurrentPlan.Parent;
			_planService.Remove(parent, CurrentPlan);
			try
			{
				_planService.DeletePlanSave(CurrentProject.Id, CurrentPlan, _loginService.CurrentUser.AccessToken);
				MoveInsideFolder(parent);
			}
			catch (Exception ex)
			{
				ExceptionManager.HandleException(ex, withProjectInfos: true);
			}
		}
		catch (Exception ex)
		{
			ExceptionManager.HandleException(ex, withProjectInfos: true);
		}
	}

	/// <summary>
	/// Builds the error text as "&lt;error&gt; &lt;names&gt; &lt;error2&gt;", with names joined by
	/// " , ", so folders A and B give "A , B".
	/// </summary>
	protected void VerifyZoningInfosDisplayNoPublish(List<string> folderNames)
	{
		var messageBoxViewModel = IoC.Get<ErrorViewModel>();
		messageBoxViewModel.Title = _languagesService.GetString("Project.RefreshFolder.Warning.Publish.Title");
		string text = _languagesService.GetString("Project.RefreshFolder.Warning.Publish.Error") + " ";
		var joinedFolderNames = "";
		foreach (string folderName in folderNames)
		{
			if (joinedFolderNames != "")
			{
				joinedFolderNames += " , ";
			}
			joinedFolderNames += folderName;
		}
		text += joinedFolderNames;
		text = text + " " + _languagesService.GetString("Project.RefreshFolder.Warning.Publish.Error2");
		messageBoxViewModel.Error = text;
		messageBoxViewModel.Init();
		messageBoxViewModel.Description = _languagesService.GetString("Project.RefreshFolder.Warning.Publish.Description");
		messageBoxViewModel.Show();
	}
	protected void VerifyZoningInfosDisplayNoFolder(string folderName)
	{
		var messageBoxViewModel = IoC.Get<ErrorViewModel>();
		messageBoxViewModel.Title = _languagesService.GetString("Project.RefreshFolder.Warning.NoFolder.Title");
		messageBoxViewModel.Error = _languagesService.GetString("Project.RefreshFolder.Warning.NoFolder.Error");
		string description = string.Format(_languagesService.GetString("Project.RefreshFolder.Warning.NoFolder.Description"), folderName);
		messageBoxViewModel.Init();
		messageBoxViewModel.Description = description;
		messageBoxViewModel.Show();
	}
	protected void VerifyZoningInfosDisplayMoveImpossible(string planName)
	{
		var messageBoxViewModel = IoC.Get<ErrorViewModel>();
		messageBoxViewModel.Title = _languagesService.GetString("Project.RefreshFolder.Warning.MoveImpossible.Title");
		messageBoxViewModel.Error = _languagesService.GetString("Project.RefreshFolder.Warning.MoveImpossible.Error");
		string description = string.Format(_languagesService.GetString("Project.RefreshFolder.Warning.MoveImpossible.Description"), planName);
		messageBoxViewModel.Init();
		messageBoxViewModel.Description = description;
		messageBoxViewModel.Show();
	}

	/// <summary>
	/// Clearing DialogResult first means only a result set during this showing can count; anything
	/// other than true returns false.
	/// </summary>
	protected bool VerifyZoningInfosDisplayErrors(List<RefreshFolderWarning> errors)
	{
		var viewModel = IoC.Get<RefreshFolderWarningViewModel>();
		viewModel.DialogResult = null;
		viewModel.Initialize(errors);
		var windowManager = IoC.Get<IWindowManager>();
		_ = windowManager.ShowDialogAsync(viewModel);
		if (viewModel.DialogResult == true)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// An open folder with a parent opens that parent; otherwise an open plan opens its parent
	/// folder.
	/// </summary>
	public void UpFolder()
	{
		try
		{
			if (CurrentFolder != null && CurrentFolder.Parent != null)
			{
				MoveInsideFolder(CurrentFolder.Parent);
			}
			else if (CurrentPlan != null)
			{
				MoveInsideFolder(CurrentPlan.Parent);
			}
		}
		catch (Exception ex)
		{
			ExceptionManager.HandleException(ex, withProjectInfos: true);
		}
	}
	/// <summary>
	/// Replaces the open plan's source with one file picked in the dialog, and a plan must be open.
	/// The file info, downloaded path and name are updated locally before the upload. The plan is
	/// then saved with the file's MIME type, takes the returned media resource and is reopened. If
	/// the upload fails, the local file, path and name changes are kept and the error is reported.
	/// </summary>
	public virtual async void EditSourceFile()
	{
		_fc1Logger.Begin("BrowserPaletteViewModelBase/EditSourceFile", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
		var vm = IoC.Get<AddSourceFilesViewModel>();
		vm.Title = _languagesService.GetString("layers.edit_source_files_popin.title");
		vm.AskLayerName = false;
		vm.IsMultiSelect = false;

		var windowManager = IoC.Get<IWindowManager>();

		await windowManager.ShowDialogAsync(vm);

		if (vm.DialogResult == true)
		{
			try
			{
				// An empty pick leaves FileInfo null, and reading its FullName below then throws
				// into the handler.
				CurrentPlan.FileInfo = vm.Plans.FirstOrDefault();

				CurrentPlan.MediaResource.DownloadedPath = vm.Plans.FirstOrDefault()?.FullName;
                CurrentPlan.Name = Path.GetFileName(vm.Plans.FirstOrDefault()?.FullName);

                OnPropertyChanged("CurrentPlan");

				Waiting = true;
				NotifyOfPropertyChange("Waiting");

				string mimeType = GetMimeType(CurrentPlan.FileInfo.FullName);

				Plan updatedPlan = await _planService.ModifyPlanSaveAsync(CurrentProject, CurrentPlan, _loginService.CurrentUser.AccessToken, CurrentPlan.FileInfo, mimeType);

				CurrentPlan.MediaResource = updatedPlan.MediaResource;

				MoveInsideFolder(CurrentPlan);
			}
			catch (Exception ex)
			{
				ExceptionManager.HandleException(ex, withProjectInfos: true);
			}
			finally
			{
				Waiting = false;
				NotifyOfPropertyChange("Waiting");
			}
		}
		_fc1Logger.End();
	}

	public void RunQualityChecker()
	{ }


	/// <summary>
	/// Overrides decide whether the open folder has hatches; the base answer is false.
	/// </summary>
	protected virtual bool CheckHasHatch() => false;
	/// <summary>
	/// Depth-first search from folder for the folder whose zoning drawing path equals drawingPath
	/// exactly, case included. A folder is tested before its subfolders, and null means none
	/// matched.
	/// </summary>
	protected Folder GetSwitchFolder(Folder folder, string drawingPath)
	{
		if (folder.Zoning?.DrawingFile != null
			&& folder.Zoning?.DrawingFile.FullName == drawingPath)
		{
			return folder;
		}

		foreach (Localisation location in folder.Locations)
		{
			if (location is Folder subFolder)
			{
				Folder switchFolder = GetSwitchFolder(subFolder, drawingPath);

				if (switchFolder != null)
				{
					return switchFolder;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Adds the Id and name of every folder in the subtree that has a name, a non-empty Id and a
	/// zoning media with a URL. Dictionary.Add throws on a repeated Id, so list must not already
	/// hold any of these folders.
	/// </summary>
	protected void GetFlatFolderList(Folder folder, Dictionary<Guid, string> list)
	{
		if (folder.Id != Guid.Empty
			&& !string.IsNullOrEmpty(folder.Name)
			&& folder.ZoningMedia != null
			&& !string.IsNullOrEmpty(folder.ZoningMedia.Url))
		{
			list.Add(folder.Id, folder.Name);
		}

		foreach (Localisation location in folder.Locations)
		{
			if (location is Folder subFolder)
			{
				GetFlatFolderList(subFolder, list);
			}
		}
	}


	/// <summary>
	/// Returns false only when there is no project. A failed load is reported and clears the static
	/// project, and the method still returns true. The finally block reopens the root, which clears
	/// checks and any open plan.
	/// </summary>
	public virtual async Task<bool> RefreshProject()
	{
		_fc1Logger.Begin("BrowserPaletteViewModelBase/RefreshProject", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
		if (string.IsNullOrEmpty(CurrentProject.Id))
		{
			_fc1Logger.End();
			return false;
		}
		OnPropertyChanged("Waiting");
		try
		{
			Waiting = true;
			OnPropertyChanged("Waiting");
			await _projectService.GetLocations(CurrentProject, false, noZip: false);
		}
		catch (Exception ex)
		{
			ExceptionManager.HandleException(ex, withProjectInfos: true);
			Project.Instance = null;
		}
		finally
		{
			CurrentFolder = CurrentProject.Root;
			Waiting = false;
			OnPropertyChanged("Waiting");
		}
		_fc1Logger.End();
		return true;
	}

	/// <summary>
	/// Each key has its own rule over the open folder, which must be set. Delete needs at least one
	/// checked item and none from GED. F2 needs exactly one checked item counted among folders,
	/// zones and items not from GED. F3 or Enter needs exactly one checked item and opens it.
	/// </summary>
	public virtual void ListView_OnKeyDown(ActionExecutionContext context)
	{
		if (context.EventArgs is not KeyEventArgs keyEventArgs)
		{
			return;
		}
		if (keyEventArgs.Key == Key.Delete && CurrentFolder.Locations.Count((Localisation x) => x.Selected && x.IsFromGed) <= 0 && CurrentFolder.Locations.Count((Localisation x) => x.Selected) > 0)
		{
			DeleteLocalisation();
		}
		if (keyEventArgs.Key == Key.F2 && CurrentFolder.Locations.Count((Localisation x) => x.Selected && (x is Folder || x is Zone || !x.IsFromGed)) == 1)
		{
			RenameLocalisation();
		}
		if ((keyEventArgs.Key == Key.F3 || keyEventArgs.Key == Key.Enter) && CurrentFolder.Locations.Count((Localisation x) => x.Selected) == 1)
		{
			MoveInsideFolder(CurrentFolder.Locations.First((Localisation x) => x.Selected));
		}
	}

	/// <summary>
	/// Refreshes the project's locations before looking up the plan that shares the zone's Id; if
	/// none exists, a warning names the zone.
	/// </summary>
	public virtual void GotoPlanFromZone(Localisation localisation)
	{
		_fc1Logger.Begin("BrowserPaletteViewModelBase/GotoPlanFromZone", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
		_projectService.UpdateProjectLocations(CurrentProject);
		Plan planFromId = _planService.GetPlanFromId(CurrentProject.Root, localisation.Id);
		if (planFromId != null)
		{
			MoveInsideFolder(planFromId);
		}
		else
		{
			_fc1Logger.Information(FC1LoggerForWhat.DbAccess, "BrowserPaletteViewModelBase/GotoPlanFromZone need refresh");
			var error = _languagesService.GetString("location_action.go_to_linked_plan.error.message.1");
			var viewModel = IoC.Get<AvertViewModel>();
			viewModel.Title = _languagesService.GetString("location_action.go_to_linked_plan.error.title");
			viewModel.Message = error;
			viewModel.Description = string.Format(_languagesService.GetString("location_action.go_to_linked_plan.error.description"), localisation.Name);
			viewModel.DisplayCancel = false;
			var windowManager = IoC.Get<IWindowManager>();
			_ = windowManager.ShowDialogAsync(viewModel);
		}

		_fc1Logger.End();
	}

	public virtual void GotoZoneFromPlan(Localisation localisation)
	{
		_fc1Logger.Begin("BrowserPaletteViewModelBase/GotoZoneFromPlan", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
		// Anything other than a plan is ignored.
		if (!(localisation is Plan))
		{
			_fc1Logger.End();
			return;
		}
		GotoZoneFromPlan((Plan)localisation);
		_fc1Logger.End();
	}

	public virtual void GotoZoneFromCurrentPlan()
	{
		_fc1Logger.Begin("BrowserPaletteViewModelBase/GotoZoneFromCurrentPlan", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
		GotoZoneFromPlan(CurrentPlan);
		_fc1Logger.End();
	}

	/// <summary>
	/// Looks in the plan's own folder first and only then searches the whole tree. When the zone
	/// lives elsewhere, its folder is opened and the zone is looked up again in the now open
	/// folder. The folder is reopened if the open one is still not the zone's parent, and then the
	/// zone is checked and opened.
	/// </summary>
	private void GotoZoneFromPlan(Plan plan)
	{
		Zone zone = SearchZoneFromPlan(plan.Parent, plan, recursive: false);
		if (zone == null)
		{
			zone = SearchZoneFromPlan(CurrentProject.Root, plan, recursive: true);
		}
		if (zone == null)
		{
			var viewModel = IoC.Get<AvertViewModel>();
			viewModel.Title = _languagesService.GetString("location_action.go_to_linked_zone.error.title");
			viewModel.Message = _languagesService.GetString("location_action.go_to_linked_zone.error.message");
			viewModel.Description = string.Format(_languagesService.GetString("location_action.go_to_linked_zone.error.description"), plan.Name);
			viewModel.DisplayCancel = false;
			var windowManager = IoC.Get<IWindowManager>();
			_ = windowManager.ShowDialogAsync(viewModel);
			return;
		}
		var folder = zone.Parent;
		if (folder.Id != plan.Parent.Id)
		{
			MoveInsideFolder(folder);
			zone = SearchZoneFromPlan(CurrentFolder, plan, recursive: false);
		}
		if (CurrentFolder == null || CurrentFolder.Id != zone.Parent.Id)
		{
			MoveInsideFolder(folder);
		}
		zone.Selected = true;
		MoveInsideFolder(zone);
	}
	/// <summary>
	/// A zone matches when its Id equals the plan's Id. The found zone's Parent is set to the
	/// folder it was found in, which GotoZoneFromPlan then uses to navigate. With recursive set,
	/// subfolders are searched depth-first after the folder's own zones.
	/// </summary>
	private Zone SearchZoneFromPlan(Folder folder, Plan plan, bool recursive)
	{
		foreach (Localisation item in folder.Locations.Where((Localisation l) => l is Zone))
		{
			if (item.Id == plan.Id)
			{
				item.Parent = folder;
				return (Zone)item;
			}
		}
		if (recursive)
		{
			foreach (Localisation item2 in folder.Locations.Where((Localisation l) => l is Folder))
			{
				Zone zone = SearchZoneFromPlan((Folder)item2, plan, recursive: true);
				if (zone != null)
				{
					return zone;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Gives no feedback at all in search mode. Otherwise it sets the count and label for the
	/// adorner: one item gives 1 and its name, a list gives its size and the first item's name, and
	/// a file drop gives the file count and the first file name. A positive result from
	/// VerifyDragSelection allows a move; anything else refuses the drop.
	/// </summary>
	public void DragOver(IDropInfo dropInfo)
	{
		if (SearchMode)
		{
			return;
		}

		var selected = VerifyDragSelection(dropInfo);
		var nb = 0;
		var content = "";

		object data = dropInfo.Data;
		if (data is Localisation localisationData)
		{
			nb = 1;
			content = localisationData.Name;
		}

		if (data is List<object> localisationList)
		{
			nb = localisationList.Count;
			// A dragged list is taken to be non-empty and made of Localisation items.
			content = ((Localisation)localisationList.FirstOrDefault()).Name;
		}

		if (dropInfo.Data is DataObject dataObject)
		{
			var droppedFilePaths = (string[])dataObject.GetData(DataFormats.FileDrop, true);
			// A DataObject without files gives null here, and the drop is refused.
			if (droppedFilePaths == null || droppedFilePaths.Length == 0)
			{
				selected = 0;
			}
			else
			{
				content = new FileInfo(droppedFilePaths.First()).Name;
				nb = droppedFilePaths.Length;
			}
		}

		dropInfo.EffectText = content;
		if (selected <= 0)
		{
			dropInfo.Effects = DragDropEffects.None;
		}
		else
		{
			dropInfo.Effects = DragDropEffects.Move;
		}

		// These are static fields on the adorner type, set on every drag-over before the adorner
		// type is assigned.
		ListViewDragInAdorner.nbToBeMoved = nb;
		ListViewDragInAdorner.background = this.BackgroundColor;
		ListViewDragInAdorner.foreGround = this.TextColor;
		dropInfo.DropTargetAdorner = typeof(ListViewDragInAdorner);
	}

	/// <summary>
	/// Returns the number of items that can be dropped, or a non-positive code. It returns -3 for
	/// no data, no target, or a centre drop on a non-folder; -2 when the drop would change nothing;
	/// -4 when a list is dropped between items; and 0 for data of another kind.
	/// </summary>
	protected int VerifyDragSelection(IDropInfo dropInfo)
	{
		var nb = 0;
		object data = dropInfo.Data;
		if (data == null)
		{
			return -3;
		}

		if (dropInfo.Data is DataObject dataObject)
		{
			var droppedFilePaths = (string[])dataObject.GetData(DataFormats.FileDrop, true);
			// Files are accepted before any target check, so they may be dropped anywhere in the
			// list. DropIoFiles puts them in the open folder unless a folder is under the pointer.
			if (droppedFilePaths != null && droppedFilePaths.Length != 0)
			{
				return droppedFilePaths.Length;
			}
		}

		var destin = dropInfo.TargetItem as Localisation;

		if (destin == null)
		{
			return -3;
		}

		// A drop on the centre of an item means moving into it; a drop before or after it means
		// reordering.
		if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter))
		{
			if (destin is not Folder)
			{
				return -3;
			}
			if (data is Localisation dataToMove)
			{
				if (dataToMove.Id == destin.Id)
				{
					// Dropping an item onto itself is refused.
					return -2;
				}

				nb = 1;
			}

			if (data is List<object> localisationList)
			{
				if (localisationList.Count((object e) => ((Localisation)e).Id == destin.Id) > 0)
				{
					return -2;
				}

				nb = localisationList.Count;
			}
		}
		else
		{
			if (data is List<object>)
			{
				return -4;
			}
			var localisationData = data as Localisation;
			if (localisationData != null)
			{
				var localisations = dropInfo.TargetCollection.Cast<Localisation>().ToList();
				var indexOfSource = localisations.IndexOf(localisationData);
				var indexOfDest = localisations.IndexOf((Localisation)dropInfo.TargetItem);

				// These cases leave the order unchanged: an item at index 2 dropped before the
				// item at index 3, or an item at index 4 dropped after index 3, stays where it is.
				if ((indexOfSource == (indexOfDest - 1) && dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.BeforeTargetItem)) || (indexOfSource == (indexOfDest + 1) && dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem)) || indexOfSource == indexOfDest)
				{
					return -2;
				}

				nb = 1;
			}
		}

		return nb;
	}
	/// <summary>
	/// Files go to DropIoFiles. Other data is moved into a folder for a centre drop and reordered
	/// otherwise.
	/// </summary>
	public void Drop(IDropInfo dropInfo)
	{
		_fc1Logger.Begin("BrowserPaletteViewModelBase/Drop", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
		if (!(dropInfo.Data is DataObject))
		{
			if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter))
			{
				MoveLocalisationAfterDrag(dropInfo);
			}
			else
			{
				ReorderLocalisationAfterDrag(dropInfo);
			}
		}
		else
		{
			DropIoFiles(dropInfo);
		}
		_fc1Logger.End();
	}

	/// <summary>
	/// Uploads the files through AddFiles without awaiting it; AddFiles reports its own errors and
	/// clears the waiting state.
	/// </summary>
	private void DropIoFiles(IDropInfo dropInfo)
	{
		_fc1Logger.Information(FC1LoggerForWhat.DbAccess, "BrowserPaletteViewModelBase/DropIoFiles");
		var destinationFolder = CurrentFolder;

		if (dropInfo.TargetItem is Folder folderDest)
		{
			destinationFolder = folderDest;
		}

		var droppedFilePaths = (string[])(((DataObject)dropInfo.Data).GetData(DataFormats.FileDrop, true));

		var files = new System.Collections.ObjectModel.ObservableCollection<FileInfo>();
		foreach (string path in droppedFilePaths)
		{
			files.Add(new FileInfo(path));
		}

		if (files.Any())
		{
			_ = AddFiles(files, destinationFolder);
		}
	}
	/// <summary>
	/// Finds the item that should precede the dropped one: before a target it is the target's
	/// predecessor, or null when the target is first; after a target it is the target itself. With
	/// [A, B, C, D], dropping D before B gives A, and dropping D before A gives null. The folder
	/// service computes the new Order, the server's saved Order then replaces it, and the folder is
	/// sorted and its views rebuilt.
	/// </summary>
	private void ReorderLocalisationAfterDrag(IDropInfo dropInfo)
	{
		_fc1Logger.Information(FC1LoggerForWhat.DbAccess, "BrowserPaletteViewModelBase/ReorderLocalisationAfterDrag");
		if (dropInfo.Data is not Localisation localisationData)
		{
			return;
		}
		var fromIndex = CurrentFolder.Locations.IndexOf(localisationData);
		Localisation localisationAfter = null;
		if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.BeforeTargetItem))
		{
			var beforeIndex = CurrentFolder.Locations.IndexOf((Localisation)dropInfo.TargetItem) - 1;
			if (beforeIndex >= 0)
			{
				localisationAfter = CurrentFolder.Locations[beforeIndex];
			}
		}
		else
		{
			localisationAfter = (Localisation)dropInfo.TargetItem;
		}
		var newOrder = _folderService.GetNewOrder(CurrentFolder, localisationData, localisationAfter);
		localisationData.Order = newOrder;
		Localisation localisation = null;
		if (localisationData is Plan planData)
		{
			localisation = _planService.ReorderPlanSave(CurrentProject, planData, _loginService.CurrentUser.AccessToken);
		}
		else
		{
			if (localisationData is Folder folderData)
			{
				localisation = _folderService.ReorderFolderSave(CurrentProject, folderData, _loginService.CurrentUser.AccessToken);
			}
		}
		// Assumes the item is a plan or a folder: the zone list is no drag source, since no save
		// handles a zone here, and a zone would leave localisation null.
		localisationData.Order = localisation.Order;
		_folderService.SortByPosition(CurrentFolder, false);
		InitFilters();
		OnPropertyChanged("Locations");
	}
	/// <summary>
	/// The target is the folder under the pointer, which VerifyDragSelection required for a centre
	/// drop. Folders and plans are gathered from a single item or from a list, and zones are left
	/// out. Folders move before plans, so a FolderMaxDepthException thrown while moving folders
	/// leaves the plans in place, and the handler returns before any sorting.
	/// </summary>
	private void MoveLocalisationAfterDrag(IDropInfo dropInfo)
	{
		_fc1Logger.Information(FC1LoggerForWhat.DbAccess, "BrowserPaletteViewModelBase/MoveLocalisationAfterDrag");
		var folderList = new List<Folder>();
		var planList = new List<Plan>();
		var destinationFolder = dropInfo.TargetItem as Folder;

		object data = dropInfo.Data;
		if (data is Folder)
		{
			folderList.Add((Folder)data);
		}
		if (data is Plan)
		{
			planList.Add((Plan)data);
		}
		if (data is List<object> localisationList)
		{
			foreach (object loc in localisationList)
			{
				if (loc is Folder)
				{
					folderList.Add((Folder)loc);
				}
				if (loc is Plan)
				{
					planList.Add((Plan)loc);
				}
			}
		}

		try
		{
			if (folderList.Any())
			{
				MoveFolders(folderList, destinationFolder);
			}
			if (planList.Any())
			{
				MovePlans(planList, destinationFolder);
			}
		}
		catch (FolderMaxDepthException)
		{
			var viewModel = IoC.Get<AvertViewModel>();
			viewModel.Title = _languagesService.GetString("folder.rso.max_depth.title");
			viewModel.Message = _languagesService.GetString("folder.rso.max_depth.title");
			viewModel.Description = _languagesService.GetString("folder.rso.max_depth.description");
			viewModel.DisplayCancel = false;

			var windowManager = IoC.Get<IWindowManager>();

			_ = windowManager.ShowDialogAsync(viewModel);

			return;
		}

		_folderService.SortByPosition(destinationFolder, false);
		InitFilters();
		OnPropertyChanged("CurrentFolder");
	}

	/// <summary>
	/// Sends the move to the server, removes the original plans from the open folder (where they
	/// are taken to come from) and adds the server's returned plans to the target.
	/// </summary>
	private void MovePlans(List<Plan> planList, Folder destinationFolder)
	{
		List<Plan> list;
		if (destinationFolder.Id == CurrentProject.Root.Id)
		{
			list = _planService.MoveToFolderSave(CurrentProject.Id, planList, null, _loginService.CurrentUser.AccessToken);
		}
		else
		{
			list = _planService.MoveToFolderSave(CurrentProject.Id, planList, destinationFolder, _loginService.CurrentUser.AccessToken);
		}
		foreach (Plan plan in planList)
		{
			_planService.Remove(CurrentFolder, plan);
		}
		foreach (Plan plan2 in list)
		{
			_folderService.AddPlan(destinationFolder, plan2);
		}
	}

	/// <summary>
	/// Moves the folders on the server. Then, for each folder found in the result by Id, it
	/// detaches the local object from its parent, gives it the server's Order and adds it to the
	/// target. Unlike MovePlans, the local objects with their contents are kept rather than the
	/// returned copies, and a folder missing from the result stays where it was.
	/// </summary>
	private void MoveFolders(List<Folder> folderList, Folder destinationFolder)
	{
		List<Folder> list;
		if (destinationFolder.Id == CurrentProject.Root.Id)
		{
			list = _folderService.MoveToFolderSave(CurrentProject, folderList, null, _loginService.CurrentUser.AccessToken);
		}
		else
		{
			list = _folderService.MoveToFolderSave(CurrentProject, folderList, destinationFolder, _loginService.CurrentUser.AccessToken);
		}
		foreach (Folder folder in folderList)
		{
			Folder folder2 = list.Where((Folder f) => f.Id == folder.Id).FirstOrDefault();
			if (folder2 != null)
			{
				_folderService.Remove(folder.Parent, folder);
				folder.Order = folder2.Order;
				_folderService.AddFolder(destinationFolder, folder);
			}
		}
	}

	/// <summary>
	/// The finally block rebuilds the views, announces the folder and recomputes check state even
	/// after an error, and an error stops the remaining uploads.
	/// </summary>
	public async Task AddFiles(System.Collections.ObjectModel.ObservableCollection<FileInfo> files, Folder folder)
	{
		_fc1Logger.Begin("BrowserPaletteViewModelBase/AddFiles", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
		try
		{
			Waiting = true;
			NotifyOfPropertyChange("Waiting");
			await AddFilesRecurs(files, folder);
		}
		catch (Exception ex)
		{
			ExceptionManager.HandleException(ex, withProjectInfos: true);
		}
		finally
		{
			InitFilters();
			OnPropertyChanged("CurrentFolder");
			TestAllChecked();
			Waiting = false;
			NotifyOfPropertyChange("Waiting");
		}
		_fc1Logger.End();
	}

	/// <summary>
	/// At each level, files are uploaded one at a time before any directory is handled, and names
	/// the plan service does not authorise are skipped. Each directory becomes a new folder whose
	/// files and subdirectories are handled the same way. For example, dropping "docs" holding
	/// a.pdf and sub/b.dwg gives a folder docs with plan a.pdf and a subfolder sub holding b.dwg,
	/// if both names are authorised.
	/// </summary>
	public async Task AddFilesRecurs(System.Collections.ObjectModel.ObservableCollection<FileInfo> files, Folder folder)
	{
		foreach (FileInfo file in files)
		{
			if (!file.Attributes.HasFlag(FileAttributes.Directory) && _planService.IsUploadAutorized(file.Name))
			{
				var mimeType = GetMimeType(file.FullName);
				await _planService.CreatePlanAsync(CurrentProject, folder, file, mimeType);
			}
		}

		foreach (FileInfo directory in files)
		{
			if (directory.Attributes.HasFlag(FileAttributes.Directory))
			{
				var newFolder = _folderService.CreateFolder(CurrentProject, folder, directory.Name);
				IEnumerable<string> all = Directory.GetFiles(directory.FullName).Concat(Directory.GetDirectories(directory.FullName));
				var fileInfos = new System.Collections.ObjectModel.ObservableCollection<FileInfo>();
				foreach (string item in all)
				{
					fileInfos.Add(new FileInfo(item));
				}
				await AddFilesRecurs(fileInfos, newFolder);
			}
		}
	}

	public void DuplicateFolder()
	{
		_fc1Logger.Begin("DuplicateFolder", CurrentProject.Organization.Id, CurrentProject.Id, _loginService.CurrentUser.FcUserId);
		// Looping over a snapshot keeps the loop valid if a duplicate is added to Locations while
		// it runs.
		Localisation[] array = CurrentFolder.Locations.ToArray();

		foreach (Localisation localisation in array)
		{
			if (!localisation.Selected || !(localisation is Folder folder))
			{
				continue;
			}
			DuplicateFolder(folder);
			OnPropertyChanged("CurrentFolder");
		}
		_fc1Logger.End();
	}

	public void DuplicateCurrentFolder()
	{
		// Duplicates the open folder, without the logging scope that the checked-folder version
		// opens.
		DuplicateFolder(CurrentFolder);
	}

	public ICollectionView LocalisationsZonesFilters => _localisationsZonesFilters;

	public ICollectionView LocalisationsNoZonesFilters => _localisationsNoZonesFilters;

	/// <summary>
	/// Builds two separate views over the open folder's Locations, one showing zones and one the
	/// rest. In search mode each is also limited to names containing TextSearch. The predicates
	/// read SearchMode and TextSearch when the view evaluates them, and a folder must be open. The
	/// views wrap one folder's collection, so this has to run again after the open folder changes.
	/// </summary>
	protected void InitFilters()
	{
		_fc1Logger.Information(FC1LoggerForWhat.DbAccess, "Init plans & zones filters");
		_localisationsZonesFilters = new CollectionViewSource
		{
			Source = CurrentFolder.Locations
		}.View;
		_localisationsZonesFilters.Filter = (object item) => item is Zone && (!SearchMode || ((Localisation)item).Name.IndexOf(TextSearch, StringComparison.OrdinalIgnoreCase) >= 0);

		_localisationsNoZonesFilters = new CollectionViewSource
		{
			Source = CurrentFolder.Locations
		}.View;
		_localisationsNoZonesFilters.Filter = (object item) => !(item is Zone) && (!SearchMode || ((Localisation)item).Name.IndexOf(TextSearch, StringComparison.OrdinalIgnoreCase) >= 0);

		NotifyOfPropertyChange("LocalisationsZonesFilters");
		NotifyOfPropertyChange("LocalisationsNoZonesFilters");
	}

	/// <summary>
	/// Entering or leaving search mode always clears the search text.
	/// </summary>
	public void SwitchToSearchMode(bool mode)
	{
		_fc1Logger.Information(FC1LoggerForWhat.DbAccess, $"toggle search mode {mode}");
		SearchMode = mode;
		TextSearch = "";
		NotifyOfPropertyChange("TextSearch");
	}

	// Dragging from Windows
	public GongSolutions.Wpf.DragDrop.IDropTarget DropFromIO { get; set; }
	/// <summary>
	/// Runs from the constructor, so DropFromIO is set before bindings read it.
	/// </summary>
	public void InitDropFromIO()
	{
		DropFromIO = new BrowserPalettViewModelBaseDrop(this);
	}
	#region ABSTRACT METHODS


	public abstract void SwitchProject();
	public abstract Task AddLocation();

	public abstract void RenameLocalisation();

	public abstract void DeleteLocalisation();

	protected abstract void DeleteCurrentFolder();

	protected abstract (Folder, Zone) GetZoneFromFolder(Guid zoneId, Folder folder);

	protected abstract bool VerifyZoningInfos(Folder folder, Folder mainFolder);

	public abstract void OpenPreview(Localisation localisation);

	/// <summary>
	/// The navigation entry this class calls to open folders, plans and zones and to return to a
	/// parent folder.
	/// </summary>
	public abstract void MoveInsideFolder(Localisation localisation, bool checkCommandInProgress = true);
	public abstract void AddMasterPlan();
	public abstract void EditLayer(MasterLayer masterLayer);

	public abstract void AddLayer();
	public abstract void EditLayer(SecondaryLayer secondaryLayer);
	public abstract void CreatePartitioning();

	public abstract void PublishAllProject();
	public abstract void PublishCurrentFolder();
	public abstract void PublishCurrentZones();
	public abstract void PublishToProject(bool onlySelected = true, bool checkCommandInProgress = true);

	public abstract void DisplayProjectZonesPlansCount();
	public abstract void ActiveLayer(Layer layer, bool forceActive = false);
	public abstract void RenameLayer(Layer layer);
	public abstract void DeleteLayer(MasterLayer masterLayer);
	public abstract void DeleteLayer(SecondaryLayer layer);
	public abstract void RenameCurrentLocalisation();
	public abstract void HideZoneHatch();
	public abstract void ShowZoneHatch();
	public abstract void ShowAllHatches();
	public abstract void HideAllHatches();
	public abstract void RefreshZoningDisplay();
	public abstract void RefreshItems();
	public abstract void ExportZonesList();
	protected abstract void DuplicateFolder(Folder folder);
	public abstract void SortZones();

	public abstract void BatchRename();

	public abstract void AddCurrentFile();


	#endregion
}
