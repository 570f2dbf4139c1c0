using Caliburn.Micro;
using ClosedXML.Excel;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Utils.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace ElneRio.ViewModels;

/// <summary>
/// Exports a project's folders, zones and plans to a "zoning" sheet, reads the edited names back
/// and closes the dialog with true when there are rows to rename.
/// </summary>
public class BatchRenameViewModel : ViewModelBase
{
    public string Title { get; set; }
    public string FilePath { get; set; }

    public string TroncatedFilePath
    {
        // This throws if FilePath is null, so InitData must run first.
        get => FilePath.Replace(FcPath.GetDocumentPath(), "");
    }

    public Boolean FileExist
    {
        get => File.Exists(FilePath);
    }

    public string SheetName { get => "zoning"; }

    public System.Data.DataTable Datas { get; set; }

    private Project Project { get; set; }

    // Dependencies
    public readonly IMultiLanguagesService _multiLanguagesService;
    public readonly IProjectService _projectService;
    public readonly IZoningService _zoningService;

    // Data struct
    public List<BatchRenameInfo> ListRename;


    public BatchRenameViewModel(
        IWindowManager windowManager,
        IMultiLanguagesService multiLanguagesService,
        IProjectService projectService,
        IZoningService zoningService
        ) : base(windowManager)
    {
        _multiLanguagesService = multiLanguagesService;
        _projectService = projectService;
        _zoningService = zoningService;
    }

    public void InitData(Project project)
    {
        Title = _multiLanguagesService.GetString("BatchRename.Title");
        // The sheet is kept in the project's cache folder, so each project has its own file.
        FilePath = Path.Combine(_projectService.GetCachePath(project), "zoning.xlsx");
        Project = project;
        ListRename = new List<BatchRenameInfo>();
        // ListRename is empty here, so the grid starts with headers only.
        DisplayZoneData();
    }

    /// <summary>
    /// Walks the folders depth-first in parent-then-child order. The order sets the row order in
    /// the sheet.
    /// </summary>
    private List<ZENVERO.Models.Models.Folder> GetFolders(Project project, ZENVERO.Models.Models.Folder baseFolder)
    {
        List<ZENVERO.Models.Models.Folder> subFolders = new List<ZENVERO.Models.Models.Folder>();

        foreach (var location in baseFolder.Locations)
        {
            if (location is ZENVERO.Models.Models.Folder)
            {
                var folder = (ZENVERO.Models.Models.Folder)location;
                if (folder.Zoning == null)
                {
                    // The zoning is loaded once and cached on the folder, so later calls skip the
                    // load.
                    ZENVERO.Models.Models.Zoning zoning = _zoningService.LoadWithoutOpen(project, folder);
                    folder.Zoning = zoning;
                }
                // A folder that has no zoning of its own but is a zone of its parent's zoning is
                // skipped together with its subtree, so it is not listed twice.
                if (folder.Zoning == null && baseFolder.Zoning != null && _zoningService.GetZoneByFolderId(baseFolder.Zoning, folder.Id) != null)
                {
                    continue;
                }
                subFolders.Add(folder);
                var newSubFolders = GetFolders(project, folder);
                subFolders.AddRange(newSubFolders);
            }
        }

        return subFolders;
    }

    /// <summary>
    /// Builds the path of the ancestors below the root, excluding the folder itself, e.g.
    /// Root/A/B/C gives "A / B". A direct child of the root gives "". A folder without a parent
    /// throws.
    /// </summary>
    private string GetFolderArbo(ZENVERO.Models.Models.Folder folder)
    {
        if (folder == null)
        {
            return "";
        }
        string arbo = "";
        while (folder.Parent.Id != Project.Root.Id)
        {
            folder = folder.Parent;
            if (arbo == "")
            {
                arbo = folder.Name;
            }
            else
            {
                arbo = folder.Name + " / " + arbo;
            }
        }
        return arbo;
    }

    private void LoadZoneDataPlan(ZENVERO.Models.Models.Folder folder)
    {
        foreach (var plan in folder.Locations)
        {
            if (plan is ZENVERO.Models.Models.Plan)
            {
                Boolean linkedToZoning = true;
                // Plans that are already zones of the folder's zoning are left out here, because
                // LoadZonesData lists them from the zoning.
                if(folder.Zoning != null && _zoningService.GetZoneFromId(folder.Zoning, plan.Id) != null)
                {
                    linkedToZoning = false;
                }
                if(linkedToZoning)
                {
                    ListRename.Add(new BatchRenameInfo()
                    {
                        ZoneName = plan.Name,
                        ZoneNewName = plan.Name,
                        Id = plan.Id.ToString(),
                    });
                }
            }
        }
    }

    public void LoadZonesData()
    {
        // The folders are read before ListRename is reset, so the zoning is loaded before any rows
        // are built.
        var folders = GetFolders(Project, Project.Root);
        ListRename = new List<BatchRenameInfo>();

        // Plans free of zoning
        LoadZoneDataPlan(Project.Root);

        // Zoning folders and sub folders
        foreach (var folder in folders)
        {
            var arbo = GetFolderArbo(folder);
            ListRename.Add(new BatchRenameInfo()
            {
                FolderArbo = arbo,
                FolderName = folder.Name,
                FolderNewName = folder.Name,
                Id = folder.Id.ToString(),
            });
            if (folder.Zoning != null)
            {
                foreach (var plan in folder.Zoning.Zones)
                {
                    ListRename.Add(new BatchRenameInfo()
                    {
                        ZoneName = plan.Name,
                        ZoneNewName = plan.Name,
                        Id = plan.Id.ToString(),
                    });
                }
            }
            LoadZoneDataPlan(folder);
        }

        // The grid is refreshed only when saving worked. On failure it keeps showing the old data.
        if(WriteExcel())
        {
            DisplayZoneData();
        }
    }

    /// <summary>
    /// Write the data to excel
    /// </summary>
    /// <returns>True if success, so we can display it</returns>
    private Boolean WriteExcel()
    {
        Boolean success = true;
        
        var workbook = new XLWorkbook();
        var worksheet = workbook.Worksheets.Add(SheetName);

        worksheet.Cell(1, 1).Value = _multiLanguagesService.GetString("BatchRename.Parent");
        worksheet.Cell(1, 2).Value = _multiLanguagesService.GetString("BatchRename.Folder");
        worksheet.Cell(1, 3).Value = _multiLanguagesService.GetString("BatchRename.Zone");
        worksheet.Cell(1, 4).Value = _multiLanguagesService.GetString("BatchRename.NewFolder");
        worksheet.Cell(1, 5).Value = _multiLanguagesService.GetString("BatchRename.NewZone");
        worksheet.Cell(1, 6).Value = _multiLanguagesService.GetString("BatchRename.Id");


        // Row 1 holds the headers, so data starts at row 2.
        int index = 1;

        foreach (var item in ListRename)
        {
            index++;
            worksheet.Cell(index, 1).Value = item.FolderArbo;
            worksheet.Cell(index, 2).Value = item.FolderName;
            worksheet.Cell(index, 3).Value = item.ZoneName;
            worksheet.Cell(index, 4).Value = item.FolderNewName;
            worksheet.Cell(index, 5).Value = item.ZoneNewName;
            worksheet.Cell(index, 6).Value = item.Id;
        }

        for (var i = 1; i <= 5; i++)
        {
            worksheet.Column(i).AdjustToContents();
        }
        // The Id column stays in the file so rows can be matched back on reading, but it is hidden
        // from the user.
        worksheet.Column(6).Hide();

        try
        {
            workbook.SaveAs(FilePath);
        }
        catch (Exception e)
        {
            success = false;
            var avert = IoC.Get<AvertViewModel>();
            avert.Title = _multiLanguagesService.GetString("BatchRename.ErrTitle");
            avert.Description = e.Message;
            avert.Message = _multiLanguagesService.GetString("BatchRename.ErrMessage");
            avert.DisplayCancel = false;

            var windowManager = IoC.Get<IWindowManager>();
            // This is not awaited: the dialog is shown and the method returns false straight away.
            windowManager.ShowDialogAsync(avert);
        }

        NotifyOfPropertyChange("FileExist");
        NotifyOfPropertyChange("TroncatedFilePath");
        return success;
    }

    public void DisplayZoneData()
    {
        DisplayZoneDataInitTable();
        foreach (var rename in ListRename)
        {
            // The Id is left out of the grid. It exists only in ListRename.
            var row = new object[] { rename.FolderArbo, rename.FolderName, rename.ZoneName, rename.FolderNewName, rename.ZoneNewName };
            Datas.Rows.Add(row);
        }
        DisplayZoneDataFinishTable();
    }

    /// <summary>
    /// Finalize table create and notify for display
    /// </summary>
    private void DisplayZoneDataFinishTable()
    {
        Datas.AcceptChanges();
        // The view binds to both names, so both are raised after the table is replaced.
        OnPropertyChanged("Datas");
        OnPropertyChanged("DefaultView");
    }

    /// <summary>
    /// Initiate table for display
    /// </summary>
    private void DisplayZoneDataInitTable()
    {
        Datas = new System.Data.DataTable();

        Datas.Columns.Add(_multiLanguagesService.GetString("BatchRename.Parent"), typeof(string));
        Datas.Columns.Add(_multiLanguagesService.GetString("BatchRename.Folder"), typeof(string));
        Datas.Columns.Add(_multiLanguagesService.GetString("BatchRename.Zone"), typeof(string));
        Datas.Columns.Add(_multiLanguagesService.GetString("BatchRename.NewFolder"), typeof(string));
        Datas.Columns.Add(_multiLanguagesService.GetString("BatchRename.NewZone"), typeof(string));
    }

    /// <summary>
    /// Open file selector
    /// </summary>
    public void SelectFile()
    {
        string dir = Path.GetDirectoryName(FilePath);
        var dialog = new OpenFileDialog
        {
            Multiselect = false,
            ReadOnlyChecked = true,
            Title = Title,
            Filter = _multiLanguagesService.GetString("BatchRename.Selector"),
            InitialDirectory = dir
        };

        if (dialog.ShowDialog() != true) return;

        FilePath = dialog.FileName;
        NotifyOfPropertyChange("FilePath");
        NotifyOfPropertyChange("FileExist");
        NotifyOfPropertyChange("TroncatedFilePath");
    }

    /// <summary>
    /// Open the folder in explorer
    /// </summary>
    public void OpenFolder()
    {
        string dir = Path.GetDirectoryName(FilePath);
        if (dir == null)
            return;
        // The folder is passed as a separate argument so spaces in the path need no quoting.
        Process.Start(new ProcessStartInfo("explorer.exe") { ArgumentList = { dir } });
    }

    /// <summary>
    /// Read the data inside excel file
    /// </summary>
    public void ReadExcel()
    {
        // The table is cleared first so a missing file shows an empty grid instead of stale rows.
        DisplayZoneDataInitTable();
        ListRename = new List<BatchRenameInfo>();
        if (!FileExist)
        {
            DisplayZoneDataFinishTable();
            return;
        }
        // FileShare.ReadWrite lets the file be read while the spreadsheet program still has it
        // open.
        using (FileStream stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            using (var workbook = new XLWorkbook(stream))
            {
                // This throws if the sheet was renamed or removed.
                var worksheet = workbook.Worksheet(SheetName);
                int index = 2;
                // Rows 2 to 20000 are scanned, so blank rows in between are allowed. Rows past
                // 20000 are ignored.
                while (index <= 20000)
                {
                    // A row is kept when either the folder name or the zone name is present.
                    if (!(worksheet.Cell(index, 2).GetValue<string>() == "" && worksheet.Cell(index, 3).GetValue<string>() == ""))
                    {
                        var row = new object[] 
                        {
                            worksheet.Cell(index, 1).GetValue<string>(),
                            worksheet.Cell(index, 2).GetValue<string>(),
                            worksheet.Cell(index, 3).GetValue<string>(),
                            worksheet.Cell(index, 4).GetValue<string>(),
                            worksheet.Cell(index, 5).GetValue<string>()
                        };
                        Datas.Rows.Add(row);
                        ListRename.Add(new BatchRenameInfo()
                        {
                            FolderArbo = worksheet.Cell(index, 1).GetValue<string>(),
                            FolderName = worksheet.Cell(index, 2).GetValue<string>(),
                            FolderNewName = worksheet.Cell(index, 4).GetValue<string>(),
                            ZoneName = worksheet.Cell(index, 3).GetValue<string>(),
                            ZoneNewName = worksheet.Cell(index, 5).GetValue<string>(),
                            Id = worksheet.Cell(index, 6).GetValue<string>(),
                        });
                    }
                    index++;
                }
            }
        }
        DisplayZoneDataFinishTable();
    }

    public void Rename()
    {
        // An empty or missing table closes the dialog with false, so nothing is renamed.
        if(Datas == null || Datas.Rows.Count <= 0)
        {
            DialogResult = false;
            return;
        }
        DialogResult = true;
    }
}

public class BatchRenameInfo
{
    public string FolderArbo { get; set; }
    public string FolderName { get; set; }
    public string ZoneName { get; set; }
    public string FolderNewName { get; set; }
    public string ZoneNewName { get; set; }
    public string Id { get; set; }
}
