namespace WelveRa.Services.Multiuser
{
    public static class NetworkConsts
    {
        public const int BROADCAST_PORT = 8888;
        public const int NETWORK_PORT = 0; // Any
        public const float NETWORK_SEND_DELAY = 0.11f;
        public const int TIMEOUT_IN_SECONDS = 5;
        public const int CLEANUP_INTERVAL = 2;

        public const string MARKER = "USMULTI";
        public const string PRODUCT_NAME = "DravazaApp";
        public const string DISCONNECT_MESSAGE = "Disconnect";
        /// <summary>
        /// Built at compile time as "USMULTIDravazaApp"; changing either part changes the header
        /// every peer must share.
        /// </summary>
        public const string HEADER = MARKER + PRODUCT_NAME;
    }
}
