/*
 * Recolors the layers and entities of an AutoCAD database with one of three color mappings: black,
 * darker, or grayscale. Each public method opens a transaction, hands ProcessColor a
 * Color-to-Color function and then commits. ProcessColor maps the layer colors and makes the
 * layers opaque. It then walks model space and each block table record through
 * ProcessEntitiesColor, which recurses into block references and passes the remaining entities to
 * ProcessEntityColor. Exceptions are caught and discarded at each level, and the public methods
 * return true whatever was skipped.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using ZENVERO.Acad.Utils;

namespace ZENVERO.Acad.BusinessLogic.Services
{
    public class DrawingColorService : IDrawingColorService
    {
        /// <summary>
        /// Ignores the input's value and returns RGB 0,0,0; the argument is only checked for null.
        /// </summary>
        private Color ColorToBlack(Color color)
        {
            if (color == null)
            {
                throw new ArgumentNullException("color");
            }
            color = Color.FromRgb(0, 0, 0);
            return color;
        }

        /// <summary>
        /// Keeps hue and saturation and caps lightness at MaxLightness (0.3), so light colors
        /// become dark while darker ones are rebuilt unchanged: lum 0.8 becomes 0.3, and lum 0.2
        /// stays 0.2. The array is read as hue, lightness, saturation but passed back as hue,
        /// saturation, lightness.
        /// </summary>
        private Color ColorToDarker(Color color)
        {
            var hslColor = ColorUtils.RgbToHslConverter(color);
            double hue = hslColor[0];
            double lum = hslColor[1];
            double sat = hslColor[2];
            var rgbColor = lum > MaxLightness
                ? ColorUtils.HslToRgbConverter((float)hue, (float)sat, MaxLightness)
                : ColorUtils.HslToRgbConverter((float)hue, (float)sat, (float)lum);
            return Color.FromRgb((byte)rgbColor[0], (byte)rgbColor[1], (byte)rgbColor[2]);
        }

        /// <summary>
        /// Sets hue and saturation to zero and keeps lightness, which gives a gray of the same
        /// lightness.
        /// </summary>
        private Color ColorToGrayscale(Color color)
        {
            var hslColor = ColorUtils.RgbToHslConverter(color);
            double lum = hslColor[1];
            var rgbColor = ColorUtils.HslToRgbConverter(0, 0, (float)lum);
            return Color.FromRgb((byte)rgbColor[0], (byte)rgbColor[1], (byte)rgbColor[2]);
        }

        /// <summary>
        /// Maps every reachable color to black in one transaction and commits it.
        /// </summary>
        public bool ProcessBlack(Database database)
        {
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                ProcessColor(database, transaction, ColorToBlack);
                transaction.Commit();
            }

            return true;
        }

        /// <summary>
        /// This attribute lets the catch blocks below also receive corrupted-state exceptions from
        /// native code, which .NET Framework would otherwise not deliver to managed handlers.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void ProcessColor(Database database, Transaction transaction,
            System.Func<Color, Color> colorFunc)
        {
            try
            {
                var stateLayersList = new List<LayerTableRecord>();
                // Alpha 255 is fully opaque; each layer that differs is set to it.
                var alphaTransparency = new Transparency(255);

                ObjectId containerId =
                    ((BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead))[
                        BlockTableRecord.ModelSpace];
                if (!(transaction.GetObject(database.LayerTableId, OpenMode.ForRead) is LayerTable
                    layerTable)) return;
                foreach (var objectId in layerTable)
                {
                    try
                    {
                        if (!(transaction.GetObject(objectId, OpenMode.ForWrite) is LayerTableRecord layer))
                            continue;
                        // Entities on a locked layer cannot be opened for write, so the layer is
                        // unlocked for the run. It is remembered here and relocked at the end.
                        if (layer.IsLocked)
                        {
                            stateLayersList.Add(layer);
                            layer.IsLocked = false;
                        }

                        // Entities with ByLayer color are not touched later; they follow this new
                        // layer color.
                        layer.Color = colorFunc(layer.Color);
                        if (layer.Transparency != alphaTransparency)
                        {
                            layer.Transparency = alphaTransparency;
                        }
                    }
                    catch
                    {
                    }
                }

                ProcessEntitiesColor(containerId, transaction, colorFunc);
                // The model space id was processed just above, but this walks every block table
                // record, including layouts and block definitions, whether or not anything
                // references them.
                if (transaction.GetObject(database.BlockTableId, OpenMode.ForRead) is BlockTable blockTable)
                {
                    foreach (var objectId in blockTable)
                    {
                        ProcessEntitiesColor(objectId, transaction, colorFunc);
                    }
                }

                // Relocks only the layers that this run unlocked.
                foreach (var layer in stateLayersList)
                {
                    layer.IsLocked = true;
                }
            }
            catch
            {
            }
        }

        public bool ProcessDarker(Database database)
        {
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                ProcessColor(database, transaction, ColorToDarker);
                transaction.Commit();
            }

            return true;
        }

        /// <summary>
        /// A block reference is not recolored itself; the walk recurses into its definition
        /// instead. Only the exact types RotatedDimension and RadialDimension are skipped, because
        /// GetType equality does not match derived types.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void ProcessEntitiesColor(ObjectId btrId, Transaction transaction,
            System.Func<Color, Color> colorFunc)
        {
            try
            {
                if (btrId == ObjectId.Null)
                {
                    return;
                }

                if (!(transaction.GetObject(btrId, OpenMode.ForRead) is BlockTableRecord blockTableRecord))
                {
                    return;
                }

                foreach (var entityId in blockTableRecord)
                {
                    if (entityId == ObjectId.Null)
                    {
                        return;
                    }

                    if (!(transaction.GetObject(entityId, OpenMode.ForRead) is Entity entity))
                    {
                        continue;
                    }

                    // This is null for any entity that is not MText; ProcessEntityColor uses it to
                    // decide whether to strip inline color codes.
                    var mText = entity as MText;
                    if (entity is BlockReference blockReference)
                    {
                        ProcessEntitiesColor(blockReference.BlockTableRecord, transaction, colorFunc);
                        continue;
                    }

                    try
                    {
                        if (entity.GetType() == typeof(RotatedDimension) ||
                            entity.GetType() == typeof(RadialDimension))
                        {
                            continue;
                        }

                        ProcessEntityColor(colorFunc, entity, mText);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        private static readonly float MaxLightness = 0.3f;
        /// <summary>
        /// Matches an MText inline color code: a backslash, C, one or more letters or digits, then
        /// a semicolon. For example, \C1;Note becomes Note.
        /// </summary>
        private static readonly Regex Rgx = new Regex(@"\\C[a-zA-Z0-9]+;");

        /// <summary>
        /// Entities arrive open for read, so each change is wrapped in UpgradeOpen and
        /// DowngradeOpen and the object is writable only while it is modified.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void ProcessEntityColor(System.Func<Color, Color> colorFunc, Entity entity,
            MText text)
        {
            try
            {
                // ByLayer colors are left alone because they follow the layer color that was
                // already mapped.
                if (!entity.Color.IsByLayer)
                {
                    entity.UpgradeOpen();
                    entity.Color = colorFunc(entity.Color);
                    entity.DowngradeOpen();
                }

                if (text != null)
                {
                    text.UpgradeOpen();
                    // Removing the inline codes lets the whole text take the entity color set
                    // above.
                    if (text.Contents.Contains("\\C"))
                    {
                        text.Contents = Rgx.Replace(text.Contents, "");
                    }

                    text.DowngradeOpen();
                }

                // For leaders, the dimension-line color override Dimclrd is mapped too, unless it
                // is ByLayer.
                if (!(entity is Leader leader)) return;
                leader.UpgradeOpen();
                if (!leader.Dimclrd.IsByLayer)
                {
                    leader.Dimclrd = colorFunc(leader.Dimclrd);
                }

                leader.DowngradeOpen();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps every reachable color to a gray of equal lightness in one transaction and commits
        /// it.
        /// </summary>
        public bool ProcessGrayscale(Database database)
        {
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                ProcessColor(database, transaction, ColorToGrayscale);
                transaction.Commit();
            }

            return true;
        }
    }
}
