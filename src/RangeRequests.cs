using System.Net;

internal static class RangeRequests
{
    /// <summary>
    /// Asks for the bytes from..to, both inclusive; the long overload reaches past 2 GB.
    /// </summary>
    public static void SetRange(HttpWebRequest request, long from, long to)
    {
        request.AddRange(from, to);
    }
}
