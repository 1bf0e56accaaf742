/*
 * Implements the host plugin interface and offers a single sub-plugin, "Графики", at index 0. The
 * host is expected to call SetMainPath, InitializePlugin and SetParams before DoTask, because
 * DoTask reads the path, the sub-plugin list and the parameter list. DoTask copies the named
 * parameters into a new MainForm, parses the start and end times, and shifts both by the time zone
 * given in minutes. For task 0 it loads the detectors, refuses to build a chart when two share a
 * name, and otherwise shows the form. GetInfo returns an empty root element for any valid task
 * index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using CPluginProxy;

namespace GraphicPlugin
{
    public class GraphicPlugin : IMirevelPlugin
    {
        /// <summary>
        /// Once set, this always ends with a backslash; DoTask and GetInfo return early while it is
        /// null or empty.
        /// </summary>
        private string _path;
        /// <summary>
        /// Assigned only by SetParams, and DoTask iterates it without a null check, so SetParams
        /// must run before DoTask.
        /// </summary>
        private List<PluginParametr> _parametres;
        /// <summary>
        /// Created by InitializePlugin; DoTask and GetInfo read its Count, so InitializePlugin must
        /// run first.
        /// </summary>
        private List<SubPlugin> _graphs;

        public GraphicPlugin()
        {
        }

        public string Name
        {
            get { return "Анализатор данных датчиков"; }
        }

        public string UnicName
        {
            get { return "GraphicPlugin"; }
        }

        public string Comment
        {
            get { return "Данный плагин предназначен для анализа данных по датчикам"; }
        }

        public PluginState State { get; private set; }

        public PluginFlags Flags
        {
            get { return PluginFlags.NeedObject; }
        }

        public int PluginClass
        {
            get { return 0; }
        }

        public List<SubPlugin> SubPluginList
        {
            get { return _graphs; }
        }

        public event CallBackDelegate CallBack;
        public event ExtendQueryDelegate ExtendQuery;

        public bool Start()
        {
            return true;
        }

        public bool Stop()
        {
            return true;
        }

        public void SetMainPath(string path)
        {
            // Appends a backslash so file names can be joined directly, e.g. "plugins" becomes
            // "plugins\"; a null path throws here.
            _path = path.EndsWith("\\") ? path : path + "\\";
        }

        public void InitializePlugin()
        {
            State = default(PluginState);
            _graphs = new List<SubPlugin>();
            // The index is the count before adding, so the only entry gets 0, which matches the
            // idTask == 0 branch in DoTask.
            _graphs.Add(new SubPlugin("Графики", _graphs.Count, ""));
        }

        public void ReleasePlugin()
        {
        }

        public string GetInfo(int idTask)
        {
            if (string.IsNullOrEmpty(_path))
                return "";
            if (idTask < 0 || idTask >= _graphs.Count)
                return "";
            return "<root>\r\n" + "</root>";
        }

        public int DoTask(int idTask)
        {
            if (string.IsNullOrEmpty(_path))
                return -1;
            if (idTask < 0 || idTask >= _graphs.Count)
                return -1;

            MainForm form = new MainForm();
            TimeSpan offset;
            // Names match exactly, and a later parameter with the same name overwrites an earlier
            // one; if StartTime or EndTime is absent, MinTime or MaxTime keeps the form's initial
            // value.
            foreach (PluginParametr param in _parametres)
            {
                if (param.Name == "HttpHost")
                    form._HttpHost = param.Value.ToString();
                if (param.Name == "HttpPort")
                    form._HttpPort = param.Value.ToString();
                if (param.Name == "ObjectID")
                    form._ObjectID = param.Value.ToString();
                if (param.Name == "StartTime")
                {
                    form._StartTime = param.Value.ToString();
                    // The value must match the pattern exactly, including seconds, or a
                    // FormatException escapes DoTask.
                    form.MinTime = DateTime.ParseExact(form._StartTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                if (param.Name == "EndTime")
                {
                    form._EndTime = param.Value.ToString();
                    form.MaxTime = DateTime.ParseExact(form._EndTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                if (param.Name == "TimeZone")
                    form._TimeZone = param.Value.ToString();
            }
            // TimeZone is in minutes: 330 gives 5 h 30 min, and -90 gives -1 h -30 min because
            // division and remainder both keep the sign; a missing TimeZone converts to 0, giving
            // no shift.
            offset = new TimeSpan(Convert.ToInt32(form._TimeZone) / 60, Convert.ToInt32(form._TimeZone) % 60, 0);
            // Both bounds move by the same offset, so the length of the range is unchanged.
            form.MinTime += offset;
            form.MaxTime += offset;

            if (idTask == 0)
            {
                List<string> names = new List<string>();
                string duplicate = "";
                // For each row, scans the names already seen, using a case-sensitive comparison,
                // and stops at the first repeat.
                foreach (DataRow row in form.GetDataSetDetectors().Rows)
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        if (names[i] == Convert.ToString(row["name"]))
                        {
                            duplicate = names[i];
                            break;
                        }
                    }
                    // Leaves the outer loop as soon as a repeat is found, so only the first
                    // duplicate name is reported.
                    if (duplicate.Length > 0)
                        break;
                    names.Add(Convert.ToString(row["name"]));
                }
                if (duplicate.Length > 0)
                {
                    MessageBox.Show("Обнаружены датчики с одинаковыми именами (" + duplicate + ")\r\nПостроение графика невозможно.", "Ошибка");
                    // The form is discarded without being shown, and DoTask still returns 0.
                    form.Dispose();
                }
                else
                    form.Show();
            }
            return 0;
        }

        public int ShowSettings()
        {
            // Shows an empty modal form and disposes it after it closes.
            using (Form settingsForm = new Form())
                settingsForm.ShowDialog();
            return 0;
        }

        public void SetParams(List<PluginParametr> parametres)
        {
            // Keeps a reference to the caller's list, so later changes the caller makes to it are
            // seen by DoTask.
            _parametres = parametres;
        }
    }
}
