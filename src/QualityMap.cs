/*
 * Maps numeric stream ids to display names and picks the preferred stream from a list.
 * QualityNames is filled once, in the static constructor, from the string table. _preferredOrder
 * ranks the ids that SelectBestStream looks for, best first. GetQualityName falls back to the id
 * text itself whenever no name is available.
 */
using System.Collections.Generic;
using TinyDownloader.Sites;

internal sealed class QualityMap
{
    /// <summary>
    /// Keyed by id. Several ids share one table entry, such as 137 and 264, so GetQualityName
    /// returns the same name for them.
    /// </summary>
    public static Dictionary<int, string> QualityNames;
    /// <summary>
    /// Ids are tried in this order by SelectBestStream. Ids missing from it are never preferred and
    /// can only be returned through the first-entry fallback.
    /// </summary>
    private static int[] _preferredOrder;

    static QualityMap()
    {
        QualityNames = new Dictionary<int, string>();
        _preferredOrder = new int[] { 38, 37, 85, 84, 83, 82, 22, 18, 46, 45, 44, 43 };

        QualityNames[18] = StringTable.LookupString(1543893316);
        QualityNames[22] = StringTable.LookupString(1543893306);
        QualityNames[37] = StringTable.LookupString(1543893288);
        QualityNames[38] = StringTable.LookupString(1543893279);
        QualityNames[82] = StringTable.LookupString(1543893262);
        QualityNames[83] = StringTable.LookupString(1543893247);
        QualityNames[84] = StringTable.LookupString(1543893224);
        QualityNames[85] = StringTable.LookupString(1543893209);
        QualityNames[100] = StringTable.LookupString(1543893195);
        QualityNames[101] = StringTable.LookupString(1543893173);
        QualityNames[102] = StringTable.LookupString(1543893159);
        QualityNames[133] = StringTable.LookupString(1543893137);
        QualityNames[134] = StringTable.LookupString(1543893114);
        QualityNames[135] = StringTable.LookupString(1543893091);
        QualityNames[136] = StringTable.LookupString(1543893060);
        QualityNames[137] = StringTable.LookupString(1543893037);
        QualityNames[138] = StringTable.LookupString(1543893015);
        QualityNames[160] = StringTable.LookupString(1543895034);
        QualityNames[264] = StringTable.LookupString(1543893037);
        QualityNames[139] = StringTable.LookupString(1543895011);
        QualityNames[140] = StringTable.LookupString(1543894987);
        QualityNames[141] = StringTable.LookupString(1543894956);
        QualityNames[5] = StringTable.LookupString(1543894933);
        QualityNames[6] = StringTable.LookupString(1543894923);
        QualityNames[34] = StringTable.LookupString(1543894905);
        QualityNames[35] = StringTable.LookupString(1543894895);
        QualityNames[43] = StringTable.LookupString(1543894877);
        QualityNames[44] = StringTable.LookupString(1543894860);
        QualityNames[45] = StringTable.LookupString(1543894851);
        QualityNames[46] = StringTable.LookupString(1543894834);
        QualityNames[167] = StringTable.LookupString(1543894818);
        QualityNames[168] = StringTable.LookupString(1543894798);
        QualityNames[169] = StringTable.LookupString(1543894778);
        QualityNames[170] = StringTable.LookupString(1543894758);
        QualityNames[218] = StringTable.LookupString(1543894798);
        QualityNames[219] = StringTable.LookupString(1543894798);
        QualityNames[242] = StringTable.LookupString(1543894739);
        QualityNames[243] = StringTable.LookupString(1543894818);
        QualityNames[244] = StringTable.LookupString(1543894798);
        QualityNames[245] = StringTable.LookupString(1543894798);
        QualityNames[246] = StringTable.LookupString(1543894798);
        QualityNames[247] = StringTable.LookupString(1543894778);
        QualityNames[248] = StringTable.LookupString(1543894758);
        QualityNames[171] = StringTable.LookupString(1543894719);
        QualityNames[172] = StringTable.LookupString(1543894688);
        QualityNames[13] = StringTable.LookupString(1543894666);
        QualityNames[17] = StringTable.LookupString(1543894653);
        QualityNames[36] = StringTable.LookupString(1543894636);
    }

    /// <summary>
    /// Returns the name for a numeric id given as text. The text comes back unchanged when it is
    /// not an integer, has no entry, or maps to an empty name; for example "22" yields its table
    /// name, while "abc" or "999" come back as given.
    /// </summary>
    public static string GetQualityName(string itag)
    {
        try
        {
            // int.Parse throws on non-numeric text and the indexer throws for an unknown key; both
            // cases land in the catch below.
            string name = QualityNames[int.Parse(itag)];
            if (string.IsNullOrEmpty(name))
            {
                return itag;
            }

            return name;
        }
        catch
        {
            return itag;
        }
    }

    /// <summary>
    /// The ranking outranks list order. For entries with ids 18, 22 and 137, the 22 entry is
    /// returned, because 22 comes before 18 in _preferredOrder, wherever it sits in the list.
    /// </summary>
    public static LinkEntry SelectBestStream(List<LinkEntry> entries)
    {
        foreach (int id in _preferredOrder)
        {
            foreach (LinkEntry entry in entries)
            {
                if (entry.GetId() == id)
                {
                    return entry;
                }
            }
        }

        // When no entry has a ranked id, the first entry is returned, so ids 137 and 140 give 137.
        // An empty list throws here and yields null.
        try
        {
            return entries[0];
        }
        catch
        {
            return null;
        }
    }
}
