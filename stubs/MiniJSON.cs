// MiniJSON 脚本的替身：Hashtable 与 JSON 文本互转，交给 System.Text.Json
using System.Collections;
using System.Text.Json;

public class MiniJSON
{
    public static string jsonEncode(object json)
    {
        return JsonSerializer.Serialize(json);
    }

    /// <summary>
    /// 对象得到Hashtable，数组得到ArrayList，不是JSON时返回null
    /// </summary>
    public static object jsonDecode(string json)
    {
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return ToObject(document.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object ToObject(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    table[property.Name] = ToObject(property.Value);
                }
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(ToObject(item));
                }
                return list;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                return element.GetDouble();
            case JsonValueKind.True:
            case JsonValueKind.False:
                return element.GetBoolean();
        }
        return null;
    }
}
