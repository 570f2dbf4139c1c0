using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Caliburn.Micro;
using Microsoft.Extensions.DependencyInjection;
using ElneRio.Tests.BusinessLogic;
using ZENVERO.Acad.BusinessLogic.Extensions;

namespace ElneRio.Tests.AcadServices;

/// <summary>
/// A test on a drawing opened as the active document, with the services as the plug-in registers
/// them; the document is closed and the services disposed after it.
/// </summary>
public abstract class AcadDocumentTest : IDisposable
{
    protected readonly ServiceProvider Provider = AcadDocuments.Services();
    protected Document Document;

    protected T Service<T>() => Provider.GetRequiredService<T>();

    public void Dispose()
    {
        Document?.CloseAndDiscard();
        Provider.Dispose();
    }
}

/// <summary>
/// Tests that open stand-in documents share the host's document manager (one active document), so
/// they run alone.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class AcadDocuments
{
    public const string Name = "AutoCAD documents";

    /// <summary>
    /// The services as PluginBootstrapper registers them (AddAcadServices beside the business
    /// ones), also behind Caliburn's IoC as the plug-in sets it.
    /// </summary>
    public static ServiceProvider Services()
    {
        var provider = BusinessLogicProvider.Build(services => services.AddAcadServices());
        IoC.GetInstance = (type, key) => provider.GetService(type);
        return provider;
    }

    /// <summary>A new drawing, opened as the active document, with what draw puts in it.</summary>
    public static Document New(Action<Database, Transaction> draw)
    {
        var document = Application.DocumentManager.Add("");
        using (var transaction = document.Database.TransactionManager.StartTransaction())
        {
            draw(document.Database, transaction);
            transaction.Commit();
        }
        return document;
    }

    /// <summary>A block definition holding the entities, and one reference of it in model space.</summary>
    public static BlockReference AddBlock(Database database, Transaction transaction, string name, params Entity[] entities)
    {
        var blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForWrite);
        var block = new BlockTableRecord { Name = name };
        blockTable.Add(block);
        transaction.AddNewlyCreatedDBObject(block, true);
        foreach (var entity in entities)
        {
            block.AppendEntity(entity);
            transaction.AddNewlyCreatedDBObject(entity, true);
        }
        var reference = new BlockReference(new Point3d(100, 100, 0), block.ObjectId);
        AcadUtils.Drawing.Append(database, transaction, reference);
        return reference;
    }

    public static T Read<T>(Document document, ObjectId id) where T : DBObject
    {
        using var transaction = document.Database.TransactionManager.StartTransaction();
        return (T)transaction.GetObject(id, OpenMode.ForRead, true);
    }
}
