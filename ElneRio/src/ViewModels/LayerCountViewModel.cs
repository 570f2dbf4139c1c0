/*
 * Backs a dialog that shows per-zoning counts in a DataTable: after the name column come int
 * columns for the zone, the master and each layer, optionally limited to zonings flagged HasDiff.
 * The list-taking InitData stores the zonings and a copy of the layer names. The parameterless
 * InitData then rebuilds the whole table from them. It can be called again, for example after
 * ShowDiffOnly changes, and raises change notifications for Datas and DefaultView.
 */
using System.ComponentModel;
using System.Linq;
using System.Text;
using Caliburn.Micro;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.GraphicsInterface;
using System.Collections.Generic;
using System.Data;
using ZENVERO.Utils.ViewModels;
using ZENVERO.Languages.Services.Interfaces;

namespace ElneRio.ViewModels
{
    public class LayerCountViewModel : ViewModelBase, INotifyPropertyChanged
    {
        public readonly IMultiLanguagesService _multiLanguagesService;
        public string Title
        {
            get;
            set;
        }
        public DataTable Datas { get; set; }
        private List<LayerCountList> LayerCountList { get; set; }
        private List<string> LayerList { get; set; }
        /// <summary>
        /// Filter switch read by InitData. Only false shows every zoning, so null acts like true
        /// and keeps just the zonings with HasDiff set.
        /// </summary>
        public bool? ShowDiffOnly { get; set; } = false;
        public LayerCountViewModel(IWindowManager windowManager, IMultiLanguagesService multiLanguagesService) : base(windowManager)
        {
            _multiLanguagesService = multiLanguagesService;
        }
        public void InitData(List<LayerCountList> layerCountList, List<string> layerList)
        {
            // The zoning list is kept by reference, while the layer names are copied into a new
            // list.
            LayerCountList = layerCountList;
                
            LayerList = new List<string>();
            LayerList.AddRange(layerList);

            InitData();
        }
        /// <summary>
        /// Needs LayerList and LayerCountList set by the other overload first, or the foreach loops
        /// meet null and throw NullReferenceException. Each row is the name, then ZoningCount, then
        /// each LayerCount value, so LayerCount's first entry fills the master column.
        /// </summary>
        public void InitData()
        {
            Datas = new DataTable();
            Datas.Reset();
            Datas.Columns.Add(_multiLanguagesService.GetString("LayerCount.ColFolder"), typeof(string));
            Datas.Columns.Add(_multiLanguagesService.GetString("LayerCount.ColZone"), typeof(int));
            Datas.Columns.Add(_multiLanguagesService.GetString("LayerCount.ColMaster"), typeof(int));

            foreach (string layer in LayerList)
            {
                Datas.Columns.Add(layer, typeof(int));
            }

            foreach (var zoning in LayerCountList)
            {
                if (ShowDiffOnly == false || zoning.HasDiff)
                {
                    var row = new object[] { zoning.ZoningName };

                    row = row.Append(zoning.ZoningCount).ToArray();

                    foreach (int? val in zoning.LayerCount)
                    {
                        row = row.Append(val).ToArray();
                    }

                    Datas.Rows.Add(row);
                }
            }
            Datas.AcceptChanges();

            OnPropertyChanged("Datas");
            OnPropertyChanged("DefaultView");
        }
        public void Abort()
        {
            DialogResult = false;
        }

        public void Ok()
        {
            DialogResult = true;
        }
    }

    /// <summary>
    /// One zoning's counts. LayerCount starts empty, and its entries fill the table from the master
    /// column on.
    /// </summary>
    public class LayerCountList
    {
        public string ZoningId { get; set; }
        public string ZoningName { get; set; }
        public int ZoningCount { get; set; }
        public bool HasDiff { get; set; }
        public List<int?> LayerCount { get; set; } = new List<int?>();
    }
}
