/*
 * Adds a dedicated layout to an open AutoCAD drawing and plots that layout to a PDF. The
 * constructor does all setup inside the caller's transaction. It marks the drawing extents with
 * hidden polylines and copies the "DwgToImage" layout from the FC-Layout.dwg resource into the
 * drawing. It then copies that layout's named plot settings if the drawing lacks them and fits
 * each of its viewports to the extents. Only the new layout's handle is kept, so SwitchLayout and
 * PlotDwg reopen the layout in their own transactions and rely on the template having held that
 * layout.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Runtime;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.Acad.Utils;
using ZENVERO.Acad.Utils.Export;

namespace ZENVERO.Acad.BusinessLogic.Services;

public class DwgToImageService
{
    
    private readonly IFC1Logger _fc1Logger;
    /// <summary>
    /// Handle value of the created layout; stays 0 when the template has no DwgToImage layout, and
    /// OpenExportLayout turns it back into an ObjectId.
    /// </summary>
    private long LayoutId { get; set; }
    /// <summary>
    /// Handle value of the last viewport that GenerateLayoutViewport configured; each viewport
    /// overwrites it.
    /// </summary>
    private long ViewportLayoutId { get; set; }
    private Layout exportLayout { get; set; }
    private Database exportDatabase { get; set; }

    public DwgToImageService(Database database,Transaction transaction)
    {
        _fc1Logger = Caliburn.Micro.IoC.Get<IFC1Logger>();
        _fc1Logger.Information(FC1LoggerForWhat.General, "DwgToImageService/Constructor");
        exportDatabase = database;
        BlockTable tbl = (BlockTable)transaction.GetObject(database.BlockTableId,OpenMode.ForRead);

        BlockTableRecord model = (BlockTableRecord)transaction.GetObject(tbl[BlockTableRecord.ModelSpace],OpenMode.ForWrite);

        // Rectangle over the drawing extents, corners in order min-min, min-max, max-max, max-min;
        // it is hidden, so it only serves as input geometry.
        Point3d ext_max = database.Extmax;
        Point3d ext_min = database.Extmin;
        Polyline polyline = new Polyline();
        polyline.AddVertexAt(0, new Point2d(ext_min.X,ext_min.Y),0,0,0);
        polyline.AddVertexAt(1, new Point2d(ext_min.X,ext_max.Y),0,0,0);
        polyline.AddVertexAt(2, new Point2d(ext_max.X,ext_max.Y),0,0,0);
        polyline.AddVertexAt(3, new Point2d(ext_max.X,ext_min.Y),0,0,0);
        polyline.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(255, 0, 0);
        polyline.Closed = true;
        polyline.Visible = false;
        model.AppendEntity(polyline);
        transaction.AddNewlyCreatedDBObject(polyline,true);
        
        Point3dCollection interesectionPoints = new Point3dCollection();
        ObjectIdCollection objectIds = new ObjectIdCollection();
        objectIds.Add(polyline.ObjectId);
        var normal = new Vector3d(0, 0, 1);
        // GetPlBoundingPts gets the extents rectangle, the X axis and 66.5 degrees in radians, and
        // fills interesectionPoints; the lines below read its first four entries, so it must
        // supply at least four.
        GeometryUtils.GetPlBoundingPts(transaction,objectIds,new Vector3d(1, 0, 0),interesectionPoints,66.5 * Math.PI / 180);
        // The four points become a second hidden closed polyline on the WCS XY plane, since
        // Convert2d onto a plane through the origin with a Z normal drops Z; it is handed on to
        // GenerateLayout.
        Polyline localPolyline = new Polyline();
        localPolyline.Normal = normal;
        var plane = new Plane(Point3d.Origin, normal);
        localPolyline.AddVertexAt(localPolyline.NumberOfVertices,interesectionPoints[0].Convert2d(plane),0,0,0);
        localPolyline.AddVertexAt(localPolyline.NumberOfVertices,interesectionPoints[1].Convert2d(plane),0,0,0);
        localPolyline.AddVertexAt(localPolyline.NumberOfVertices,interesectionPoints[2].Convert2d(plane),0,0,0);
        localPolyline.AddVertexAt(localPolyline.NumberOfVertices,interesectionPoints[3].Convert2d(plane),0,0,0);
        localPolyline.Closed = true;
        localPolyline.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(0,255,0);
        localPolyline.Visible = false;
        model.AppendEntity(localPolyline);
        transaction.AddNewlyCreatedDBObject(localPolyline,true);
        
        GenerateLayout(database,transaction,localPolyline);
    }

    private void GenerateLayout(Database database, Transaction transaction,Polyline polyline)
    {
        _fc1Logger.Information(FC1LoggerForWhat.General, "DwgToImageService/GenerateLayout");
        // The template is read into a side database with no document; nothing is created unless it
        // holds a layout named DwgToImage.
        Database fcDatabase = new Database(false, true);
        fcDatabase.ReadDwgFile(FileUtils.GetResourceFilePath("FC-Layout.dwg"), FileOpenMode.OpenForReadAndAllShare, true, "");
        
        var layoutName = "DwgToImage";
        var newBtrName = "DwgToImage";
        
        Transaction fcLayoutTransaction = fcDatabase.TransactionManager.StartTransaction();
        DBDictionary dictionary = (DBDictionary)fcLayoutTransaction.GetObject(fcDatabase.LayoutDictionaryId, OpenMode.ForRead);
        if (dictionary.Contains(layoutName))
        {
            Layout fcLayout = (Layout)dictionary.GetAt(layoutName).GetObject(OpenMode.ForRead);
            BlockTableRecord fcBtr = (BlockTableRecord)fcLayoutTransaction.GetObject(fcLayout.BlockTableRecordId, OpenMode.ForRead);
            ObjectIdCollection objectIds = new ObjectIdCollection();
            // Every entity of the template sheet is collected, so the whole sheet content,
            // viewports included, is cloned.
            foreach (ObjectId id in fcBtr)
            {
                objectIds.Add(id);
            }

            // Create new paper space
            BlockTable tbl = (BlockTable)transaction.GetObject(database.BlockTableId,OpenMode.ForWrite);
            using (BlockTableRecord paperBtr = new BlockTableRecord())
            {
                paperBtr.Name = "*Paper_Space" + (dictionary.Count - 1);
                tbl.Add(paperBtr);
                transaction.AddNewlyCreatedDBObject(paperBtr, true);
                
                // Clones the template entities across databases into the new paper space block;
                // DuplicateRecordCloning.Ignore keeps records such as layers that already exist in
                // this drawing under the same name.
                fcDatabase.WblockCloneObjects(objectIds, paperBtr.ObjectId, new IdMapping(), DuplicateRecordCloning.Ignore, false);
                
                Layout newLayout = new Layout();
                newLayout.LayoutName = newBtrName;
                // AddToLayoutDictionary binds the layout to the new paper space block; the
                // CopyFrom below then copies the template layout's plot settings, which also sets
                // the PlotSettingsName read by GeneratePlotSettings.
                newLayout.AddToLayoutDictionary(database, paperBtr.ObjectId);
                transaction.AddNewlyCreatedDBObject(newLayout,true);
                
                newLayout.CopyFrom(fcLayout);
                
                LayoutId = newLayout.ObjectId.Handle.Value;
                exportLayout = newLayout;

                // Both steps need the state built just above: plot settings need the copied name,
                // and the viewport step walks the cloned entities.
                GeneratePlotSettings(database, transaction,newLayout,fcLayoutTransaction,fcDatabase);
                GenerateLayoutViewport(database,transaction,polyline,newLayout);
            }
        }
       
        // The template was only read, so its transaction is aborted and the side database disposed
        // to release the file.
        fcLayoutTransaction.Abort();
        fcDatabase.Dispose();
    }

    /// <summary>
    /// Fits every viewport of the new layout to the drawing extents and puts it on the layer that
    /// LayerUtils.CreateLayer returns.
    /// </summary>
    private void GenerateLayoutViewport(Database database, Transaction transaction,Polyline zonePolyline,Layout layout)
    {
        _fc1Logger.Information(FC1LoggerForWhat.General, "DwgToImageService/GenerateLayoutViewport");
        var viewportTable = (ViewportTable)transaction.GetObject(database.ViewportTableId, OpenMode.ForRead);
        var viewportTableRecord = (ViewportTableRecord)transaction.GetObject(viewportTable["*Active"], OpenMode.ForRead);
        ObjectId layerId = LayerUtils.CreateLayer(database,transaction,"belnovik_convert_viewport",true);
        var paperSpace = (BlockTableRecord)transaction.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite);
        foreach (ObjectId id in paperSpace)
        {
            var viewport = (transaction.GetObject(id, OpenMode.ForWrite)) as Viewport;
            // Cloned entities that are not viewports are skipped.
            if (viewport == null) continue;

            // Configure viewport
            viewport.SetUcs(database.Ucsorg, database.Ucsxdir, database.Ucsydir); // UCS sets the viewport rotation angle.
            double twistangle = database.Ucsxdir.AngleOnPlane(new Plane(database.Ucsorg, Vector3d.ZAxis));
            // The twist is the negated angle of the UCS X direction measured on the world XY
            // plane, so the viewport view follows the UCS.
            viewport.TwistAngle = -twistangle;

            double ratio = viewport.Width / viewport.Height;
            Point3d ext_max = database.Extmax;
            Point3d ext_min = database.Extmin;
            Extents3d exts = new Extents3d();
            exts.Set(ext_min, ext_max);
            // Builds the display-to-world matrix of the viewport from its view direction, target
            // and twist, then inverts it, so the extents box is expressed in the viewport's own 2D
            // coordinates.
            Matrix3d worldToVp = Matrix3d.PlaneToWorld(viewport.ViewDirection);
            worldToVp = Matrix3d.Displacement(viewport.ViewTarget - Point3d.Origin) * worldToVp;
            worldToVp = Matrix3d.Rotation(-viewport.TwistAngle, viewport.ViewDirection, viewport.ViewTarget) *
                        worldToVp;
            worldToVp = worldToVp.Inverse();
            exts.TransformBy(worldToVp);
            double width = exts.MaxPoint.X - exts.MinPoint.X;
            double height = exts.MaxPoint.Y - exts.MinPoint.Y;
            Point2d center = new Point2d((exts.MaxPoint.X + exts.MinPoint.X) * 0.5,  (exts.MaxPoint.Y + exts.MinPoint.Y) * 0.5);
            // Widens the view height when the extents are wider than the viewport shape: a 200 by
            // 100 viewport has ratio 2, and extents 500 wide by 100 high give 500 > 200, so height
            // becomes 250.
            if (width > height * ratio)
                height = width / ratio;

            viewport.ViewHeight = height;
            viewport.ViewCenter = center;
            viewport.Visible = true;
            viewport.On = true;
            // Applied after the fit, this zooms out to 90%, leaving a margin around the extents.
            viewport.CustomScale *= 0.9;
            
            ViewportLayoutId = id.Handle.Value;
            viewport.LayerId = layerId;
            viewport.UpdateDisplay();
        }
    }

    /// <summary>
    /// Adds the layout's named plot settings to this drawing by copying them from the template.
    /// </summary>
    private void GeneratePlotSettings(Database database,Transaction transaction,Layout layout,Transaction fcLayoutTransaction, Database fcLayoutDatabase)
    {
        _fc1Logger.Information(FC1LoggerForWhat.General, "DwgToImageService/GeneratePlotSettings");
        DBDictionary plotDictionary = (DBDictionary)transaction.GetObject(database.PlotSettingsDictionaryId,
            OpenMode.ForRead);
        // Runs only when the layout names settings that this drawing lacks; the template must hold
        // settings under that name, because they are fetched from it by that name.
        if (layout.PlotSettingsName != "" && !plotDictionary.Contains(layout.PlotSettingsName))
        {
            plotDictionary.UpgradeOpen();
            using PlotSettings plotSettings = new PlotSettings(layout.ModelType);
            plotSettings.PlotSettingsName = layout.PlotSettingsName;
            plotSettings.AddToPlotSettingsDictionary(database);
            transaction.AddNewlyCreatedDBObject(plotSettings,true);

            DBDictionary fcPlotDictionary = (DBDictionary)fcLayoutTransaction.GetObject(fcLayoutDatabase.PlotSettingsDictionaryId,
                OpenMode.ForRead);

            PlotSettings fcPlotSetting = (PlotSettings)fcPlotDictionary.GetAt(layout.PlotSettingsName).GetObject(OpenMode.ForRead);
            plotSettings.CopyFrom(fcPlotSetting);
        }
    }

    /// <summary>
    /// Makes the export layout current, reopening it from the stored handle in a new transaction.
    /// </summary>
    public void SwitchLayout()
    {
        using (Transaction layoutTransaction = exportDatabase.TransactionManager.StartTransaction())
        {
            exportLayout = OpenExportLayout(layoutTransaction);
            LayoutManager.Current.CurrentLayout = exportLayout.LayoutName;
            layoutTransaction.Commit();
        }
    }

    private Layout OpenExportLayout(Transaction transaction)
    {
        // createIfNotFound is false, so only an existing object for the stored handle is looked
        // up.
        ObjectId layoutId = exportDatabase.GetObjectId(false, new Handle(LayoutId), 0);
        return (Layout)transaction.GetObject(layoutId, OpenMode.ForRead);
    }

    public void PlotDwg()
    {
        _fc1Logger.Information(FC1LoggerForWhat.General, "DwgToImageService/PlotDwg");
        // VariableKeeper is given BACKGROUNDPLOT and 0; with that system variable at 0 AutoCAD
        // plots in the foreground, so the PDF is written before this method returns.
        using (VariableKeeper keeper = new VariableKeeper("BACKGROUNDPLOT", 0))
        {
            PlotInfo plotInfo = new PlotInfo();
            PlotInfoValidator validator = new PlotInfoValidator();

            // Nothing is plotted while another plot is running.
            if (PlotFactory.ProcessPlotState != ProcessPlotState.NotPlotting)
                return;

            using Transaction layoutTransaction = exportDatabase.TransactionManager.StartTransaction();
            exportLayout = OpenExportLayout(layoutTransaction);

            using (PlotEngine plotEngine = PlotFactory.CreatePublishEngine())
            {
                int numberOfSheets = 1;
                using (PlotProgressDialog progressDialog = new PlotProgressDialog(false, 1, true))
                {
                    // Starts the plot on the engine, which has to happen before BeginDocument.
                    InitializePlot(progressDialog, plotEngine, 1);

                    var plotSettings = new PlotSettings(exportLayout.ModelType);
                    plotSettings.CopyFrom(exportLayout);
                    
                    plotInfo.Layout = exportLayout.ObjectId;
                    // make sure that the layout is the current layout before beginDocument
                    LayoutManager.Current.CurrentLayout = exportLayout.LayoutName;
                    validator.Validate(plotInfo);

                    try
                    {
                        // Plots to a file named result.pdf; the engine calls below follow the
                        // required order of document, page, graphics, then closing page, document
                        // and plot.
                        plotEngine.BeginDocument(plotInfo,exportLayout.LayoutName,null,1, true,"result.pdf");
                        progressDialog.StatusMsgString = "Export in progress " + numberOfSheets;
                        progressDialog.OnBeginSheet();
                        progressDialog.LowerSheetProgressRange = 0;
                        progressDialog.UpperSheetProgressRange = 100;
                        progressDialog.SheetProgressPos = 0;

                        PlotPageInfo plotPageInfo = new PlotPageInfo();
                        plotEngine.BeginPage(plotPageInfo, plotInfo, true, null);
                        plotEngine.BeginGenerateGraphics(null);
                        progressDialog.SheetProgressPos = 50;
                        plotEngine.EndGenerateGraphics(null);
                        plotEngine.EndPage(null);
                        progressDialog.SheetProgressPos = 100;
                        progressDialog.OnEndSheet();
                        numberOfSheets++;
                        progressDialog.PlotProgressPos = numberOfSheets;
                        plotEngine.EndDocument(null);
                        progressDialog.OnEndPlot();
                        plotEngine.EndPlot(null);
                        // The transaction is committed only after a complete plot; on any exit
                        // before this, disposal leaves it uncommitted.
                        layoutTransaction.Commit();
                    }
                    catch (System.Exception exception)
                    {
                        // An exception with this HResult ends the method quietly without
                        // committing; all others propagate.
                        if (exception.HResult == -2146233088)
                            return;
                        throw;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the progress dialog's texts and plot range, shows it and begins the plot on the engine
    /// with that dialog.
    /// </summary>
    private void InitializePlot(PlotProgressDialog progressDialog, PlotEngine engine, int upperRange)
    {
        _fc1Logger.Information(FC1LoggerForWhat.General, "DwgToImageService/InitializePlot");
        progressDialog.set_PlotMsgString(PlotMessageIndex.DialogTitle, "Belnovik Export");
        progressDialog.set_PlotMsgString(PlotMessageIndex.CancelJobButtonMessage, "Cancel Job");
        progressDialog.set_PlotMsgString(PlotMessageIndex.CancelSheetButtonMessage, "Cancel Form");
        progressDialog.LowerPlotProgressRange = 1;
        progressDialog.UpperPlotProgressRange = upperRange;
        progressDialog.PlotProgressPos = 1;
        progressDialog.OnBeginPlot();
        progressDialog.IsVisible = true;
        engine.BeginPlot(progressDialog, null);// Creating the pdf
    }

}
