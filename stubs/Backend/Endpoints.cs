// Stand-in for the product's back end, which can't be had here: what every group of its endpoints
// shares (JSON replies in the services' shapes, errors in BackEndError's shape, paging, bodies).
using System.Text;
using System.Text.Json.Nodes;

namespace Backend;

public abstract class Endpoints(BackendStore store)
{
    protected BackendStore S { get; } = store;

    public abstract void Map(IEndpointRouteBuilder app);

    protected IResult Ok(JsonNode node, int status = 200) => Results.Text(S.Out(node)?.ToJsonString() ?? "null", "application/json", Encoding.UTF8, status);

    protected IResult List(string key, IEnumerable<JsonNode> items) => Ok(new JsonObject { [key] = new JsonArray(items.Select(S.Out).ToArray()) });

    protected IResult Error(int status, string code, string message) => Ok(new JsonObject { ["code"] = code, ["message"] = message }, status);

    protected IResult Missing(string what) => Error(404, "not_found", what + " not found");

    protected IResult InProject(string projectId, Func<IResult> reply) => S.Get("projects", "", projectId) == null ? Missing("project " + projectId) : reply();

    protected static string Str(JsonObject o, string key) => o?[key] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;

    protected static int Int(string text, int fallback) => int.TryParse(text, out var n) && n >= 0 ? n : fallback;

    protected static IEnumerable<T> Page<T>(IEnumerable<T> items, HttpRequest r, int limit) =>
        items.Skip(Int(r.Query["offset"], 0)).Take(Int(r.Query["limit"], limit));

    protected static async Task<JsonObject> Body(HttpRequest r)
    {
        var text = await new StreamReader(r.Body).ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? new JsonObject();
    }

    protected static byte[] Bytes(IFormFile file)
    {
        using var ms = new MemoryStream();
        file.CopyTo(ms);
        return ms.ToArray();
    }

    /// <summary>
    /// Turns an attach request ({media_resource_id, media_resource_label, root_media_resource_id}) into
    /// the stored media it names; false when the media is unknown, true with null when none is named.
    /// </summary>
    protected bool TryMedia(JsonNode attach, out JsonObject media)
    {
        media = null;
        if (attach is not JsonObject a || Str(a, "media_resource_id") is not string id)
            return true;
        media = S.Get("medias", "", id)?.DeepClone() as JsonObject;
        if (media != null && Str(a, "media_resource_label") is string label)
            media["display_name"] = label;
        return media != null;
    }
}
