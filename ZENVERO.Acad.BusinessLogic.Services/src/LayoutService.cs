/*
 * Places a watermark picture into a given block table record. It loads a PNG from the resources as
 * a raster image definition and files it in the drawing's image dictionary, creating that
 * dictionary when the drawing has none. It then appends a raster image entity that points at the
 * definition. Every new object goes through the caller's transaction, so it is committed or
 * aborted with it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;

namespace ZENVERO.Acad.BusinessLogic.Services;

internal class LayoutService : ILayoutService
{
    private readonly IFC1Logger _fc1Logger;

    public LayoutService(IFC1Logger fC1Logger)
    {
        _fc1Logger = fC1Logger;
    }

    public void AddWatermark(Database database, Transaction transaction, BlockTableRecord btr)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Acad, $"AddWatermark in {btr.ObjectId}");
        //Ajout de l'image de watermark
        //Création du dictionnaire d'images si nécessaire
        var id = RasterImageDef.GetImageDictionary(database);
        if (id.IsNull)
        {
            id = RasterImageDef.CreateImageDictionary(database);
        }

        var dicoImages = transaction.GetObject(id, OpenMode.ForRead) as DBDictionary;

        // A fresh GUID as the dictionary key lets repeated calls each add a new definition instead
        // of colliding with an earlier entry.
        var imgName = Guid.NewGuid().ToString();

        //On crée l'image à partir d'un PNG situé dans les ressources

        var imageDef = new RasterImageDef();
        //Chargement de l'image
        var resourceFilePath = FileUtils.GetResourceFilePath("watermark.png");
        imageDef.SourceFileName = resourceFilePath;
        imageDef.Load();
        //enregistrement dans le dictionnaire de raster
        dicoImages!.UpgradeOpen();
        var imgDefId = dicoImages.SetAt(imgName, imageDef);
        transaction.AddNewlyCreatedDBObject(imageDef, true);

        // On définit notre image
        var raster = new RasterImage
        {
            ImageDefId = imgDefId,
            ShowImage = true,
            Orientation = new CoordinateSystem3d(new Point3d(0.0015, 0.0015, 0), new Vector3d(49.307, 0, 0), new Vector3d(0, 16.6203, 0)),
            ImageTransparency = true,
            Layer = "XREF",
            DisplayOptions = ImageDisplayOptions.Transparent
        };
        //Ajout dans le dessin
        btr.AppendEntity(raster);
        transaction.AddNewlyCreatedDBObject(raster, true);
        RasterImage.EnableReactors(true);
    }
}
