/*
 * Runs the graphic plugin against a live data server over a seeded PostgreSQL database and checks
 * the chart window it opens. SensorDataFixture seeds two objects with their detectors and
 * readings, then starts DataServer.exe on a free local port. xUnit builds the fixture once and
 * shares it with the tests of GraphicPluginTests. Each test configures the plugin through
 * SetParams, runs task 0, finds the opened MainForm and reads its private controls by reflection.
 * It then drives those controls directly or through Ui helpers that pump messages and close
 * dialogs, and Dispose closes every open form so the next test's lookup finds only its own window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using CPluginProxy;
using GraphicPlugin;
using Npgsql;
using PresentationControls;
using Xunit;

namespace Tests
{
    /// <summary>The data server stand-in over the test command's database, with the rows the tests read.</summary>
    public class SensorDataFixture
    {
        public SensorDataFixture()
        {
            Port = FreePort();
            string connectionString = Environment.GetEnvironmentVariable("SENSORS_DB");
            Assert.False(string.IsNullOrEmpty(connectionString), "SENSORS_DB is not set: run ./test.sh");
            using (var connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
                // Clears rows left by earlier runs so seeding repeats the same way; the detector
                // id range 1000-1999 covers every detector inserted below.
                Execute(connection, "DELETE FROM detector_data WHERE detector_id BETWEEN 1000 AND 1999; DELETE FROM detector WHERE object_id IN (101, 102); DELETE FROM object WHERE object_id IN (101, 102)");
                Execute(connection, "INSERT INTO object VALUES (101, 'Трактор'), (102, 'Дубль')");
                // Each row holds id, object, name, type and unit. Object 102 gets two detectors
                // with the same name, which the duplicate-name test relies on. The expectations
                // below tie types 0 and 6 to lanes in the Range area and type 7 to the zero-start
                // rule.
                foreach (var d in new object[][]
                {
                    new object[] { 1011, 101, "Топливо", 2, "" }, new object[] { 1012, 101, "Скорость", 7, "км/ч" },
                    new object[] { 1013, 101, "Температура", 1, "C" }, new object[] { 1014, 101, "Напряжение", 1, "В" },
                    new object[] { 1015, 101, "Давление", 1, "" }, new object[] { 1021, 101, "Зажигание", 0, "" },
                    new object[] { 1022, 101, "Насос", 6, "" }, new object[] { 1023, 101, "Дверь", 0, "" },
                    new object[] { 1031, 102, "Датчик", 1, "" }, new object[] { 1032, 102, "Датчик", 0, "" }
                })
                    Execute(connection, "INSERT INTO detector (detector_id, object_id, name, type, unit_name) VALUES (@p0, @p1, @p2, @p3, @p4)", d);
                // Seven hourly readings from 00:00 to 06:00 are written for fuel (100 down to 94),
                // temperature (alternating 20 and 21) and pressure (a constant 1). Voltage and the
                // pump get no readings at all.
                for (int h = 0; h <= 6; h++)
                {
                    Reading(connection, 1011, h, 100 - h);
                    Reading(connection, 1013, h, 20 + h % 2);
                    Reading(connection, 1015, h, 1);
                }
                // These sparse readings shape ChartRules: speed at hours 1 and 2, ignition
                // switching 1, 0, 1 at hours 0, 2 and 4, and a single door reading.
                Reading(connection, 1012, 1, 10);
                Reading(connection, 1012, 2, 20);
                Reading(connection, 1021, 0, 1);
                Reading(connection, 1021, 2, 0);
                Reading(connection, 1021, 4, 1);
                Reading(connection, 1023, 1, 1);
            }
            // Loads the server executable from the test output directory and invokes its entry
            // point with the connection string and port as arguments. The background thread does
            // not keep the test process alive after the run.
            var server = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataServer.exe"));
            new Thread(() => server.EntryPoint.Invoke(null, new object[] { new[] { connectionString, Port.ToString() } })) { IsBackground = true }.Start();
            // Polls the server's root URL, pumping messages between tries, until a request
            // succeeds or WaitFor's default ten seconds pass.
            Assert.True(Ui.WaitFor(() => { try { new WebClient().DownloadString("http://localhost:" + Port + "/"); return true; } catch { return false; } }));
        }

        public int Port { get; private set; }

        /// <summary>
        /// Binding to port 0 makes the OS assign a free loopback port, which is read back and
        /// released for the server to take.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void Reading(NpgsqlConnection connection, int detector, int hour, double value)
        {
            // Every reading lands on the test date at the given whole hour, the same date as the
            // plugin's StartTime and EndTime.
            Execute(connection, "INSERT INTO detector_data VALUES (@p0, @p1, @p2)", detector, new DateTime(2026, 12, 1, hour, 0, 0), value);
        }

        private static void Execute(NpgsqlConnection connection, string sql, params object[] values)
        {
            using (var command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("p" + i, values[i]);
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// xUnit creates a new instance for each test, so the plugin and its initialization are fresh
    /// every time, while the seeded server from SensorDataFixture is shared.
    /// </summary>
    public class GraphicPluginTests : IClassFixture<SensorDataFixture>, IDisposable
    {
        // The period is 00:00-06:00 UTC; the object's local time is 3 hours ahead.
        private static readonly DateTime LocalStart = new DateTime(2026, 12, 1, 3, 0, 0);
        private static readonly DateTime LocalEnd = new DateTime(2026, 12, 1, 9, 0, 0);
        private readonly SensorDataFixture _data;
        private readonly GraphicPlugin.GraphicPlugin _plugin = new GraphicPlugin.GraphicPlugin();

        public GraphicPluginTests(SensorDataFixture data)
        {
            _data = data;
            _plugin.SetMainPath(Path.GetTempPath());
            _plugin.InitializePlugin();
        }

        public void Dispose()
        {
            Ui.CloseAll();
        }

        /// <summary>
        /// Passes the UTC period and a 180-minute offset (the three hours above), then runs task 0.
        /// The task is expected to return 0 even when it shows an error instead of a chart. In that
        /// case no MainForm is open and SingleOrDefault yields null.
        /// </summary>
        private MainForm OpenChart(int objectId)
        {
            _plugin.SetParams(new List<PluginParametr>
            {
                new PluginParametr { Name = "HttpHost", Value = "http://localhost" },
                new PluginParametr { Name = "HttpPort", Value = _data.Port.ToString() },
                new PluginParametr { Name = "ObjectID", Value = objectId.ToString() },
                new PluginParametr { Name = "StartTime", Value = "2026-12-01 00:00:00" },
                new PluginParametr { Name = "EndTime", Value = "2026-12-01 06:00:00" },
                new PluginParametr { Name = "TimeZone", Value = "180" }
            });
            Assert.Equal(0, _plugin.DoTask(0));
            return Application.OpenForms.OfType<MainForm>().SingleOrDefault();
        }

        /// <summary>
        /// Reads a private instance field of MainForm by name. A wrong name makes GetField return
        /// null, and the call then throws NullReferenceException.
        /// </summary>
        private static T Field<T>(MainForm form, string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Chart X values and range Y values are OLE Automation dates, so expectations are built
        /// the same way; the local period 03:00-09:00 maps to Time(3)-Time(9).
        /// </summary>
        private static double Time(int hour)
        {
            return new DateTime(2026, 12, 1, hour, 0, 0).ToOADate();
        }

        /// <summary>
        /// Returns checked item texts in list order; the expected arrays follow the order in which
        /// the fixture inserted the detectors.
        /// </summary>
        private static string[] Checked(MainForm form)
        {
            return Field<CheckBoxComboBox>(form, "checkBoxComboBox1").CheckBoxItems.Where(c => c.Checked).Select(c => c.Text).ToArray();
        }

        [Fact]
        public void PluginHasOneChartTask()
        {
            // Expects exactly one sub-plugin. Index 0 describes an empty root, while index 1 gives
            // an empty string and makes DoTask return -1.
            Assert.Equal("Графики", Assert.Single(_plugin.SubPluginList).Text);
            Assert.Equal("<root>\r\n</root>", _plugin.GetInfo(0));
            Assert.Equal("", _plugin.GetInfo(1));
            Assert.Equal(-1, _plugin.DoTask(1));
        }

        [Fact]
        public void ChartOpensWithDefaultSensors()
        {
            var form = OpenChart(101);
            Assert.Equal("Анализ данных телеметрии (Трактор)", form.Text);
            Assert.True(form.TopMost);
            Assert.Equal(LocalStart, Field<DateTimePicker>(form, "dateTimePickerStart").Value);
            Assert.Equal(LocalEnd, Field<DateTimePicker>(form, "dateTimePickerEnd").Value);
            // Pressure and the door start unchecked. The six checked sensors are the four value
            // sensors (types 1, 2 and 7) and the two lanes (types 0 and 6).
            Assert.Equal(new[] { "Топливо", "Скорость", "Температура", "Напряжение", "Зажигание", "Насос" }, Checked(form));

            var chart = Field<Chart>(form, "chart1");
            // Fuel and speed share the Default area, with speed on the secondary Y axis. Each
            // type-1 sensor gets an area named after its series, ignition sits in Range and the
            // pump is drawn as a range bar.
            Assert.Equal("Default", chart.Series["Топливо, л"].ChartArea);
            Assert.Equal(AxisType.Secondary, chart.Series["Скорость, км/ч"].YAxisType);
            Assert.Equal("ChartArea_Температура, C", chart.Series["Температура, C"].ChartArea);
            Assert.Equal("ChartArea_Напряжение, В", chart.Series["Напряжение, В"].ChartArea);
            Assert.Equal("Range", chart.Series["Зажигание"].ChartArea);
            Assert.Equal(SeriesChartType.RangeBar, chart.Series["Насос"].ChartType);
            // Range bars put time on the Y axis, so the Range area's span is checked on AxisY
            // while the Default area uses AxisX.
            Assert.Equal(LocalStart.ToOADate(), chart.ChartAreas["Default"].AxisX.Minimum);
            Assert.Equal(LocalEnd.ToOADate(), chart.ChartAreas["Range"].AxisY.Maximum);

            // SQL whose Base64 holds a '+' reaches the server as written.
            var names = form.GetDataSetTableByQuery("SELECT name FROM object WHERE object_id <> 102 AND object_id > 100");
            // Expects exactly one row, so no other object with an id above 100 may be left in the
            // database.
            Assert.Equal("Трактор", Assert.Single(names.Rows.Cast<System.Data.DataRow>())["name"]);
        }

        [Fact]
        public void ChartRules()
        {
            var chart = Field<Chart>(OpenChart(101), "chart1");

            // Readings move to local time; the first value is repeated at the period's start,
            // except for type 7, which starts from zero at its first reading.
            var fuel = chart.Series["Топливо, л"].Points;
            // The 8 points are the repeated start point plus seven readings. UTC hours 0-6 shift
            // to local 3-9, so fuel[0] and fuel[1] both sit at Time(3) with 100, and the last
            // point sits at Time(9) with 100 - 6 = 94.
            Assert.Equal(8, fuel.Count);
            Assert.Equal(new[] { Time(3), Time(3), Time(9) }, new[] { fuel[0].XValue, fuel[1].XValue, fuel[7].XValue });
            Assert.Equal(new[] { 100.0, 100.0, 94.0 }, new[] { fuel[0].YValues[0], fuel[1].YValues[0], fuel[7].YValues[0] });
            var speed = chart.Series["Скорость, км/ч"].Points;
            // Speed readings at UTC 1 and 2 become local 4 and 5. Type 7 adds a zero at the first
            // reading's time, giving (4, 0), (4, 10) and (5, 20).
            Assert.Equal(new[] { Time(4), Time(4), Time(5) }, speed.Select(p => p.XValue));
            Assert.Equal(new[] { 0.0, 10.0, 20.0 }, speed.Select(p => p.YValues[0]));

            // On-periods close at a change and at the period's end.
            var ignition = chart.Series["Зажигание"].Points;
            // X is the lane index, 1 for ignition. Ignition turns on at local 3, off at 5 and on
            // again at 7, which gives the spans 3-5 and 7-9; the period's end closes the second
            // span.
            Assert.Equal(new[] { 1.0, 1.0 }, ignition.Select(p => p.XValue));
            Assert.Equal(new[] { Time(3), Time(5) }, ignition[0].YValues);
            Assert.Equal(new[] { Time(7), Time(9) }, ignition[1].YValues);
            Assert.Equal("Зажигание", ignition[0].AxisLabel);

            // Sensors without readings keep their place: a hidden line, a transparent lane.
            var voltage = chart.Series["Напряжение, В"];
            // Voltage has no readings, yet its series keeps three points and draws no line.
            Assert.Equal(0, voltage.BorderWidth);
            Assert.Equal(3, voltage.Points.Count);
            var pump = chart.Series["Насос"];
            Assert.Equal(System.Drawing.Color.Transparent, pump.Color);
            // The pump has no readings but still takes lane 2, with a transparent bar across the
            // whole period from 3 to 9.
            Assert.Equal(2.0, pump.Points[0].XValue);
            Assert.Equal(new[] { Time(3), Time(9) }, pump.Points[0].YValues);
        }

        [Fact]
        public void DuplicateSensorNamesShowErrorAndNoChart()
        {
            MainForm form = null;
            // Object 102's two detectors share one name. The error box is closed by its title and
            // no MainForm opens, so OpenChart returns null.
            var seen = Ui.AnswerDialogs(() => form = OpenChart(102), "Ошибка");
            Assert.Equal(new[] { "Ошибка" }, seen);
            Assert.Null(form);
        }

        [Fact]
        public void SensorSelectionKeepsLimitsAndRebuilds()
        {
            var form = OpenChart(101);
            var box = Field<CheckBoxComboBox>(form, "checkBoxComboBox1");
            var chart = Field<Chart>(form, "chart1");

            // Checking pressure would make a fifth value sensor, so it shows a warning and is
            // undone, leaving four selected with types other than 0 and 6.
            var seen = Ui.AnswerDialogs(() => box.CheckBoxItems.Single(c => c.Text == "Давление").Checked = true, "Внимание");
            Assert.Equal(new[] { "Внимание" }, seen);
            Assert.Equal(4, form._SelectedDetectors.Count(d => d.Type != 0 && d.Type != 6));
            Assert.DoesNotContain("Давление", Checked(form));

            // Checking the door, a type-0 lane, is refused the same way.
            seen = Ui.AnswerDialogs(() => box.CheckBoxItems.Single(c => c.Text == "Дверь").Checked = true, "Внимание");
            Assert.Equal(new[] { "Внимание" }, seen);
            Assert.DoesNotContain("Дверь", Checked(form));

            // Unchecking fuel removes its series at once and frees a slot for pressure. Pressure
            // then gets 8 points: its seven readings plus the repeated start.
            box.CheckBoxItems.Single(c => c.Text == "Топливо").Checked = false;
            Assert.Null(chart.Series["Топливо, л"]);
            box.CheckBoxItems.Single(c => c.Text == "Давление").Checked = true;
            Assert.Equal(8, chart.Series["Давление"].Points.Count);
        }

        [Fact]
        public void PeriodChangeReloadsAndWrongOrderIsRefused()
        {
            var form = OpenChart(101);
            var start = Field<DateTimePicker>(form, "dateTimePickerStart");
            var end = Field<DateTimePicker>(form, "dateTimePickerEnd");
            var chart = Field<Chart>(form, "chart1");

            // Moving the local start to 06:00 stores 03:00 UTC in _StartTime and reloads. Every
            // area except Range then starts at Time(6), and fuel's first reading in the new
            // period, at local 6, coincides with the repeated start.
            start.Value = LocalStart.AddHours(3);
            Assert.Equal("2026-12-01 03:00:00", form._StartTime);
            Assert.Equal(Time(6), chart.ChartAreas["Default"].AxisX.Minimum);
            Assert.All(chart.ChartAreas.Where(a => a.Name != "Range"), a => Assert.Equal(Time(6), a.AxisX.Minimum));
            Assert.Equal(Time(6), chart.Series["Топливо, л"].Points[1].XValue);

            // A start after the end shows an error and the picker returns to its previous value.
            // An end before the current start is refused the same way.
            var seen = Ui.AnswerDialogs(() => start.Value = LocalEnd.AddHours(1), "Ошибка");
            Assert.Equal(new[] { "Ошибка" }, seen);
            Assert.Equal(LocalStart.AddHours(3), start.Value);

            seen = Ui.AnswerDialogs(() => end.Value = LocalStart, "Ошибка");
            Assert.Equal(new[] { "Ошибка" }, seen);
            Assert.Equal(LocalEnd, end.Value);
        }

        [Fact]
        public void DragZoomsAndMenuTakesZoomBack()
        {
            var form = OpenChart(101);
            var chart = Field<Chart>(form, "chart1");
            // Raises the chart's protected mouse handlers by reflection, pressing at x0 and
            // releasing at x1 at mid-height, to imitate a drag without real input.
            var drag = new Action<int, int>((x0, x1) =>
            {
                var raise = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
                raise.Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x0, chart.Height / 2, 0) });
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x1, chart.Height / 2, 0) });
            });
            var x = chart.ChartAreas["Default"].AxisX.ScaleView;
            var range = chart.ChartAreas["Range"].AxisY.ScaleView;

            // Dragging from a quarter to half of the width zooms the Default X view, and the Range
            // area's Y view follows with the same position and size. A second identical drag
            // narrows the view further.
            drag(chart.Width / 4, chart.Width / 2);
            Assert.True(x.IsZoomed);
            double firstSize = x.Size;
            Assert.Equal(x.Position, range.Position);
            Assert.Equal(x.Size, range.Size);
            drag(chart.Width / 4, chart.Width / 2);
            Assert.True(x.Size < firstSize);

            var menu = chart.ContextMenuStrip.Items;
            // "Уменьшить" steps back one zoom level and restores the first drag's size in both
            // views; "Сбросить масштаб" then clears zoom in both.
            menu.Cast<ToolStripItem>().Single(i => i.Text == "Уменьшить").PerformClick();
            Assert.Equal(firstSize, x.Size);
            Assert.Equal(firstSize, range.Size);
            menu.Cast<ToolStripItem>().Single(i => i.Text == "Сбросить масштаб").PerformClick();
            Assert.False(x.IsZoomed);
            Assert.False(range.IsZoomed);
        }

        [Fact]
        public void SettingsDialogReturnsZero()
        {
            int result = -1;
            // The settings window has an empty caption. Exactly one such modal window is expected
            // and closed, after which ShowSettings must have returned 0.
            Assert.Single(Ui.AnswerDialogs(() => result = _plugin.ShowSettings(), ""));
            Assert.Equal(0, result);
        }
    }
}
