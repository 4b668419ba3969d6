/*
 * Defines two shapes of the same five environment fields. WebEnvironmentCellDesc is a mutable
 * description for WebConfig to fill in, and WebEnvironmentCell is built from it, with values that
 * are fixed after construction and a fresh XmlEnvironmentSetting to receive endpoint data.
 */
namespace Bralefen.User
{
    class WebEnvironmentCellDesc
    {
        public WebEnvironmentCellDesc()
        {
            // Every string starts empty rather than null, and the type starts as UNKNOWN.
            type = WebEnvironmentProductionType.UNKNOWN;
            contentDomain = string.Empty;
            domainName = string.Empty;
            description = string.Empty;
            forbidString = string.Empty;
        }

        public WebEnvironmentProductionType type { get; set; }
        public string contentDomain { get; set; }
        public string domainName { get; set; }
        public string description { get; set; }
        public string forbidString { get; set; }
    }

    class WebEnvironmentCell
    {
        public WebEnvironmentCell()
        {
            // This form leaves xmlSetting null; WebConfig uses it as the "no environment" cell,
            // whose empty content domain makes contentDomain throw.
            type = WebEnvironmentProductionType.UNKNOWN;
            contentDomain = string.Empty;
            domainName = string.Empty;
            description = string.Empty;
            forbidString = string.Empty;
        }

        public WebEnvironmentCell(WebEnvironmentCellDesc desc)
        {
            type = desc.type;
            contentDomain = desc.contentDomain;
            domainName = desc.domainName;
            description = desc.description;
            forbidString = desc.forbidString;
            // Only cells built from a description get a setting object, which starts with zeroed
            // endpoints.
            xmlSetting = new XmlEnvironmentSetting();
        }

        /// <summary>
        /// The reference is fixed, but the setting's endpoints are changed in place when XML is
        /// loaded.
        /// </summary>
        public XmlEnvironmentSetting xmlSetting { get; private set; }
        public WebEnvironmentProductionType type { get; private set; }
        public string contentDomain { get; private set; }
        public string domainName { get; private set; }
        public string description { get; private set; }
        public string forbidString { get; private set; }

    }
}
