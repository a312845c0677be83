// Stand-in for the app's REST server: the in-memory store behind it. Each table is a list of
// JsonObject rows whose property names are the app's C# property names; rows keep every field
// that was posted. A store is loaded from seed.json and lives as long as one ApiServer.Start.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Api;

internal sealed class Store
{
    /// <summary>Lookups on rows ignore case ("Userid" finds "UserId"); names are kept as sent.</summary>
    public static readonly JsonNodeOptions NodeOptions = new() { PropertyNameCaseInsensitive = true };

    private readonly Dictionary<string, List<JsonObject>> _tables = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Every handler takes this lock around its reads and writes of the store.</summary>
    public object Sync { get; } = new();

    public static Store Load(string path)
    {
        var store = new Store();
        var root = JsonNode.Parse(File.ReadAllText(path), NodeOptions) as JsonObject
                   ?? throw new InvalidDataException($"{path}: the seed must be a JSON object of tables.");
        foreach (var (name, value) in root)
        {
            if (value is not JsonArray rows)
                continue; // e.g. the "_About" note
            var table = store.Table(name);
            foreach (var row in rows)
                if (row is JsonObject obj)
                    table.Add((JsonObject)obj.DeepClone());
        }
        return store;
    }

    /// <summary>The named table; a table not in the seed starts empty.</summary>
    public List<JsonObject> Table(string name)
    {
        if (!_tables.TryGetValue(name, out var table))
            _tables[name] = table = new List<JsonObject>();
        return table;
    }

    /// <summary>Stores the row as a new one with Id = highest Id in the table + 1, whatever Id it carried.</summary>
    public JsonObject Insert(string table, JsonObject row)
    {
        var rows = Table(table);
        row["Id"] = rows.Count == 0 ? 1 : rows.Max(r => Int(r, "Id")) + 1;
        rows.Add(row);
        return row;
    }

    /// <summary>Replaces the row with the same Id; null when there is none.</summary>
    public JsonObject? Replace(string table, JsonObject row)
    {
        var rows = Table(table);
        var id = Int(row, "Id");
        var index = rows.FindIndex(r => Int(r, "Id") == id);
        if (id == 0 || index < 0)
            return null;
        rows[index] = row;
        return row;
    }

    public JsonObject? Find(string table, int id) =>
        id == 0 ? null : Table(table).FirstOrDefault(r => Int(r, "Id") == id);

    // ---- reading fields whatever JSON type they came in (the app mixes "1" and 1) ----

    public static string? Str(JsonObject row, string key)
    {
        if (!row.TryGetPropertyValue(key, out var node) || node is null)
            return null;
        if (node is JsonValue v && v.TryGetValue<string>(out var s))
            return s;
        return node.GetValueKind() switch
        {
            JsonValueKind.True => "true",
            JsonValueKind.False => "false",
            _ => node.ToJsonString(),
        };
    }

    public static long Long(JsonObject row, string key)
    {
        if (!row.TryGetPropertyValue(key, out var node) || node is not JsonValue v)
            return 0;
        if (v.TryGetValue<long>(out var l))
            return l;
        if (v.TryGetValue<int>(out var i))
            return i;
        if (v.TryGetValue<double>(out var d))
            return (long)d;
        if (v.TryGetValue<string>(out var s) && long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
            return l;
        return 0;
    }

    public static int Int(JsonObject row, string key) => (int)Long(row, key);

    public static bool Bool(JsonObject row, string key)
    {
        if (!row.TryGetPropertyValue(key, out var node) || node is not JsonValue v)
            return false;
        if (v.TryGetValue<bool>(out var b))
            return b;
        return v.TryGetValue<string>(out var s) && bool.TryParse(s.Trim(), out b) && b;
    }

    /// <summary>The calendar date at the start of a "dd/MM/yyyy[ time]" string, or null.</summary>
    public static DateTime? Date(JsonObject row, string key)
    {
        var s = Str(row, key)?.Trim();
        if (string.IsNullOrEmpty(s))
            return null;
        var first = s.Split(' ', StringSplitOptions.RemoveEmptyEntries)[0];
        return DateTime.TryParseExact(first, new[] { "dd/MM/yyyy", "d/M/yyyy" }, CultureInfo.InvariantCulture,
            DateTimeStyles.None, out var date) ? date : null;
    }
}
