/*
 * Connection settings stored as XML. ClSettingsXml loads a ClSettingsRoot from
 * GraphicPluginSettings.xml in UTF-8 when it is constructed, and falls back to defaults when the
 * file is missing or unreadable. Update then makes sure Settings is not null. Save writes the
 * whole root back and overwrites the file, and both Load and Save swallow every exception,
 * reporting only true or false.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace GraphicPlugin.SettingsN
{
    public class ClSettingsRoot
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it leaves Settings null, which
        /// Update repairs.
        /// </summary>
        public ClSettingsRoot()
        {
        }

        public ClSettingsRoot(bool def) : this()
        {
            if (!def)
                return;
            Settings = new ConnectSettings();
        }

        /// <summary>
        /// A loaded file without a Settings element yields null here, and this fills in the default
        /// values.
        /// </summary>
        public void Update()
        {
            if (Settings == null)
                Settings = new ConnectSettings();
        }

        [XmlElement]
        public ConnectSettings Settings { get; set; }
    }

    public class ConnectSettings
    {
        [XmlElement]
        public int Port { get; set; }

        [XmlElement]
        public string IpHost { get; set; }

        [XmlElement]
        public bool AutoStart { get; set; }

        public ConnectSettings()
        {
            // XmlSerializer runs this constructor before it sets elements, so these defaults also
            // stand for elements missing from a loaded file.
            Port = 10400;
            IpHost = "localhost";
            AutoStart = false;
        }
    }

    internal class ClSettingsXml
    {
        public ClSettingsXml()
        {
            // A relative name, resolved against the current working directory.
            SavedPath = "GraphicPluginSettings.xml";
            if (!Load())
                Data = new ClSettingsRoot(true);
            Data.Update();
        }

        public ClSettingsXml(string path)
        {
            // The path is prefixed as given, so it needs a trailing separator: "cfg" would give
            // "cfgGraphicPluginSettings.xml".
            SavedPath = path + "GraphicPluginSettings.xml";
            if (!Load())
                Data = new ClSettingsRoot(true);
            Data.Update();
        }

        public string SavedPath { get; private set; }

        public ClSettingsRoot Data { get; set; }

        public bool Save()
        {
            StreamWriter writer = null;
            try
            {
                // false means overwrite rather than append.
                writer = new StreamWriter(SavedPath, false, Encoding.UTF8);
                XmlSerializer serializer = new XmlSerializer(typeof(ClSettingsRoot));
                serializer.Serialize(writer, Data);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        public bool Load()
        {
            StreamReader reader = null;
            try
            {
                reader = new StreamReader(SavedPath, Encoding.UTF8);
                XmlSerializer serializer = new XmlSerializer(typeof(ClSettingsRoot));
                // On failure Data keeps its previous value, which is null during construction, so
                // the constructors then assign defaults.
                Data = (ClSettingsRoot)serializer.Deserialize(reader);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }
    }
}
