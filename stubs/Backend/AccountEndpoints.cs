// Stand-in for the product's back end, which can't be had here: users, special rights,
// organizations, subscriptions and workspaces, plus the log collector and the software-version host.
using System.Text.Json.Nodes;

namespace Backend;

public sealed class AccountEndpoints(BackendStore store) : Endpoints(store)
{
    public override void Map(IEndpointRouteBuilder app)
    {
        app.MapGet("/api/v2.3/user-infos/{userId}", (string userId) => S.Get("users", "", userId) is { } user ? Ok(user) : Missing("user " + userId));
        app.MapGet("/api/authorization/special-rights", (HttpRequest r) => S.Caller(r) is { } account
            ? Ok(new JsonArray(account.Rights.Select(right => (JsonNode)right).ToArray()))
            : Error(401, "unauthorized", "no valid bearer token"));

        app.MapGet("/api/v1.4/organizations/user_organizations/", (HttpRequest r) =>
        {
            var all = S.All("organizations").ToList();
            return Ok(new JsonObject { ["organizations"] = new JsonArray(Page(all, r, 1000).Select(S.Out).ToArray()), ["count"] = all.Count });
        });
        app.MapGet("/api/v1.4/organizations/{orgId}", (string orgId) => S.Get("organizations", "", orgId) is { } o ? Ok(o) : Missing("organization " + orgId));
        app.MapGet("/api/v1.0/subscriptions/{orgId}/current", (string orgId) => S.Get("subscriptions", "", orgId) is { } s ? Ok(s) : Missing("subscription of " + orgId));
        app.MapGet("/api/v1.4/organizations/{orgId}/workspaces/children/{parentId?}", (string orgId, string parentId) =>
        {
            if (S.Get("organizations", "", orgId) == null)
                return Missing("organization " + orgId);
            if (!string.IsNullOrEmpty(parentId) && S.Get("workspaces", orgId, parentId) == null)
                return Missing("workspace " + parentId);
            var all = S.All("workspaces", orgId).ToList();
            foreach (var w in all)
                w["has_children"] = all.Any(c => Str(c, "_parent") == Str(w, "id"));
            return List("workspaces", all.Where(w => Str(w, "_parent") == (string.IsNullOrEmpty(parentId) ? null : parentId)));
        });

        app.MapPost("/api/logs", async (HttpRequest r) =>
        {
            S.Logs.Add(JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync()));
            return Results.NoContent();
        });
        app.MapGet("/api/v1/softwares/versions/{name}.json", (string name) => S.SoftwareVersions.TryGetValue(name, out var version)
            ? Ok(new JsonObject { ["name"] = name, ["version"] = version })
            : Missing("software " + name));
    }
}
