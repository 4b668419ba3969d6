/*
 * Holds the server addresses for one environment: a login IP for iOS testing, and endpoints for
 * login, two verify stages and a web service. LoadByNodeXml reads them from an environment's XML
 * element. Each value is optional in the XML, and missing nodes keep the current value.
 */
using System.Net;
using System.Xml;

namespace Bralefen.User
{
    class XmlEnvironmentSetting
    {
        XmlNode m_xmlNode;

        public IPAddress loginIosTestIP { get; set; }
        public IPEndPoint login { get; set; }
        public IPEndPoint verify { get; set; }
        public IPEndPoint verify2 { get; set; }
        public IPEndPoint webService { get; set; }

        public XmlEnvironmentSetting()
        {
            loginIosTestIP = IPAddress.Parse("0.0.0.0");
            login = new IPEndPoint(0, 0);
            verify = new IPEndPoint(0, 0);
            verify2 = new IPEndPoint(0, 0);
            webService = new IPEndPoint(0, 0);
        }

        public void LoadByNodeXml(XmlNode xml)
        {
            m_xmlNode = xml;

            // The "//" matches an IOSTestIP element at any depth under Login; an unparsable IP
            // makes IPAddress.Parse throw out of this method.
            XmlNode iosTestIPxmlNode = xml.SelectSingleNode("Login//IOSTestIP");
            if (iosTestIPxmlNode != null)
            {
                string ipStr = iosTestIPxmlNode.InnerText;
                loginIosTestIP = IPAddress.Parse(ipStr);
            }


            XmlNode xmlNode = xml.SelectSingleNode("Login");
            // The endpoint objects are changed in place rather than replaced, so references
            // already handed out by WebConfig see the new values.
            FillToIPEndPoint(login, xmlNode);

            xmlNode = xml.SelectSingleNode("Verify");
            FillToIPEndPoint(verify, xmlNode);

            xmlNode = xml.SelectSingleNode("Verify2");
            FillToIPEndPoint(verify2, xmlNode);

            xmlNode = xml.SelectSingleNode("WebService");
            FillToIPEndPoint(webService, xmlNode);
        }

        private void FillToIPEndPoint(IPEndPoint ipEndPoint, XmlNode xmlNode)
        {
            // A missing section, IP or Port leaves that part unchanged, so a section with only
            // <Port> keeps its earlier address. Bad text makes Parse throw, and that exception
            // reaches WebConfig's catch.
            if (xmlNode != null)
            {
                XmlNode ipXmlNode = xmlNode.SelectSingleNode("IP");
                if (ipXmlNode != null)
                {
                    string ipStr = ipXmlNode.InnerText;
                    ipEndPoint.Address = IPAddress.Parse(ipStr);
                }

                XmlNode portXmlNode = xmlNode.SelectSingleNode("Port");
                if (portXmlNode != null)
                {
                    string portStr = portXmlNode.InnerText;
                    ipEndPoint.Port = int.Parse(portStr);
                }
            }
        }
    }
}
