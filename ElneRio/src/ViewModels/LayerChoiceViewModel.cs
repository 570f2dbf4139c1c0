/*
 * Backs a dialog where the user ticks which layers apply to each zoning. The choices are held in a
 * DataTable: first the zoning name, then a selection bool column, a master bool column and one
 * bool column per layer. InitData builds the table from LayerChoiceList items. The Change methods
 * rebuild every row with new check values and raise a change notification for Datas. RestitData
 * copies the ticks back into the same LayerChoiceList objects. InitData must run before the other
 * data methods, since they all read Datas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Caliburn.Micro;
using ZENVERO.Languages.Services.Interfaces;
using Attribute = System.Attribute;
using ZENVERO.Utils.ViewModels;
using System.Collections.ObjectModel;
using System.Data;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.LayerManager;

namespace ElneRio.ViewModels
{
    public class LayerChoiceViewModel : ViewModelBase
    {
        public readonly IMultiLanguagesService _multiLanguagesService;

        public string Title
        {
            get;
            set;
        }

        public DataTable Datas { get; set; }

        public LayerChoiceViewModel(IWindowManager windowManager, IMultiLanguagesService multiLanguagesService) : base(windowManager)
        {
            _multiLanguagesService = multiLanguagesService;
        }

        /// <summary>
        /// Values fill columns in order: the name, then the selection column, then each
        /// SelectedLayers entry from the master column on. For example, a zoning named Z1 with
        /// SelectedLayers [false, true] gives the row {Z1, true, false, true}.
        /// </summary>
        public void InitData(List<LayerChoiceList> layerChoiceList, List<string> layerList)
        {
            Datas = new DataTable();
            Datas.Columns.Add(_multiLanguagesService.GetString("LayerChoice.ColFolder"), typeof(string));
            Datas.Columns.Add(_multiLanguagesService.GetString("LayerChoice.ColSel"), typeof(bool));
            Datas.Columns.Add(_multiLanguagesService.GetString("LayerChoice.ColMaster"), typeof(bool));

            foreach (var layer in layerList)
            {
                Datas.Columns.Add(layer, typeof(bool));
            }

            // A top row keyed by an empty string comes first, with true in every cell it fills.
            // Its length follows the first zoning's SelectedLayers, so an empty layerChoiceList
            // makes First throw InvalidOperationException.
            var row = new object[] { "", true  };
            foreach (bool? val in layerChoiceList.First().SelectedLayers)
            {
                row = row.Append(true).ToArray();
            }
            Datas.Rows.Add(row);

            foreach (var zoning in layerChoiceList)
            {
                // The selection column starts as true for every zoning.
                row = new object[] { zoning.ZoningName, true };
                foreach (bool? val in zoning.SelectedLayers)
                {
                    row = row.Append(val).ToArray();
                }

                Datas.Rows.Add(row);
            }

            Datas.AcceptChanges();
        }

        /// <summary>
        /// Sets every bool cell in every row to chk, the empty-keyed top row included. It keeps
        /// only the key and writes null for any cell that does not hold a bool. New values are
        /// gathered before Datas.Rows.Clear, which removes the rows they are read from.
        /// </summary>
        public void ChangeAll(bool chk)
        {
            Collection<object[]> newDatas = new Collection<object[]>();

            foreach (DataRow dataRow in Datas.Rows)
            {
                // The key is the text of the first cell, so the top row's key is an empty string.
                string key = dataRow.ItemArray.First().ToString();
                var row = new object[] { key };
                for (int i = 1; i < dataRow.ItemArray.Count(); i++)
                {
                    if (dataRow.ItemArray[i] is bool)
                    {
                        row = row.Append(chk).ToArray();
                    }
                    else
                    {
                        row = row.Append(null).ToArray();
                    }
                }

                newDatas.Add(row);
            }

            Datas.Rows.Clear();
            foreach (object[] values in newDatas)
            {
                Datas.Rows.Add(values);
            }
            Datas.AcceptChanges();

            OnPropertyChanged("Datas");
        }
        /// <summary>
        /// colIndex is a position in ItemArray, so 2 is the master column and 3 the first layer
        /// column; 0 is never matched because the loop starts at 1. In every row, a cell at that
        /// position is set to chk only if it already holds a bool, and every non-bool cell becomes
        /// null.
        /// </summary>
        public void ChangeCol(int colIndex, bool chk)
        {
            Collection<object[]> newDatas = new Collection<object[]>();

            foreach (DataRow dataRow in Datas.Rows)
            {
                string key = dataRow.ItemArray.First().ToString();
                var row = new object[] { key };
                for (int i = 1; i < dataRow.ItemArray.Count(); i++)
                {
                    if (dataRow.ItemArray[i] is bool)
                    {
                        if (i == colIndex)
                            row = row.Append(chk).ToArray();
                        else
                            row = row.Append(dataRow.ItemArray[i]).ToArray();
                    }
                    else
                    {
                        row = row.Append(null).ToArray();
                    }
                }

                newDatas.Add(row);
            }

            Datas.Rows.Clear();
            foreach (object[] values in newDatas)
            {
                Datas.Rows.Add(values);
            }

            Datas.AcceptChanges();

            OnPropertyChanged("Datas");
        }
        /// <summary>
        /// Sets every bool cell of each row whose key equals rowKey to chk. An empty string targets
        /// the top row, and when several zonings share a name, all of them change. Other rows are
        /// copied as they are, so only matching rows have their non-bool cells turned into null.
        /// </summary>
        public void ChangeRow(string rowKey, bool chk)
        {
            Collection<object[]> newDatas = new Collection<object[]>();

            foreach (DataRow dataRow in Datas.Rows)
            {
                string key = dataRow.ItemArray.First().ToString();
                var row = new object[] { key };
                if (key == rowKey)
                {
                    for (int i = 1; i < dataRow.ItemArray.Count(); i++)
                    {
                        if (dataRow.ItemArray[i] is bool)
                        {
                            row = row.Append(chk).ToArray();
                        }
                        else
                        {
                            row = row.Append(null).ToArray();
                        }
                    }
                }
                else
                {
                    for (int i = 1; i < dataRow.ItemArray.Count(); i++)
                    {
                        row = row.Append(dataRow.ItemArray[i]).ToArray();
                    }
                }
                newDatas.Add(row);
            }

            Datas.Rows.Clear();
            foreach (object[] values in newDatas)
            {
                Datas.Rows.Add(values);
            }
            Datas.AcceptChanges();

            OnPropertyChanged("Datas");
        }
        /// <summary>
        /// Flips the bool at colIndex in each row keyed rowKey and leaves that row's other bool
        /// cells alone. For example, {Z1, true, false, true} with colIndex 2 becomes {Z1, true,
        /// true, true}.
        /// </summary>
        public void ChangeCell(string rowKey, int colIndex)
        {
            Collection<object[]> newDatas = new Collection<object[]>();

            foreach (DataRow dataRow in Datas.Rows)
            {
                string key = dataRow.ItemArray.First().ToString();
                var row = new object[] { key };
                if (key == rowKey)
                {
                    // This is read for every matching row before the loop, so a colIndex past the
                    // row's end throws IndexOutOfRangeException. The cast below is only reached
                    // when the cell holds a bool.
                    object value = dataRow.ItemArray[colIndex];
                    for (int i = 1; i < dataRow.ItemArray.Count(); i++)
                    {
                        if (dataRow.ItemArray[i] is bool)
                        {
                            if (i == colIndex)
                                row = row.Append(!(bool)value).ToArray();
                            else
                                row = row.Append(dataRow.ItemArray[i]).ToArray();
                        }
                        else
                        {
                            row = row.Append(null).ToArray();
                        }
                    }
                }
                else
                {
                    for (int i = 1; i < dataRow.ItemArray.Count(); i++)
                    {
                        row = row.Append(dataRow.ItemArray[i]).ToArray();
                    }
                }
                newDatas.Add(row);
            }

            Datas.Rows.Clear();
            foreach (object[] values in newDatas)
            {
                Datas.Rows.Add(values);
            }
            Datas.AcceptChanges();

            OnPropertyChanged("Datas");
        }
        /// <summary>
        /// Writes the table back into the zonings by name, replacing each matching zoning's
        /// SelectedLayers with the cells from index 2 on, which mirrors how InitData laid them out.
        /// The selection column at index 1 is not written back. Rows with an empty key, such as the
        /// top row, are skipped, and zonings without a row keep their old list. A non-bool cell
        /// comes back as null, so {Z1, true, false, true} restores [false, true].
        /// </summary>
        public void RestitData(List<LayerChoiceList> layerChoiceList)
        {
            foreach (DataRow row in Datas.Rows)
            {
                string key = row.ItemArray.First().ToString();
                if (!string.IsNullOrEmpty(key))
                {
                    foreach (var zoning in layerChoiceList)
                    {
                        if (key == zoning.ZoningName)
                        {
                            zoning.SelectedLayers.Clear();
                            for (int i = 2; i < row.ItemArray.Count(); i++)
                            {
                                if (row.ItemArray[i] is bool)
                                {
                                    zoning.SelectedLayers.Add((bool)row.ItemArray[i]);
                                }
                                else
                                {
                                    zoning.SelectedLayers.Add(null);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets DialogResult to false, while Ok below sets it to true.
        /// </summary>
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
    /// One zoning's choices. SelectedLayers starts as an empty list, and its entries line up with
    /// the table columns from the master column on.
    /// </summary>
    public class LayerChoiceList
    {
        public string ZoningId { get; set; }
        public string ZoningName { get; set; }
        public List<bool?> SelectedLayers { get; set; } = new List<bool?>();
    }
}
