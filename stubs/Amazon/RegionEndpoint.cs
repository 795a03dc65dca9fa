// Stand-in for Amazon.RegionEndpoint (AWS SDK for Unity).
namespace Amazon
{
    public sealed class RegionEndpoint
    {
        public static readonly RegionEndpoint EUCentral1 = new RegionEndpoint("eu-central-1");

        private RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public string SystemName { get; }
    }
}
