/*
 * Holds shared constants (the server's default port and names for new triggers and tasks) and
 * splits "host:port" text into host and port.
 */
namespace AutoMate.Utilities.v11
{
    public static class StringManager
    {
        #region Constants
        public const int DefaultServerPort = 9708;
        public const string OPMAN_NEWTRIGGER_NAME = "New Trigger";
        public const string OPMAN_NEWTASK_NAME = "New Task";
        #endregion

        #region Host and Port
        // "host:port", or a host alone on the server's default port.
        public static string GetHostname(string Host)
        {
            // Splits at the last colon: "srv:8080" gives "srv", and "srv" alone is returned
            // unchanged.
            int index = Host.LastIndexOf(':');
            if (index < 0)
                return Host;
            return Host.Substring(0, index);
        }
        public static int GetPort(string Host)
        {
            int index = Host.LastIndexOf(':');
            if (index < 0)
                return DefaultServerPort;
            // "srv:8080" gives 8080 and "srv" gives 9708. Text after the colon that is not a
            // number, as in "srv:", throws from int.Parse.
            return int.Parse(Host.Substring(index + 1));
        }
        #endregion
    }
}
