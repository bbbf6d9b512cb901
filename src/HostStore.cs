using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Keeps a list in an XML file.
/// </summary>
internal static class HostStore
{
    public static void WriteXML<T>(string path, List<T> list)
    {
        using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
        {
            new XmlSerializer(typeof(List<T>)).Serialize(stream, list);
        }
    }

    /// <summary>
    /// A file that does not exist yet reads as an empty list.
    /// </summary>
    public static List<T> ReadXML<T>(string path)
    {
        if (!File.Exists(path))
        {
            return new List<T>();
        }
        using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            return (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(stream);
        }
    }
}
