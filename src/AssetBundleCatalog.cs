/*
 * Parses a catalog XML into version and package tables for the running platform, and provides the
 * checksum and validation helpers used with it. Load deserialises the XML into the nested Catalog
 * classes and maps the RuntimePlatform to a name. It copies every version into an array and a
 * dictionary keyed by code, then takes the packages of the first packages group that names this
 * platform, linking each package to its version by code. On any exception every table is reset to
 * null and the error is logged, so a null property means the load failed. CRC and Validation take
 * the same valid code, which selects the checksum scheme.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

//! Core/AssetBundle/AssetBundleCatalog
/*!
 * \ingroup AssetBundle
 */
public class AssetBundleCatalog
{
    #region Container
    /// <summary>
    /// The XML root is a catalog element holding one versions element and any number of packages
    /// groups; attribute values stay strings until Load converts them.
    /// </summary>
    [XmlRoot("catalog")]
    public class Catalog
    {
        [XmlElement("versions")]
        public Versions versions;

        [XmlElement("packages")]
        public Packages[] packages;

        public class Versions
        {

            [XmlElement("version")]
            public Version[] version;

            public class Version
            {
                [XmlAttribute("name")]
                public string name;

                [XmlAttribute("code")]
                public string code;
            }
        }

        public class Packages
        {
            /// <summary>
            /// Only presence matters: Load checks whether the attribute for the current platform is
            /// non-empty and never reads its value.
            /// </summary>
            [XmlAttribute("windows")]
            public string windows;

            [XmlAttribute("android")]
            public string android;

            [XmlAttribute("ios")]
            public string ios;

            [XmlElement("package")]
            public Package[] package;

            public class Package
            {
                [XmlAttribute("name")]
                public string name;

                [XmlAttribute("version")]
                public string version;

                /// <summary>
                /// Numeric scheme code; when it is empty the package keeps valid 0 and no hash.
                /// </summary>
                [XmlAttribute("validate")]
                public string validate;

                [XmlAttribute("hash")]
                public string hash;
            }
        }
    }
    #endregion

    #region Public Property
    //! [get] current available platform name
    public string platform { get { return m_Platform; } }
    //! [get] versions
    public VersionInfo[] versions { get { return m_Versions; } }
    //! [get] version by version code
    public VersionInfo version(int versioncode) { return m_VersionHash[versioncode]; }
    //! [get] packages
    public PackageInfo[] packages { get { return m_Packages; } }
    //! [get] package by name
    public PackageInfo package(string packagename) { return m_PackageHash[packagename]; }
    #endregion

    #region Public Method
    //! 構築
    public AssetBundleCatalog()
    {
    }

    //! xmlからの構築
    /*!
     * \param[in] xml xml形式のstring
     */
    public AssetBundleCatalog(string xml)
    {
        Load(xml);
    }

    #region Build
    //! xmlからの構築
    /*!
     * \param[in] xml xml形式のstring
     */
    public void Load(string xml)
    {
        Load(xml, Application.platform);
    }

    //! xmlからの構築
    /*!
     * \param[in] xml xml形式のstring
     * \param[in] platform プラットフォーム
     */
    public void Load(string xml, RuntimePlatform platform)
    {
        // All tables are cleared first, so a failed load never leaves the results of an earlier
        // one.
        m_Platform = null;
        m_Versions = null;
        m_Packages = null;
        m_VersionHash = null;
        m_PackageHash = null;

        try
        {
            StringReader __reader = new StringReader(xml);
            XmlReaderSettings __settings = new XmlReaderSettings();
            // With DTD processing prohibited and no resolver, a document containing a DOCTYPE
            // throws an XmlException, and no external resource is fetched.
            __settings.DtdProcessing = DtdProcessing.Prohibit;
            __settings.XmlResolver = null;
            XmlReader __xmlreader = XmlReader.Create(__reader, __settings);
            XmlSerializer __xml = new XmlSerializer(typeof(Catalog));
            Catalog __catalog = (Catalog)__xml.Deserialize(__xmlreader);

            // The platform is checked after parsing; an unmapped platform, such as an editor,
            // throws into the catch below and leaves every table null.
            m_Platform = PlatformName(platform);
            if( string.IsNullOrEmpty(m_Platform) )
            {
                throw new Exception("AssetBundleCatalog not support platform : " + platform);
            }

            List<VersionInfo> __versions = new List<VersionInfo>();
            Dictionary<int,VersionInfo> __versionhash = new Dictionary<int, VersionInfo>();
            Catalog.Versions.Version[] __xmlversion = __catalog.versions.version;
            for(int vn = 0; vn < __xmlversion.Length; ++vn)
            {
                VersionInfo __version = new VersionInfo();
                __version.name = __xmlversion[vn].name;
                // Codes are converted with ToInt; a duplicate code makes Dictionary.Add throw,
                // which fails the whole load.
                __version.code = __xmlversion[vn].code.ToInt();
                __versions.Add(__version);
                __versionhash.Add(__version.code, __version);
            }
            m_Versions = __versions.ToArray();
            m_VersionHash = __versionhash;

            List<PackageInfo> __packages = new List<PackageInfo>();
            Dictionary<string,PackageInfo> __packagehash = new Dictionary<string, PackageInfo>();
            // Groups are scanned in document order and a group without an attribute for this
            // platform is skipped; the break after the first match ignores any later matching
            // group.
            for(int nd = 0; nd < __catalog.packages.Length; ++nd)
            {
                if( m_Platform == "windows" )
                {
                    if( string.IsNullOrEmpty(__catalog.packages[nd].windows) )
                    {
                        continue;
                    }
                }
                else if( m_Platform == "android" )
                {
                    if( string.IsNullOrEmpty(__catalog.packages[nd].android) )
                    {
                        continue;
                    }
                }
                else if( m_Platform == "ios" )
                {
                    if( string.IsNullOrEmpty(__catalog.packages[nd].ios) )
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }

                Catalog.Packages.Package[] __xmlpackage = __catalog.packages[nd].package;
                for(int pn = 0; pn < __xmlpackage.Length; ++pn)
                {
                    PackageInfo __info = new PackageInfo();
                    __info.name = __xmlpackage[pn].name;
                    // The package's version string is converted with ToInt and matched against
                    // VersionInfo.code.
                    __info.version = m_Versions.SafeFind(it=>{ return (it.code == __xmlpackage[pn].version.ToInt()); });
                    // Scheme and hash are copied only when validate is non-empty; otherwise valid
                    // stays 0, which CRC and Validation treat as unchecked.
                    if( !string.IsNullOrEmpty(__xmlpackage[pn].validate) )
                    {
                        __info.valid = __xmlpackage[pn].validate.ToInt();
                        __info.hash = __xmlpackage[pn].hash;
                    }
                    __packages.Add(__info);
                    // A duplicate package name within the chosen group throws here and fails the
                    // load.
                    __packagehash.Add(__info.name, __info);
                }
                break;
            }
            m_Packages = __packages.ToArray();
            m_PackageHash = __packagehash;
        }
        catch(Exception __e)
        {
            Debug.LogException(__e);
            m_Platform = null;
            m_Versions = null;
            m_Packages = null;
            m_VersionHash = null;
            m_PackageHash = null;
        }
    }
    #endregion

    #region Utility
    //! CRC
    public static string CRC(byte[] bin, int valid, Func<byte[],string> customhash = null)
    {
        // Scheme 0 returns empty, and 1 uses customhash or returns empty without one. 2 and 3 run
        // CRC16 and CRC32 over the whole buffer, while 4 and 5 also pass 256 and bin.Length - 256
        // (256 and 744 for a 1000-byte buffer). Any other code returns empty.
        if( valid == 0 )
        {
            return string.Empty;
        }
        if( valid == 1 )
        {
            if( customhash != null )
            {
                return customhash(bin);
            }
            return string.Empty;
        }
        if( valid == 2 )
        {
            return Encryption.CRC16(bin);
        }
        if( valid == 3 )
        {
            return Encryption.CRC32(bin);
        }
        if( valid == 4 )
        {
            return Encryption.CRC16(bin, 256, bin.Length - 256);
        }
        if( valid == 5 )
        {
            return Encryption.CRC32(bin, 256, bin.Length - 256);
        }

        return string.Empty;
    }

    //! 検証
    public static bool Validation(string crc, string hash, int valid, Func<string,string,bool> customvalidate = null)
    {
        // Schemes 0 and 1 without a delegate pass. For 2 and 4, crc must occur in hash at an index
        // divisible by 4, and for 3 and 5 at one divisible by 8. For example, with hash
        // "0A1B2C3D", crc "2C3D" sits at index 4 and passes under scheme 2, while "1B2C" at index
        // 2 fails. A crc that is not found gives -1, and -1 % 4 is -1, so it fails, as does any
        // unknown scheme.
        if( valid == 0 )
        {
            return true;
        }
        if( valid == 1 )
        {
            if( customvalidate != null )
            {
                return customvalidate(crc, hash);
            }
            return true;
        }
        if( valid == 2 || valid == 4 )
        {
            if( string.IsNullOrEmpty(crc) )
            {
                return false;
            }
            int __point = hash.IndexOf(crc);
            return ((__point % 4) == 0);
        }
        if( valid == 3 || valid == 5 )
        {
            if( string.IsNullOrEmpty(crc) )
            {
                return false;
            }
            int __point = hash.IndexOf(crc);
            return ((__point % 8) == 0);
        }

        return false;
    }
    #endregion
    #endregion

    #region Details
    private string m_Platform;

    private VersionInfo[] m_Versions;
    private PackageInfo[] m_Packages;

    private Dictionary<int,VersionInfo> m_VersionHash;
    private Dictionary<string,PackageInfo> m_PackageHash;

    /// <summary>
    /// Version entry whose code is the dictionary key in m_VersionHash.
    /// </summary>
    public class VersionInfo
    {
        public string name;
        public int code;
    }

    /// <summary>
    /// Package entry; valid holds the scheme code passed to CRC and Validation, and hash holds the
    /// value compared against.
    /// </summary>
    public class PackageInfo
    {
        public string name;
        public VersionInfo version;
        public int valid;
        public string hash;
    }

    /// <summary>
    /// Only the Windows, Android and iPhone players map to a name; every other platform, editors
    /// included, gives an empty string, which Load rejects.
    /// </summary>
    private string PlatformName(RuntimePlatform platform)
    {
        if( platform == RuntimePlatform.WindowsPlayer )
        {
            return "windows";
        }
        if( platform == RuntimePlatform.Android )
        {
            return "android";
        }
        if( platform == RuntimePlatform.IPhonePlayer )
        {
            return "ios";
        }
        return string.Empty;
    }
    #endregion
}
