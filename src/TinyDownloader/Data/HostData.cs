/*
 * Groups a host name with a user name and password as settable properties.
 */
namespace TinyDownloader.Data
{
    public class HostData
    {
        public HostData() { }

        public string HostName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
