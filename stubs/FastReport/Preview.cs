// Stand-in for the report engine's preview and settings: the preview shows, for each table of each
// connection, the rows of the table of the same name in the XML file the connection string names
// (XsdFile=;XmlFile=<path>), and the report's parameters with their values.
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using FastReport.Data;

namespace FastReport
{
    [Flags]
    public enum PreviewButtons
    {
        None = 0,
        Print = 1,
        Save = 2,
        Email = 4,
        Find = 8,
        Zoom = 16,
        PageSetup = 32,
        Close = 64
    }

    public class PreviewSettings
    {
        /// <summary>Kept, not acted upon: the preview has no print or export engine.</summary>
        public PreviewButtons Buttons { get; set; }
        public bool ShowInTaskbar { get; set; }
        public string Text { get; set; }
    }

    public class ReportSettings
    {
        public bool ShowProgress { get; set; }
    }

    /// <summary>The settings are global to the process: every instance edits the same ones.</summary>
    public class EnvironmentSettings
    {
        private static readonly PreviewSettings SharedPreviewSettings = new PreviewSettings { Text = "Preview", ShowInTaskbar = true };
        private static readonly ReportSettings SharedReportSettings = new ReportSettings { ShowProgress = true };

        public PreviewSettings PreviewSettings { get { return SharedPreviewSettings; } }
        public ReportSettings ReportSettings { get { return SharedReportSettings; } }
    }

    public class PreviewControl : UserControl
    {
        public PreviewControl(Report report)
        {
            var tabs = new TabControl { Dock = DockStyle.Fill };
            foreach (DataConnectionBase connection in report.Dictionary.Connections)
            {
                var data = new DataSet();
                string file = GetXmlFile(connection.ConnectionString);
                if (file.Length > 0 && File.Exists(file))
                    data.ReadXml(file);
                foreach (TableDataSource source in connection.Tables)
                {
                    var page = new TabPage(connection.Name + "." + source.Name);
                    var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
                    grid.DataSource = data.Tables.Contains(source.Name) ? data.Tables[source.Name] : new DataTable(source.Name);
                    page.Controls.Add(grid);
                    tabs.TabPages.Add(page);
                }
            }
            var parameters = new ListView { Dock = DockStyle.Fill, View = View.Details };
            parameters.Columns.Add("Name", 200);
            parameters.Columns.Add("Value", 300);
            foreach (Parameter parameter in report.Dictionary.Parameters)
                parameters.Items.Add(new ListViewItem(new[] { parameter.Name, Convert.ToString(parameter.Value) }));
            var parametersPage = new TabPage("Parameters");
            parametersPage.Controls.Add(parameters);
            tabs.TabPages.Add(parametersPage);
            Controls.Add(tabs);
        }

        private static string GetXmlFile(string connectionString)
        {
            foreach (string part in connectionString.Split(';'))
                if (part.StartsWith("XmlFile=", StringComparison.OrdinalIgnoreCase))
                    return part.Substring("XmlFile=".Length);
            return "";
        }
    }
}
