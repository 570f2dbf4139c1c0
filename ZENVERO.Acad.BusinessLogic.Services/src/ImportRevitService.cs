/*
 * Turns zones described in a JSON project export into zoning entities of a drawing, using hatches
 * and multiline texts found in an attached xref. ImportRevit finds the requested sector in the
 * JSON, picks the first resolved top-level xref, matches zones to entities through an id in their
 * extended data, draws an outline and label per zone, then registers and colors them through the
 * zoning service. Match results live in instance lists that FindEntities rebuilds, so it must run
 * before anything reads them. ImportRevitCleanXRef reuses the matching on model space to erase
 * source entities.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Revit;
using BELNOVIK.Switch.Utils.Extensions;
using Newtonsoft.Json;
using System.IO;

namespace ZENVERO.Acad.BusinessLogic.Services
{
  public partial class ImportRevitService : IImportRevitService
  {
    private readonly IZoningService _zoningService;

    public ImportRevitService(IZoningService zoningService)
    {
      _zoningService = zoningService;
    }

    /// <summary>
    /// Tracks one zone through an import: name and type from the JSON, its JSON hatch and text ids
    /// as strings, the matched source entities, and the outline, island loops and label created
    /// from them; the island list stays null when the hatch yields a single loop.
    /// </summary>
    private class ZoneCreation
    {
      public string Name { get; set; }
      public int Type { get; set; }
      public string RevitHatch { get; set; }
      public string RevitText { get; set; }
      public ObjectId AcadHatch { get; set; } = ObjectId.Null;
      public List<ObjectId> AcadNewIslands;
      public ObjectId AcadText { get; set; } = ObjectId.Null;
      public ObjectId AcadNewText = ObjectId.Null;
      public ObjectId AcadNewPoly = ObjectId.Null;
    }

    /// <summary>
    /// Rebuilt by InitList on every FindEntities call; ImportRevit's second transaction reads the
    /// ids CreateEntities wrote here, so that order must hold.
    /// </summary>
    private List<ZoneCreation> NewZones = new List<ZoneCreation>();

    /// <summary>
    /// Source hatches whose id equals the sector's own filled region id; only ImportRevitCleanXRef
    /// uses them, to erase them.
    /// </summary>
    private List<ObjectId> NewSectorsHatchIds = new List<ObjectId>();

    /// <summary>
    /// Node 0 of the host xref graph is the host drawing itself, so the scan starts at 1; nested
    /// and unresolved xrefs are skipped, and a node that throws is passed over. Returns the first
    /// match, or ObjectId.Null when none qualifies.
    /// </summary>
    private ObjectId ImportRevitFindXRef(Autodesk.AutoCAD.ApplicationServices.Document document)
    {
      ObjectId xrefId = ObjectId.Null;
      using (var tr = document.Database.TransactionManager.StartTransaction())
      {
        XrefGraph xg = document.Database.GetHostDwgXrefGraph(true);
        if (xg.NumNodes - 1 > 0)
        {
          for (int i = 1; i < xg.NumNodes; i++)
          {
            try
            {
              XrefGraphNode xNode = xg.GetXrefNode(i);
              if (xNode.IsNested) continue;
              BlockTableRecord xrefBlock = tr.GetObject(xNode.BlockTableRecordId, OpenMode.ForRead) as BlockTableRecord;
              if (xrefBlock is not null && xrefBlock.IsFromExternalReference && xrefBlock.IsResolved)
              {
                xrefId = xrefBlock.ObjectId;
                break;
              }
            }
            catch
            {
              ;
            }
          }
        }
        tr.Commit();
      }
      return xrefId;
    }

    /// <summary>
    /// Maps zone types 0 to 6 to fixed color strings, with types 5 and 6 sharing one; any other
    /// type yields an empty string, which makes ImportRevit leave the zone's color alone.
    /// </summary>
    private string GetColor(int revitType)
    {
      var color = "";
      switch (revitType)
      {
        case 0: color = "5,153,224"; break;
        case 1: color = "252,153,23"; break;
        case 2: color = "201,183,166"; break;
        case 3: color = "132,143,157"; break;
        case 4: color = "217,230,76"; break;
        case 5: color = "245,38,93"; break;
        case 6: color = "245,38,93"; break;
      }
      return color;
    }

    /// <summary>
    /// Output keeps the JSON order across all zonings: each level name followed by its sector
    /// names, each indented by five spaces.
    /// </summary>
    public List<string> ScanJson(string jsonFileName)
    {
      string jsonString = File.ReadAllText(jsonFileName);
      var revitProject = JsonConvert.DeserializeObject<FcProjectDto>(jsonString);
      var scanResult = new List<string>();
      foreach (var zoning in revitProject.Zonings)
      {
        foreach (var level in zoning.Levels)
        {
          scanResult.Add(level.Name);
          foreach (var sector in level.Sectors)
          {
            scanResult.Add("     " + sector.Name);
          }
        }
      }
      return scanResult;
    }

    /// <summary>
    /// Rereads and parses the file on every call. A null or empty level name accepts every level,
    /// names compare case-insensitively, and since the loops never stop early the last matching
    /// sector wins; null means none matched.
    /// </summary>
    private FcSectorDto SearchRevitSector(string jsonFileName, string revitLevelName, string revitSectorName)
    {
      string jsonString = File.ReadAllText(jsonFileName);
      var revitProject = JsonConvert.DeserializeObject<FcProjectDto>(jsonString);
      FcSectorDto revitSector = null;
      foreach (var zoning in revitProject.Zonings)
      {
        foreach (var level in zoning.Levels)
        {
          if (String.IsNullOrEmpty(revitLevelName) || (revitLevelName.Equals(level.Name, StringComparison.InvariantCultureIgnoreCase)))
          {
            foreach (var sector in level.Sectors)
            {
              if (sector.Name.Equals(revitSectorName, StringComparison.InvariantCultureIgnoreCase))
              {
                revitSector = sector;
              }
            }
          }
        }
      }

      return revitSector;
    }

    /// <summary>
    /// Both lists are cleared, and one entry per JSON zone is created with its hatch and text ids
    /// in string form, so they can be compared with the strings read from extended data.
    /// </summary>
    private void InitList(FcSectorDto revitSector)
    {
      NewSectorsHatchIds.Clear();
      NewZones.Clear();
      foreach (FcZoneDto zone in revitSector.Zones)
      {
        var newZone = new ZoneCreation();
        newZone.Name = zone.Name;
        newZone.Type = zone.Type;
        newZone.RevitText = zone.TextNoteId.ToString();
        newZone.RevitHatch = zone.SectorFilledRegionId.ToString();
        NewZones.Add(newZone);
      }
      // naturally order
      NewZones = NewZones.NaturalOrderBy(z => z.Name).ToList<ZoneCreation>();
    }

    /// <summary>
    /// Every zone is checked, so one id can set the hatch of one zone and the text of another, and
    /// zones sharing an id all receive the same entity.
    /// </summary>
    private void AddToList(string revitId, ObjectId id)
    {
      foreach (var zone in NewZones)
      {
        if (revitId == zone.RevitHatch)
        {
          zone.AcadHatch = id;
        }
        if (revitId == zone.RevitText)
        {
          zone.AcadText = id;
        }
      }
    }

    /// <summary>
    /// Only hatches and multiline texts carrying extended data are considered; the first value must
    /// equal the marker checked below and the fourth holds the element id as a string. A hatch
    /// whose fourth value equals a zone's RevitHatch becomes that zone's AcadHatch, and one equal
    /// to the sector's FilledRegionId is also listed as a sector hatch.
    /// </summary>
    private void FindEntities(Autodesk.AutoCAD.ApplicationServices.Document document, Transaction transaction, ObjectId xrefId, FcSectorDto revitSector)
    {
      InitList(revitSector);
      BlockTableRecord revitLayout = (BlockTableRecord)transaction.GetObject(xrefId, OpenMode.ForRead);
      foreach (var objectId in revitLayout)
      {
        Entity ent = (Entity)transaction.GetObject(objectId, OpenMode.ForRead);
        if (ent is not null)
        {
          if (ent is Hatch || ent is MText)
          {
            ResultBuffer rb = ent.XData;
            if (rb != null)
            {
              var xdata = rb.AsArray();
              Autodesk.AutoCAD.DatabaseServices.TypedValue val = xdata[0];
              if ((String)val.Value == "REVIT")
              {
                val = xdata[3];
                AddToList((String)val.Value, ent.ObjectId);
                if ((String)val.Value == revitSector.FilledRegionId.ToString())
                {
                  NewSectorsHatchIds.Add(ent.ObjectId);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Zones with no matched hatch get error 3 and zones with no matched text get error 4, and both
    /// are skipped. A zone whose ids do not open as the expected type is skipped without an error.
    /// Model space is opened for write because the outlines and labels are appended there.
    /// </summary>
    private List<RevitImportError> CreateEntities(Autodesk.AutoCAD.ApplicationServices.Document document, Transaction transaction, ObjectId xrefId, FcSectorDto revitSector)
    {
      var errors = new List<RevitImportError>();
      FindEntities(document, transaction, xrefId, revitSector);

      // on recupere les infos pour le dessin destination
      BlockTable blockTable = (BlockTable)transaction.GetObject(document.Database.BlockTableId, OpenMode.ForRead);
      BlockTableRecord modelSpace = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

      foreach (var zone in NewZones)
      {
        if (zone.AcadHatch == ObjectId.Null)
        {
          errors.Add(new RevitImportError { NumError = 3, Param = zone.Name });
          continue;
        }
        if (zone.AcadText == ObjectId.Null)
        {
          errors.Add(new RevitImportError { NumError = 4, Param = zone.Name });
          continue;
        }
        Hatch acadHatch = transaction.GetObject(zone.AcadHatch, OpenMode.ForRead) as Hatch;
        if (acadHatch is null)
        {
          continue;
        }
        // The first returned id becomes the zone outline and any further ids its islands.
        var plineList = CreateHatchLoop(transaction, modelSpace, acadHatch);
        zone.AcadNewPoly = plineList.First();
        // there are islands to fill
        if (plineList.Count() > 1)
        {
          zone.AcadNewIslands = plineList.Skip(1).ToList();
        }
        MText acadText = transaction.GetObject(zone.AcadText, OpenMode.ForRead) as MText;
        if (acadText is null)
        {
          continue;
        }
        // The new label copies height, width and insertion point from the source text but is
        // unrotated, attached at top center, placed on layer ZONING, and reads the zone name.
        MText mText = new MText();
        mText.SetDatabaseDefaults();
        mText.Rotation = 0;
        mText.TextHeight = acadText.TextHeight;
        mText.Width = acadText.Width;
        mText.Attachment = AttachmentPoint.TopCenter;
        mText.Location = acadText.Location;

        mText.Layer = "ZONING";
        mText.Contents = zone.Name;
        mText.ColorIndex = 256; // bylayer
        modelSpace.AppendEntity(mText);
        transaction.AddNewlyCreatedDBObject(mText, true);
        zone.AcadNewText = mText.ObjectId;
      }
      return errors;
    }

    /// <summary>
    /// Returns error 1 when the sector is not in the JSON and error 2 when no resolved top-level
    /// xref exists, both before anything is created. Otherwise creation is committed in one
    /// transaction, and the zoning registration runs in a second one that opens the committed
    /// outlines and labels.
    /// </summary>
    public List<RevitImportError> ImportRevit(Autodesk.AutoCAD.ApplicationServices.Document document, string jsonFileName, string revitLevelName, string revitSectorName, Zoning zoning)
    {
      var revitImportErrors = new List<RevitImportError>();
      FcSectorDto revitSector = SearchRevitSector(jsonFileName, revitLevelName, revitSectorName);
      if (revitSector is null)
      {
        revitImportErrors.Add(new RevitImportError { NumError = 1, Param = "" });
        return revitImportErrors;
      }
      ObjectId xrefId = ImportRevitFindXRef(document);
      if (xrefId == ObjectId.Null)
      {
        revitImportErrors.Add(new RevitImportError { NumError = 2, Param = "" });
        return revitImportErrors;
      }
      var database = document.Database;
      using (var tr = document.Database.TransactionManager.StartTransaction())
      {
        revitImportErrors = CreateEntities(document, tr, xrefId, revitSector);
        tr.Commit();
      }

      // ajout des zones
      using (var tr = database.TransactionManager.StartTransaction())
      {
        foreach (var zone in NewZones)
        {
          // Zones with no outline or label, including every zone that produced an error, are not
          // added.
          if (zone.AcadNewPoly == ObjectId.Null || zone.AcadNewText == ObjectId.Null)
          {
            continue;
          }
          var text = tr.GetObject(zone.AcadNewText, OpenMode.ForRead) as MText;
          var polyline = tr.GetObject(zone.AcadNewPoly, OpenMode.ForRead) as Polyline;
          var islands = new List<Entity>();
          if (zone.AcadNewIslands is not null && zone.AcadNewIslands.Count > 0)
          {
            islands = zone.AcadNewIslands.Select(i => (Entity)tr.GetObject(i, OpenMode.ForRead)).ToList();
          }

          _zoningService.AddZone(zoning, database, tr, text, polyline, islands);
          var zonesIds = zone.AcadNewPoly.Yield().ToList();
          // Coloring applies to the outline id alone, not to the islands or the label.
          var color = GetColor(zone.Type);
          if (!String.IsNullOrEmpty(color))
          {
            _zoningService.SetZonesColorFromObjectId(zoning, database, zonesIds, color);
          }
        }
        tr.Commit();
      }
      return revitImportErrors;
    }

    /// <summary>
    /// Matches against the drawing's own model space rather than an xref, then erases every matched
    /// zone hatch and text and every sector hatch in one transaction; an unknown sector does
    /// nothing.
    /// </summary>
    public void ImportRevitCleanXRef(Autodesk.AutoCAD.ApplicationServices.Document document, string jsonFileName, string revitLevelName, string revitSectorName)
    {
      FcSectorDto revitSector = SearchRevitSector(jsonFileName, revitLevelName, revitSectorName);
      if (revitSector is null)
      {
        return;
      }
      using (var tr = document.Database.TransactionManager.StartTransaction())
      {
        BlockTable blockTable = (BlockTable)tr.GetObject(document.Database.BlockTableId, OpenMode.ForRead);
        FindEntities(document, tr, blockTable[BlockTableRecord.ModelSpace], revitSector);
        foreach (var zone in NewZones)
        {
          if (zone.AcadHatch != ObjectId.Null)
          {
            var hatch = tr.GetObject(zone.AcadHatch, OpenMode.ForWrite);
            hatch.Erase();
          }
          if (zone.AcadText != ObjectId.Null)
          {
            var text = tr.GetObject(zone.AcadText, OpenMode.ForWrite);
            text.Erase();
          }
        }
        foreach (var hatchId in NewSectorsHatchIds)
        {
          var entity = tr.GetObject(hatchId, OpenMode.ForWrite);
          entity.Erase();
        }
        tr.Commit();
      }
    }
  }
}
