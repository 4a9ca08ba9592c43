// Stand-in for the vendor's web service (the .php scripts and the account API), answering from the
// files in data/. Sign-in is a plain stand-in: every account is unpaid unless a test's own call to
// /standin/grant gives it a subscription. Logs are appended to the file VENDOR_LOG names.
using System.IO.Compression;
using System.Text.Json.Nodes;

var app = WebApplication.CreateBuilder(args).Build();
var data = Path.Combine(AppContext.BaseDirectory, "data");
var logFile = Environment.GetEnvironmentVariable("VENDOR_LOG") ?? Path.Combine(Path.GetTempPath(), "vendor.log");
var accounts = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "accounts.json")))!.AsArray();
var grants = new Dictionary<string, JsonObject>();
var thumbnailFolders = new[] { "template_image", "icon_thumbnail", "vector_thumbnail", "themes_thumbnail" };

JsonNode Read(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(data, file)))!;
JsonObject? Account(string field, string? value) =>
    accounts.Select(a => a!.AsObject()).FirstOrDefault(a => a[field]?.ToString() == value);

// The add-in posts form fields or one JSON object.
async Task<Dictionary<string, string>> Fields(HttpRequest request)
{
    if (request.HasFormContentType)
    {
        return (await request.ReadFormAsync()).ToDictionary(f => f.Key, f => f.Value.ToString());
    }
    var body = await JsonNode.ParseAsync(request.Body);
    return body!.AsObject().ToDictionary(f => f.Key, f => f.Value?.ToString() ?? "");
}

app.MapPost("/account/api/check-access", async (HttpRequest request) =>
{
    var fields = await Fields(request);
    var account = Account("login", fields.GetValueOrDefault("login"));
    if (account == null || account["pass"]?.ToString() != fields.GetValueOrDefault("pass"))
    {
        return Results.Text("{\"msg\":\"The user name or password is incorrect\"}", "application/json");
    }
    var login = account["login"]!.ToString();
    var reply = new JsonObject
    {
        // Product id to expiry date, or an empty array for an unpaid account.
        ["subscriptions"] = grants.TryGetValue(login, out var granted) ? granted.DeepClone() : new JsonArray(),
        ["user_id"] = account["user_id"]!.DeepClone(),
        ["login"] = login,
        ["name"] = account["name"]!.DeepClone(),
        ["name_f"] = account["name_f"]!.DeepClone(),
        ["name_l"] = account["name_l"]!.DeepClone(),
        ["email"] = account["email"]!.DeepClone()
    };
    return Results.Text(reply.ToJsonString(), "application/json");
});

// Tests only: gives an account a subscription until the given date.
app.MapPost("/standin/grant", async (HttpRequest request) =>
{
    var fields = await Fields(request);
    grants[fields["login"]] = new JsonObject { [fields["id"]] = fields["date"] };
    return Results.Ok();
});

app.MapPost("/account/api/users/{id}", async (string id, HttpRequest request) =>
{
    var fields = await Fields(request);
    var account = Account("user_id", id);
    if (account == null)
    {
        return Results.Text("{\"message\":\"User not found\"}", "application/json");
    }
    foreach (var field in new[] { "name_f", "name_l", "phone" })
    {
        if (fields.TryGetValue(field, out var value)) account[field] = value;
    }
    var profile = new JsonObject();
    foreach (var field in new[] { "email", "name_f", "name_l", "login", "phone", "street", "city", "state", "country", "zip" })
    {
        profile[field] = account[field]?.DeepClone();
    }
    return Results.Text(new JsonArray(profile).ToJsonString(), "application/json");
});

app.MapPost("/plugin/scripts/Plugin/{script}.php", async (string script, HttpRequest request) =>
{
    var fields = await Fields(request);
    switch (script)
    {
        case "Category":
            return Results.Json(new { Data = Read("categories.json") });
        case "Limit":
            return Results.Json(new { Data = Read("limits.json") });
        case "exceed":
            var exceed = Read("exceed.json").AsObject();
            exceed["Image"] = $"{request.Scheme}://{request.Host}/plugin/exceed.png";
            return Results.Json(exceed);
        case "Template":
        case "Icon":
        case "Vector":
        case "Theme":
            var items = Read(script.ToLowerInvariant() + "s.json").AsArray().Select(i => i!.DeepClone());
            if (fields.TryGetValue("CategoryId", out var categoryId))
            {
                items = items.Where(i => i!["CategoryId"]!.ToString().Split(',').Contains(categoryId));
            }
            return Results.Json(new { Data = items.ToArray() });
        default:
            return Results.NotFound();
    }
});

app.MapPost("/plugin/scripts/plugin_version.php", () => File.ReadAllText(Path.Combine(data, "plugin_version.txt")).Trim());

app.MapPost("/plugin/scripts/{script}.php", async (string script, HttpRequest request) =>
{
    if (script != "Save_log_plugin" && script != "save_download_log") return Results.NotFound();
    var fields = (await Fields(request)).Where(f => f.Key != "_key").Select(f => f.Key + "=" + f.Value);
    File.AppendAllText(logFile, script + ": " + string.Join(" ", fields) + Environment.NewLine);
    return Results.Text("{\"ok\":true}", "application/json");
});

app.MapGet("/plugin/exceed.png", () => Results.File(Path.Combine(data, "exceed.png"), "image/png"));

// The installer's thumbnail packages, zipped from the thumbnail folders on request.
app.MapGet("/plugin/{folder}.zip", (string folder) =>
{
    if (!thumbnailFolders.Contains(folder)) return Results.NotFound();
    var zip = new MemoryStream();
    ZipFile.CreateFromDirectory(Path.Combine(data, "thumbnails", folder), zip);
    return Results.File(zip.ToArray(), "application/zip");
});

app.MapGet("/plugin/{folder}/{file}", (string folder, string file) =>
{
    var path = Path.Combine(data, "thumbnails", folder, Path.GetFileName(file));
    if (!thumbnailFolders.Contains(folder) || !File.Exists(path)) return Results.NotFound();
    return Results.File(path, "image/png");
});

app.Run();
