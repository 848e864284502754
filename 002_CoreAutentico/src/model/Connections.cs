/*
 * Static settings for the dispatcher, shared by the whole process; each one stays null until
 * something assigns it.
 */
namespace CoreAutentico.model
{
    public static class Connections
    {
        public static string DispatcherUrl { get; set; }

        public static string DispatcherBase
        {
            get;
            set;
        }

        public static string Protocol { get; set; }

        public static string Api { get; set; }
    }
}
