/*
 * Runs plug-in command bodies directly by reflection and checks what they change. One test opens a
 * project from a GUID typed among other words, one cancels a scale command at its first prompt,
 * and one checks that a selection reaches the observation handler. Each test starts the container
 * itself. The project test also points the container at the back-end fixture and signs in first.
 * Drawings come from the document manager and are closed without saving in finally blocks.
 */
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Backend;
using Caliburn.Micro;
using ElneRio.Commands.Preparation;
using ElneRio.Commands.Projects;
using ElneRio.Tests.Backend;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.Models.Models;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ElneRio.Tests.Plugin;

/// <summary>
/// The command bodies as CommandsManager.Run calls them (Run itself shows WPF message boxes).
/// </summary>
[Collection(BackendCollection.Name)]
public class SlipTests(BackendFixture backend)
{
    /// <summary>
    /// The lookup matches the non-public instance method by its name and by a single Document
    /// parameter. The cast requires that the body returns bool.
    /// </summary>
    private static bool RunBody(object commands, string name, Document document) =>
        (bool)commands.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, [typeof(Document)])!.Invoke(commands, [document]);

    [Fact]
    public void FPOPENPROJECTBYID_opens_the_project_whose_GUID_is_typed_among_other_words()
    {
        PluginStart.Start(backend.Url);
        IoC.Get<ILoginService>().Login(BackendStore.UserLogin, BackendStore.UserPassword);
        backend.SetOffer("Enterprise");
        // Project.Instance is static. Clearing it first means the final assertion can pass only if
        // this run opened the project.
        Project.Instance = null;
        // Answer swaps IoC.GetInstance until it is disposed, so the using block puts the original
        // back before the assertions run.
        using (PluginStart.Answer(dialog =>
        {
            if (dialog is GetTextViewModel text)
            {
                // The GUID sits between other words, so the command has to pick it out of the
                // typed text.
                text.NewText = "project " + BackendStore.ProjectId + " please";
                text.DialogResult = true;
            }
            return true;
        }))
        {
            // The body gets null for the document. The test requires it to return true and to have
            // set Project.Instance.
            Assert.True(RunBody(new ProjectCommands(), "OpenProjectById", null));
        }

        Assert.Equal(BackendStore.ProjectId, Project.Instance.Id);
    }

    [Fact]
    public void FCSCALE_cancelled_at_the_typed_length_leaves_the_drawing_as_it_is()
    {
        PluginStart.Start();
        var document = Application.DocumentManager.Add("");
        try
        {
            var database = document.Database;
            ObjectId lineId;
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);
                var line = new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
                lineId = modelSpace.AppendEntity(line);
                transaction.AddNewlyCreatedDBObject(line, true);
                transaction.Commit();
            }
            // Esc at the typed length, then the two points of the measured one.
            foreach (var answer in new object[] { PromptStatus.Cancel, new Point3d(0, 0, 0), new Point3d(10, 0, 0) })
                document.Editor.Input.Enqueue(answer);

            // The return value is ignored; only the state of the drawing is checked.
            RunBody(new CleanCommands(), "FScale", document);

            // A new transaction reads the line back. An end point still at (10,0,0) shows that no
            // scaling was committed.
            using (var transaction = database.TransactionManager.StartTransaction())
                Assert.Equal(new Point3d(10, 0, 0), ((Line)transaction.GetObject(lineId, OpenMode.ForRead)).EndPoint);
        }
        finally
        {
            document.CloseAndDiscard();
        }
    }

    [Fact]
    public void A_selection_in_a_drawing_open_before_the_plugin_starts_reaches_the_selection_handler()
    {
        PluginStart.Start();
        var document = Application.DocumentManager.Add("");
        var picks = new List<object>();
        EventHandler pick = (sender, _) => picks.Add(sender);
        AcadEventManager.ObservationChangedEvent += pick;
        try
        {
            // FireEvents runs after the document was added, so the selection below tests documents
            // that were already open when the events were hooked.
            AcadEventManager.FireEvents();
            document.Editor.SetImpliedSelection([]);

            // The handler first tells the items palette that nothing is picked.
            Assert.Equal([null], picks);
        }
        finally
        {
            // Unsubscribing in finally stops the static event from keeping this test's list alive
            // into later tests.
            AcadEventManager.ObservationChangedEvent -= pick;
            document.CloseAndDiscard();
        }
    }
}
