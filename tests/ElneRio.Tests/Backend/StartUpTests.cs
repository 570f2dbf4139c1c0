/*
 * Covers two start-up tasks against the back end fixture. The version check is tested by rewriting
 * the store's published version for this software and comparing it with the settings' version. The
 * log upload is tested by writing a uniquely tagged line through the logger, sending the logs, and
 * checking that the store received the line and the local file is gone. The store is shared across
 * the collection, so the version test restores the published value in its finally block.
 */
using Backend;
using Microsoft.Extensions.DependencyInjection;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.BusinessLogic.Utils.Services.Wellalia.Interfaces;

namespace ElneRio.Tests.Backend;

[Collection(BackendCollection.Name)]
public class StartUpTests(BackendFixture backend)
{
    [Fact]
    public async Task Version_check_finds_a_newer_published_version_and_not_the_same_one()
    {
        using var provider = backend.Start();
        var settings = provider.GetRequiredService<ISettingsService>();
        var versionService = provider.GetRequiredService<ISoftwareVersionService>();
        // Saved so the finally block can put back the value other tests in the collection expect.
        var published = backend.Store.SoftwareVersions[settings.Software.ToString()];
        try
        {
            // ToString(3) gives major.minor.build, so the published version equals the running one
            // and must not count as newer.
            backend.Store.SoftwareVersions[settings.Software.ToString()] = settings.Version.ToString(3);
            Assert.False(settings.Version < (await versionService.GetSoftwareVersion(settings.Software.ToString())).Version);

            // Minor raised by one with build reset, e.g. 1.0.0 becomes 1.1.0, which must compare
            // as newer.
            backend.Store.SoftwareVersions[settings.Software.ToString()] = new Version(settings.Version.Major, settings.Version.Minor + 1, 0).ToString(3);
            Assert.True(settings.Version < (await versionService.GetSoftwareVersion(settings.Software.ToString())).Version);
        }
        finally
        {
            backend.Store.SoftwareVersions[settings.Software.ToString()] = published;
        }
    }

    [Fact]
    public async Task Log_upload_posts_the_written_lines_and_deletes_the_file()
    {
        using var provider = backend.SignedIn();
        var logger = provider.GetRequiredService<IFC1Logger>();
        var line = "log upload test " + Guid.NewGuid();
        logger.Information(FC1LoggerForWhat.Elastic, line);
        // The Guid in the line picks out the one log file this test wrote; Single fails if no file
        // or several files hold it.
        var logFile = Directory.GetFiles(Path.Combine(FcPath.GetTempPath(), "Logs")).Single(f => File.ReadAllText(f).Contains(line));

        await logger.SendTo();

        Assert.Contains(backend.Store.Logs, logs => logs.ToJsonString().Contains(line));
        Assert.False(File.Exists(logFile));
    }
}
