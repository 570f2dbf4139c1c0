/*
 * Builds a rename worksheet for a project's folder tree and reads it back. InitData sets the cache
 * workbook path and shows an empty grid. LoadZonesData walks the tree, collects rows for folders,
 * zones and plans into ListRename, saves them to the workbook and, if the save succeeds, rebuilds
 * the Datas grid from that list. ReadExcel replaces both ListRename and Datas with what the
 * workbook now holds, including any edited new names, and Rename reports whether the grid has
 * rows. InitData must run first, since the other methods use Project and FilePath.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Caliburn.Micro;
using ClosedXML.Excel;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Utils.ViewModels;
using DataTable = System.Data.DataTable;
using IoC = Caliburn.Micro.IoC;

namespace ElneRio.ViewModels
{
    public class BatchRenameViewModel : ViewModelBase
    {
        /// <summary>
        /// Rows in sheet order: root plans first, then each kept folder followed by its zones and
        /// its plans. InitData, LoadZonesData and ReadExcel each replace the list rather than
        /// append to it.
        /// </summary>
        public List<BatchRenameInfo> ListRename;
        public readonly IMultiLanguagesService _multiLanguagesService;
        public readonly IProjectService _projectService;
        public readonly IZoningService _zoningService;
        public string Title {get;set;}
        public string FilePath { get; set; }
        /// <summary>
        /// Removes every occurrence of the software's document path from FilePath, so a file under
        /// that path is shown relative to it; any other path is shown unchanged.
        /// </summary>
        public string TroncatedFilePath { get =>  FilePath.Replace(FcPath.GetDocumentPath(ZENVERO.BusinessLogic.Utils.Models.Belnovik.Software.Acad), ""); }
        /// <summary>
        /// Checks the disk on each read, so WriteExcel and SelectFile raise its change notification
        /// themselves.
        /// </summary>
        public bool FileExist { get => File.Exists(this.FilePath); }
        /// <summary>
        /// Both WriteExcel and ReadExcel use this sheet name, and ReadExcel looks the worksheet up
        /// by it.
        /// </summary>
        public string SheetName { get => "zoning"; }
        /// <summary>
        /// Grid source with five text columns; the Id stays only in ListRename and in the hidden
        /// sixth sheet column.
        /// </summary>
        public DataTable Datas { get; set; }
        private Project Project { get; set; }

        public BatchRenameViewModel(IWindowManager windowManager, IMultiLanguagesService multiLanguagesService, IProjectService projectService, IZoningService zoningService) : base(windowManager)
        {
            _multiLanguagesService = multiLanguagesService;
            _projectService = projectService;
            _zoningService = zoningService;
        }

        public void InitData(Project project)
        {
            Title = _multiLanguagesService.GetString("BatchRename.Title");
            // The workbook is zoning.xlsx in the project's cache folder until SelectFile points
            // elsewhere.
            this.FilePath = Path.Combine(_projectService.GetCachePath(project), "zoning.xlsx");
            Project = project;
            ListRename = new List<BatchRenameInfo>();
            DisplayZoneData();
        }

        /// <summary>
        /// Depth-first list of the subfolders under baseFolder, each folder before its own
        /// subfolders. A folder whose Zoning is null gets it loaded and stored on the folder, so
        /// later reads reuse it. A folder and its whole subtree are dropped when it still has no
        /// zoning while the parent's zoning holds a zone for its Id. Example: for Root &gt; A &gt;
        /// B, where A's zoning has a zone for B and B has none, the result is [A].
        /// </summary>
        private List<Folder> GetFolders(Project project, Folder baseFolder)
        {
            List<Folder> res = new List<Folder>();
            foreach(var loc in baseFolder.Locations)
            {
                if(loc is Folder)
                {
                    var fold = (Folder)loc;
                    if(fold.Zoning == null)
                    {
                        fold.Zoning = _zoningService.LoadWithoutOpen(project, fold);
                    }
                    if(fold.Zoning != null || baseFolder.Zoning == null || _zoningService.GetZoneByFolderId(baseFolder.Zoning, fold.Id) == null)
                    {
                        res.Add(fold);
                        res.AddRange(GetFolders(project, fold));
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the names of the folder's ancestors joined with " / ", the direct parent last,
        /// leaving out both the root and the folder itself. Example: for Root &gt; A &gt; B &gt; C,
        /// C gives "A / B", and a folder right under Root gives "". The folder needs a parent chain
        /// that reaches Project.Root.
        /// </summary>
        private string GetFolderArbo(Folder folder)
        {
            if(folder == null)
            {
                return "";
            }
            string res = "";
            while(folder.Parent.Id != Project.Root.Id)
            {
                folder = folder.Parent;
                if(res == "")
                {
                    res = folder.Name;
                } else
                {
                    res = folder.Name + " / " + res;
                }
            }
            return res;
        }
        /// <summary>
        /// Adds a row for each plan directly in the folder, skipping any plan whose Id the folder's
        /// zoning already holds as a zone. Plan rows fill only the zone columns.
        /// </summary>
        private void LoadZoneDataPlan(Folder folder)
        {
            foreach (var loc in folder.Locations)
            {
                var pla = loc as Plan;
                if (pla != null)
                {
                    bool into = true;
                    if(folder.Zoning != null && _zoningService.GetZoneFromId(folder.Zoning, pla.Id) != null)
                    {
                        into = false;
                    }
                    if (into)
                    {
                        ListRename.Add(new BatchRenameInfo()
                        {
                            ZoneName = pla.Name,
                            ZoneNewName = pla.Name,
                            Id = pla.Id.ToString()
                        });
                    }
                }
            }
        }
        public void LoadZonesData()
        {
            // Collected before the list is reset; this call also loads missing zonings onto the
            // folders, which the zone loop below then reads.
            var folders = GetFolders(Project, Project.Root);
            ListRename = new List<BatchRenameInfo>();
            LoadZoneDataPlan(Project.Root);
            foreach (var folder in folders)
            {
                var arbo = GetFolderArbo(folder);
                ListRename.Add(new BatchRenameInfo()
                {
                    FolderArbo = arbo,
                    FolderName = folder.Name,
                    FolderNewName = folder.Name,
                    Id = folder.Id.ToString()
                });
                if (folder.Zoning != null)
                {
                    foreach (var zone in folder.Zoning.Zones)
                    {
                        ListRename.Add(new BatchRenameInfo()
                        {
                            ZoneName = zone.Name,
                            ZoneNewName = zone.Name,
                            Id = zone.Id.ToString()
                        });
                    }
                }
                LoadZoneDataPlan(folder);
            }
            // After a failed save the grid keeps its previous rows, and WriteExcel has already
            // shown the error.
            if(this.WriteExcel())
            {
                DisplayZoneData();
            }
        }

        /// <summary>
        /// Writes ListRename to a new workbook saved at FilePath. Row 1 holds localized headers,
        /// and each entry takes one row from row 2 on. Columns 4 and 5 start equal to the current
        /// names, and column 6 carries the hidden Id. When the save throws, the method returns
        /// false and shows a warning with the exception message.
        /// </summary>
        private bool WriteExcel()
        {
            bool res = true;
            var wb = new XLWorkbook();
            var ws = wb.Worksheets.Add(SheetName);
            ws.Cell(1, 1).Value = _multiLanguagesService.GetString("BatchRename.Parent");
            ws.Cell(1, 2).Value = _multiLanguagesService.GetString("BatchRename.Folder");
            ws.Cell(1, 3).Value = _multiLanguagesService.GetString("BatchRename.Zone");
            ws.Cell(1, 4).Value = _multiLanguagesService.GetString("BatchRename.NewFolder");
            ws.Cell(1, 5).Value = _multiLanguagesService.GetString("BatchRename.NewZone");
            ws.Cell(1, 6).Value = _multiLanguagesService.GetString("BatchRename.Id");
            int i = 1;
            foreach(var rena in ListRename)
            {
                i++;
                ws.Cell(i, 1).Value = rena.FolderArbo;
                ws.Cell(i, 2).Value = rena.FolderName;
                ws.Cell(i, 3).Value = rena.ZoneName;
                ws.Cell(i, 4).Value = rena.FolderNewName;
                ws.Cell(i, 5).Value = rena.ZoneNewName;
                ws.Cell(i, 6).Value = rena.Id;
            }
            for (int colNum = 1; colNum <= 5; colNum++)
            {
                ws.Column(colNum).AdjustToContents();
            }
            ws.Column(6).Hide();
            try
            {
                wb.SaveAs(this.FilePath);
            } catch (System.Exception ex)
            {
                res = false;
                AvertViewModel viewModel = IoC.Get<AvertViewModel>();
                viewModel.Title = this._multiLanguagesService.GetString("BatchRename.ErrTitle");
                viewModel.Description = ex.Message;
                viewModel.Message = this._multiLanguagesService.GetString("BatchRename.ErrMessage");
                viewModel.DisplayCancel = false;
                // The dialog task is not awaited, so the method returns false while the warning
                // may still be open.
                IoC.Get<IWindowManager>().ShowDialogAsync(viewModel);
            }
            base.NotifyOfPropertyChange("FileExist");
            base.NotifyOfPropertyChange("TroncatedFilePath");
            return res;
        }
        /// <summary>
        /// Rebuilds Datas from ListRename in list order; the Id is not copied into the grid.
        /// </summary>
        public void DisplayZoneData()
        {
            DisplayZoneDataInitTable();
            foreach (BatchRenameInfo info in ListRename)
            {
                object[] values = new object[5] { info.FolderArbo, info.FolderName, info.ZoneName, info.FolderNewName, info.ZoneNewName};
                Datas.Rows.Add(values);
            }
            DisplayZoneDataFinishTable();
        }

        private void DisplayZoneDataFinishTable()
        {
            Datas.AcceptChanges();
            OnPropertyChanged("Datas");
            OnPropertyChanged("DefaultView");
        }

        /// <summary>
        /// Replaces Datas with an empty table. The five localized headers must differ, because
        /// DataTable rejects duplicate column names.
        /// </summary>
        private void DisplayZoneDataInitTable()
        {
            this.Datas = new DataTable();
            this.Datas.Columns.Add(this._multiLanguagesService.GetString("BatchRename.Parent"), typeof(string));
            this.Datas.Columns.Add(this._multiLanguagesService.GetString("BatchRename.Folder"), typeof(string));
            this.Datas.Columns.Add(this._multiLanguagesService.GetString("BatchRename.Zone"), typeof(string));
            this.Datas.Columns.Add(this._multiLanguagesService.GetString("BatchRename.NewFolder"), typeof(string));
            this.Datas.Columns.Add(this._multiLanguagesService.GetString("BatchRename.NewZone"), typeof(string));
        }
        /// <summary>
        /// Lets the user choose another workbook, starting in the current file's folder; a
        /// cancelled dialog leaves FilePath as it is. The chosen file is only read later, by
        /// ReadExcel.
        /// </summary>
        public void SelectFile()
        {
            var dir = Path.GetDirectoryName(this.FilePath);
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog()
            {
                Multiselect = false,
                ReadOnlyChecked = true,
                Title = Title,
                Filter = _multiLanguagesService.GetString("BatchRename.Selector"),
                InitialDirectory = dir
            };
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }
            this.FilePath = openFileDialog.FileName;
            base.NotifyOfPropertyChange("FilePath");
            base.NotifyOfPropertyChange("FileExist");
            base.NotifyOfPropertyChange("TroncatedFilePath");
        }
        public void OpenFolder()
        {
            var dir = Path.GetDirectoryName(this.FilePath);
            
            // GetDirectoryName gives null for a root or null path, and then nothing is opened.
            if (dir == null)
            {
                return;
            }
            System.Diagnostics.Process.Start("explorer.exe", dir);
        }
        /// <summary>
        /// Loads the grid and ListRename from the workbook at FilePath, replacing what was shown. A
        /// missing file gives an empty grid instead of an error.
        /// </summary>
        public void ReadExcel()
        {
            DisplayZoneDataInitTable();
            this.ListRename = new List<BatchRenameInfo>();
            if (!this.FileExist)
            {
                DisplayZoneDataFinishTable();
                return;
            }
            // FileShare.ReadWrite lets the workbook be read while another program still holds it
            // open for writing.
            using (var streamins = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var workbook = new XLWorkbook(streamins))
                {
                    var worksheet = workbook.Worksheet(SheetName);
                    // Rows 2 to 20000 are scanned. A row with both folder and zone names empty is
                    // skipped rather than ending the scan, so blank rows between entries are
                    // allowed; rows past 20000 are ignored.
                    for (int rr = 2; rr <= 20000; ++rr)
                    {
                        if (worksheet.Cell(rr, 2).GetValue<string>() == "" && worksheet.Cell(rr, 3).GetValue<string>() == "")
                        {
                            continue;
                        }
                        
                        object[] values = new object[5] { worksheet.Cell(rr, 1).GetValue<string>(), worksheet.Cell(rr, 2).GetValue<string>(), worksheet.Cell(rr, 3).GetValue<string>(), worksheet.Cell(rr, 4).GetValue<string>(), worksheet.Cell(rr, 5).GetValue<string>()};
                        Datas.Rows.Add(values);
                        // The Id comes from hidden column 6 and is kept only in ListRename.
                        this.ListRename.Add(new BatchRenameInfo()
                        {
                            FolderArbo = worksheet.Cell(rr, 1).GetValue<string>(),
                            FolderName = worksheet.Cell(rr, 2).GetValue<string>(),
                            FolderNewName = worksheet.Cell(rr, 4).GetValue<string>(),
                            ZoneName = worksheet.Cell(rr, 3).GetValue<string>(),
                            ZoneNewName = worksheet.Cell(rr, 5).GetValue<string>(),
                            Id = worksheet.Cell(rr, 6).GetValue<string>()
                        });
                    }
                }

            }
            DisplayZoneDataFinishTable();
        }

        /// <summary>
        /// Sets the dialog result to false when no rows are loaded and to true otherwise; the rows
        /// are not changed here.
        /// </summary>
        public void Rename()
        {
            if (this.Datas == null || this.Datas.Rows.Count <= 0)
            {
                base.DialogResult = false;
                return;
            }
            base.DialogResult = true;
        }
    }
    /// <summary>
    /// One sheet row. Folder rows fill FolderArbo and the Folder names, while zone and plan rows
    /// fill only the Zone names. The new names start equal to the current ones, and Id holds the
    /// folder, zone or plan Id as text.
    /// </summary>
    public class BatchRenameInfo
    {
        public string FolderArbo { get; set; }
        public string FolderName { get; set; }
        public string ZoneName { get; set; }
        public string FolderNewName { get; set; }
        public string ZoneNewName { get; set; }
        public string Id { get; set; }
    }
}
