using System;
using System.IO;
using System.Text;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Xml;
using Microsoft.Win32;
using UnityEngine;

namespace WELLELOR
{
    public class GlobalClass : MonoBehaviour
    {

        static string _persistentDataPath;
        public static string persistentDataPath
        {
            get
            {
                if (string.IsNullOrEmpty(_persistentDataPath))
                {
                    _persistentDataPath = Application.persistentDataPath + "/WELLELOR";
                    if (!Directory.Exists(_persistentDataPath))
                    {
                        Directory.CreateDirectory(_persistentDataPath);
                    }
                }
                return _persistentDataPath;
            }
        }

        static string _networkURL = null;

        static string _netURL;

        public static string NetworkUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_networkURL))
                {
                    _networkURL = "http://vip.kiosk-portal.example";
                }
                return _networkURL;
            }
            set
            {
                _networkURL = value;
            }
        }

        public static string NetworkApi
        {
            get
            {
                return NetworkUrl + "/bluecfront/api";
            }
        }

        static string _appUpdateURL = null;

        public static string AppUpdateUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_appUpdateURL))
                {
                    _appUpdateURL = "http://updates.kiosk-portal.example";
                }
                return _appUpdateURL;
            }
            set
            {
                _appUpdateURL = value;
            }
        }

        public static string Brand = "72";

        public static string AppVersion
        {
            get
            {
                return Application.version;
            }
        }

        public static string AppXmlPath
        {
            get
            {
                return persistentDataPath + "/appList.xml";
            }
        }

        public static string AppXmlTempPath
        {
            get
            {
                return GetPath(persistentDataPath + "/Temp") + "/appList.xml";
            }
        }

        public static string FileVersionPath
        {
            get
            {
                return persistentDataPath + "/fileVersion";
            }
        }

        public static string UserFileXmlPath
        {
            get
            {
                return GetUser_FilePath() + "/advList.xml";
            }
        }

        public static string UpdateAppPath
        {
            get
            {
                return GetPath(Application.dataPath + "/UpdateApp");
            }
        }

        public static string GetApp_FilePath()
        {
            string configPath = persistentDataPath + "/Files";
            return GetPath(configPath);
        }

        public static string GetApp_XmlFilePath()
        {
            string configPath = persistentDataPath + "/Files/xml";
            return GetPath(configPath);
        }

        public static string GetApp_TempPath()
        {
            string configPath = persistentDataPath + "/Temp";
            return GetPath(configPath);
        }

        public static string GetUser_FilePath()
        {
            string configPath = persistentDataPath + "/User";
            return GetPath(configPath);
        }

        public static string GetPath(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// 清空List下的Childer
        /// </summary>
        /// <param name="List"></param>
        public static void ClearList(RectTransform List)
        {
            for (int i = 0; i < List.childCount; i++)
            {
                Destroy(List.GetChild(i).gameObject);
            }
            List.DetachChildren();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 获取安装地址
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static string UpdateFile(string version)
        {
            string Path = string.Empty;
            Path = persistentDataPath + "/" + Application.productName + version + ".apk";
            return Path;
        }

        static string _devId;
        /// <summary>
        /// 获取Mac地址 
        /// </summary>
        /// <returns></returns>
        public static string GetMacAddress()
        {
            string physicalAddress = string.Empty;
            try
            {
                string sysType = "SYSTEM\\CurrentControlSet\\Control\\Network\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\";
                NetworkInterface[] nice = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in nice)
                {
                    if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet && adapter.GetPhysicalAddress().ToString().Length != 0)
                    {
                        string fRegistryKey = sysType + adapter.Id + "\\Connection";
                        RegistryKey rk = Registry.LocalMachine.OpenSubKey(fRegistryKey, false);
                        if (rk != null)
                        {
                            string fPnpInstanceID = rk.GetValue("PnpInstanceID", string.Empty).ToString();
                            if (fPnpInstanceID.Length > 3 && fPnpInstanceID.Substring(0, 3) == "PCI")
                            {
                                physicalAddress = adapter.GetPhysicalAddress().ToString();
                                break;
                            }
                        }
                    }
                }
                return physicalAddress;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// MD5加密 
        /// </summary>
        /// <param name="EncryptString"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string EncryptString)
        {
            MD5 m = new MD5CryptoServiceProvider();
            string EncryptResult = string.Empty;
            EncryptResult = BitConverter.ToString(m.ComputeHash(Encoding.ASCII.GetBytes(EncryptString))).Replace("-", string.Empty);
            return EncryptResult.ToLower();
        }

        public static string getDevId()
        {
            string devId = string.Empty;
            devId = SystemInfo.deviceUniqueIdentifier;
            return devId;
        }

        public static string DevId
        {
            get
            {
                if (!string.IsNullOrEmpty(_devId))
                {
                    return _devId;
                }
                string devId = string.Empty;
                string path = persistentDataPath + "/DeviceId";
                if (File.Exists(path + ".txt"))
                {
                    File.Move(path + ".txt", path);
                }
                if (File.Exists(path))
                {
                    devId = ParsingXML(path);
                }
                if (string.IsNullOrEmpty(devId))
                {
                    devId = getDevId();
                    string appId = "<?xml version =\"1.0\" encoding=\"UTF-8\"?><note devid='" + devId + "'/>";
                    File.WriteAllText(path, appId);
                }
                _devId = devId;
                return devId;
            }
        }

        static string ParsingXML(string FilePath)
        {
            string devId = string.Empty;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(FilePath);
                XmlNode root = doc.SelectSingleNode("note");
                devId = root.Attributes["devid"].Value.Trim();
            }
            catch
            {

            }
            if (devId == "                                ")
            {
                devId = string.Empty;
            }
            return devId;
        }
    }
}
