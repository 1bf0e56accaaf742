/*
 * These tests drive GraphPlugin's Client window against a TaskService process started under mono
 * for the test, or against a bare TcpListener that stands in for the service. The tests read the
 * window's private controls and fields by reflection. Each test instance gets its own temporary
 * folder, and OpenClient writes the settings file into it before creating the Client there.
 * Messages sent by hand are framed the way TaskService frames them: 8 ASCII digits giving the
 * payload length, then the Base64 of UTF-8 XML. Dispose removes the processes and the folder the
 * test leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GraphPlugin;
using Xunit;

namespace Tests
{
    public class ClientTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so the Guid gives each test its own folder.
        /// The trailing separator lets file names be joined with +, as in _folder +
        /// "GraphicPluginSettings.xml".
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        /// <summary>
        /// Holds every TaskService process StartService launches, so Dispose can kill all of them
        /// before the folder is deleted.
        /// </summary>
        private readonly List<Process> _services = new List<Process>();

        public ClientTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Ui.CloseAll();
            foreach (var service in _services)
                service.Kill();
            // The recursive delete also removes the settings file that OpenClient wrote.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Each task is passed as a separate argument. For example, StartService(3, "A", "B") runs
        /// mono "…TaskService.exe" --port P --seconds 3 A B. A task name containing a space would
        /// therefore reach the service as two tasks. Standard input is redirected, so the service's
        /// stdin reader sees no lines from the console.
        /// </summary>
        private int StartService(int seconds, params string[] tasks)
        {
            int port = SensorDataFixture.FreePort();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TaskService.exe");
            _services.Add(Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --port " + port + " --seconds " + seconds + " " + string.Join(" ", tasks))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            }));
            // The port counts as ready once a connection succeeds. The probe connection is closed
            // at once, so the service's ReadExactly gets 0 bytes and throws EndOfStreamException.
            // Serve then drops that connection without ever listing it as a client.
            Assert.True(Ui.WaitFor(() => { try { new TcpClient("localhost", port).Close(); return true; } catch { return false; } }));
            return port;
        }

        private Client OpenClient(int port)
        {
            // AutoStart is written as false, and the host is always localhost. The file is
            // rewritten on every call, so a second OpenClient in the same test replaces the first
            // client's settings.
            File.WriteAllText(_folder + "GraphicPluginSettings.xml",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><ClSettingsRoot><Settings><Port>" + port +
                "</Port><IpHost>localhost</IpHost><AutoStart>false</AutoStart></Settings></ClSettingsRoot>");
            var client = new Client(_folder);
            client.Show();
            return client;
        }

        private static T Field<T>(Client client, string name)
        {
            // GetField returns null for a wrong name, so the call then throws
            // NullReferenceException. A field of another type throws InvalidCastException instead.
            return (T)typeof(Client).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
        }

        private static string Status(Client client)
        {
            return Field<ToolStripStatusLabel>(client, "connectedLabel").Text;
        }

        private static string[] Items(Client client, string list)
        {
            // Each row becomes "text|first subitem", for example "A|Выполнение". A row with no
            // subitem would throw ArgumentOutOfRangeException.
            return Field<ListView>(client, list).Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text).ToArray();
        }

        private static byte[] Frame(string xml)
        {
            string payload = Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));
            // Base64 text is ASCII, so its character count equals its byte count. A 212-character
            // payload, for example, is sent as "00000212" followed by the payload.
            return Encoding.ASCII.GetBytes(payload.Length.ToString("D8") + payload);
        }

        private const string OneWaitingTask = "<data><command>tasks</command><params><task><name>T</name><unic>1</unic><status>0</status>" +
                                              "<setDate>01.12.2026 10:00:00</setDate><startDate/><endDate/><resultWork/></task></params></data>";

        /// <summary>
        /// Unlike OneWaitingTask, which has no error element, this finished task carries error
        /// true.
        /// </summary>
        private const string OneFailedTask = "<data><command>tasks</command><params><task><name>T</name><unic>1</unic><status>2</status>" +
                                             "<setDate>01.12.2026 10:00:00</setDate><startDate>01.12.2026 10:00:00</startDate>" +
                                             "<endDate>01.12.2026 10:01:00</endDate><resultWork>Нет данных</resultWork><error>true</error></task></params></data>";

        [Fact]
        public void StartsAndConnects()
        {
            // The service is started with no tasks, so only the connection state and the button
            // are checked.
            var client = OpenClient(StartService(1));
            Assert.EndsWith("Загрузчик данных - Клиент", client.Text);
            Assert.Equal("Соединение установлено.", Status(client));
            var button = Field<Button>(client, "connectButton");
            Assert.NotNull(button.BackgroundImage);
            Assert.Equal("Разорвать соединение со службой.", Field<ToolTip>(client, "toolTip1").GetToolTip(button));
        }

        [Fact]
        public void ShowsTasksAsTheServiceRunsThem()
        {
            var client = OpenClient(StartService(3, "A", "B"));
            var label = Field<Label>(client, "label1");
            // At 3 seconds per task, the service runs A while B waits. The test expects listView1
            // to hold both tasks and label1 to show the running one.
            Assert.True(Ui.WaitFor(() => Items(client, "listView1").SequenceEqual(new[] { "A|Выполнение", "B|Ожидание" }) && label.Text == "A"));
            Assert.True(Ui.WaitFor(() => Items(client, "listView2").SequenceEqual(new[] { "A|Успех" }) && label.Text == "B"));
            // Both tasks are finished: listView1 is empty, both tasks sit in listView2, and the
            // label is cleared.
            Assert.True(Ui.WaitFor(() => Items(client, "listView2").Length == 2 && Items(client, "listView1").Length == 0 && label.Text == ""));
            var done = Field<ListView>(client, "listView2").Items[0];
            // SubItems counts the item's own text as the first entry, so 4 means three columns
            // beyond the name.
            Assert.Equal(4, done.SubItems.Count);
            Assert.Equal("Задача \"A\" выполнена", done.ToolTipText);
        }

        [Fact]
        public void DisconnectsAndReconnects()
        {
            var client = OpenClient(StartService(1, "A"));
            var button = Field<Button>(client, "connectButton");
            Assert.True(Ui.WaitFor(() => Items(client, "listView1").Length + Items(client, "listView2").Length == 1));
            button.PerformClick();
            // These checks run straight after the click with no waiting, so the disconnect must
            // clear the lists and the label before PerformClick returns.
            Assert.Equal("Соединение разорвано.", Status(client));
            Assert.Empty(Items(client, "listView1").Concat(Items(client, "listView2")));
            Assert.Equal("", Field<Label>(client, "label1").Text);
            button.PerformClick();
            Assert.Equal("Соединение установлено.", Status(client));
            Assert.True(Ui.WaitFor(() => Items(client, "listView1").Length + Items(client, "listView2").Length == 1));

            // Nothing listens on this port, so the new window is expected to show the disconnected
            // status as soon as Show returns.
            var offline = OpenClient(SensorDataFixture.FreePort());
            Assert.Equal("Соединение разорвано.", Status(offline));
        }

        [Fact]
        public void SettingsDialogSavesPortAndReconnects()
        {
            var client = OpenClient(StartService(1, "First"));
            int newPort = StartService(1, "Second");
            Assert.True(Ui.WaitFor(() => Items(client, "listView1").Concat(Items(client, "listView2")).Any(i => i.StartsWith("First"))));
            var menu = Field<ToolStripMenuItem>(client, "propertiesSubMenu");

            // Cancel must leave the settings file as it was, so Port 1 must never be written.
            AnswerSettings(menu, dialog => { Port(dialog).Value = 1; Button(dialog, "cancelButton").PerformClick(); });
            Assert.DoesNotContain("<Port>1</Port>", File.ReadAllText(_folder + "GraphicPluginSettings.xml"));

            AnswerSettings(menu, dialog => { Port(dialog).Value = newPort; Button(dialog, "okButton").PerformClick(); });
            Assert.Contains("<Port>" + newPort + "</Port>", File.ReadAllText(_folder + "GraphicPluginSettings.xml"));
            Assert.True(Ui.WaitFor(() => Items(client, "listView1").Concat(Items(client, "listView2")).Any(i => i.StartsWith("Second"))));
            // After the switch, no rows from the first service may remain.
            Assert.DoesNotContain(Items(client, "listView1").Concat(Items(client, "listView2")), i => i.StartsWith("First"));
        }

        private static void AnswerSettings(ToolStripMenuItem menu, Action<Form> act)
        {
            // The timer is started before the click. If the dialog opens modally, PerformClick
            // returns only after act has closed it, so the timer's ticks on the dialog's message
            // loop are what find the dialog and answer it.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<ConnectSettingsForm>().FirstOrDefault();
                // Ticks that fire before the dialog appears find none and simply wait for the next
                // one.
                if (dialog == null) return;
                timer.Stop();
                act(dialog);
            };
            timer.Start();
            menu.PerformClick();
            timer.Dispose();
        }

        private static NumericUpDown Port(Form dialog)
        {
            // Single throws unless exactly one NumericUpDown sits directly in the dialog's
            // Controls; nested controls are not searched.
            return dialog.Controls.OfType<NumericUpDown>().Single();
        }

        private static Button Button(Form dialog, string name)
        {
            return dialog.Controls.OfType<Button>().Single(b => b.Name == name);
        }

        [Fact]
        public void ExitClosesWindowAndDisconnects()
        {
            // Port 0 lets the system choose a port. The listener plays the service, so the test
            // sees what the client sends and when it closes.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = OpenClient(((IPEndPoint)listener.LocalEndpoint).Port);
            using (var peer = listener.AcceptTcpClient())
            {
                var stream = peer.GetStream();
                // Waiting for the client's first bytes ensures it is connected before Exit is
                // clicked.
                stream.Read(new byte[1024], 0, 1024);
                Field<ToolStripMenuItem>(client, "exitSubMenu").PerformClick();
                Assert.True(client.IsDisposed || !client.Visible);
                stream.ReadTimeout = 5000;
                // A read of 0 bytes means the client closed its end. If the client stays
                // connected, the 5-second timeout throws and fails the test.
                Assert.Equal(0, stream.Read(new byte[16], 0, 16));
            }
            listener.Stop();
        }

        [Fact]
        public void ProtocolRules()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;

            // A message split across reads is put together.
            var client = OpenClient(port);
            using (var peer = listener.AcceptTcpClient())
            {
                byte[] message = Frame(OneWaitingTask);
                // The first 20 bytes are the 8 length digits plus 12 payload bytes. The pause
                // makes the client likely to receive them in a separate read.
                peer.GetStream().Write(message, 0, 20);
                Thread.Sleep(300);
                peer.GetStream().Write(message, 20, message.Length - 20);
                Assert.True(Ui.WaitFor(() => Items(client, "listView1").SequenceEqual(new[] { "T|Ожидание" })));

                // So is one whose length is split; a finished task that failed shows as an error.
                message = Frame(OneFailedTask);
                // This time only half of the length header arrives in the first write.
                peer.GetStream().Write(message, 0, 4);
                Thread.Sleep(300);
                peer.GetStream().Write(message, 4, message.Length - 4);
                Assert.True(Ui.WaitFor(() => Items(client, "listView2").SequenceEqual(new[] { "T|Ошибка" })));

                // The service closing the connection stops the reading, and the client shows it is disconnected.
                peer.Close();
                // The test expects the client to null its _client field once the peer closes.
                Assert.True(Ui.WaitFor(() => Field<TcpClient>(client, "_client") == null && Status(client) == "Соединение разорвано."));
            }
            // Closing this window first keeps the next OpenClient, which rewrites the settings
            // file, from sharing state with it.
            client.Close();

            // A message shorter than its length says is dropped.
            client = OpenClient(port);
            using (var peer = listener.AcceptTcpClient())
            {
                byte[] message = Frame(OneWaitingTask);
                // Base64 length is always a multiple of 4, so the last digit is even and ++ never
                // goes past '9'. The header then claims one byte more than actually follows; for
                // example, "00000212" becomes "00000213".
                message[7]++;
                peer.GetStream().Write(message, 0, message.Length);
                peer.GetStream().Flush();
                Thread.Sleep(300);
                peer.Close();
                Assert.True(Ui.WaitFor(() => Field<TcpClient>(client, "_client") == null));
                // The short message never completes, so no row may appear even after the peer
                // closes.
                Assert.Empty(Items(client, "listView1"));
            }
            listener.Stop();
        }
    }
}
