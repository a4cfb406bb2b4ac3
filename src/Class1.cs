/*
 * Holds the indexer's settings in static Config fields, which Load_Config fills from config.xml in
 * the application folder and Save_Config writes back to that file, both through XMLConsole.
 * XMLConsole wraps one XmlDocument and addresses nodes by XPath; every helper selects a single
 * node and throws if the path matches nothing. Save_Config reloads the file and changes only the
 * attributes and lists it manages, so other content in the file is kept. Tools gathers unrelated
 * string helpers: filename cleanup, an input dialog, extension checks, truncation, URL last
 * segment, charset extraction and joining.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Web;
using System.Text.RegularExpressions;
using System.Collections;

namespace FenleLin.Helper
{
    // ★★★★★★配置
    public class Config
    {
        /// <summary>
        /// These fields are shared process-wide and stay null, false or 0 until Load_Config runs;
        /// Save_Config needs JobList and FileTypes to be non-null, because it reads their Count.
        /// </summary>
        private static string m_CacheDirectory;
        private static string m_CacheTemplate;
        private static string m_CacheType;
        private static bool m_EnableCache;
        /// <summary>
        /// Filled by Load_Config with upper-cased extension texts, for example ".PDF".
        /// </summary>
        private static ArrayList m_FileTypes;
        private static string m_IndexDirectory;
        private static ArrayList m_JobList;
        private static bool m_OnlyStartURL;
        private static int m_ThreadCount;
        private static bool m_AutoUpdateIndex;

        private static bool m_ConsoleFileOut;
        private static bool m_ConsoleProcessURL;
        private static bool m_ConsoleResultURL;

        // 索引保存路径
        public static string IndexDirectory
        {
            get { return m_IndexDirectory; }
            set { m_IndexDirectory = value; }
        }

        // 是否自动刷新索引
        public static bool AutoUpdateIndex
        {
            get { return m_AutoUpdateIndex; }
            set { m_AutoUpdateIndex = value; }
        }

        // 是否只索引起始链接
        public static bool OnlyStartURL
        {
            get { return m_OnlyStartURL; }
            set { m_OnlyStartURL = value; }
        }

        // 线程数
        public static int ThreadCount
        {
            get { return m_ThreadCount; }
            set { m_ThreadCount = value; }
        }

        // 缓存保存路径
        public static string CacheDirectory
        {
            get { return m_CacheDirectory; }
            set { m_CacheDirectory = value; }
        }

        // 缓存模板
        public static string CacheTemplate
        {
            get { return m_CacheTemplate; }
            set { m_CacheTemplate = value; }
        }

        // 缓存类型
        public static string CacheType
        {
            get { return m_CacheType; }
            set { m_CacheType = value; }
        }

        // 是否开启缓存
        public static bool EnableCache
        {
            get { return m_EnableCache; }
            set { m_EnableCache = value; }
        }

        // 所有过滤文件类型
        public static ArrayList FileTypes
        {
            get { return m_FileTypes; }
            set { m_FileTypes = value; }
        }

        // 所有索引入口列表
        public static ArrayList JobList
        {
            get { return m_JobList; }
            set { m_JobList = value; }
        }

        // 是否文件输出信息
        public static bool ConsoleFileOut
        {
            get { return m_ConsoleFileOut; }
            set { m_ConsoleFileOut = value; }
        }
        // 是否输出正在被索引的URL
        public static bool ConsoleProcessURL
        {
            get { return m_ConsoleProcessURL; }
            set { m_ConsoleProcessURL = value; }
        }
        // 是否输出结果URL
        public static bool ConsoleResultURL
        {
            get { return m_ConsoleResultURL; }
            set { m_ConsoleResultURL = value; }
        }

        // 加载配置
        static public void Load_Config()
        {
            XMLConsole doc = new XMLConsole();
            // The file is read from the application folder; a missing file or missing
            // fenlelin/normal, indextype, joblist, filetype or console node throws, and fields set
            // before the failure keep their new values.
            doc.loadFile(Application.StartupPath + "\\config.xml");
            // A missing attribute comes back as an empty string, and Convert.ToInt32 and
            // Convert.ToBoolean throw FormatException on it, so every attribute read this way must
            // be present.
            ThreadCount = Convert.ToInt32(doc.getAttribute("fenlelin/normal", "threadcount"));
            IndexDirectory = doc.getAttribute("fenlelin/normal", "indexdirectory");
            OnlyStartURL = Convert.ToBoolean(doc.getAttribute("fenlelin/normal", "onlystarturl"));
            // Unlike its neighbours, this uses the overload with a default, so a config without
            // autoupdateindex loads as false instead of throwing.
            AutoUpdateIndex = Convert.ToBoolean(doc.getAttribute("fenlelin/normal", "autoupdateindex", "false"));

            EnableCache = Convert.ToBoolean(doc.getAttribute("fenlelin/indextype", "enablecache"));
            CacheDirectory = doc.getAttribute("fenlelin/indextype", "cachedirectory");
            CacheType = doc.getAttribute("fenlelin/indextype", "cachetype");
            CacheTemplate = doc.getAttribute("fenlelin/indextype", "cachetemplate");
            
            // JobList keeps each text as written (FormatType 0); FileTypes is upper-cased
            // (FormatType 1), so ".pdf" in the file becomes ".PDF" here.
            JobList = doc.getNodeTextList("fenlelin/joblist");
            FileTypes = doc.getNodeTextList("fenlelin/filetype", 1);

            ConsoleFileOut = Convert.ToBoolean(doc.getAttribute("fenlelin/console", "fileout"));
            ConsoleProcessURL = Convert.ToBoolean(doc.getAttribute("fenlelin/console", "processurl"));
            ConsoleResultURL = Convert.ToBoolean(doc.getAttribute("fenlelin/console", "resulturl"));
        }

        // 保存配置
        static public void Save_Config()
        {
            // Loading the existing file first means only the listed attributes and the two lists
            // are overwritten.
            XMLConsole doc = new XMLConsole();
            doc.loadFile(Application.StartupPath + "\\config.xml");
            // bool.ToString writes "True" or "False", which Convert.ToBoolean in Load_Config reads
            // back without regard to case.
            doc.setAttribute("fenlelin/normal", "threadcount", ThreadCount.ToString());
            doc.setAttribute("fenlelin/normal", "indexdirectory", IndexDirectory);
            doc.setAttribute("fenlelin/normal", "onlystarturl", OnlyStartURL.ToString());
            doc.setAttribute("fenlelin/normal", "autoupdateindex", AutoUpdateIndex.ToString());

            doc.setAttribute("fenlelin/indextype", "enablecache", EnableCache.ToString());
            doc.setAttribute("fenlelin/indextype", "cachedirectory", CacheDirectory);
            doc.setAttribute("fenlelin/indextype", "cachetype", CacheType);
            doc.setAttribute("fenlelin/indextype", "cachetemplate", CacheTemplate);

            // The reader in getNodeTextList ignores element names, so "url" and "ifilter" matter
            // only when writing; all existing children of each list node are replaced.
            doc.setNodeTextList("fenlelin/joblist", "url", JobList);
            doc.setNodeTextList("fenlelin/filetype", "ifilter", FileTypes);

            doc.setAttribute("fenlelin/console", "fileout", ConsoleFileOut.ToString());
            doc.setAttribute("fenlelin/console", "processurl", ConsoleProcessURL.ToString());
            doc.setAttribute("fenlelin/console", "resulturl", ConsoleResultURL.ToString());
            
            doc.saveDocument(Application.StartupPath + "\\config.xml");
        }
    }

    // ★★★★★★工具
    public class Tools
    {

        // 格式化文件名
        static public string formatFilename(string p_fileName)
        {

            p_fileName = p_fileName.Replace(@"\", "_");
            p_fileName = p_fileName.Replace("/", "_");
            p_fileName = p_fileName.Replace(":", "_");
            p_fileName = p_fileName.Replace("*", "_");
            p_fileName = p_fileName.Replace("?", "_");
            p_fileName = p_fileName.Replace("\"", "_");
            p_fileName = p_fileName.Replace("<", "_");
            p_fileName = p_fileName.Replace(">", "_");
            p_fileName = p_fileName.Replace("|", "_");
            p_fileName = p_fileName.Replace("+", "_");

            return p_fileName.ToLower();
        }

        // 显示输入对话框
        static public string ShowInputMessageBox
            (string p_TipText, string p_Title, string p_DefaultText, int p_Left, int p_Top)
        {
            // Interaction.InputBox returns an empty string when the user cancels.
            return Interaction.InputBox(p_TipText, p_Title, p_DefaultText, p_Left, p_Top);
        }

        // 重载上面的方法
        static public string ShowInputMessageBox(string p_TipText, string p_Title, string p_DefaultText)
        {
            // This overload passes 0 for both position arguments.
            return Interaction.InputBox(p_TipText, p_Title, p_DefaultText, 0, 0);
        }

        // 判断正确的 .*
        static public bool IsValidIFilter(string p_IFilter)
        {
            // An empty string throws here. ".pdf" is reduced to "pdf" and matches; ".tar.gz" fails
            // because of the inner dot; "pdf" and "." both return false.
            if (p_IFilter.Substring(0, 1) == ".")
            {
                p_IFilter = p_IFilter.Substring(1);
                return (Regex.IsMatch(p_IFilter, "^[A-Za-z0-9]+$"));
            }
            else
            {
                return false;
            }
        }

        // 如果所给的字符串长度大于 p_Length, 截断字符
        static public string GetLengthText(string p_Text, int p_Length, string p_ExtraText)
        {
            // Example: ("abcdef", 3, "...") gives "abc...". A negative length is treated as 0, so
            // only the extra text is returned, and the result can be longer than p_Length.
            if (p_Text.Length > p_Length)
                p_Text = p_Text.Substring(0, p_Length < 0 ? 0 : p_Length) + p_ExtraText;

            return p_Text;
        }

        // 获取 URL 的最后一个字节
        static public string GetUrlName(Uri p_Url)
        {
            if (p_Url.AbsolutePath == "/")
                return p_Url.ToString();
            else
                return p_Url.ToString().Substring(p_Url.ToString().LastIndexOf("/") + 1);
        }

        // 取 HTML 头中的编码信息
        static public string GetEncoding(string inputString)
        {
            // Group 1 takes either a double-quoted value or the run of non-space characters. For
            // charset=utf-8"> it captures utf-8">, and the replacements then strip quotes and '>',
            // which gives "UTF-8". With no match, the method returns "".
            Regex reg = new Regex(@"charset\s*=\s*(?:""(?<1>[^""]*)""|(?<1>\S+))", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            Match mc = reg.Match(inputString);
            return mc.Groups[1].Value.Replace("\"", "").Replace("'", "").Replace(">", "").ToUpper();
        }

        // 把字符串数组转换为 split 分割的字符串
        static public string GetString(string[] str, string split)
        {
            string tempStr = "";
            for (int i = 0; i < str.Length - 1; i++)
                tempStr += str[i] + split;
            // The last item gets no separator, so {"a","b"} with "," gives "a,b". An empty array
            // throws at str[-1].
            tempStr += str[str.Length - 1];
            return tempStr;
        }
    }

    /// <summary>
    /// XML 文件处理类
    /// </summary>
    public class XMLConsole
    {
        
        /// <summary>
        /// A single document shared by every helper; loadFile and loadString replace its contents.
        /// </summary>
        private XmlDocument mDoc;

        public string DocumentXml { get { return mDoc.InnerXml; } }

        public XmlDocument Document { get { return mDoc; } set { mDoc = value; } }

        //构造函数
        public XMLConsole()
        {
            mDoc = new XmlDocument();
            // A null resolver stops loading from fetching external DTDs or entities.
            mDoc.XmlResolver = null;
        }
        //装载XML文件
        public void loadFile(string filename)
        {
            // Throws if the file is missing or the XML is malformed; on success the previous
            // content is replaced.
            mDoc.Load(filename);
        }

        //装载XML文件
        public void loadString(string xml)
        {
            mDoc.LoadXml(xml);
        }
        //保存XML文件
        public void saveDocument(string filename)
        {
            mDoc.Save(filename);
        }
        //设置节点属性
        public void setAttribute(string xpath, string name, string val)
        {
            XmlAttribute xta;

            xta = mDoc.CreateAttribute(name);
            xta.Value = val;
            // SetNamedItem replaces an attribute of the same name or adds a new one. XPath is
            // evaluated from the document node, so "fenlelin/normal" starts at the root element.
            mDoc.SelectSingleNode(xpath).Attributes.SetNamedItem(xta);
        }
        //获得节点属性
        public string getAttribute(string xpath, string name)
        {
            XmlAttribute xta;

            // A missing attribute gives an empty string; a missing node still throws here.
            xta = mDoc.SelectSingleNode(xpath).Attributes[name];
            if (xta == null)
                return "";
            return xta.Value;
        }

        //重载
        //获得节点属性
        public string getAttribute(string xpath, string name, string defValue)
        {
            XmlAttribute xta;

            xta = mDoc.SelectSingleNode(xpath).Attributes[name];
            if (xta == null)
                return defValue;
            return xta.Value;
        }

        //设置节点Text值
        public void setNodeText(string xpath, string text)
        {
            XmlNode xn;

            xn = mDoc.SelectSingleNode(xpath);
            // Setting InnerText replaces all children with one text node, so markup characters are
            // stored as text.
            xn.InnerText = text;
        }
        //返回节点的Text文本
        public string getNodeText(string xpath)
        {
            XmlNode xn;

            xn = mDoc.SelectSingleNode(xpath);
            return xn.InnerText;
        }
        //设置节点InnerXML值
        public void setNodeXml(string xpath, string xml)
        {
            XmlNode xn;

            xn = mDoc.SelectSingleNode(xpath);
            // The string is parsed as a fragment; invalid markup throws.
            xn.InnerXml = xml;
        }
        //返回节点的InnerXML文本
        public string getNodeXml(string xpath)
        {
            XmlNode xn;

            xn = mDoc.SelectSingleNode(xpath);
            return xn.InnerXml;
        }
        //返回节点子节点Text
        public ArrayList getNodeTextList(string xpath)
        {
            // FormatType 0 returns the texts unchanged.
            return getNodeTextList(xpath, 0);
        }


        /// <summary>
        /// FormatType 0 keeps text as read, 1 upper-cases it, and any other value lower-cases it.
        /// Empty values and comments are skipped, so a child like &lt;url&gt;&lt;/url&gt; adds
        /// nothing to the list.
        /// </summary>
        public ArrayList getNodeTextList(string xpath, int FormatType)
        {
            XmlNode xn = mDoc.SelectSingleNode(xpath);
            ArrayList NodeTextList = new ArrayList();

            // The reader walks the node and all its descendants in document order but does not
            // visit attributes, so text inside nested elements is also collected, whatever the
            // element name.
            XmlNodeReader reader = new XmlNodeReader(xn);

            // Element nodes have an empty Value, so the loop gathers text and similar
            // value-bearing nodes only.
            while (reader.Read())
                if (reader.Value != "" && reader.NodeType != XmlNodeType.Comment)
                    if (FormatType == 0)
                        NodeTextList.Add(reader.Value);
                    else if (FormatType == 1)
                        NodeTextList.Add(reader.Value.ToUpper());
                    else
                        NodeTextList.Add(reader.Value.ToLower());

            return NodeTextList;
        }


        // 设置子节点
        public void setNodeTextList(string xpath, string xnode, ArrayList xlist)
        {
            XmlNode xn = mDoc.SelectSingleNode(xpath);
            string nodeXml = "";
            for (int i = 0; i < xlist.Count; i++)
            {
                // Each value is HTML-encoded so characters like < and & stay text and the built
                // markup parses. Example: "a&b" with xnode "url" becomes <url>a&amp;b</url>.
                nodeXml += "<" + xnode + ">" + 
                    HttpUtility.HtmlEncode(xlist[i].ToString()) + 
                    "</" + xnode + ">";
            }

            // Replacing InnerXml also removes existing comments and other children; an empty list
            // leaves the node empty. If xnode is not a valid element name, parsing throws.
            xn.InnerXml = nodeXml;
        }
    }
}
