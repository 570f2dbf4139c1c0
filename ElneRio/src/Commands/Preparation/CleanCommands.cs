/*
 * Registers AutoCAD commands in the "Clean" and "Colors" groups, where each public command passes
 * a private worker to CommandsManager.Run along with a CommandContext. Each worker receives the
 * active Document and forwards its Database to a cleaning or colour service. The services are
 * resolved from Caliburn.Micro's IoC in the constructors and shared by every command of the
 * instance. FScale is the one interactive worker: it asks for a target size, measures a reference
 * the user picks, and scales the drawing by their ratio. It then flags the current folder's zoning
 * as measured and saves it.
 */
using System;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Caliburn.Micro;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Models;
using ZENVERO.Languages.Services.Interfaces;
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Acad.Utils;
using Autodesk.AutoCAD.EditorInput;

namespace ElneRio.Commands.Preparation;

public class CleanCommands
{
    #region Attributes

    private readonly IDrawingCleanService _drawingCleanService;
    private readonly IMultiLanguagesService _multiLanguagesService;
    private readonly IContextService _contextService;
    private readonly IZoningService _zoningService;
 
    #endregion Attributes

    #region Constructors

    /// <summary>
    /// All four services are resolved once here, so every command on this instance uses the same
    /// service objects.
    /// </summary>
    public CleanCommands()
    {
        _drawingCleanService = IoC.Get<IDrawingCleanService>();
        _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
        _contextService = IoC.Get<IContextService>();
        _zoningService = IoC.Get<IZoningService>();
    }

    #endregion Constructors

    #region Command Methods

    private bool Clean(Document document)
    {
        _drawingCleanService.ProcessClean(document.Database);
        return true;
    }
    
    [CommandMethod("Clean", "FCCLEAN", CommandFlags.Modal)]
    public void CleanCommand()
    {
        CommandsManager.Run(Clean, CommandContext.NoDocLock);
    }
    
    private bool HatchClean(Document document)
    {
        _drawingCleanService.ProcessHatchClean(document.Database);
        return true;
    }
    
    [CommandMethod("Clean", "FCHATCHCLEAN", CommandFlags.Modal)]
    public void HatchCleanCommand()
    {
        CommandsManager.Run(HatchClean, CommandContext.Quiet);
    }

    private bool LineWeightClean(Document document)
    {
        // The target lineweight is fixed at LineWeight009 (0.09 mm), and the user is not prompted
        // for it.
        _drawingCleanService.ProcessLineWeightCleanCommand(document.Database, LineWeight.LineWeight009);
        return true;
    }
    
    [CommandMethod("Clean", "FCLINEWEIGHTCLEAN", CommandFlags.Modal)]
    public void LineWeightCleanCommand()
    {
        CommandsManager.Run(LineWeightClean, CommandContext.Quiet);
    }

    private bool RemoveEntities(Document document)
    {
        // SelectImplied reads the pickfirst selection made before the command started. If nothing
        // was preselected, the status is not OK, nothing is removed, and the worker still returns
        // true.
        PromptSelectionResult selection = document.Editor.SelectImplied();
        if (selection.Status == PromptStatus.OK)
        {
            var ids = selection.Value.GetObjectIds();
            _drawingCleanService.ProcessRemoveEntities(document.Database, ids);
        }
        return true;
    }
    
    /// <summary>
    /// UsePickSet, rather than Modal, keeps the preselection available to SelectImplied in
    /// RemoveEntities.
    /// </summary>
    [CommandMethod("Clean", "FCENTITIESDELETE", CommandFlags.UsePickSet)]
    public void RemoveEntitiesCommand()
    {
        CommandsManager.Run(RemoveEntities, CommandContext.NoDocLock);
    }

    private bool RemoveLayouts(Document document)
    {
        _drawingCleanService.ProcessRemoveLayouts(document.Database);
        return true;
    }
    
    [CommandMethod("Clean", "FCLAYOUTSDELETE", CommandFlags.Modal)]
    public void RemoveLayoutsCommand()
    {
        CommandsManager.Run(RemoveLayouts, CommandContext.NoDocLock);
    }

    private bool WipeoutClean(Document document)
    {
        _drawingCleanService.ProcessWipeoutClean(document.Database);
        return true;
    }
    
    [CommandMethod("Clean", "FCWIPEOUT", CommandFlags.Modal)]
    public void WipeoutCleanCommand()
    {
        CommandsManager.Run(WipeoutClean, CommandContext.Quiet);
    }
    
    private bool FScale(Document document)
    {
        // Asks for the size the measured reference should have after scaling.
        var sizeInput = document.GetSizeInputValue(_multiLanguagesService.GetString($"Commands.Enter.Quotation"));
        // After Esc there is no typed value to scale to.
        if (sizeInput.Status != PromptStatus.OK)
            return true;
        var ratio = sizeInput.Value;
        
        // The user picks the reference to measure, and a result within 0.01 of -1 means no
        // measurement was taken, so the drawing is left unscaled.
        var measure = EditorUtils.MeasureBeforeScale(document.Database, document.Editor, 
            _multiLanguagesService.GetString($"Commands.Select.Quotation"));
        
        if (Math.Abs(measure - (-1)) < 0.01) 
            return true;
        
        // The factor is target over measured: typing 500 for a reference that measures 250 scales
        // by 2, and typing 100 for one that measures 400 scales by 0.25.
        _drawingCleanService.ProcessFScale(document.Database, ratio / measure);
        // Zoning is only updated when a folder with a zoning is current; otherwise the drawing is
        // scaled and nothing else changes.
        if (_contextService.CurrentFolder != null && _contextService.CurrentFolder.Zoning != null)
        {
            var zoning = _contextService.CurrentFolder.Zoning;

            if (zoning != null)
            {
                // The flag is set before Save so that the saved zoning records the measure, and
                // text style heights are adjusted only after the geometry has been rescaled.
                zoning.HasValidMeasure = true;
                _zoningService.Save(document.Database, zoning);
                
                DrawingUtils.AutoStyleHeight(document.Database);
            }
        }
        
        return true;
    }
    
    [CommandMethod("Clean", "FCSCALE", CommandFlags.Modal)]
    public void FScaleCommand()
    {
        CommandsManager.Run(FScale, CommandContext.Drawing);
    }
    #endregion Command Methods
}

/// <summary>
/// Colour commands follow the same pattern, each forwarding the active drawing's Database to one
/// method of the colour service in the Quiet context.
/// </summary>
public class ColorsCommands
{
    #region Attributes

    private readonly IDrawingColorService _drawingColorsService;

    #endregion Attributes

    #region Constructors

    public ColorsCommands()
    {
        _drawingColorsService = IoC.Get<IDrawingColorService>();
    }

    #endregion Constructors

    #region Command Methods

    [CommandMethod("Colors", "FCBLACK", CommandFlags.Modal)]
    public void BlackCommand()
    {
        CommandsManager.Run(Black, CommandContext.Quiet);
    }

    private bool Black(Document document)
    {
        _drawingColorsService.ProcessBlack(document.Database);
        return true;
    }

    [CommandMethod("Colors", "FCDARKER", CommandFlags.Modal)]
    public void DarkerCommand()
    {
        CommandsManager.Run(Darker, CommandContext.Quiet);
    }

    private bool Darker(Document document)
    {
        _drawingColorsService.ProcessDarker(document.Database);
        return true;
    }

    [CommandMethod("Colors", "FCGRAYSCALE", CommandFlags.Modal)]
    public void GrayscaleCommand()
    {
        CommandsManager.Run(Grayscale, CommandContext.Quiet);
    }

    private bool Grayscale(Document document)
    {
        _drawingColorsService.ProcessGrayscale(document.Database);
        return true;
    }

    #endregion Command Methods
}
