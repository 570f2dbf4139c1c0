// Stand-in for the product's back end, which can't be had here: the in-memory state that every
// endpoint reads and changes, seeded at start with one organization (on an unpaid offer until a test's own call sets another), one
// workspace, one project with a folder tree, a plan, statuses, an observation, a module, a phase
// and one active user.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Backend;

public sealed class BackendStore
{
    public static string Id(int n) => $"6f1d2a9e-0b7c-4c39-9d0e-{n:x12}";

    public static readonly string UserId = Id(1), OrganizationId = Id(2), WorkspaceId = Id(3), ProjectId = Id(4),
        BuildingFolderId = Id(5), GroundFloorFolderId = Id(6), FirstFloorFolderId = Id(7), PlanId = Id(8), PlanMediaId = Id(9),
        OpenStatusId = Id(10), ClosedStatusId = Id(11), LowPriorityId = Id(12), HighPriorityId = Id(13), ObservationId = Id(14),
        ModuleId = Id(15), FormsModuleId = Id(16), PhaseId = Id(17), TradeId = Id(18), CommonObservationId = Id(19),
        CompanyId = Id(20), FormId = Id(21);
    public const string UserLogin = "user@example.test", UserPassword = "password";
    public const string EditorRoleId = "041391c6-cb0a-4157-bb5e-fc3469ea9c69";

    /// <summary>One stored record; Seq grows on every write, which the differential lists use.</summary>
    public sealed class Row { public JsonObject Data; public long Seq; }

    /// <summary>A user who can sign in; Idp is the enterprise SSO connection, null for password users.</summary>
    public sealed record Account(string Id, string Login, string Password, string[] Rights, string Idp);

    /// <summary>An authorization code or a refresh token and what it was issued for.</summary>
    public sealed record Grant(string AccountId, string Challenge, string Method, string RedirectUri, string Scope, string Audience);

    /// <summary>A chunked upload between init-upload and finalize-upload.</summary>
    public sealed class Upload
    {
        public string ProjectId, MediaId, MimeType, FileName, Md5;
        public long Total;
        public SortedDictionary<int, byte[]> Parts = new();
    }

    private readonly Dictionary<string, Dictionary<string, Row>> tables = new();
    public long Seq { get; private set; }
    /// <summary>Scheme, host and port of the request being served; stored media urls are relative to it.</summary>
    public string BaseUrl { get; set; } = "";
    public List<Account> Accounts { get; } = new();
    public Dictionary<string, byte[]> Files { get; } = new();
    public Dictionary<string, Upload> Uploads { get; } = new();
    public Dictionary<string, Grant> Codes { get; } = new();
    public Dictionary<string, Grant> RefreshTokens { get; } = new();
    public Dictionary<string, string> SoftwareVersions { get; } = new() { ["Belnovik"] = "1.0.0", ["Acad"] = "1.0.0" };
    public List<JsonNode> Logs { get; } = new();

    public BackendStore() => Seed();

    private Dictionary<string, Row> Table(string kind, string scope)
    {
        var key = kind + "/" + scope;
        if (!tables.TryGetValue(key, out var table))
            tables[key] = table = new();
        return table;
    }

    public IEnumerable<Row> Rows(string kind, string scope = "") => Table(kind, scope).Values;
    public IEnumerable<JsonObject> All(string kind, string scope = "") => Rows(kind, scope).Select(r => r.Data);
    public JsonObject Get(string kind, string scope, string id) => id != null && Table(kind, scope).TryGetValue(id, out var r) ? r.Data : null;

    public JsonObject Save(string kind, string scope, string id, JsonObject data)
    {
        var table = Table(kind, scope);
        if (!table.TryGetValue(id, out var row))
            table[id] = row = new Row();
        row.Data = data;
        row.Seq = ++Seq;
        return data;
    }

    public static string Now() => DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
    public static string Md5(byte[] bytes) => Convert.ToHexStringLower(MD5.HashData(bytes));

    public JsonObject AddMedia(string id, byte[] bytes, string mimeType, string fileName)
    {
        Files[id] = bytes;
        var now = Now();
        return Save("medias", "", id, new JsonObject
        {
            ["id"] = id, ["mime_type"] = mimeType, ["url"] = "/files/" + id, ["size"] = bytes.LongLength, ["md5"] = Md5(bytes),
            ["file_name"] = fileName, ["display_name"] = fileName, ["created_at"] = now, ["updated_at"] = now
        });
    }

    /// <summary>The account whose unsigned JWT is in the request's Bearer header, or null.</summary>
    public Account Caller(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        var parts = header.StartsWith("Bearer ") ? header[7..].Split('.') : [];
        if (parts.Length != 3)
            return null;
        try
        {
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            var id = (string)JsonNode.Parse(Convert.FromBase64String(payload))?["fcUserId"];
            return Accounts.FirstOrDefault(a => a.Id == id);
        }
        catch (Exception e) when (e is FormatException or System.Text.Json.JsonException or InvalidOperationException)
        {
            return null;
        }
    }

    /// <summary>A copy for a reply: "_" members are left out and relative urls made absolute.</summary>
    public JsonNode Out(JsonNode node)
    {
        switch (node)
        {
            case JsonObject o:
                var copy = new JsonObject();
                foreach (var (key, value) in o.Where(p => !p.Key.StartsWith('_')))
                    copy[key] = key == "url" && value is JsonValue v && v.TryGetValue<string>(out var url) && url.StartsWith('/')
                        ? BaseUrl + url : Out(value);
                return copy;
            case JsonArray a:
                return new JsonArray(a.Select(Out).ToArray());
            default:
                return node?.DeepClone();
        }
    }

    private static JsonObject Names(string en, string fr) => new()
    {
        ["translation_fallback"] = en,
        ["translations"] = new JsonArray(
            new JsonObject { ["id"] = Guid.NewGuid().ToString(), ["translation"] = en, ["localization"] = "en" },
            new JsonObject { ["id"] = Guid.NewGuid().ToString(), ["translation"] = fr, ["localization"] = "fr" })
    };

    private static JsonObject Named(string id, string en, string fr, JsonObject more)
    {
        more["id"] = id;
        more["name"] = en;
        more["names"] = Names(en, fr);
        return more;
    }

    private void Seed()
    {
        var now = Now();
        var p = ProjectId;
        Accounts.Add(new Account(UserId, UserLogin, UserPassword, [], null));
        var user = new JsonObject
        {
            ["user_id"] = UserId, ["legacy_id"] = "1001", ["email"] = UserLogin, ["first_name"] = "Alex", ["last_name"] = "Martin",
            ["is_active"] = true, ["enabled"] = true
        };
        Save("users", "", UserId, user);
        var member = (JsonObject)user.DeepClone();
        member["project_role_id"] = EditorRoleId;
        Save("members", p, UserId, member);

        Save("organizations", "", OrganizationId, new JsonObject { ["id"] = OrganizationId, ["name"] = "Stand-in Organization", ["public_id"] = "ORG-1" });
        Save("subscriptions", "", OrganizationId, new JsonObject
        {
            ["subscription_id"] = Id(100), ["name"] = "Free", ["offer_type"] = "Free", ["is_free"] = true
        });
        Save("workspaces", OrganizationId, WorkspaceId, new JsonObject
        {
            ["id"] = WorkspaceId, ["name"] = "Main workspace", ["created_by"] = UserId, ["created_at"] = now
        });
        Save("projects", "", p, new JsonObject
        {
            ["project_id"] = p, ["name"] = "Stand-in Project", ["description"] = "Seeded project", ["created_at"] = now,
            ["created_by_id"] = UserId, ["business_organization_id"] = OrganizationId, ["workspace_id"] = WorkspaceId,
            ["is_active"] = true, ["is_done"] = false, ["is_archived"] = false, ["locale"] = "en", ["status"] = "in_progress",
            ["is_occupied_site_renovation"] = false
        });

        JsonObject Folder(string id, string name, string parent, int order) => Save("folders", p, id, new JsonObject
        {
            ["id"] = id, ["name"] = name, ["parent_folder_id"] = parent, ["order"] = order, ["enabled"] = true,
            ["created_at"] = now, ["updated_at"] = now, ["created_by"] = UserId, ["updated_by"] = UserId
        });
        Folder(BuildingFolderId, "Building A", null, 1);
        Folder(GroundFloorFolderId, "Ground floor", BuildingFolderId, 1);
        Folder(FirstFloorFolderId, "First floor", BuildingFolderId, 2);
        // A 1x1 PNG as the plan's picture.
        var png = AddMedia(PlanMediaId, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="),
            "image/png", "ground-floor.png");
        Save("plans", p, PlanId, new JsonObject
        {
            ["id"] = PlanId, ["name"] = "Ground floor plan", ["folder_id"] = GroundFloorFolderId, ["order"] = 1, ["plan_type"] = "image",
            ["media_resource"] = png.DeepClone(), ["thumbnail"] = png.DeepClone(), ["active_revision"] = true, ["enabled"] = true,
            ["created_at"] = now, ["updated_at"] = now, ["created_by"] = UserId, ["updated_by"] = UserId
        });

        Save("statuses", p, OpenStatusId, Named(OpenStatusId, "Open", "Ouvert", new() { ["color"] = "#E53935", ["position"] = 1, ["_next"] = new JsonArray(ClosedStatusId) }));
        Save("statuses", p, ClosedStatusId, Named(ClosedStatusId, "Closed", "Fermé", new() { ["color"] = "#43A047", ["position"] = 2, ["_next"] = new JsonArray(OpenStatusId) }));
        Save("priorities", p, LowPriorityId, Named(LowPriorityId, "Low", "Basse", new() { ["color"] = "#90A4AE", ["icon"] = "low", ["position"] = 1 }));
        Save("priorities", p, HighPriorityId, Named(HighPriorityId, "High", "Haute", new() { ["color"] = "#E53935", ["icon"] = "high", ["position"] = 2 }));
        foreach (var priority in All("priorities", p).ToList())
        {
            var id = Guid.NewGuid().ToString();
            var copy = (JsonObject)priority.DeepClone();
            copy["id"] = id;
            Save("form_priorities", p, id, copy);
        }
        Save("modules", p, ModuleId, Named(ModuleId, "Observations", "Observations", new()
        {
            ["icon"] = "observations", ["color"] = "#1E88E5", ["order"] = 1, ["type"] = "Observations", ["enabled"] = true,
            ["settings"] = new JsonObject { ["is_observation_library_enabled"] = true, ["is_description_enabled"] = true, ["is_photo_enabled"] = true, ["is_company_enabled"] = true }
        }));
        Save("forms_modules", p, FormsModuleId, Named(FormsModuleId, "Forms", "Formulaires", new() { ["icon"] = "forms", ["color"] = "#8E24AA", ["order"] = 2, ["type"] = "Forms", ["enabled"] = true }));
        Save("phases", p, PhaseId, Named(PhaseId, "Shell", "Gros œuvre", new() { ["order"] = 1, ["enabled"] = true }));
        Save("trades", p, TradeId, Named(TradeId, "Painting", "Peinture", new()
        {
            ["module_id"] = ModuleId, ["enabled"] = true, ["is_pinned"] = false, ["client_created_at"] = now, ["client_update_at"] = now
        }));
        Save("common_observations", p, CommonObservationId, Named(CommonObservationId, "Paint flaking", "Peinture écaillée", new() { ["trade_id"] = TradeId }));
        Save("companies", p, CompanyId, new JsonObject { ["id"] = CompanyId, ["name"] = "Stand-in Builders", ["enabled"] = true });
        Save("forms", p, FormId, new JsonObject
        {
            ["id"] = FormId, ["names"] = Names("Site visit", "Visite de chantier"), ["descriptions"] = Names("Weekly visit", "Visite hebdomadaire"),
            ["form_statuses"] = new JsonArray(All("statuses", p).Select(s => Out(s)).ToArray()), ["enabled"] = true, ["version"] = 1
        });
        Save("observations", p, ObservationId, new JsonObject
        {
            ["id"] = ObservationId, ["plan_id"] = PlanId, ["name"] = "Crack in the wall", ["description"] = "Seeded observation", ["legacy_id"] = "1",
            ["status_id"] = OpenStatusId, ["priority_id"] = LowPriorityId, ["position_x"] = 0.5, ["position_y"] = 0.5,
            ["assigned_company_id"] = CompanyId, ["observation_media_resources"] = new JsonArray(), ["created_by"] = UserId, ["created_at"] = now,
            ["updated_by"] = UserId, ["updated_at"] = now, ["enabled"] = true, ["client_created_at"] = now, ["client_updated_at"] = now,
            ["trade_id"] = TradeId, ["module_id"] = ModuleId, ["phase_id"] = PhaseId
        });
    }
}
