/*
 * Declares layer operations on a project folder: adding, editing, renaming and deleting secondary
 * layers, and setting, editing, deleting and resolving the master plan, with files passed as
 * FileInfo collections. Only AddLayer and GetMasterLayerBlueprintsRealPath return a value.
 */
using ZENVERO.Models.Models;
using System.Collections.Generic;
using System.IO;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface ILayerService
    {
        Layer AddLayer(Project project, Folder folder, string name, IEnumerable<FileInfo> files);
        void DeleteSecondaryLayer(Folder folder, SecondaryLayer secondaryLayer);
        void EditLayer(Project project, Folder folder, SecondaryLayer secondaryLayer, string name, List<FileInfo> files);
        void SetMasterPlan(Project project, Folder folder, IEnumerable<FileInfo> files);
        void EditMasterPlan(Project project, Folder folder, List<FileInfo> files);
        void DeleteMasterPlan(Folder folder);
        void RenameLayer(Layer layer, string newName);
        List<FileInfo> GetMasterLayerBlueprintsRealPath(Project project, Folder folder, Zoning zoning);
    }
}
