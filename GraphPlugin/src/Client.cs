/*
 * Shows a service's task list by keeping a TCP connection open to it. It sends an authorize
 * command, then a background thread reads framed messages (an 8-digit length, then Base64 of UTF-8
 * XML). Each "tasks" message updates a queue list, a finished list and a current-task label. The
 * reader thread and the UI thread share _client and _stopRead, and every control update goes
 * through ThreadFunction onto the UI thread. Loading the form triggers a connect click, closing it
 * disconnects, and a lost connection is handled by queuing a click on the connect button.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.IO;
using Timer = System.Threading.Timer;
using System.Net.Sockets;
using System.Text;
using GraphicPlugin.SettingsN;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Win32;

namespace GraphPlugin 
{
    public class Client : Form
    {
        #region Delegates

        public delegate void SetInfo (object sender, SetInfoEventArgs e);
        public delegate void SetProgress (object sender, SetProgressEventArgs e);
        /// <summary>
        /// Has the same signature as ThreadFunction, so ThreadFunction can marshal a call to itself
        /// onto the control's thread.
        /// </summary>
        private delegate void ThreadDelegate (object text, Control control, AllFunctionsDelegate del);
        /// <summary>
        /// Shared signature of every view-update routine: a payload object, which may be null, and
        /// the control to change.
        /// </summary>
        private delegate void AllFunctionsDelegate (object obj, Control control);

        #endregion

        #region Variables

        /// <summary>
        /// Created by InteractWithService and set to null by CloseClient; the reader thread gets
        /// its stream on every loop pass.
        /// </summary>
        private TcpClient _client;
        /// <summary>
        /// Changed only by ConnectButtonClick on the UI thread; the reader's error path checks it
        /// before clicking the button so it does not start a second toggle.
        /// </summary>
        private bool _isConnected;
        private Thread _readThread;
        /// <summary>
        /// CloseClient sets this to true before closing the socket. The reader loop then exits, and
        /// an IOException from the closed socket is not turned into a lost-connection signal.
        /// </summary>
        private bool _stopRead;
        /// <summary>
        /// Supplies the host and port for each connect; PropertiesSubMenuClick reloads it after the
        /// settings dialog closes.
        /// </summary>
        private readonly ClSettingsXml _settings;
        /// <summary>
        /// Used as a raw prefix with "Logs" appended directly, so it needs a trailing backslash. It
        /// is empty after the parameterless constructor, which puts the log under the current
        /// directory.
        /// </summary>
        private readonly string _path;

        /// <summary>
        /// Appends one line, "[day.month.year hours:minutes:seconds] message", to Logs\dp.log using
        /// code page 1251. Errors from opening or writing the file are ignored, but directory
        /// creation is outside that try block.
        /// </summary>
        private void WriteLog (string message)
        {
                    if (!Directory.Exists (_path + "Logs"))
                        Directory.CreateDirectory (_path + "Logs");

                    StreamWriter writer = null;
                    try
                    {
                        writer = new StreamWriter (_path + "Logs\\dp.log", true, System.Text.Encoding.GetEncoding (1251));
                        string dt = DateTime.Now.ToString ("dd.MM.yyyy HH:mm:ss");
                        string resString = string.Format ("[{0}] {1}", dt, message);
                        writer.WriteLine (resString);
                        writer.Flush ();
                    } catch (Exception)
                    {
                    } finally
                    {
                        // Closing in finally releases the file handle even when WriteLine or Flush
                        // throws.
                        if (writer != null)
                            writer.Close ();
                    }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Builds the controls, then loads settings from the directory of the executing assembly;
        /// for example "X\Y\plugin.dll" becomes "X\Y\".
        /// </summary>
        public Client()
        {
            InitializeComponent ();
            _stopRead = false;
            var path = Assembly.GetExecutingAssembly ().Location;
            // LastIndexOf plus one keeps the trailing backslash; when there is no backslash, -1 +
            // 1 gives 0 and the path becomes empty.
            path = path.Substring (0, path.LastIndexOf ("\\") + 1);
            _settings = new ClSettingsXml (path);
            _isConnected = false;
            // An empty _path makes PropertiesSubMenuClick open the settings form without a path.
            _path = "";
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the controls exist and assembly-directory
        /// settings are created. It then replaces _settings with settings from the given path,
        /// which a readonly field allows inside constructors.
        /// </summary>
        public Client(string path) : this ()
        {
            _settings = new ClSettingsXml (path);
            _path = path;
        }
        #endregion

        #region MetadataInfo
        /// <summary>
        /// Makes the single visible column of listView2 fill the view, leaving 25 pixels at the
        /// right.
        /// </summary>
        private void ListView1SizeChanged (object sender, EventArgs e)
        {
            listView2.Columns[0].Width = listView2.Width - 25;
        }

        #endregion

        #region Interserting

        /// <summary>
        /// Operation kinds carried by SetInfoEventArgs.ActionType; Undefined is what the
        /// one-argument constructor assigns.
        /// </summary>
        public enum Action { None, Insert, Update, Delete, Send, Undefined, End }

        /// <summary>
        /// Event data with a text message, a severity and an action kind. The short constructor
        /// defaults to Message and Action.Undefined, and the long one chains to it and then
        /// overrides both.
        /// </summary>
        public class SetInfoEventArgs : EventArgs
        {
            public enum InfoType { Message, Error, Warning }

            public SetInfoEventArgs(string info, InfoType type, Action action) : this (info)
            {
                TypeOfInfo = type;
                ActionType = action;
            }

            public SetInfoEventArgs(string info)
            {
                Info = info;
                TypeOfInfo = InfoType.Message;
                ActionType = Action.Undefined;
            }
            public string Info { get; set; }
            public InfoType TypeOfInfo { get; set; }
            public Action ActionType { get; set; }
        }

        /// <summary>
        /// Tracks progress toward Count and computes a percentage and a rate each time Current is
        /// set.
        /// </summary>
        public class SetProgressEventArgs : EventArgs
        {
            private int _current, _prev;

            public SetProgressEventArgs(int count)
            {
                Count = count;
                _prev = _current = 0;
                Date = DateTime.Now;
            }

            public int Count { get; set; }
            public int Percent { get; set; }
            /// <summary>
            /// Percent uses floating division, so Count 200 and Current 50 give 25. Speed counts
            /// items per whole elapsed second since Date: going from 100 to 160 over 3 seconds
            /// gives 20.
            /// </summary>
            public int Current
            {
                get { return _current; }
                set
                {
                    _current = value; 
                    Percent = (int)((double)_current / Count * 100);
                    TimeSpan ts = DateTime.Now.Subtract (Date);
                    // If less than one whole second has passed, Date, _prev and Speed stay
                    // unchanged, so the measured interval keeps growing until it reaches a full
                    // second.
                    if ((int) ts.TotalSeconds <= 0)
                        return;
                    Date = DateTime.Now;
                    // Truncating TotalSeconds means 2.9 seconds counts as 2.
                    Speed = (_current - _prev) / (int) ts.TotalSeconds; 
                    _prev = _current;
                }
            }
            public int Speed { get; private set; }
            public DateTime Date { get; private set; }
        }

        #region Methods

        /// <summary>
        /// Toggles the connection. InteractWithService always runs with the opposite of the current
        /// state. The first branch is taken only when a connect was requested and succeeded, so
        /// both a disconnect and a failed connect land in the else branch, which resets the views
        /// and the state.
        /// </summary>
        private void ConnectButtonClick (object sender, EventArgs e)
        {
            if (InteractWithService (!_isConnected) && (!_isConnected))
            {
                connectButton.BackgroundImage = Properties.Resources.connect;
                _isConnected = true;
                connectedLabel.Text = "Соединение установлено.";
                toolTip1.SetToolTip (connectButton, "Разорвать соединение со службой.");
            }
            else
            {
                connectButton.BackgroundImage = Properties.Resources.disconnect;
                // ThreadFunction runs the clear directly here because this handler is already on
                // the UI thread.
                ThreadFunction (null, listView2, ClearListInfo);
                ThreadFunction (null, listView1, ClearListInfo);
                ThreadFunction (null, label1, ClearView);
                _isConnected = false;
                connectedLabel.Text = "Соединение разорвано.";
                toolTip1.SetToolTip (connectButton, "Установить соединение со службой.");
            }
        }
        #region Controlling

        /// <summary>
        /// Always closes any current connection first, so a connect also discards a previous
        /// reader. It returns true for a disconnect, and false only when the TcpClient constructor
        /// throws, for example when the host is unreachable or the connection is refused.
        /// </summary>
        private bool InteractWithService(bool connect)
        {
            CloseConnection ();
            if (!connect)
                return true;

            try
            {
                _client = new TcpClient (_settings.Data.Settings.IpHost, _settings.Data.Settings.Port);
            } catch
            {
                return false;
            }
            // CloseConnection has just set _stopRead to true; it must be reset before the reader
            // starts or the loop would exit at once.
            _stopRead = false;
            // The authorize command is written before the reader thread exists, so it is the first
            // frame the service receives on this socket.
            WriteToStream (_client.GetStream (), "<data><command>authorize</command><params>infoTask</params></data>");
            _readThread = new Thread (OnReceiveRun);
            _readThread.Start ();
            return true;
        }

        /// <summary>
        /// Frames a message as UTF-8, then Base64, then prefixes its length as eight decimal
        /// digits. For example, "abc" becomes "YWJj" (4 bytes), so "00000004YWJj" is sent.
        /// </summary>
        private static void WriteToStream(Stream stream, string message)
        {
            var data = Encoding.UTF8.GetBytes (message);
            var data64 = Encoding.UTF8.GetBytes (Convert.ToBase64String (data));
            var dataLength = Encoding.UTF8.GetBytes (data64.Length.ToString ("D8"));
            stream.Write (dataLength, 0, 8);
            stream.Write (data64, 0, data64.Length);
        }

        /// <summary>
        /// Reads one frame written in WriteToStream's format and returns the decoded text. It
        /// throws InvalidDataException when the peer has closed (the first read returns 0) or when
        /// an IOException occurs while not stopping. A short header, a short body or any decode
        /// error returns an empty string.
        /// </summary>
        private string ReadFromStream(Stream stream)
        {
            try
            {
                var data = new byte[8];
                int r;
                r = stream.Read (data, 0, 8);
                if (r == 0)
                    throw new InvalidDataException ();
                // Keeps reading until all 8 header bytes arrive or a read returns 0; r holds the
                // bytes gathered so far.
                for (var n = r; (r < 8) && (n > 0); r += n)
                    n = stream.Read (data, r, 8 - r);
                if (r != 8) //сообщение чета кривое!
                    return string.Empty;
                // Trim tolerates padding around the digits; a FormatException here ends in the
                // general catch and yields an empty string.
                var l = int.Parse (Encoding.UTF8.GetString (data, 0, r).Trim ());
                data = new byte[l];
                var counter = 0;
                // TCP may deliver the body in pieces, so reads continue until l bytes are in or a
                // read returns 0 at end of stream.
                do
                {
                    r = stream.Read (data, counter, l - counter);
                    counter += r;
                } while (!((counter == l) || (r == 0)));
                if (counter != l) //сообщение чета кривое!
                    return string.Empty;
                var mess = Encoding.UTF8.GetString (data, 0, counter);
                return Encoding.UTF8.GetString (Convert.FromBase64String (mess));
            } catch (InvalidDataException)
            {
                throw;
            } catch (IOException) when (!_stopRead)
            {
                throw new InvalidDataException ();
            } catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Closes the socket first, which sets _stopRead and makes a blocked Read return. It then
        /// aborts the reader and waits up to 5 seconds. The reader itself calls only CloseClient,
        /// because calling this from that thread would abort and join the current thread.
        /// </summary>
        private void CloseConnection()
        {
            CloseClient ();
            if ((_readThread != null) && _readThread.IsAlive)
            {
                _readThread.Abort ();
                _readThread.Join (5000);
            }
            // Clearing the reference means the next call skips the thread check.
            _readThread = null;
        }

        /// <summary>
        /// Setting the flag before Close matters: the reader then treats the resulting IOException
        /// as a stop rather than a lost connection.
        /// </summary>
        private void CloseClient()
        {
            _stopRead = true;
            if (_client != null)
                _client.Close ();
            _client = null;
        }

        /// <summary>
        /// Reader thread body. It handles only the "tasks" command and ignores other commands and
        /// empty results. Each child of params describes one task with status, name, unic and date
        /// elements.
        /// </summary>
        private void OnReceiveRun()
        {
            while (true) {
                if (_stopRead)
                    break;

                // Any error other than InvalidDataException, such as malformed XML or a missing
                // element giving a null reference, lands in the empty catch below, and the loop
                // moves on to the next message.
                try {
                    var s = ReadFromStream (_client.GetStream ());
                    if (String.IsNullOrEmpty (s))
                        continue;
                    var document = new XmlDocument ();
                    document.LoadXml (s);
                    var command = document.DocumentElement["command"].InnerText;
                    if (command == "tasks")
                    {
                        var flag = false;
                        // Runs before the per-task updates: it reduces the finished list to the
                        // tasks this message reports as status "2".
                        ThreadFunction (document.DocumentElement["params"].ChildNodes, listView2, ClearInfoView);
                        foreach (XmlNode node in document.DocumentElement["params"].ChildNodes)
                        {
                            var status = node["status"].InnerText;
                            switch (status)
                            {
                            // Status "0" means waiting: the task is added to or replaced in the
                            // queue view and stays orange.
                            case "0":
                                ThreadFunction (GetItem ("Warning", node), listView1, AddInfoToView);
                                break;

                            // Status "1" means running: the task is updated in the queue, its name
                            // is shown in the label, and flag records that some task is running.
                            case "1":
                                ThreadFunction (GetItem ("Warning", node), listView1, AddInfoToView);
                                ThreadFunction (node["name"].InnerText, label1, ShowView);
                                flag = true;
                                break;

                            // Status "2" means finished: the task moves from the queue view (keyed
                            // by unic) to the finished view.
                            case "2":
                                ThreadFunction (node["unic"].InnerText, listView1, RemoveInfoFromView);
                                ThreadFunction (GetItem ("Warning", node), listView2, AddInfoToView);
                                break;
                            }
                        }
                        // If no task in this message is running, the current-task label is
                        // cleared.
                        if (!flag)
                            ThreadFunction (null, label1, ClearView);
                    }
                }
                catch (InvalidDataException)
                {
                    // Runs only when the connection was lost, not stopped on purpose. BeginInvoke
                    // queues the click without waiting, so this thread can go on to close the
                    // client and leave the loop. The queued click takes the disconnect branch and
                    // resets the UI.
                    if (!_stopRead)
                        BeginInvoke (new MethodInvoker (() => { if (_isConnected) connectButton.PerformClick (); }));
                    CloseClient();
                    break;
                } catch
                {
                }
            }
        }
        #endregion

        #region set & clear info

        /// <summary>
        /// Sets a GroupBox caption and shows the box only when the text is non-empty; other
        /// controls are left as they are.
        /// </summary>
        private static void SetVisible (object obj, Control control)
        {
            var grb = control as GroupBox;
            if (grb == null)
                return;
            grb.Text = obj.ToString ();
            grb.Visible = !String.IsNullOrEmpty (obj.ToString ());
        }

        #endregion

        #region SupportMethods

        /// <summary>
        /// Builds a list row: text from name, and Name from unic, which is the key that ContainsKey
        /// and RemoveByKey match on. The subitems depend on status: "0" adds the set date, "1" the
        /// start date, "2" the result with start and end dates and a tooltip. A null node gives an
        /// empty item.
        /// </summary>
        private ListViewItem GetItem(string type, XmlNode message)
        {
            if (message == null)
                return new ListViewItem ();

            SetInfoEventArgs.InfoType inf;
            // If parsing fails, inf stays at its default, Message, which leaves the colour green.
            Enum.TryParse (type, true, out inf);

            var color = Color.Green;
            switch (inf)
            {
            case SetInfoEventArgs.InfoType.Error:
                color = Color.Red;
                break;

            case SetInfoEventArgs.InfoType.Warning:
                color = Color.Orange;
                break;
            }
            var item = new ListViewItem (message["name"].InnerText){ForeColor = color, Name = message["unic"].InnerText};

            var status = message["status"].InnerText;
            switch (status)
            {
            case "0":
                item.SubItems.Add ("Ожидание");
                item.SubItems.Add (message["setDate"].InnerText);
                break;

            case "1":
                item.SubItems.Add ("Выполнение");
                item.SubItems.Add (message["startDate"].InnerText);
                // Running tasks are always blue, whatever colour the type gave.
                item.ForeColor = Color.Blue;
                break;

            case "2":
                bool flag;
                // An error value that does not parse as a boolean counts as false, so the row
                // shows success in green; "True" gives red.
                Boolean.TryParse (message["error"].InnerText, out flag);
                item.SubItems.Add (flag ? "Ошибка" : "Успех");
                item.SubItems.Add (message["startDate"].InnerText);
                item.SubItems.Add (message["endDate"].InnerText);
                item.ForeColor = flag ? Color.Red : Color.Green;
                item.ToolTipText = message["resultWork"].InnerText;
                break;
            }

            return item;
        }

        /// <summary>
        /// When called off the UI thread, it re-enters itself through the synchronous Invoke on the
        /// control's thread. The reader therefore waits for each update, and updates are applied in
        /// the order they were sent.
        /// </summary>
        private static void ThreadFunction(object obj, Control control, AllFunctionsDelegate del)
        {
            if (control.InvokeRequired) {
                control.Invoke (new ThreadDelegate (ThreadFunction), obj, control, del);
                return;
            }
            del (obj, control);
        }

        #endregion

        #endregion

        #region Data Functions

        /// <summary>
        /// Removes the row whose key equals the given unic text; a null payload or a non-ListView
        /// control does nothing.
        /// </summary>
        private static void RemoveInfoFromView(object info, Control control)
        {
            if (info == null)
                return;

            var view = control as ListView;
            if (view == null)
                return;

            if (view.Items.ContainsKey (info.ToString ()))
                view.Items.RemoveByKey (info.ToString ());
        }

        /// <summary>
        /// Keeps only rows whose Name is among the status "2" unic values in the message node list.
        /// Enumeration restarts after each removal because removing an item while the foreach runs
        /// would break the enumerator. For example, with rows A, B, C and finished A, C, B is
        /// removed and one more pass finds nothing.
        /// </summary>
        private static void ClearInfoView(object info, Control control)
        {
            if (info == null)
                return;

            var view = control as ListView;
            if (view == null)
                return;

            var infset = info as XmlNodeList;
            if (infset == null)
                return;

            var listNames = infset.Cast<XmlNode>().Where (it => it["status"].InnerText == "2")
                                     .Select (it => it["unic"].InnerText).ToList ();
            bool flag = true;
            while (flag)
            {
                flag = false;
                foreach (ListViewItem item in view.Items)
                {
                    if (!listNames.Contains (item.Name))
                    {
                        view.Items.Remove (item);
                        flag = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces any row with the same key, so each unic appears once; the updated row goes to
        /// the end of the list.
        /// </summary>
        private static void AddInfoToView(object info, Control control)
        {
            if (info == null)
                return;

            var view = control as ListView;
            if (view == null)
                return;

            var item = info as ListViewItem;
            if (item == null)
                return;

            if (view.Items.ContainsKey (item.Name))
                view.Items.RemoveByKey (item.Name);
            view.Items.Add (item);
        }

        /// <summary>
        /// Shows the payload's text in a Label; it ignores null payloads and other control types.
        /// </summary>
        private static void ShowView(object info, Control control)
        {
            if (info == null)
                return;

            var view = control as Label;
            if (view == null)
                return;

            view.Text = info.ToString ();
        }

        #endregion

        #region GuiActions

        /// <summary>
        /// Empties a ListView; the payload is not used, so callers pass null.
        /// </summary>
        private static void ClearListInfo(object info, Control control)
        {
            var view = control as ListView;
            if (view == null)
                return;
            view.Items.Clear ();
        }

        /// <summary>
        /// Blanks a Label's text; the payload is not used.
        /// </summary>
        private static void ClearView(object info, Control control)
        {
            var view = control as Label;
            if (view == null)
                return;
            view.Text = "";
        }

        #endregion

        #region Events

        /// <summary>
        /// Disconnects before the form closes, which stops the reader thread and releases the
        /// socket.
        /// </summary>
        private void ClientFormClosing(object sender, FormClosingEventArgs e)
        {
            InteractWithService (false);
        }

        private void ExitSubMenuClick(object sender, EventArgs e)
        {
            Close ();
        }

        /// <summary>
        /// Shows the settings dialog modally, passing _path when one was given, and reloads
        /// settings once it closes. When connected, the first click disconnects and the second
        /// reconnects using the new host and port.
        /// </summary>
        private void PropertiesSubMenuClick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty (_path))
            {
                var conSet = new ConnectSettingsForm (false, _path);
                conSet.ShowDialog ();
            }
            else
            {
                var conSet = new ConnectSettingsForm (false);
                conSet.ShowDialog ();
            }
            _settings.Load ();
            if (!_isConnected)
                return;
            connectButton.PerformClick ();
            connectButton.PerformClick ();
        }

        /// <summary>
        /// Connects automatically when the form first loads.
        /// </summary>
        private void ClientLoad(object sender, EventArgs e)
        {
            if (!_isConnected)
                connectButton.PerformClick ();
        }

        /// <summary>
        /// Clears the finished-task list without touching the connection.
        /// </summary>
        private void Button22Click (object sender, EventArgs e)
        {
            ThreadFunction (null, listView2, ClearListInfo);
        }

        #endregion

        private void AboutClick (object sender, EventArgs e)
        {
        }

        #endregion

        #region Designer

        private IContainer components;
        private Button connectButton;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileMenu;
        private ToolStripMenuItem exitSubMenu;
        private ToolStripMenuItem settingsMenu;
        private ToolStripMenuItem propertiesSubMenu;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel connectedLabel;
        private ToolTip toolTip1;
        private ToolStripMenuItem help;
        private ToolStripMenuItem about;
        private Label label1;
        private Label label2;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private ListView listView1;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader7;
        private ListView listView2;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;

        /// <summary>
        /// Disposes the component container, which owns the tooltip, before the base form.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose ();
            base.Dispose (disposing);
        }

        /// <summary>
        /// Creates and lays out the controls and wires the click, Load and FormClosing handlers.
        /// Layout is suspended while properties are set and resumed at the end.
        /// </summary>
        private void InitializeComponent ()
        {
            components = new Container ();
            connectButton = new Button ();
            menuStrip1 = new MenuStrip ();
            fileMenu = new ToolStripMenuItem ();
            exitSubMenu = new ToolStripMenuItem ();
            settingsMenu = new ToolStripMenuItem ();
            propertiesSubMenu = new ToolStripMenuItem ();
            help = new ToolStripMenuItem ();
            about = new ToolStripMenuItem ();
            statusStrip1 = new StatusStrip ();
            connectedLabel = new ToolStripStatusLabel ();
            toolTip1 = new ToolTip (components);
            label1 = new Label ();
            label2 = new Label ();
            tabControl1 = new TabControl ();
            tabPage1 = new TabPage ();
            listView1 = new ListView ();
            columnHeader5 = new ColumnHeader ();
            columnHeader6 = new ColumnHeader ();
            columnHeader7 = new ColumnHeader ();
            tabPage2 = new TabPage ();
            listView2 = new ListView ();
            columnHeader1 = new ColumnHeader ();
            columnHeader4 = new ColumnHeader ();
            columnHeader2 = new ColumnHeader ();
            columnHeader3 = new ColumnHeader ();
            menuStrip1.SuspendLayout ();
            statusStrip1.SuspendLayout ();
            tabControl1.SuspendLayout ();
            tabPage1.SuspendLayout ();
            tabPage2.SuspendLayout ();
            SuspendLayout ();
            // connectButton
            connectButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // Starts with the disconnected image, matching _isConnected being false.
            connectButton.BackgroundImage = Properties.Resources.disconnect;
            connectButton.BackgroundImageLayout = ImageLayout.Zoom;
            connectButton.Location = new Point (418, 23);
            connectButton.Name = "connectButton";
            connectButton.Size = new Size (41, 22);
            connectButton.TabIndex = 9;
            connectButton.Tag = "0";
            connectButton.UseVisualStyleBackColor = true;
            connectButton.Click += ConnectButtonClick;
            // menuStrip1
            menuStrip1.AutoSize = false;
            menuStrip1.Items.AddRange (new ToolStripItem[] { fileMenu, settingsMenu, help });
            menuStrip1.Location = new Point (0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size (464, 18);
            menuStrip1.TabIndex = 10;
            menuStrip1.Text = "menuStrip1";
            // fileMenu
            fileMenu.AutoSize = false;
            fileMenu.DropDownItems.AddRange (new ToolStripItem[] { exitSubMenu });
            fileMenu.Font = new Font ("Segoe UI", 8F);
            fileMenu.Name = "fileMenu";
            fileMenu.Size = new Size (40, 18);
            fileMenu.Text = "Файл";
            fileMenu.TextAlign = ContentAlignment.TopCenter;
            // exitSubMenu
            exitSubMenu.AutoSize = false;
            exitSubMenu.Name = "exitSubMenu";
            exitSubMenu.Padding = new Padding (0);
            exitSubMenu.Size = new Size (107, 18);
            exitSubMenu.Text = "Выход";
            exitSubMenu.Click += ExitSubMenuClick;
            // settingsMenu
            settingsMenu.AutoSize = false;
            settingsMenu.DropDownItems.AddRange (new ToolStripItem[] { propertiesSubMenu });
            settingsMenu.Font = new Font ("Segoe UI", 8F);
            settingsMenu.Name = "settingsMenu";
            settingsMenu.Size = new Size (94, 18);
            settingsMenu.Text = "Настройки";
            // propertiesSubMenu
            propertiesSubMenu.AutoSize = false;
            propertiesSubMenu.Name = "propertiesSubMenu";
            propertiesSubMenu.Size = new Size (135, 18);
            propertiesSubMenu.Text = "Параметры";
            propertiesSubMenu.TextAlign = ContentAlignment.TopCenter;
            propertiesSubMenu.Click += PropertiesSubMenuClick;
            // help
            help.AutoSize = false;
            help.DropDownItems.AddRange (new ToolStripItem[] { about });
            help.Font = new Font ("Segoe UI", 8F);
            help.Name = "help";
            help.Size = new Size (64, 18);
            help.Text = "Помощь";
            help.TextAlign = ContentAlignment.TopCenter;
            // The help menu is hidden, so the About item under it cannot be reached from the menu.
            help.Visible = false;
            // about
            about.Name = "about";
            about.Size = new Size (156, 22);
            about.Text = "О программе...";
            about.Click += AboutClick;
            // statusStrip1
            statusStrip1.Items.AddRange (new ToolStripItem[] { connectedLabel });
            statusStrip1.Location = new Point (0, 370);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new Size (464, 22);
            statusStrip1.TabIndex = 11;
            // connectedLabel
            connectedLabel.DisplayStyle = ToolStripItemDisplayStyle.Text;
            connectedLabel.Name = "connectedLabel";
            connectedLabel.Size = new Size (0, 17);
            // label1
            label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label1.Font = new Font ("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            label1.Location = new Point (6, 295);
            label1.Name = "label1";
            label1.Size = new Size (456, 73);
            label1.TabIndex = 12;
            // label2
            label2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            label2.AutoSize = true;
            label2.Location = new Point (6, 273);
            label2.Name = "label2";
            label2.Size = new Size (93, 13);
            label2.TabIndex = 13;
            label2.Text = "Текущая задача:";
            // tabControl1
            tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabControl1.Controls.Add (tabPage1);
            tabControl1.Controls.Add (tabPage2);
            tabControl1.Location = new Point (9, 26);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size (453, 245);
            tabControl1.TabIndex = 14;
            // tabPage1
            tabPage1.Controls.Add (listView1);
            tabPage1.Location = new Point (4, 22);
            tabPage1.Name = "tabPage1";
            tabPage1.Padding = new Padding (3);
            tabPage1.Size = new Size (445, 219);
            tabPage1.TabIndex = 0;
            tabPage1.Text = "Очередь задач";
            tabPage1.UseVisualStyleBackColor = true;
            // listView1
            listView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listView1.Columns.AddRange (new ColumnHeader[] { columnHeader5, columnHeader6, columnHeader7 });
            listView1.GridLines = true;
            listView1.Location = new Point (6, 6);
            listView1.MultiSelect = false;
            listView1.Name = "listView1";
            listView1.Size = new Size (433, 207);
            listView1.TabIndex = 4;
            listView1.UseCompatibleStateImageBehavior = false;
            listView1.View = View.Details;
            // columnHeader5
            columnHeader5.Text = "Задачи";
            columnHeader5.Width = 225;
            // columnHeader6
            columnHeader6.Text = "Статус";
            // columnHeader7
            columnHeader7.Text = "Поставлено в очередь";
            columnHeader7.Width = 138;
            // tabPage2
            tabPage2.Controls.Add (listView2);
            tabPage2.Location = new Point (4, 22);
            tabPage2.Name = "tabPage2";
            tabPage2.Padding = new Padding (3);
            tabPage2.Size = new Size (445, 219);
            tabPage2.TabIndex = 1;
            tabPage2.Text = "Выполненые задачи";
            tabPage2.UseVisualStyleBackColor = true;
            // listView2
            listView2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listView2.Columns.AddRange (new ColumnHeader[] { columnHeader1, columnHeader4, columnHeader2, columnHeader3 });
            listView2.GridLines = true;
            listView2.Location = new Point (6, 6);
            listView2.MultiSelect = false;
            listView2.Name = "listView2";
            // Needed so the tooltip that GetItem sets on finished tasks is shown on hover.
            listView2.ShowItemToolTips = true;
            listView2.Size = new Size (433, 207);
            listView2.TabIndex = 4;
            listView2.UseCompatibleStateImageBehavior = false;
            listView2.View = View.Details;
            // columnHeader1
            columnHeader1.Text = "Задачи";
            columnHeader1.Width = 205;
            // columnHeader4
            columnHeader4.Text = "Статус";
            // columnHeader2
            columnHeader2.Text = "Начало";
            columnHeader2.Width = 75;
            // columnHeader3
            columnHeader3.Text = "Окончание";
            columnHeader3.Width = 82;
            // Client
            AutoScaleDimensions = new SizeF (6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size (464, 392);
            Controls.Add (connectButton);
            Controls.Add (tabControl1);
            Controls.Add (label2);
            Controls.Add (label1);
            Controls.Add (statusStrip1);
            Controls.Add (menuStrip1);
            MainMenuStrip = menuStrip1;
            // Keeps the form large enough for the anchored tab control, the labels and the status
            // strip.
            MinimumSize = new Size (480, 430);
            Name = "Client";
            Text = "ALLATRO - Загрузчик данных - Клиент";
            FormClosing += ClientFormClosing;
            Load += ClientLoad;
            menuStrip1.ResumeLayout (false);
            menuStrip1.PerformLayout ();
            statusStrip1.ResumeLayout (false);
            statusStrip1.PerformLayout ();
            tabControl1.ResumeLayout (false);
            tabPage1.ResumeLayout (false);
            tabPage2.ResumeLayout (false);
            ResumeLayout (false);
            PerformLayout ();
        }

        #endregion
    }
}
