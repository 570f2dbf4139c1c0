/*
 * Lets the user pick one plan from all plans under the current project's root and confirm it.
 * Initialize fills Plans from the folder service, and SelectedPlan, set by binding or by Down,
 * enables Add through CanAdd. Add closes the dialog with a positive result, and the chosen plan
 * stays in SelectedPlan.
 */
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Utils.ViewModels;
using BELNOVIK.Switch.Utils;
using System.Collections.ObjectModel;

namespace ZENVERO.CommonViews.ViewModels.PlansAndFolders;

public class AddProjectPlanViewModel : ViewModelBase
{
    private readonly IContextService _contextService;
    private readonly IFolderService _folderService;
    private Plan _selectedPlan;

    public bool CanAdd => SelectedPlan != null;
    public Plan SelectedPlan
    {
        get => _selectedPlan;
        set
        {
            // The guard skips notifications when the same plan is selected again.
            if (value != _selectedPlan)
            {
                _selectedPlan = value;
                OnPropertyChanged(nameof(SelectedPlan));
                OnPropertyChanged(nameof(CanAdd));
            }
        }
    }
    public ObservableCollection<Plan> Plans { get; set; } = new ObservableCollection<Plan>();


    public AddProjectPlanViewModel(IWindowManager windowManager, IContextService contextService, IFolderService folderService) : base(windowManager)
    {
        _contextService = contextService;
        _folderService = folderService;
    }

    public void Initialize()
    {
        // Requires the context service's Project to be set; Plans is appended to without clearing,
        // so a second call lists every plan twice.
        var plans = _folderService.GetPlans(_contextService.Project.Root, true);
        Plans.AddRange(plans);
    }

    public void Add()
    {
        DialogResult = true;
    }

    public void Down(Plan plan)
    {
        SelectedPlan = plan;
    }
}
