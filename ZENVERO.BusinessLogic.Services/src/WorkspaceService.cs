/*
 * Loads an organisation's workspace tree and keeps a per-organisation selection of workspace ids
 * on disk. The public GetAllWorkspaces starts a recursive walk in which the private overload
 * fetches one level. For each workspace flagged HasChildren, CompleteWorkspace fetches the next
 * level through the same overload and links the children to their parent. Requests are awaited one
 * after another, depth first. The three selection methods share one file path built by
 * GetSaveFileName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using ZENVERO.BusinessLogic.Extensions;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Enums;
using Newtonsoft.Json;

namespace ZENVERO.BusinessLogic.Services
{
  public class WorkspaceService : IWorkspaceService
  {
    #region Attributes
    private readonly IPluginContextService _pluginContextService;
    private readonly IMapper _mapper;
    private readonly IUserService _userService;
    private readonly IReadDataFromMicroServices _readDataFromMicroServices;
    private readonly IFC1Logger _fc1Logger;
    #endregion

    #region Constructors
    public WorkspaceService(IPluginContextService pluginContextService, IMapper mapper, IReadDataFromMicroServices readDataFromMicroServices, IUserService userService, IFC1Logger fc1Logger)
    {
      this._pluginContextService = pluginContextService;
      this._mapper = mapper;
      this._userService = userService;
      this._readDataFromMicroServices = readDataFromMicroServices;
      this._fc1Logger = fc1Logger;
    }
    #endregion

    #region Methods

    public async Task<IEnumerable<Workspace>> GetAllWorkspaces(Organization organization, string token)
    {
      this._fc1Logger.Information(FC1LoggerForWhat.Elastic, "WorkspaceService/GetAllWorkspaces");
      IEnumerable<Workspace> workspaces = await this.GetAllWorkspaces(organization, token, null);
      // Count() here counts only top-level workspaces, not their descendants.
      this._fc1Logger.Information(FC1LoggerForWhat.Elastic, $"WorkspaceService/GetAllWorkspaces found {workspaces.Count()} workspaces ");
      return workspaces;
    }

    private async Task<IEnumerable<Workspace>> GetAllWorkspaces(Organization organization, string token, Workspace parent)
    {
      List<Workspace> workspaces = new List<Workspace>();
      string url;
      // A null parent fills the second placeholder with an empty string; otherwise it carries the
      // parent's id.
      if (parent == null)
      {
        url = string.Format(this._pluginContextService.GetApiEndPoint("apiGetWorkspacesEndPoint"), organization.Id, "");
      }
      else
      {
        url = string.Format(this._pluginContextService.GetApiEndPoint("apiGetWorkspacesEndPoint"), organization.Id, parent.Id);
      }

      string response = await this._readDataFromMicroServices.GetDatas(url, token, "workspaces");
      // A null response leaves this level empty. Otherwise the DTOs are mapped and sorted by Name
      // before any children are fetched.
      if (response != null)
      {
        List<WorkspaceDto> dtos = JsonConvert.DeserializeObject<List<WorkspaceDto>>(response);
        workspaces = dtos.Select(e => this._mapper.Map<Workspace>(e)).OrderBy(e => e.Name).ToList();
      }

      foreach (Workspace workspace in workspaces)
      {
        if (workspace.HasChildren)
        {
          await this.CompleteWorkspace(organization, token, workspace);
        }
      }

      return workspaces;
    }

    private async Task CompleteWorkspace(Organization organization, string token, Workspace workspace)
    {
      IEnumerable<Workspace> children = await this.GetAllWorkspaces(organization, token, workspace);
      // Children is replaced rather than appended to, so calling this again does not duplicate
      // entries.
      workspace.Children = new List<Workspace>();

      foreach (Workspace child in children)
      {
        child.Parent = workspace;
        workspace.Children.Add(child);
      }
    }


    /// <summary>
    /// Writes one GUID string per line, replacing any earlier file, and creates the temp directory
    /// if it is missing. An empty list leaves an empty file, which ReadSelected turns into an empty
    /// list rather than null.
    /// </summary>
    public void SaveSelected(Organization orga, List<Guid> selected)
    {
      var filename = GetSaveFileName(orga);
      if (File.Exists(filename))
      {
        File.Delete(filename);
      }
      Directory.CreateDirectory(Path.GetDirectoryName(filename));
      File.WriteAllLines(filename, selected.Select(g => g.ToString()).ToArray());
    }

    public List<Guid> ReadSelected(Organization orga)
    {
      var filename = GetSaveFileName(orga);
      if (File.Exists(filename))
      {
        // Guid.Parse throws a FormatException on any line that is not a GUID.
        return File.ReadLines(filename).Select(s => Guid.Parse(s)).ToList();
      }
      // Null means no saved selection, which is different from an empty saved selection.
      return null;
    }

    public void DeleteSelected(Organization orga)
    {
      var filename = GetSaveFileName(orga);
      if (File.Exists(filename))
      {
        File.Delete(filename);
      }
    }

    private string GetSaveFileName(Organization orga)
    {
      var tempDir = this._pluginContextService.GetTempPath();
      // For example, an organisation whose Id is abc maps to abc.sav inside the directory returned
      // by GetTempPath().
      var filename = orga.Id + ".sav";
      return Path.Combine(tempDir, filename);
    }
    #endregion
  }
}
