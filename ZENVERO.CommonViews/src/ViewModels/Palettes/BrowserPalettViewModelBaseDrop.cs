/*
 * Acts as the drag-and-drop target of a browser palette and accepts files dragged from the shell.
 * DragOver decides whether a drop is allowed and sets up an adorner showing how many files would
 * be copied, using the palette's colours. Drop turns the dropped paths into FileInfo objects and
 * hands them to the palette together with its current folder. Both methods turn the drop down when
 * the pointer is over a nested Border, leaving it to that inner element.
 */
using System.IO;
using System.Linq;
using System.Windows;
using ZENVERO.Models.Models;
using ZENVERO.Utils.Adorners;
using ZENVERO.Utils.ViewModels;
using GongSolutions.Wpf.DragDrop;
using ZENVERO.CommonViews.Views;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace ZENVERO.CommonViews.ViewModels.Palettes
{
    public class BrowserPalettViewModelBaseDrop : IDropTarget
{
       private BrowserPaletteViewModelBase _palette;
         public BrowserPalettViewModelBaseDrop(BrowserPaletteViewModelBase palette)
        {
            _palette = palette;
        }
        /// <summary>
        /// Hit-tests the point inside the target control: a Border under the pointer counts as a
        /// nested drop zone, and a null control never counts as nested.
        /// </summary>
        private bool IsDropNested(UIElement childControl, Point position)
        {
            if (childControl == null == true)
                return false;
            if (childControl.InputHitTest(position) is Border == true)
                return true;
            return false;
        }
        
         public void DragOver(IDropInfo dropInfo)
         {
         // In search mode the method returns before setting Effects, EffectText or the adorner.
         if (_palette.SearchMode)
            {
                return;
            }

            int fileCount = 0;
            string effectText = "";
            DataObject dataObject = dropInfo.Data as DataObject;
            if (dataObject == null)
            {
                dropInfo.NotHandled = true;
                return;
            }

            if( IsDropNested(dropInfo.VisualTarget,dropInfo.DropPosition )==true)
            {
                dropInfo.NotHandled = true;
                return;
            }

            if (dataObject != null)
            {
                // With autoconvert true, GetData reads the shell file list; for example, three
                // dragged files give fileCount 3, and the effect text is the name of the first
                // one, such as report.pdf.
                string[] files = (string[]) dataObject.GetData(DataFormats.FileDrop, true);
                if (files == null || files.Length == 0)
                {
                    fileCount = 0;
                }
                else
                {
                    effectText = (new  FileInfo(files.First()).Name);
                    fileCount = files.Length;
                }
            }

            dropInfo.EffectText = effectText;


            if (fileCount <= 0 )
            {
                dropInfo.Effects = DragDropEffects.None;
            }
            else 
            {
                dropInfo.Effects = DragDropEffects.Copy;
            }

            // The adorner reads its count and colours from static fields, so they are set here
            // before the adorner type is assigned.
            ListViewDragInAdorner.nbToBeMoved = fileCount;
            ListViewDragInAdorner.background = _palette.BackgroundColor;
            ListViewDragInAdorner.foreGround = _palette.TextColor ;
            dropInfo.DropTargetAdorner = typeof(ListViewDragInAdorner);
        }

        public void Drop(IDropInfo dropInfo)
        {
            if( IsDropNested(dropInfo.VisualTarget,dropInfo.DropPosition )==true)
            {
                dropInfo.NotHandled = true;
                return;
            }

            Folder currentFolder = _palette.CurrentFolder;

            DataObject dataObject = dropInfo.Data as DataObject;
            if (dataObject == null)
            {
                dropInfo.NotHandled = true;
                return;
            }
            string[] files = (string[])dataObject.GetData(DataFormats.FileDrop, true);

            // Each path is wrapped as a FileInfo; AddFiles is called only when at least one path
            // was dropped, and it receives the folder that was current when the drop happened.
            ObservableCollection<System.IO.FileInfo> droppedFiles = new ObservableCollection<System.IO.FileInfo>();
            foreach (string file in files)
            {
                droppedFiles.Add(new FileInfo(file));
            }
            if (droppedFiles.Any())
            {
                _palette.AddFiles(droppedFiles,currentFolder);
            }
        }
}
}
