/*
 * Resolves a fresh multi-language service for each test and adds every ResourceKeyNotFound event
 * to a list. English text resolves even before SetLanguage. A key missing from French falls back
 * to English and raises one report naming the French resource and the key. An unknown key returns
 * itself with a report, and a blank key returns empty with none.
 */
using Microsoft.Extensions.DependencyInjection;
using ZENVERO.Languages.Exceptions;
using ZENVERO.Languages.Extensions;
using ZENVERO.Languages.Services.Interfaces;

namespace ElneRio.Tests.Languages;

public class MultiLanguagesServiceTests
{
    private static (IMultiLanguagesService service, List<ResourceKeyNotFoundException> misses) Build()
    {
        var service = new ServiceCollection().AddLanguagesServices().BuildServiceProvider().GetRequiredService<IMultiLanguagesService>();
        var misses = new List<ResourceKeyNotFoundException>();
        // Subscribed before any lookup, so no miss goes unrecorded.
        service.ResourceKeyNotFound += (_, e) => misses.Add(e);
        return (service, misses);
    }

    [Fact]
    public void English_text_is_found_also_before_a_language_is_set()
    {
        var (service, misses) = Build();

        Assert.Equal("An error occurred.", service.GetString("AnErrorOccured"));
        service.SetLanguage("en-US");
        Assert.Equal("Sign-in error", service.GetString("authentication.error_account.title"));
        Assert.Empty(misses);
    }

    [Fact]
    public void A_key_French_lacks_falls_back_to_English_and_is_reported()
    {
        var (service, misses) = Build();
        service.SetLanguage("fr-FR");

        Assert.Equal("Sign-in error", service.GetString("authentication.error_account.title"));
        var miss = Assert.Single(misses);
        Assert.Contains("localisation-fr", miss.Message);
        Assert.Contains("authentication.error_account.title", miss.Message);
    }

    [Fact]
    public void An_unknown_key_returns_itself_and_a_blank_key_returns_empty_without_a_report()
    {
        var (service, misses) = Build();
        service.SetLanguage("en-US");

        Assert.Equal("no.such.key", service.GetString("no.such.key"));
        Assert.Single(misses);
        // A whitespace-only key returns empty, and the count stays at the single miss from the
        // unknown key above.
        Assert.Equal("", service.GetString("  "));
        Assert.Single(misses);
    }
}
