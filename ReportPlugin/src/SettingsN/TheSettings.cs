/*
 * Holds connection settings (port, host, auto-start flag) that are persisted as XML in a file
 * named ReportSettings.xml. ClSettingsXml loads the file when it is constructed, falls back to
 * defaults if loading fails, and then calls Update so that Settings is never null. Save overwrites
 * the file in UTF-8.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;


namespace ReportPlugin.SettingsN
{
    public class ClSettingsRoot
    {
        public ClSettingsRoot()
        {
            
        }

        /// <summary>
        /// The parameterless constructor is needed by XmlSerializer and leaves Settings null.
        /// Passing true fills Settings with defaults.
        /// </summary>
        public ClSettingsRoot(bool def):this()
        {
            if(!def)  return;
            Settings = new ConnectSettings();
           
        }

        /// <summary>
        /// Covers a loaded file that had no Settings element, so callers can use Data.Settings
        /// without a null check.
        /// </summary>
        public void Update()
        {   
            if(Settings == null)
            Settings = new ConnectSettings();
            
        }

        [XmlElement]
        public ConnectSettings Settings { get; set; }

    }

    public class ConnectSettings
    {
        [XmlElement]
        public int Port { set; get; }
        [XmlElement]
        public string IpHost { set; get; }
        [XmlElement]
        public bool AutoStart { set; get; }

        /// <summary>
        /// XmlSerializer runs this constructor before applying the file's elements, so any element
        /// missing from the file keeps its default.
        /// </summary>
        public ConnectSettings()
        {
           Port = 10400;
            IpHost = "localhost";
            AutoStart = false;
        }
    }

    class ClSettingsXml
    {
        public ClSettingsXml()
        {
            SavedPath = "ReportSettings.xml";

            // A missing or unreadable file leaves Data unset, so defaults are assigned here before
            // Update runs.
            if (!Load()) Data = new ClSettingsRoot(true);
            Data.Update();
        }

        public ClSettingsXml(string path)
        {
            // The path is concatenated as given, so it must end with a separator. For example,
            // "C:\Stels\" gives "C:\Stels\ReportSettings.xml".
            SavedPath = path + "ReportSettings.xml";

            if (!Load()) Data = new ClSettingsRoot(true);
            Data.Update();
        }

        public string SavedPath { private set; get; }

        public ClSettingsRoot Data { set; get; }

        public bool Save()
        {
            StreamWriter sw = null;
            try
            {
                // The false argument truncates an existing file instead of appending to it.
                sw = new StreamWriter(SavedPath, false, Encoding.UTF8);

                //Сериализуем
                XmlSerializer s = new XmlSerializer(typeof(ClSettingsRoot));
                s.Serialize(sw, Data);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (sw != null) sw.Close();
            }

        }

        public bool Load()
        {
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(SavedPath, Encoding.UTF8);

                //Десериализуем
                XmlSerializer s = new XmlSerializer(typeof(ClSettingsRoot));
                // DTDs are rejected and no external resources are resolved, so a file containing a
                // DTD fails to load and Load returns false.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var xr = XmlReader.Create(sr, readerSettings))
                {
                    Data = (ClSettingsRoot)s.Deserialize(xr);
                }
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (sr != null) sr.Close();
            }

        }
    }
}
