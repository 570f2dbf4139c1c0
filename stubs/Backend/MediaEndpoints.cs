// Stand-in for the product's back end, which can't be had here: media uploads (whole or in chunks),
// downloads from the urls it hands out, and the documents (document management) of a project.
using System.Text.Json.Nodes;

namespace Backend;

public sealed class MediaEndpoints(BackendStore store) : Endpoints(store)
{
    private const string V12 = "/api/v1.2/projects/{pid}/";

    public override void Map(IEndpointRouteBuilder app)
    {
        app.MapGet("/files/{id}", (string id) => S.Files.TryGetValue(id, out var bytes)
            ? Results.Bytes(bytes, Str(S.Get("medias", "", id), "mime_type") ?? "application/octet-stream")
            : Missing("media " + id));

        app.MapPost(V12 + "medias/uploads", async (string pid, HttpRequest r) =>
        {
            var form = await r.ReadFormAsync();
            return InProject(pid, () =>
            {
                if (form.Files["stream"] is not { } file)
                    return Error(400, "invalid_request", "stream is missing");
                var bytes = Bytes(file);
                if (!string.IsNullOrEmpty(form["md5"]) && !form["md5"].ToString().Equals(BackendStore.Md5(bytes), StringComparison.OrdinalIgnoreCase))
                    return Error(400, "invalid_md5", "md5 does not match the file");
                return Ok(S.AddMedia(Guid.NewGuid().ToString(), bytes, form["mime_type"], form["file_name"].ToString() is { Length: > 0 } name ? name : file.FileName), 201);
            });
        });

        app.MapPost(V12 + "medias/init-upload", async (string pid, HttpRequest r) =>
        {
            var body = await Body(r);
            return InProject(pid, () =>
            {
                var upload = new BackendStore.Upload
                {
                    ProjectId = pid, MediaId = Guid.NewGuid().ToString(), MimeType = Str(body, "mime_type"), FileName = Str(body, "filename"),
                    Md5 = Str(body, "md5"), Total = (long?)body["total_bytes"] ?? 0
                };
                var chunkId = Guid.NewGuid().ToString();
                S.Uploads[chunkId] = upload;
                return Ok(new JsonObject { ["chunk_id"] = chunkId, ["media_id"] = upload.MediaId, ["expires_after_secs"] = 3600, ["min_chunk_size"] = 5242880 });
            });
        });

        app.MapPost(V12 + "medias/{mid}/append-upload", async (string pid, string mid, HttpRequest r) =>
        {
            var form = await r.ReadFormAsync();
            if (Upload(pid, mid, form["chunk_id"]) is not { } upload)
                return Missing("upload " + form["chunk_id"]);
            if (form.Files["stream"] is not { } file || !int.TryParse(form["segment_index"], out var index))
                return Error(400, "invalid_request", "stream or segment_index is missing");
            var bytes = Bytes(file);
            if (!string.IsNullOrEmpty(form["md5"]) && !form["md5"].ToString().Equals(BackendStore.Md5(bytes), StringComparison.OrdinalIgnoreCase))
                return Error(400, "invalid_md5", "md5 does not match the chunk");
            upload.Parts[index] = bytes;
            return Results.NoContent();
        });

        app.MapPost(V12 + "medias/{mid}/finalize-upload", async (string pid, string mid, HttpRequest r) =>
        {
            var chunkId = Str(await Body(r), "chunk_id");
            if (Upload(pid, mid, chunkId) is not { } upload)
                return Missing("upload " + chunkId);
            var bytes = upload.Parts.Values.SelectMany(b => b).ToArray();
            if (bytes.LongLength != upload.Total || (upload.Md5 != null && !upload.Md5.Equals(BackendStore.Md5(bytes), StringComparison.OrdinalIgnoreCase)))
                return Error(400, "invalid_upload", $"received {bytes.LongLength} of {upload.Total} bytes or a wrong md5");
            S.Uploads.Remove(chunkId);
            return Ok(S.AddMedia(mid, bytes, upload.MimeType, upload.FileName), 201);
        });

        app.MapPost(V12 + "documents/", async (string pid, HttpRequest r) =>
        {
            var body = await Body(r);
            return InProject(pid, () =>
            {
                var id = Str(body, "id") ?? Guid.NewGuid().ToString();
                if (S.Get("documents", pid, id) != null)
                    return Error(409, "conflict", "document " + id + " already exists");
                var doc = new JsonObject
                {
                    ["id"] = id, ["type"] = (int?)body["type"] ?? 0, ["enabled"] = true, ["internal_version"] = 0,
                    ["created_at"] = BackendStore.Now(), ["created_by"] = S.Caller(r)?.Id
                };
                return WriteDocument(pid, id, doc, body, r);
            });
        });
        app.MapGet(V12 + "documents/{id}", (string pid, string id) => InProject(pid, () => S.Get("documents", pid, id) is { } d ? Ok(d) : Missing("document " + id)));
        app.MapPut(V12 + "documents/{id}", async (string pid, string id, HttpRequest r) =>
        {
            var body = await Body(r);
            return InProject(pid, () => S.Get("documents", pid, id) is { } d ? WriteDocument(pid, id, d, body, r) : Missing("document " + id));
        });
        app.MapPost(V12 + "documents/filter", async (string pid, HttpRequest r) =>
        {
            var body = await Body(r);
            string term = Str(body, "search_term"), parent = Str(body, "id");
            return InProject(pid, () => List("documents", S.All("documents", pid).Where(d =>
                (term == null || Str(d, "name")?.Contains(term, StringComparison.OrdinalIgnoreCase) == true) && (parent == null || Str(d, "parent_id") == parent))));
        });
    }

    private BackendStore.Upload Upload(string pid, string mid, string chunkId) =>
        chunkId != null && S.Uploads.TryGetValue(chunkId, out var u) && u.ProjectId == pid && u.MediaId == mid ? u : null;

    private IResult WriteDocument(string pid, string id, JsonObject doc, JsonObject body, HttpRequest r)
    {
        var parent = Str(body, "parent_id");
        if (parent != null && S.Get("documents", pid, parent) == null)
            return Missing("document " + parent);
        if (!TryMedia(body["media_resource"], out var media))
            return Missing("media");
        doc["parent_id"] = parent;
        if (Str(body, "name") is string name)
            doc["name"] = name;
        if (media != null)
        {
            doc["media_resource"] = media;
            doc["internal_version"] = ((int?)doc["internal_version"] ?? 0) + 1;
        }
        doc["updated_at"] = BackendStore.Now();
        doc["updated_by"] = S.Caller(r)?.Id;
        return Ok(S.Save("documents", pid, id, doc));
    }
}
