/*
 * Checks the report plugin over a private temporary folder of FastReport templates. The
 * constructor writes three files into the reports subfolder and points the plugin at the folder: a
 * template with an ODBC source and two parameters, an empty template and an XML data file. Dispose
 * closes forms and deletes the folder. The tests cover the template list, GetInfo's XML
 * description, the preview form and how GetPreparedOdbcSql rewrites '?' placeholders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CPluginProxy;
using FastReport;
using Xunit;

namespace Tests
{
    public class ReportPluginTests : IDisposable
    {
        /// <summary>
        /// The two '?' placeholders are filled by the CommandParameters in order. The second
        /// expression names [Undeclared], which has no Parameter, and the ampersand in a
        /// description is XML-escaped.
        /// </summary>
        private const string Template =
            "<Report><Dictionary>" +
            "<OdbcDataConnection Name=\"Shop\" ConnectionString=\"Dsn=shop\">" +
            "<TableDataSource Name=\"Orders\" SelectCommand=\"SELECT * FROM orders WHERE shop_id = ? AND client = ?\">" +
            "<CommandParameter Name=\"shop\" DataType=\"10\" Expression=\"[ShopId]\"/>" +
            "<CommandParameter Name=\"client\" DataType=\"22\" Expression=\"[Client] + [Undeclared]\"/>" +
            "</TableDataSource></OdbcDataConnection>" +
            "<Parameter Name=\"ShopId\" DataType=\"System.Int32\" Expression=\"1\" Description=\"Shop &amp; id\"/>" +
            "<Parameter Name=\"Client\" DataType=\"System.String\" Expression=\"\" Description=\"Client\"/>" +
            "</Dictionary></Report>";

        private readonly string _main;
        private readonly ReportPlugin.ReportPlugin _plugin = new ReportPlugin.ReportPlugin();

        public ReportPluginTests()
        {
            // A fresh GUID-named folder for each instance keeps tests apart, since xUnit builds a
            // new instance per test.
            _main = Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString("N"));
            string reports = Path.Combine(_main, StelsResourses.MainFolders.StelsReport);
            Directory.CreateDirectory(reports);
            File.WriteAllText(Path.Combine(reports, "Sales.frx"), Template);
            // The empty template is expected to be left out of the sub-plugin list.
            File.WriteAllText(Path.Combine(reports, "Empty.frx"), "");
            // Preview data: two Orders rows in a file named after the template's connection.
            File.WriteAllText(Path.Combine(reports, "Shop.xml"),
                "<Shop><Orders><id>1</id><client>Ivanov</client></Orders><Orders><id>2</id><client>Petrov</client></Orders></Shop>");
            _plugin.SetMainPath(_main);
            _plugin.InitializePlugin();
        }

        public void Dispose()
        {
            Ui.CloseAll();
            Directory.Delete(_main, true);
        }

        [Fact]
        public void ListsNonEmptyTemplates()
        {
            Assert.Equal(PluginState.Starting, _plugin.State);
            var template = Assert.Single(_plugin.SubPluginList);
            Assert.Equal("Sales", template.Text);
            Assert.EndsWith("Sales.frx", template.Info);
        }

        [Fact]
        public void DescribesTemplate()
        {
            string info = _plugin.GetInfo(0);
            Assert.StartsWith("<root>", info);
            Assert.Contains("<DataSet Name=\"Shop\">", info);
            // Placeholders become %name% markers. The first (shop) stays unquoted, while the
            // second (client) is wrapped in apostrophes, written as &apos; inside the attribute,
            // with each bracketed name replaced.
            Assert.Contains("<TableDataSource Name=\"Orders\" SelectCommand=\"SELECT * FROM orders WHERE shop_id = %ShopId% AND client = &apos;%Client% + %Undeclared%&apos;\">", info);
            Assert.Contains("<Parameter Name=\"ShopId\" DataType=\"System.Int32\" Expression=\"1\" Description=\"Shop &amp; id\">", info);
            Assert.Contains("<Parameter Name=\"Client\" DataType=\"System.String\"", info);
            Assert.DoesNotContain("Name=\"Undeclared\"", info);
            Assert.Equal("", _plugin.GetInfo(1));
        }

        [Fact]
        public void PreviewsReportWithDataAndParameters()
        {
            // Only ShopId is supplied. The preview form is titled after the template, and its grid
            // lists the two clients from Shop.xml.
            _plugin.SetParams(new List<PluginParametr> { new PluginParametr { Name = "ShopId", Value = "7" } });
            Assert.Equal(0, _plugin.DoTask(0));
            var form = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Sales");
            var grid = All(form).OfType<DataGridView>().Single();
            Assert.Equal(new[] { "Ivanov", "Petrov" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["client"].Value.ToString()));
            var parameters = All(form).OfType<ListView>().Single();
            Assert.Contains(parameters.Items.Cast<ListViewItem>(), i => i.Text == "ShopId" && i.SubItems[1].Text == "7");
            Assert.Equal(-1, _plugin.DoTask(1));
        }

        [Fact]
        public void SettingsDialogReturnsZero()
        {
            int result = -1;
            var seen = Ui.AnswerDialogs(() => result = _plugin.ShowSettings(), "");
            Assert.Single(seen);
            Assert.Equal(0, result);
        }

        [Fact]
        public void PreparedOdbcSqlRules()
        {
            // Four parameters: a literal true expected as 1, [Flag] as an unquoted marker, a date
            // literal quoted, and [Left] as a quoted marker.
            var report = new Report();
            report.LoadFromString("<Report><Dictionary><XmlDataConnection Name=\"c\">" +
                "<TableDataSource Name=\"t\" SelectCommand=\"x\">" +
                "<CommandParameter DataType=\"3\" Expression=\"true\"/>" +
                "<CommandParameter DataType=\"3\" Expression=\"[Flag]\"/>" +
                "<CommandParameter DataType=\"5\" Expression=\"2026-01-02\"/>" +
                "<CommandParameter DataType=\"12\" Expression=\"[Left]\"/>" +
                "</TableDataSource></XmlDataConnection></Dictionary></Report>");
            var parameters = report.Dictionary.Connections[0].Tables[0].Parameters;
            var names = new ArrayList();

            // The '?' inside 'why?' is left as is. Only three placeholders exist, yet names lists
            // both Flag and Left, so every bracketed parameter name is collected.
            Assert.Equal("a=1 AND b=%Flag% AND note<>'why?' AND d='2026-01-02'",
                _plugin.GetPreparedOdbcSql("a=? AND b=? AND note<>'why?' AND d=?", parameters, ref names));
            Assert.Equal(new[] { "Flag", "Left" }, names.Cast<string>());

            names = new ArrayList();
            // With five placeholders, the fifth has no parameter left and stays '?'.
            Assert.Equal("a=1 AND b=%Flag% AND c='2026-01-02' AND d='%Left%' AND e=?",
                _plugin.GetPreparedOdbcSql("a=? AND b=? AND c=? AND d=? AND e=?", parameters, ref names));
        }

        /// <summary>
        /// Walks depth-first and yields each control before its descendants, so nested grids and
        /// list views are found.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }
    }
}
