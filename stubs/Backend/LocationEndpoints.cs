// Stand-in for the product's back end, which can't be had here: a project's folders and plans
// (differential lists, get, create, PUT, delete, change of parent folder, media attach and detach).
using System.Text.Json.Nodes;

namespace Backend;

public sealed class LocationEndpoints(BackendStore store) : Endpoints(store)
{
    private const string V14 = "/api/v1.4/projects/{pid}/";

    // What a create or PUT copies from the body, besides the parent and the media.
    private static readonly Dictionary<string, string[]> Fields = new()
    {
        ["folders"] = ["name", "order", "metadata", "start_position", "end_position"],
        ["plans"] = ["name", "order", "metadata", "start_position", "end_position", "qr_code_string", "plan_type", "bim_file_id"],
    };

    public override void Map(IEndpointRouteBuilder app)
    {
        foreach (var kind in new[] { "folders", "plans" })
        {
            app.MapGet(V14 + kind + "/differential", (string pid, HttpRequest r) => InProject(pid, () => Differential(pid, kind, r)));
            app.MapGet(V14 + kind + "/{id}", (string pid, string id, HttpRequest r) => InProject(pid, () =>
                S.Get(kind, pid, id) is { } o && (Enabled(o) || r.Query["with_disabled"] == "true") ? Ok(Decorate(pid, kind, o)) : Missing(kind + " " + id)));
            app.MapPost(V14 + kind + "/", async (string pid, HttpRequest r) =>
            {
                var body = await Body(r);
                return InProject(pid, () =>
                {
                    var id = Str(body, kind == "folders" ? "id" : "plan_id") ?? Guid.NewGuid().ToString();
                    if (S.Get(kind, pid, id) != null)
                        return Error(409, "conflict", kind + " " + id + " already exists");
                    var caller = S.Caller(r)?.Id;
                    var o = new JsonObject { ["id"] = id, ["enabled"] = true, ["created_at"] = BackendStore.Now(), ["created_by"] = caller };
                    if (kind == "plans")
                        o["active_revision"] = true;
                    return Write(pid, kind, id, o, body, caller);
                });
            });
            app.MapPut(V14 + kind + "/{id}", async (string pid, string id, HttpRequest r) =>
            {
                var body = await Body(r);
                return InProject(pid, () => S.Get(kind, pid, id) is { } o && Enabled(o)
                    ? Write(pid, kind, id, o, body, S.Caller(r)?.Id) : Missing(kind + " " + id));
            });
            app.MapDelete(V14 + kind + "/{id}", (string pid, string id) => InProject(pid, () =>
            {
                if (S.Get(kind, pid, id) is not { } o || !Enabled(o))
                    return Missing(kind + " " + id);
                Delete(pid, kind, o);
                return Results.Ok();
            }));
            app.MapPost(V14 + kind + "/change-parent-folder", async (string pid, HttpRequest r) =>
            {
                var body = await Body(r);
                return InProject(pid, () => Move(pid, kind, body));
            });
        }

        foreach (var (action, target) in new[] { ("attach-media", "media_resource"), ("attach-zoning-media", "zoning_media"), ("attach-zoning-json-media", "json_zoning_media") })
            app.MapPost(V14 + "folders/{id}/" + action, async (string pid, string id, HttpRequest r) =>
            {
                var body = await Body(r);
                return InProject(pid, () =>
                {
                    if (S.Get("folders", pid, id) is not { } folder || !Enabled(folder))
                        return Missing("folder " + id);
                    if (!TryMedia(body["media_resource"], out var media) || !TryMedia(body["thumbnail"], out var thumbnail))
                        return Missing("media");
                    folder[target] = media;
                    if (target == "media_resource" && thumbnail != null)
                        folder["thumbnail"] = thumbnail;
                    folder["updated_at"] = BackendStore.Now();
                    return Ok(Decorate(pid, "folders", S.Save("folders", pid, id, folder)));
                });
            });

        // Hands the folder's zoning on to the viewer; here it is only recorded.
        app.MapPost(V14 + "folders/{id}/export-zoning", (string pid, string id) => InProject(pid, () =>
        {
            if (S.Get("folders", pid, id) is not { } folder || !Enabled(folder))
                return Missing("folder " + id);
            folder["_exported_at"] = BackendStore.Now();
            return Results.NoContent();
        }));

        app.MapPost(V14 + "plans/{id}/detach-media", async (string pid, string id, HttpRequest r) =>
        {
            var body = await Body(r);
            return InProject(pid, () =>
            {
                if (S.Get("plans", pid, id) is not { } plan || !Enabled(plan))
                    return Missing("plan " + id);
                var mediaIds = (body["moved_plan_ids"] as JsonArray ?? []).Select(n => (string)n).ToHashSet();
                foreach (var key in new[] { "media_resource", "thumbnail", "conversion_media_resource" })
                    if (mediaIds.Contains(Str(plan[key] as JsonObject, "id")))
                        plan.Remove(key);
                plan["updated_at"] = BackendStore.Now();
                return Ok(Decorate(pid, "plans", S.Save("plans", pid, id, plan)));
            });
        });
    }

    private static bool Enabled(JsonObject o) => o["enabled"]?.GetValue<bool>() == true;

    private static string ParentKey(string kind) => kind == "folders" ? "parent_folder_id" : "folder_id";

    /// <summary>
    /// What changed after continuous_token (deleted ones included), or everything at first (deleted
    /// ones only with with_deleted=true), at most limit a page; need_to_relaunch asks for the next page.
    /// </summary>
    private IResult Differential(string pid, string kind, HttpRequest r)
    {
        long.TryParse(r.Query["continuous_token"], out var after);
        var withDeleted = after > 0 || r.Query["with_deleted"] == "true";
        var rows = S.Rows(kind, pid).Where(x => x.Seq > after && (withDeleted || Enabled(x.Data))).OrderBy(x => x.Seq).ToList();
        var page = rows.Take(Int(r.Query["limit"], 500)).ToList();
        var more = page.Count < rows.Count;
        return Ok(new JsonObject
        {
            [kind] = new JsonArray(page.Select(x => S.Out(Decorate(pid, kind, x.Data))).ToArray()),
            ["meta"] = new JsonObject { ["need_to_relaunch"] = more, ["continuous_token"] = (more ? page[^1].Seq : Math.Max(after, S.Seq)).ToString() }
        });
    }

    private IResult Write(string pid, string kind, string id, JsonObject o, JsonObject body, string caller)
    {
        var parent = Str(body, ParentKey(kind));
        if (parent != null && (S.Get("folders", pid, parent) is not { } folder || !Enabled(folder)))
            return Missing("folder " + parent);
        if (!TryMedia(body["media_resource"], out var media) || !TryMedia(body["thumbnail"], out var thumbnail))
            return Missing("media");
        o[ParentKey(kind)] = parent;
        foreach (var key in Fields[kind].Where(body.ContainsKey))
            o[key] = body[key]?.DeepClone();
        if (media != null)
            o["media_resource"] = media;
        if (thumbnail != null)
            o["thumbnail"] = thumbnail;
        o["updated_at"] = BackendStore.Now();
        o["updated_by"] = caller;
        return Ok(Decorate(pid, kind, S.Save(kind, pid, id, o)));
    }

    /// <summary>A deleted folder takes its sub-folders and plans with it.</summary>
    private void Delete(string pid, string kind, JsonObject o)
    {
        o["enabled"] = false;
        o["deleted_at"] = BackendStore.Now();
        S.Save(kind, pid, Str(o, "id"), o);
        if (kind == "folders")
            foreach (var (childKind, child) in S.All("folders", pid).Select(c => ("folders", c)).Concat(S.All("plans", pid).Select(c => ("plans", c))).ToList())
                if (Enabled(child) && Str(child, ParentKey(childKind)) == Str(o, "id"))
                    Delete(pid, childKind, child);
    }

    private IResult Move(string pid, string kind, JsonObject body)
    {
        var parent = Str(body, "parent_folder_id");
        if (parent != null && (S.Get("folders", pid, parent) is not { } folder || !Enabled(folder)))
            return Missing("folder " + parent);
        var moved = new List<JsonObject>();
        foreach (var id in (body[kind == "folders" ? "moved_folder_ids" : "moved_plan_ids"] as JsonArray ?? []).Select(n => (string)n))
        {
            if (S.Get(kind, pid, id) is not { } o || !Enabled(o))
                return Missing(kind + " " + id);
            moved.Add(o);
        }
        foreach (var o in moved)
        {
            o[ParentKey(kind)] = parent;
            o["updated_at"] = BackendStore.Now();
            S.Save(kind, pid, Str(o, "id"), o);
        }
        return Ok(new JsonArray(moved.Select(o => S.Out(Decorate(pid, kind, o))).ToArray()));
    }

    /// <summary>Fills what the server derives: a folder's level (1 at the root), a plan's counters.</summary>
    private JsonObject Decorate(string pid, string kind, JsonObject o)
    {
        if (kind == "folders")
        {
            var level = 1;
            for (var p = Str(o, "parent_folder_id"); p != null && level < 100; p = Str(S.Get("folders", pid, p), "parent_folder_id"))
                level++;
            o["level"] = level;
        }
        else
        {
            var id = Str(o, "id");
            o["observations_counter"] = S.All("observations", pid).Count(x => Str(x, "plan_id") == id && Enabled(x));
            o["form_instances_counter"] = S.All("form_instances", pid).Count(x => Str(x, "plan_id") == id && Enabled(x));
        }
        return o;
    }
}
