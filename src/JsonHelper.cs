using System.Web.Script.Serialization;

/// <summary>
/// Reads JSON through the framework's serializer; nested objects come back as
/// Dictionary&lt;string, object&gt;.
/// </summary>
public sealed class JsonHelper
{
    public T DeserializeObject<T>(string input)
    {
        return new JavaScriptSerializer().Deserialize<T>(input);
    }
}
