/*
 * Builds and edits the blueprint layers of a folder's zoning: one master layer and a list of
 * secondary layers. Each source file is copied into the folder's cache directory, which comes from
 * _folderService using the project cache path from _projectService. The copy is named with the
 * file's base name plus the new Blueprint's Id, and the Blueprint keeps both the copy and the
 * source FileInfo. The edit methods keep the blueprints whose source is among the given files,
 * delete the cached copies of the rest when those copies sit beside the zoning's drawing file, and
 * copy in sources not yet present. Layers are changed in place on folder.Zoning, which must be set
 * before any call other than DeleteMasterPlan.
 */
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.Models.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZENVERO.BusinessLogic.Services
{
    public class LayerService : ILayerService
    {
        private readonly IFolderService _folderService;
        private readonly IProjectService _projectService;
        public LayerService(IFolderService folderService, IProjectService projectService)
        {
            this._folderService = folderService;
            this._projectService = projectService;
        }

        public Layer AddLayer(Project project, Folder folder, string name, IEnumerable<FileInfo> files)
        {
            string ProjectPath = _projectService.GetCachePath(project);
            // Path.Combine with a single argument returns it unchanged, so folderDir is just the
            // folder's cache path.
            string folderDir = Path.Combine(_folderService.GetCachePath(ProjectPath, folder));
            SecondaryLayer layer = new SecondaryLayer { Name = name, IsSelected = true };

            foreach (FileInfo file in files)
            {
                string filenameOnly = Path.GetFileNameWithoutExtension(file.Name);
                string fileExtension = Path.GetExtension(file.Name);

                Blueprint blueprint = new Blueprint();

                // Unlike SetMasterPlan and the edit methods, no old id token is stripped from the
                // name, so the copy of an already-renamed file keeps both tokens.
                string finalFilename = Path.Combine(folderDir, filenameOnly + " " + blueprint.Id + fileExtension);
                // File.Copy without the overwrite flag throws if the target name already exists,
                // which would leave the layer unadded.
                File.Copy(file.FullName, finalFilename);
                blueprint.FileInfo = new FileInfo(finalFilename);

                blueprint.OriginalFileInfo = file;
                layer.blueprints.Add(blueprint);
            }

            // The layer is attached only after every file is copied, so a failed copy leaves
            // Zoning unchanged, though the earlier copies stay on disk.
            folder.Zoning.SecondaryLayers.Add(layer);
            return layer;
        }

        /// <summary>
        /// Does nothing when there is no zoning or no master layer. Otherwise all secondary layers
        /// are removed from the model too, but none of their cached files are deleted.
        /// </summary>
        public void DeleteMasterPlan(Folder folder)
        {
            if (folder.Zoning != null)
            {
                if (folder.Zoning.MasterLayer != null)
                {
                    // ToArray takes a snapshot because DeleteSecondaryLayer removes items from
                    // this same list, and changing a list while a foreach runs over it throws.
                    foreach (var secondaryLyr in folder.Zoning.SecondaryLayers.ToArray())
                    {
                        DeleteSecondaryLayer(folder, secondaryLyr);
                    }
                    folder.Zoning.MasterLayer = null;
                }
            }
        }

        public void RenameLayer(Layer layer, string newName)
        {
            layer.Name = newName;
        }

        /// <summary>
        /// Returns the files behind the master layer's blueprints, falling back to the current
        /// cache directory when a stored path no longer exists. Blueprints found in neither place
        /// are skipped, so the result can be shorter than the blueprint list.
        /// </summary>
        public List<FileInfo> GetMasterLayerBlueprintsRealPath(Project project, Folder folder, Zoning zoning)
        {
            List<FileInfo> nFileInfos = new List<FileInfo>();
            string ProjectPath = _projectService.GetCachePath(project);
            string folderDir = Path.Combine(_folderService.GetCachePath(ProjectPath, folder));
            foreach (var item in zoning.MasterLayer.blueprints)
            {
                if (item.FileInfo.Exists)
                {
                    nFileInfos.Add(item.FileInfo);
                }
                else
                {
                    // Only the file name is reused, so a copy made under an older cache path is
                    // still found after the folder's cache directory changes.
                    string nFilePath = Path.Combine(folderDir, item.FileInfo.Name);
                    if (File.Exists(nFilePath))
                    {
                        nFileInfos.Add(new FileInfo(nFilePath));
                    }
                }
            }
            return nFileInfos;
        }

        public void DeleteSecondaryLayer(Folder folder, SecondaryLayer secondaryLayer)
        {
            folder.Zoning.SecondaryLayers.Remove(secondaryLayer);
        }

        /// <summary>
        /// Renames the layer, then brings its blueprints in line with files: blueprints whose
        /// source is missing from files are removed, and sources not yet present are copied in.
        /// </summary>
        public void EditLayer(Project project, Folder folder, SecondaryLayer secondaryLayer, string name, List<FileInfo> files)
        {

            string ProjectPath = _projectService.GetCachePath(project);
            string folderDir = Path.Combine(_folderService.GetCachePath(ProjectPath, folder));
            secondaryLayer.Name = name;
            List<Blueprint> blueprintToRemove = new List<Blueprint>();
            foreach (Blueprint file in secondaryLayer.blueprints)
            {
                // FileInfo doesn't override Equals, so Contains and the == check below match only
                // the very same FileInfo objects held in OriginalFileInfo, not equal paths.
                if (!files.Contains(file.OriginalFileInfo))
                {
                    blueprintToRemove.Add(file);
                }
            }
            foreach (Blueprint blueprint in blueprintToRemove)
            {
                secondaryLayer.blueprints.Remove(blueprint);

                bool res = File.Exists(blueprint.FileInfo.FullName);
                if (res == true)
                {
                    // The cached copy is deleted only when it sits in the same directory as the
                    // zoning's drawing file, and the directory names are compared without regard
                    // to case. Otherwise it is only dropped from the layer.
                    if (Path.GetDirectoryName(blueprint.FileInfo.FullName).Equals(Path.GetDirectoryName(folder.Zoning.DrawingFile.FullName), StringComparison.InvariantCultureIgnoreCase))
                    {
                        try
                        {
                            blueprint.FileInfo.Delete();
                        }
                        catch
                        {
                            //Revit still using the file
                        }
                    }
                }

            }

            foreach (FileInfo file in files)
            {
                string filenameOnly = Path.GetFileNameWithoutExtension(file.Name);
                string fileExtension = Path.GetExtension(file.Name);

                // When the last space-separated token yields a non-empty result from
                // GuidUtils.RetrieveGuid, that token is dropped so the new Id replaces it rather
                // than adding to it; for example "Plan A <token>" becomes "Plan A", and the copy
                // is named "Plan A <new Id>".
                string[] splitted = filenameOnly.Split(' ');
                if (!string.IsNullOrEmpty(GuidUtils.RetrieveGuid(splitted.Last())))
                {
                    filenameOnly = string.Join(" ", splitted.Take(splitted.Length - 1));
                    // A name that was only that token would become empty, so the folder name is
                    // used as the base instead.
                    if (string.IsNullOrEmpty(filenameOnly))
                    {
                        filenameOnly = folder.Name;
                    }
                }

                // Sources already in the layer are skipped, so each kept blueprint retains its
                // existing copy and Id.
                bool alreadyAdded = false;
                foreach (var blueprint in secondaryLayer.blueprints)
                {
                    if (blueprint.OriginalFileInfo == file)
                    {
                        alreadyAdded = true;
                        break;
                    }
                }

                if (!alreadyAdded)
                {
                    Blueprint blueprint = new Blueprint();
                    string finalFilename = Path.Combine(folderDir, filenameOnly + " " + blueprint.Id + fileExtension);
                    File.Copy(file.FullName, finalFilename);
                    blueprint.OriginalFileInfo = file;
                    blueprint.FileInfo = new FileInfo(finalFilename);
                    secondaryLayer.blueprints.Add(blueprint);
                }
            }
        }

        /// <summary>
        /// Builds a new master layer from all the given files and replaces any current one. The old
        /// layer's blueprints and files are neither compared nor deleted.
        /// </summary>
        public void SetMasterPlan(Project project, Folder folder, IEnumerable<FileInfo> files)
        {
            string ProjectPath = _projectService.GetCachePath(project);
            string folderDir = Path.Combine(_folderService.GetCachePath(ProjectPath, folder));
            MasterLayer layer = new MasterLayer();

            foreach (FileInfo file in files)
            {
                string filenameOnly = Path.GetFileNameWithoutExtension(file.Name);

                string[] splitted = filenameOnly.Split(' ');
                if (!string.IsNullOrEmpty(GuidUtils.RetrieveGuid(splitted.Last())))
                {
                    filenameOnly = string.Join(" ", splitted.Take(splitted.Length - 1));
                    if (string.IsNullOrEmpty(filenameOnly))
                    {
                        filenameOnly = folder.Name;
                    }
                }

                string fileExtension = Path.GetExtension(file.Name);
                Blueprint blueprint = new Blueprint();
                // Trim removes the leading space that would appear if the base name came out
                // empty.
                string target = Path.Combine(folderDir, (filenameOnly + " " + blueprint.Id + fileExtension).Trim());
                File.Copy(file.FullName, target);
                blueprint.OriginalFileInfo = file;
                blueprint.FileInfo = new FileInfo(target);
                layer.blueprints.Add(blueprint);
            }
            // As in AddLayer, the zoning changes only after every copy has succeeded.
            folder.Zoning.MasterLayer = layer;
        }



        /// <summary>
        /// Works like EditLayer but on the existing master layer, which must not be null. Unlike
        /// SetMasterPlan, it keeps and reuses matching blueprints instead of copying every file
        /// again.
        /// </summary>
        public void EditMasterPlan(Project project, Folder folder, List<FileInfo> files)
        {
            string ProjectPath = _projectService.GetCachePath(project);
            string folderDir = Path.Combine(_folderService.GetCachePath(ProjectPath, folder));
            MasterLayer layer = folder.Zoning.MasterLayer;
            List<Blueprint> blueprintToRemove = new List<Blueprint>();
            foreach (Blueprint file in layer.blueprints)
            {
                // Matching is by FileInfo reference, so callers must pass back the same objects
                // taken from OriginalFileInfo to keep those blueprints.
                if (!files.Contains(file.OriginalFileInfo))
                {
                    blueprintToRemove.Add(file);
                }
            }
            foreach (Blueprint blueprint in blueprintToRemove)
            {
                layer.blueprints.Remove(blueprint);

                bool res = File.Exists(blueprint.FileInfo.FullName);
                if (res == true)
                {
                    // Deletion follows the same same-directory-as-drawing rule as in EditLayer,
                    // and a failed delete is ignored.
                    if (Path.GetDirectoryName(blueprint.FileInfo.FullName).Equals(Path.GetDirectoryName(folder.Zoning.DrawingFile.FullName), StringComparison.InvariantCultureIgnoreCase))
                    {
                        try
                        {
                            blueprint.FileInfo.Delete();
                        }
                        catch
                        {
                            //Revit Still using the file
                        }
                    }
                }
            }

            foreach (FileInfo file in files)
            {
                string filenameOnly = Path.GetFileNameWithoutExtension(file.Name);
                string fileExtension = Path.GetExtension(file.Name);

                string[] splitted = filenameOnly.Split(' ');
                // The same id-token stripping as in EditLayer applies, with the folder name used
                // when nothing else remains.
                if (!string.IsNullOrEmpty(GuidUtils.RetrieveGuid(splitted.Last())))
                {
                    filenameOnly = string.Join(" ", splitted.Take(splitted.Length - 1));
                    if (string.IsNullOrEmpty(filenameOnly))
                    {
                        filenameOnly = folder.Name;
                    }
                }

                bool alreadyAdded = false;
                foreach (var blueprint in layer.blueprints)
                {
                    if (blueprint.OriginalFileInfo == file)
                    {
                        alreadyAdded = true;
                        break;
                    }
                }

                if (!alreadyAdded)
                {
                    Blueprint blueprint = new Blueprint();
                    // No Trim is applied here, unlike in SetMasterPlan.
                    string finalFilename = Path.Combine(folderDir, filenameOnly + " " + blueprint.Id + fileExtension);
                    File.Copy(file.FullName, finalFilename);
                    blueprint.OriginalFileInfo = file;
                    blueprint.FileInfo = new FileInfo(finalFilename);
                    layer.blueprints.Add(blueprint);
                }
            }
        }

    }
}
