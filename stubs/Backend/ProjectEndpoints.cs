// Stand-in for the product's back end, which can't be had here: projects and what hangs on them
// (members, companies, statuses, observations, priorities, trades, forms, modules, phases).
using System.Text.Json.Nodes;

namespace Backend;

public sealed class ProjectEndpoints(BackendStore store) : Endpoints(store)
{
    private const string V14 = "/api/v1.4/projects/{pid}/";

    public override void Map(IEndpointRouteBuilder app)
    {
        app.MapPost("/api/v2.6/projects/filters", (HttpRequest r) =>
        {
            string organization = r.Query["business_organization_id"];
            return List("projects", Page(S.All("projects").Where(p => organization == null || Str(p, "business_organization_id") == organization), r, 250));
        });
        app.MapGet("/api/v2.6/projects/{pid}", (string pid) => S.Get("projects", "", pid) is { } p ? Ok(p) : Missing("project " + pid));

        // Lists read whole: (path, key of the array in the reply, table)
        foreach (var (path, key, table) in new[]
        {
            ("/api/v2.6/projects/{pid}/members/differential", "members", "members"),
            ("/api/v2.6/projects/{pid}/companies/differential/", "companies", "companies"),
            (V14 + "statuses/", "statuses", "statuses"),
            (V14 + "observations/", "observations", "observations"),
            (V14 + "observations-priorities/", "priorities", "priorities"),
            (V14 + "common-observations/differential/", "common_observations", "common_observations"),
            ("/api/v2.4/projects/{pid}/forms-priorities/", "priorities", "form_priorities"),
            ("/api/v2.4/projects/{pid}/forms/differential/", "forms", "forms"),
            ("/api/v2.4/projects/{pid}/form-instances/differential/", "form_instances", "form_instances"),
            ("/api/v2.2/projects/{pid}/modules", "modules", "modules"),
            ("/api/v1.1/projects/{pid}/forms-modules/differential", "modules", "forms_modules"),
            ("/api/v1.1/projects/{pid}/phases", "phases", "phases"),
        })
            app.MapGet(path, (string pid, HttpRequest r) => InProject(pid, () =>
                List(key, S.All(table, pid).Where(o => r.Query["with_deleted"] != "false" || o["enabled"]?.GetValue<bool>() != false))));

        app.MapGet(V14 + "statuses/{sid}/next-statuses", (string pid, string sid) => InProject(pid, () => S.Get("statuses", pid, sid) is { } status
            ? List("statuses", status["_next"].AsArray().Select(n => S.Get("statuses", pid, (string)n)).Where(n => n != null))
            : Missing("status " + sid)));

        // A PUT replaces the observation with what is sent; only its id and creation stay.
        app.MapPut(V14 + "observations/{oid}", async (string pid, string oid, HttpRequest r) =>
        {
            var body = await Body(r);
            return InProject(pid, () =>
            {
                var old = S.Get("observations", pid, oid);
                if (old == null)
                    return Missing("observation " + oid);
                body["id"] = oid;
                body["created_by"] = old["created_by"]?.DeepClone();
                body["created_at"] = old["created_at"]?.DeepClone();
                body["updated_by"] = S.Caller(r)?.Id ?? Str(old, "updated_by");
                body["updated_at"] = BackendStore.Now();
                return Ok(S.Save("observations", pid, oid, body));
            });
        });

        app.MapPost(V14 + "trades/filter", async (string pid, HttpRequest r) =>
        {
            var body = await Body(r);
            var module = Str(body, "module_id");
            return InProject(pid, () => List("trades", S.All("trades", pid)
                .Where(t => module == null || Str(t, "module_id") == module)
                .Skip((int?)body["offset"] ?? 0).Take((int?)body["limit"] ?? int.MaxValue)));
        });
    }
}
