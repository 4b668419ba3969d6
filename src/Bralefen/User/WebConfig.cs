/*
 * Chooses one of three web environments, downloads that environment's IP-list XML over HTTP, and
 * then hands out server endpoints and builds portal and app URLs. A single shared instance is
 * used. LoadFile picks the environment from a domain check, from a local override file, or from
 * its argument. It then starts an asynchronous download together with a thread-pool watchdog.
 * Whichever of the two finishes first fills each environment cell's XmlEnvironmentSetting, using
 * the downloaded XML or the default XML, and sets m_isLoaded. The URL builders and domainName
 * throw until m_isLoaded is true, and the endpoint properties read the current cell's settings.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;
using Solrotix;
using Solrotix.Chrono;
using System.Threading;

namespace Bralefen.User
{
    #region WebConfig
    public sealed class WebConfig
    {
        #region static
        /// <summary>
        /// These two public subdomain names are meant for callers to pass to the URL builders; a
        /// null subdomain falls back to SUBDOMAIN_WWW.
        /// </summary>
        public const string SUBDOMAIN_EX = "ex";
        public const string SUBDOMAIN_FREEPLAY_GAME = "freeplay.game";

        /// <summary>
        /// BuildFacebookAppUrl appends the game path and the query string directly to this base.
        /// </summary>
        const string FB_URL = "http://apps.facebook.com/sampleapp";

        const string DOMAIN_PRODUCTION = "gameportal.example";
        const string DOMAIN_TESTING = "testportal.example";
        const string DOMAIN_DEVELOPMENT = "devportal.example";

        const string SUBDOMAIN_WWW = "www";

        const string ENVIRONMENT_PRODUCTION = "production";
        const string ENVIRONMENT_TESTING = "testing";
        const string ENVIRONMENT_DEVELOPMENT = "development";

        /// <summary>
        /// The IP list and the game list share this path on the current environment's content
        /// domain.
        /// </summary>
        const string CONTENT_DOMAIN_COMMON_PATH = "/Common/Config/";
        const string IP_LIST_FILE_NAME = "iplist.xml";
        const string GAME_LIST_FILE_NAME = "gamelist.xml";

        /// <summary>
        /// This file is looked up by relative name at load time; when it exists and names a known
        /// environment, it overrides the domain-based choice.
        /// </summary>
        private const string CUSTOM_WEBENVIRONMENT_FILE_NAME = "WebEnvironment.xml";

        /// <summary>
        /// The only instance, created when the type is first used; the constructor is private.
        /// </summary>
        private static readonly WebConfig s_instance = new WebConfig();

        #endregion

        #region private member fields
        /// <summary>
        /// This moves from FIRST_LOAD to LOADING in LoadFile, and then to LOADED,
        /// LOADED_BY_DEFAULT, FAILED or TIMEOUT, set either by the download callback or by the
        /// timeout loop.
        /// </summary>
        private WebConfigDownloadStatus m_status;
        /// <summary>
        /// When set, loginIpEndpoint swaps in the iOS test IP while keeping the login port.
        /// </summary>
        private bool m_iOSTestEnvironment;
        private XmlDocument m_defaultXmlFile;
        private XmlDocument m_xmlFile;
        private WebClient m_configLoader;

        /// <summary>
        /// This is set to true on every terminal outcome, failure and timeout included, so it means
        /// that loading has ended, not that it succeeded; waitLoadSucess and TimeoutProcess both
        /// loop on it.
        /// </summary>
        private bool m_isLoaded;

        /// <summary>
        /// This records how the environment was chosen ("by domain", "by domain but unknown" or "by
        /// custom xml") and is shown in webEnvironmentDescription.
        /// </summary>
        private string m_webEnvironmentBasis;

        #endregion

        #region private member fields
        /// <summary>
        /// Started with 10 * 1000 in LoadFile; TimeoutProcess falls back to the default XML once it
        /// reports true.
        /// </summary>
        TimedBool m_loaderTimer = new TimedBool();
        #endregion

        #region private member fields

        #endregion

        #region private structure

        /// <summary>
        /// The indexes are fixed by the constructor: 0 is production, 1 is testing and 2 is
        /// development. Lookups scan all three by type or by description.
        /// </summary>
        WebEnvironmentCell[] m_webEnvironmentCells = new WebEnvironmentCell[3];

        /// <summary>
        /// This holds a reference to one of the array's cells, so XML later loaded into that cell's
        /// xmlSetting is seen here too. Until an environment is set it is an empty cell with no
        /// xmlSetting.
        /// </summary>
        WebEnvironmentCell m_currentEnvironment = new WebEnvironmentCell();

        #endregion

        //
        // 建構
        // 
        private WebConfig()
        {
            // Each description is what LoadXmlToStructure matches against XML element names, and
            // what the custom file's type text is compared with; forbidString becomes the prefix
            // of the game path in app URLs.
            WebEnvironmentCellDesc developmentEnv = new WebEnvironmentCellDesc();
            developmentEnv.type = WebEnvironmentProductionType.DEVELOPMENT;
            developmentEnv.contentDomain = "192.168.44.32:15002";
            developmentEnv.description = ENVIRONMENT_DEVELOPMENT;
            developmentEnv.domainName = DOMAIN_DEVELOPMENT;
            developmentEnv.forbidString = "d_";

            // Cells are built through a mutable description object and are read-only once
            // constructed.
            m_webEnvironmentCells[2] = new WebEnvironmentCell(developmentEnv);

            WebEnvironmentCellDesc testEnv = new WebEnvironmentCellDesc();
            testEnv.type = WebEnvironmentProductionType.TESTING;
            testEnv.contentDomain = "freeplay.game.testportal.example";
            testEnv.description = ENVIRONMENT_TESTING;
            testEnv.domainName = DOMAIN_TESTING;
            testEnv.forbidString = "t_";

            m_webEnvironmentCells[1] = new WebEnvironmentCell(testEnv);

            WebEnvironmentCellDesc productionEnv = new WebEnvironmentCellDesc();
            productionEnv.type = WebEnvironmentProductionType.PRODUCTION;
            productionEnv.contentDomain = "freeplay.game.gameportal.example";
            productionEnv.description = ENVIRONMENT_PRODUCTION;
            productionEnv.domainName = DOMAIN_PRODUCTION;
            // The production prefix is "_", so a production app URL for game "slots" ends in
            // "_slots/".
            productionEnv.forbidString = "_";

            m_webEnvironmentCells[0] = new WebEnvironmentCell(productionEnv);
        }

        /// <summary>
        /// Returns the shared instance; the state is shared by every caller.
        /// </summary>
        public static WebConfig instance
        {
            get { return s_instance; }
        }

        public WebEnvironmentProductionType webEnvironmentType
        {
            get { return m_currentEnvironment.type; }
        }

        public bool iOSTestEnvironment
        {
            get { return m_iOSTestEnvironment; }
            set { m_iOSTestEnvironment = value; }
        }

        public string webEnvironmentDescription
        {
            get
            {
                // For example, this gives "development, (by domain)" after a domain match, and the
                // basis part stays null before any environment is chosen.
                return string.Format("{0}, ({1})", m_currentEnvironment.description, m_webEnvironmentBasis);
            }
        }

        /// <summary>
        /// Tests the domain by substring in a fixed order, and the first match wins: the production
        /// domain, then testing, then development, then a "192.168" prefix, then "localhost", then
        /// the dev host name. It sets the basis text as a side effect.
        /// </summary>
        private WebEnvironmentProductionType ConfirmDomainBelongsToWebEnvironmentType()
        {
            string domain = "devhost.example";

            m_webEnvironmentBasis = "by domain";

            // Because IndexOf finds substrings, any domain that contains the production domain
            // name matches here before the later checks are tried.
            if (-1 != domain.IndexOf(DOMAIN_PRODUCTION))
            {
                return WebEnvironmentProductionType.PRODUCTION;
            }

            if (-1 != domain.IndexOf(DOMAIN_TESTING))
            {
                return WebEnvironmentProductionType.TESTING;
            }

            if (-1 != domain.IndexOf(DOMAIN_DEVELOPMENT))
            {
                return WebEnvironmentProductionType.DEVELOPMENT;
            }

            // Only the first two dot-separated parts are compared, so any address that starts
            // 192.168 counts as development.
            string[] i_param = domain.Split('.');
            
            if (i_param[0] == "192" && i_param[1] == "168")
            {
                return WebEnvironmentProductionType.DEVELOPMENT;
            }

            if (-1 != domain.IndexOf("localhost"))
            {
                return WebEnvironmentProductionType.DEVELOPMENT;
            }

            if (-1 != domain.IndexOf("devhost.example"))
            {
                return WebEnvironmentProductionType.DEVELOPMENT;
            }

            // An unmatched domain is logged and treated as production; this method never returns
            // UNKNOWN.
            Tracer.WriteWarn("Unknown domain : " + domain);
            m_webEnvironmentBasis = "by domain but unknown";
            return WebEnvironmentProductionType.PRODUCTION;
        }

        public WebConfigDownloadStatus status
        {
            get { return m_status; }
        }

        //
        // 載入檔案
        // 
        public void LoadFile()
        {
            // Only the first call does any work; once the status has left FIRST_LOAD, both
            // overloads return at once, so the environment cannot be changed later.
            if (WebConfigDownloadStatus.FIRST_LOAD != m_status)
            {
                return;
            }

            // The domain result is only a starting point; a readable custom file naming a known
            // environment replaces it.
            WebEnvironmentProductionType webEnvironmentType = ConfirmDomainBelongsToWebEnvironmentType();

            if (WebEnvironmentProductionType.UNKNOWN != webEnvironmentType)
            {
                // A missing or malformed file, or an unknown type text, yields UNKNOWN here and
                // leaves the domain result in place.
                WebEnvironmentProductionType webEnv = LoadCustomWebEnvironmentXmlFile();
                if (WebEnvironmentProductionType.UNKNOWN != webEnv)
                {
                    webEnvironmentType = webEnv;
                }
            }

            // 最後檢查是不是預設為produciton
            if (WebEnvironmentProductionType.UNKNOWN == webEnvironmentType)
            {
                webEnvironmentType = WebEnvironmentProductionType.PRODUCTION;
            }

            // The environment must be set before LoadConfigFile, because the download URL is built
            // from the current cell's content domain.
            SetCurrentWebEnvironment(webEnvironmentType);

            // The timer is started before the status becomes LOADING, because TimeoutProcess only
            // checks the timer while the status is LOADING.
            m_loaderTimer.Start(10 * 1000);

            // This is set before the download and the watchdog start, so the watchdog sees LOADING
            // from its first pass.
            m_status = WebConfigDownloadStatus.LOADING;

            LoadConfigFile();
        }

        //
        // 設定web environment, 並指定優先方式
        // 
        public void LoadFile(WebEnvironmentProductionType settingWebEnvironmentType)
        {
            if (WebConfigDownloadStatus.FIRST_LOAD != m_status)
            {
                return;
            }

            // The caller's type is used as given, and no domain check or custom file is consulted;
            // a type with no matching cell makes LoadConfigFile throw through contentDomain.
            SetCurrentWebEnvironment(settingWebEnvironmentType);

            m_loaderTimer.Start(10 * 1000);

            m_status = WebConfigDownloadStatus.LOADING;

            LoadConfigFile();
        }

        //
        // set web environment
        // 
        private void SetCurrentWebEnvironment(WebEnvironmentProductionType type)
        {
            // The first cell whose type matches becomes current; the three cells have distinct
            // types.
            foreach (WebEnvironmentCell e in m_webEnvironmentCells)
            {
                if (e.type == type)
                {
                    m_currentEnvironment = e;
                    return;
                }
            }
            // With no match, the empty cell has an empty content domain and no xmlSetting.
            m_currentEnvironment = new WebEnvironmentCell();
        }

        public bool waitLoadSucess
        {
            get
            {
                // This spins the calling thread until some path sets m_isLoaded, then returns true
                // whatever the outcome; check status to learn whether loading succeeded.
                do {} while (false == m_isLoaded);
                return true;
            }
        }

        public bool loaded
        {
            get
            {
                return m_isLoaded;
            }
        }

        private void LoadConfigFile()
        {
            // The URL is built from the current environment's content domain, the common config
            // path and the IP-list file name.
            string url = "http://" + contentDomain + CONTENT_DOMAIN_COMMON_PATH + IP_LIST_FILE_NAME;
            m_configLoader = new WebClient();
            m_configLoader.OpenReadCompleted += new OpenReadCompletedEventHandler(DownloadIpListXmlCompleted);
            m_configLoader.OpenReadAsync(new Uri(url));

            // The watchdog runs on a thread-pool thread alongside the asynchronous read, and both
            // may end the load.
            System.Threading.ThreadPool.QueueUserWorkItem(TimeoutProcess);
        }

        private void DownloadIpListXmlCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // The download is tried first, then the default XML; the first one that parses wins.
            bool ok = LoadIpListXmlByNet(e);
            if (true == ok)
            {
                m_status = WebConfigDownloadStatus.LOADED;
                m_isLoaded = true;
                return;
            }

            ok = LoadIpListXmlByDefaultXml();
            if (true == ok)
            {
                m_status = WebConfigDownloadStatus.LOADED_BY_DEFAULT;
                m_isLoaded = true;
                return;
            }

            // Even on failure m_isLoaded becomes true, so waiters and the watchdog loop stop.
            m_status = WebConfigDownloadStatus.FAILED;
            m_isLoaded = true;
            Tracer.WriteError("WebConfig IpList 載入失敗");

            Assert.InvalidOperation();
        }

        private bool LoadIpListXmlByNet(OpenReadCompletedEventArgs e)
        {
            // A transport error or a cancellation returns false before the result stream is
            // touched.
            if (e.Error != null)
            {
                Tracer.WriteError(e.Error.Message);
                return false;
            }

            if (e.Cancelled)
            {
                Tracer.WriteWarn("DownloadIpListXmlCompleted事件被取消");
                return false;
            }

            try
            {
                m_xmlFile = new XmlDocument();
                // With no resolver set, the parser does not fetch external DTDs or entities named
                // in the downloaded XML.
                m_xmlFile.XmlResolver = null;
                // The response stream is disposed once the document has been read, whether or not
                // Load throws.
                using (e.Result)
                {
                    m_xmlFile.Load(e.Result);
                }
                LoadXmlToStructure(m_xmlFile);
                return true;
            }
            catch (Exception ex)
            {
                // On a parse or structure error the document is dropped and the default XML is
                // tried next.
                m_xmlFile = null;
                Tracer.WriteError(ex.ToString());
                return false;
            }
        }

        private void TimeoutProcess(object o)
        {
            // This loops without sleeping until loading has ended, and acts only while the status
            // is LOADING and the timer reports true.
            while (false == m_isLoaded)
            {
                if (WebConfigDownloadStatus.LOADING == m_status)
                {
                    // Once time has run out, the download is detached before the fallback is
                    // tried, so a late completion cannot run the handler.
                    if (m_loaderTimer.ToBool())
                    {
                        if (m_configLoader != null)
                        {
                            try
                            {
                                // The handler is unsubscribed before Dispose and the field is
                                // cleared, so this block runs at most once.
                                m_configLoader.OpenReadCompleted -= DownloadIpListXmlCompleted;
                                m_configLoader.Dispose();
                                m_configLoader = null;

                                // If the default XML loads, the status becomes LOADED_BY_DEFAULT
                                // and the loop exits; otherwise execution falls through to
                                // TIMEOUT.
                                bool ok = LoadIpListXmlByDefaultXml();
                                if (true == ok)
                                {
                                    m_status = WebConfigDownloadStatus.LOADED_BY_DEFAULT;
                                    m_isLoaded = true;
                                    break;
                                }
                            }
                            catch (Exception e)
                            {
                                Tracer.WriteError("Close m_configLoader has error!" + e.Message);
                            }
                        }
                        // This is reached when the default XML is missing or fails to load, when
                        // disposal throws, or when the loader was already cleared; in every such
                        // case the status becomes TIMEOUT and loading ends.
                        m_status = WebConfigDownloadStatus.TIMEOUT;
                        m_isLoaded = true;
                    }
                }
            }
        }

        private bool LoadIpListXmlByDefaultXml()
        {
            // The fallback exists only if a caller assigned defaultXmlFile before loading ended.
            if (null == m_defaultXmlFile)
            {
                return false;
            }

            try
            {
                // The stored default document itself is parsed, and no copy is made.
                m_xmlFile = m_defaultXmlFile;
                LoadXmlToStructure(m_xmlFile);
                return true;
            }
            catch (Exception ex)
            {
                m_xmlFile = null;
                Tracer.WriteError(ex.ToString());
                return false;
            }
        }

        private void LoadXmlToStructure(XmlDocument xmlFile)
        {
            // Only root elements with this exact name are read; each child element under them is
            // matched to an environment by its element name.
            XmlNodeList nodeList = xmlFile.SelectNodes("/NormeVel");

            //每個xmlNode對應WebEnvironment
            foreach (XmlNode gameConfigNode in nodeList)
            {
                foreach (XmlNode productionNode in gameConfigNode.ChildNodes)
                {
                    for (int i = 0; i < m_webEnvironmentCells.Length; ++i)
                    {
                        WebEnvironmentCell cell = m_webEnvironmentCells[i];
                        // For example, a child named "testing" fills cell 1 and one named
                        // "production" fills cell 0, while children matching no description are
                        // skipped. All three cells are filled, not just the current one.
                        if (cell.description == productionNode.Name)
                        {
                            // Values are read into the cell's existing setting object, so
                            // endpoints the XML does not mention keep their earlier values.
                            cell.xmlSetting.LoadByNodeXml(productionNode);
                        }
                    }
                }
            }
        }

        private WebEnvironmentProductionType LoadCustomWebEnvironmentXmlFile()
        {
            try
            {
                // The resolver is disabled before loading, as it is for the downloaded file.
                XmlDocument file = new XmlDocument();
                file.XmlResolver = null;
                file.Load(CUSTOM_WEBENVIRONMENT_FILE_NAME);

                // The basis is set as soon as the file loads, before its type text is checked
                // against the cells.
                m_webEnvironmentBasis = "by custom xml";

                // If the node is missing, SelectSingleNode gives null, and reading InnerText
                // throws into the catch below, which leads to UNKNOWN.
                string webEnvironmentTypeDescription = file.SelectSingleNode("/WebEnvironment/type").InnerText;

                for (int i = 0; i < m_webEnvironmentCells.Length; ++i)
                {
                    WebEnvironmentCell cell = m_webEnvironmentCells[i];
                    if (cell.description == webEnvironmentTypeDescription)
                    {
                        return cell.type;
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.WriteError(e.Message);
            }
            // UNKNOWN also covers a type text that matches no cell's description, since the
            // comparison is exact and case-sensitive.
            return WebEnvironmentProductionType.UNKNOWN;
        }

        private string contentDomain
        {
            get
            {
                // An empty content domain means no cell matched, because every configured cell has
                // a non-empty one.
                if (0 == m_currentEnvironment.contentDomain.Length)
                {
                    // 尚未LoadFile，可以throw exception， 不用給缺省
                    throw new Exception("invalid environment type: " + m_currentEnvironment.type);
                }
                return m_currentEnvironment.contentDomain;
            }
        }

        public string domainName
        {
            get
            {
                if (false == loaded)
                {
                    // 尚未LoadFile，可以throw exception， 不用給缺省
                    throw new Exception("Please load config file before use GetDomainName() method.");
                }
                // If the current cell has an empty domain name, production's domain is returned
                // instead.
                if (0 == m_currentEnvironment.domainName.Length)
                {
                    return DOMAIN_PRODUCTION;
                }
                return m_currentEnvironment.domainName;
            }
        }

        //
        // 建構GT平台頁面URL
        // 
        public string BuildTorvaRenUrl(string path, string subdomain, Dictionary<string, string> parameters)
        {
            if (false == loaded)
            {
                throw new Exception("Please load config file before use BuildTorvaRenUrl() method.");
            }

            if (String.IsNullOrEmpty(path))
            {
                throw new Exception("BuildTorvaRenUrl(): path parameter incorrect!Your input is : " + path);
            }

            // Only null selects "www"; an empty string is kept as it is.
            if (null == subdomain)
            {
                subdomain = SUBDOMAIN_WWW;
            }

            string d = domainName;
            string p = ParseParamToString(parameters);

            return string.Format("http://{0}.{1}/{2}{3}", subdomain, d, path, p);
        }

        //
        // 建構GT平台轉址URL
        // 
        public string BuildTorvaRenUrlWithLc(string path, string lc, string subdomain, Dictionary<string, string> parameters)
        {
            if (false == loaded)
            {
                throw new Exception("Please load config file before use BuildTorvaRenUrlWithLc() method.");
            }

            if (String.IsNullOrEmpty(path))
            {
                throw new Exception("BuildTorvaRenUrlWithLc(): path parameter incorrect! Your input is : " + path);
            }

            if (String.IsNullOrEmpty(lc))
            {
                throw new Exception("BuildTorvaRenUrlWithLc(): LC parameter incorrect! Tour input is : " + lc);
            }

            // A null dictionary is replaced by a new one, while a non-null one is checked for
            // reserved keys without regard to case.
            if (null == parameters)
            {
                parameters = new Dictionary<string, string>();
            }
            else
            {
                // The keys are copied to an array before the scan so that the loop reads a
                // snapshot of the keys.
                string[] keys = new string[parameters.Keys.Count];
                parameters.Keys.CopyTo(keys, 0);

                for (int i = 0; i < keys.Length; ++i)
                {
                    string lower_key = keys[i].ToLower();

                    if ("lc" == lower_key)
                    {
                        throw new Exception("BuildTorvaRenUrlWithLc(): Parameter can;t contain lc param.");
                    }
                    else if ("re" == lower_key)
                    {
                        throw new Exception("BuildTorvaRenUrlWithLc(): Parameter can't contain re param.");
                    }
                }
            }

            // 填入轉址(al.aspx)所需的lc及re等參數
            parameters["lc"] = lc;
            // This writes into the caller's own dictionary, which keeps the lc and re entries
            // after the call; passing the same dictionary a second time fails the reserved-key
            // check.
            parameters["re"] = path;

            // 轉址(al.aspx)頁放在網站根目錄底下
            string url = BuildTorvaRenUrl("common/al.aspx", subdomain, parameters);

            // The http URL from BuildTorvaRenUrl becomes https by swapping the scheme prefix, with
            // the rest kept unchanged.
            return "https:" + url.Substring("http:".Length);
        }

        //
        // 建構facebook導向URL
        // 
        public string BuildFacebookAppUrl(string gameName, Dictionary<string, string> parameters)
        {
            if (false == loaded)
            {
                throw new Exception("Please load config file before use BuildFacebookAppUrl() method.");
            }

            string gamePath = string.Empty;
            if (false == string.IsNullOrEmpty(gameName))
            {
                // The game path is the current environment's prefix, the game name and a trailing
                // slash; with no game name, only the query string is appended.
                gamePath = m_currentEnvironment.forbidString + gameName + "/";
            }
            return FB_URL + gamePath + ParseParamToString(parameters);
        }

        string ParseParamToString(Dictionary<string, string> parameters)
        {
            string paramToString = string.Empty;
            // A null dictionary gives an empty string, and an empty one gives "?" that is then
            // trimmed away, so the result is empty as well. Only values are escaped; keys are
            // inserted as they are.
            if (null != parameters)
            {
                paramToString = "?";

                string[] keys = new string[parameters.Keys.Count];
                parameters.Keys.CopyTo(keys, 0);

                for (uint i = 0; i < keys.Length; ++i)
                {
                    string key = keys[i];
                    paramToString = paramToString + key + "=" + Uri.EscapeDataString(parameters[key]) + "&";
                }

                // This removes the trailing "&", or the lone "?" when there were no keys.
                paramToString = paramToString.Substring(0, paramToString.Length - 1); //最後一個&拿掉
            }
            return paramToString;
        }

        public IPEndPoint loginIpEndpoint
        {
            get
            {
                // In iOS test mode a new endpoint is built from the test IP and the normal login
                // port.
                if (m_iOSTestEnvironment)
                {
                    int port = m_currentEnvironment.xmlSetting.login.Port;
                    return new IPEndPoint(m_currentEnvironment.xmlSetting.loginIosTestIP, port);
                }
                else
                {
                    // This returns the setting's own endpoint object rather than a copy, so
                    // changes to it reach the stored configuration.
                    return m_currentEnvironment.xmlSetting.login;
                }
            }
        }

        public IPEndPoint firstVerifyIpEndpoint
        {
            get
            {
                return m_currentEnvironment.xmlSetting.verify;
            }
        }

        public IPEndPoint secondVerifyIpEndpoint 
        {
            get
            {
                return m_currentEnvironment.xmlSetting.verify2;
            }
        }

        public IPEndPoint webServiceIpEndpoint
        {
            get
            {
                return m_currentEnvironment.xmlSetting.webService;
            }
        }

        public IPAddress iOSTestLoginIP
        {
            get
            {
                return m_currentEnvironment.xmlSetting.loginIosTestIP;
            }
        }

        public string gameListConfigUrl
        {
            get
            {
                return "http://" + contentDomain + CONTENT_DOMAIN_COMMON_PATH + GAME_LIST_FILE_NAME;
            }
        }

        public XmlDocument defaultXmlFile
        {
            set
            {
                // A null value is logged and ignored, and any earlier default is kept.
                if (null == value)
                {
                    Tracer.WriteWarn("請設定非null的defaultXmlFile");
                    return;
                }

                if (null == m_defaultXmlFile)
                {
                    m_defaultXmlFile = new XmlDocument();
                    m_defaultXmlFile.XmlResolver = null;
                }
                // The content is copied through InnerXml into a document this class owns, so later
                // edits to the caller's document have no effect here; a second assignment replaces
                // the earlier content.
                m_defaultXmlFile.LoadXml(value.InnerXml);
            }
        }

    }
    #endregion
}
