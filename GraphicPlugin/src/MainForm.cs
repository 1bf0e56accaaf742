/*
 * Shows telemetry for one object as a chart: analogue detectors as time lines in the "Default"
 * area, and digital ones as horizontal on-interval bars in the "Range" area above it. Data comes
 * from an HTTP service that takes a Base64 SQL script and answers with DataSet XML, which
 * GetDataSetTableByQuery turns into a DataTable. _ObjectID, _StartTime, _EndTime and _TimeZone
 * must be set before the form loads, because MainForm_Load parses them, fills the detector list
 * with a default selection and then calls UpdateGraphic. After that, picker and checkbox changes
 * rewrite the shared period strings or _SelectedDetectors and redraw. UpdateGraphic fetches rows
 * through WorkerMethod into m_dt, and UpdateAreaPositionBy keeps every area's time axis on the
 * same zoom.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Drawing;
using System.Net;
using System.Text;
using System.Windows.Forms;
using PresentationControls;

namespace GraphicPlugin
{
    public class MainForm : Form
    {
        /// <summary>
        /// The service URL is built as host + ":" + port + "/", so the host keeps its scheme and
        /// carries no trailing slash; the constructor defaults both to a local service.
        /// </summary>
        public string _HttpHost;
        public string _HttpPort;
        /// <summary>
        /// _ObjectID and _TimeZone are text that is parsed on use; _TimeZone is an offset in
        /// minutes, which Load and the picker handlers split into hours and minutes with / and %.
        /// </summary>
        public string _ObjectID;
        /// <summary>
        /// _StartTime and _EndTime hold the period as "yyyy-MM-dd HH:mm:ss" without the time-zone
        /// offset; the pickers show them with the offset added, and the picker handlers write back
        /// the picker value minus the offset.
        /// </summary>
        public string _StartTime;
        public string _EndTime;
        public string _TimeZone;

        /// <summary>
        /// Palette used by GetColorByIndex; all sixteen entries have alpha 254.
        /// </summary>
        private List<Color> _crTable;
        /// <summary>
        /// Detectors drawn by UpdateGraphic, in series order: series i of chart1 belongs to element
        /// i, and GetSeriesNumberByDetectorID relies on that.
        /// </summary>
        public List<ListObject> _SelectedDetectors;
        private ContextMenuStrip menu;
        /// <summary>
        /// MinTime and MaxTime are the picker values with the offset already added; they bound the
        /// drawn period and the axes, and each picker handler checks its new value against the
        /// other.
        /// </summary>
        public DateTime MinTime;
        public DateTime MaxTime;
        /// <summary>
        /// Re-entrancy flag: while it is true, UpdateDetectorList returns false at once, so
        /// checkbox changes made in code neither rebuild the selection nor redraw.
        /// </summary>
        public bool updateDetectorList;
        /// <summary>
        /// Rows fetched by WorkerMethod and read back by UpdateGraphic once the wait window
        /// returns.
        /// </summary>
        private DataTable m_dt;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart1;
        private Label label1;
        private DateTimePicker dateTimePickerStart;
        private DateTimePicker dateTimePickerEnd;
        private Label label2;
        private PresentationControls.CheckBoxComboBox checkBoxComboBox1;

        /// <summary>
        /// Only defaults are set here; the query inputs stay null until the host assigns them.
        /// </summary>
        public MainForm()
        {
            updateDetectorList = false;
            InitializeComponent();

            _HttpHost = "http://localhost";
            _HttpPort = "5566";

            // Order matters: GetColorByIndex picks by detector position, so reordering entries
            // changes every detector's colour.
            _crTable = new List<Color>();
            _crTable.Add(Color.FromArgb(254, 255, 0, 0));
            _crTable.Add(Color.FromArgb(254, 0, 255, 0));
            _crTable.Add(Color.FromArgb(254, 255, 140, 0));
            _crTable.Add(Color.FromArgb(254, 255, 255, 0));
            _crTable.Add(Color.FromArgb(254, 255, 0, 255));
            _crTable.Add(Color.FromArgb(254, 0, 255, 255));
            _crTable.Add(Color.FromArgb(254, 128, 0, 0));
            _crTable.Add(Color.FromArgb(254, 0, 100, 128));
            _crTable.Add(Color.FromArgb(254, 0, 255, 127));
            _crTable.Add(Color.FromArgb(254, 238, 232, 170));
            _crTable.Add(Color.FromArgb(254, 255, 192, 203));
            _crTable.Add(Color.FromArgb(254, 152, 251, 152));
            _crTable.Add(Color.FromArgb(254, 147, 112, 219));
            _crTable.Add(Color.FromArgb(254, 135, 206, 250));
            _crTable.Add(Color.FromArgb(254, 255, 215, 0));
            _crTable.Add(Color.FromArgb(254, 0, 0, 255));
        }

        /// <summary>
        /// Sends one synchronous GET to Url + "?" + Data and returns the whole body as text, so
        /// Data must already be URL-encoded. A failed request or a non-success status comes out of
        /// GetResponse as a WebException, which nothing here catches. The finally block closes the
        /// reader even when reading fails.
        /// </summary>
        private string HTTP_GET(string Url, string Data)
        {
            WebRequest req = WebRequest.Create(Url + "?" + Data);
            System.IO.StreamReader sr = new System.IO.StreamReader(req.GetResponse().GetResponseStream());
            string result;
            try
            {
                result = sr.ReadToEnd();
            }
            finally
            {
                sr.Close();
            }
            return result;
        }

        /// <summary>
        /// The SQL text is sent Base64-encoded as the script parameter, and the Base64's '+', '/'
        /// and '=' are URL-escaped; ASCII encoding means non-ASCII characters do not survive.
        /// </summary>
        public string GetDataSetXmlByQuery(string strTable, string strSql)
        {
            string strEncodedSql = Convert.ToBase64String(Encoding.ASCII.GetBytes(strSql));
            string str_url = _HttpHost + ":" + _HttpPort + "/";
            // strTable goes into the query string unescaped, so it must already be URL-safe; only
            // the Base64 script is escaped.
            string str_search = "dataset=DataSet&table=" + strTable + "&script=" + Uri.EscapeDataString(strEncodedSql);
            return HTTP_GET(str_url, str_search);
        }

        /// <summary>
        /// Runs strSql and returns the service's table named "Table". An empty reply yields a new
        /// DataTable with no columns or rows, so callers looping over Rows simply do nothing. If
        /// the XML holds no table of that name, the indexer returns null.
        /// </summary>
        public DataTable GetDataSetTableByQuery(string strSql)
        {
            DataSet ds_detector = new DataSet();
            DataTable table_detector = new DataTable();

            string strRet = GetDataSetXmlByQuery("Table", strSql);
            if (strRet.Length == 0) {
                return table_detector;
            }

            StringReader stream = new StringReader(strRet);
            ds_detector.ReadXml(stream);

            return ds_detector.Tables["Table"];
        }

        /// <summary>
        /// Turns _ObjectID into SQL text: a value that parses as a long is written back in
        /// canonical form ("0042" becomes "42"); anything else, null included, becomes NULL, and
        /// "object_id=NULL" matches no row under SQL comparison rules.
        /// </summary>
        private string GetObjectIDForQuery()
        {
            long nObjectID;
            if (long.TryParse(_ObjectID, out nObjectID))
                return nObjectID.ToString();

            return "NULL";
        }

        /// <summary>
        /// Turns a period string into a quoted SQL literal. The exact invariant format is tried
        /// first, then a current-culture parse, and the result is always re-emitted as 'yyyy-MM-dd
        /// HH:mm:ss', so a string already in that format comes back unchanged inside single quotes.
        /// Unparseable or null input becomes NULL.
        /// </summary>
        private string GetTimeForQuery(string strTime)
        {
            DateTime dt;
            if (DateTime.TryParseExact(strTime, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt)
                || DateTime.TryParse(strTime, out dt))
                return "'" + dt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "'";

            return "NULL";
        }

        /// <summary>
        /// Same pattern for the time zone: an integer is re-emitted as invariant text, so " 180"
        /// becomes "180", and anything else becomes NULL.
        /// </summary>
        private string GetTimeZoneForQuery()
        {
            int nTimeZone;
            if (int.TryParse(_TimeZone, out nTimeZone))
                return nTimeZone.ToString(System.Globalization.CultureInfo.InvariantCulture);

            return "NULL";
        }

        /// <summary>
        /// Returns the name column of the matching object row: with several rows the last one wins,
        /// and with none, or an empty reply, the result is "".
        /// </summary>
        public string GetObjectName()
        {
            string strName = "";

            DataTable gotData = GetDataSetTableByQuery("SELECT name FROM object WHERE object_id=" + GetObjectIDForQuery());
            foreach (DataRow row in gotData.Rows)
            {
                strName = Convert.ToString(row["name"]);

            }
            return strName;
        }

        /// <summary>
        /// Lists the object's detectors ordered by detector_id; MainForm_Load relies on this order
        /// for colour indices and for which detectors are preselected.
        /// </summary>
        public DataTable GetDataSetDetectors()
        {
            return GetDataSetTableByQuery("SELECT detector_id,name,type,source_type,unit_name FROM detector WHERE object_id=" + GetObjectIDForQuery() + " ORDER BY detector_id");
        }

        /// <summary>
        /// Joins the selected IDs with ", " (IDs 3 and 7 give "3, 7") and passes them as a
        /// PostgreSQL array cast to the stored function, together with the period bounds and the
        /// time zone. UpdateGraphic then reads dt_id, dt_value and capture_datetime from the
        /// returned rows.
        /// </summary>
        public DataTable GetDataSetDetectorsData()
        {
            string str_det_ids = "";
            foreach (ListObject obj in _SelectedDetectors)
            {
                if (str_det_ids.Length > 0) str_det_ids += ", ";
                str_det_ids += obj.ID.ToString();
            }

            return GetDataSetTableByQuery("SELECT * FROM spObjectDetectorData(string_to_array('" + str_det_ids + "',',')::int[]," + GetTimeForQuery(_StartTime) + "," + GetTimeForQuery(_EndTime) + "," + GetTimeZoneForQuery() + ",'')");
        }

        /// <summary>
        /// Cycles through the palette: with 16 colours, n = 17 gives index 1. n must not be
        /// negative, since C# % keeps the sign and a negative index throws.
        /// </summary>
        public Color GetColorByIndex(int n)
        {
            return _crTable[n % _crTable.Count];
        }

        /// <summary>
        /// Brings the window to the front when first shown; TopMost stays on afterwards.
        /// </summary>
        void MainForm_Shown(object sender, EventArgs e)
        {
            TopMost = true;
            Activate();
        }

        /// <summary>
        /// One ZoomReset call undoes one zoom step on each axis of "Default", so this steps back
        /// once; the other areas are then aligned to it.
        /// </summary>
        void MainForm_ZoomOut(object sender, EventArgs e)
        {
            chart1.ChartAreas["Default"].AxisX.ScaleView.ZoomReset();
            chart1.ChartAreas["Default"].AxisY.ScaleView.ZoomReset();

            UpdateAreaPositionBy(chart1.ChartAreas["Default"]);
        }

        /// <summary>
        /// Loops until neither axis reports a zoom, which returns "Default" to its full range, then
        /// aligns the other areas.
        /// </summary>
        void MainForm_ZoomReset(object sender, EventArgs e)
        {
            while (chart1.ChartAreas["Default"].AxisX.ScaleView.IsZoomed) {
                chart1.ChartAreas["Default"].AxisX.ScaleView.ZoomReset();
            }

            while (chart1.ChartAreas["Default"].AxisY.ScaleView.IsZoomed) {
                chart1.ChartAreas["Default"].AxisY.ScaleView.ZoomReset();
            }

            UpdateAreaPositionBy(chart1.ChartAreas["Default"]);
        }

        /// <summary>
        /// Needs _ObjectID, _StartTime, _EndTime and _TimeZone already set: ParseExact and
        /// Convert.ToInt32 throw on missing or malformed values.
        /// </summary>
        void MainForm_Load(object sender, EventArgs e)
        {
            // Отображаем название объекта
            this.Text = "Анализ данных телеметрии" + " (" + GetObjectName() + ")";

            // Инициализация списка выбранных датчиков
            _SelectedDetectors = new List<ListObject>();

			// Деламе смещение на часовой пояс
			TimeSpan offset = new TimeSpan(Convert.ToInt32(_TimeZone) / 60, Convert.ToInt32(_TimeZone) % 60, 0);
            // The offset built above uses hours = minutes / 60 and minutes = minutes % 60 with C#
            // truncation: 180 gives 3:00, and -90 gives -1 hour and -30 minutes, i.e. minus 1.5
            // hours.
            DateTime StartTime = DateTime.ParseExact(_StartTime, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            DateTime EndTime = DateTime.ParseExact(_EndTime, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
			// Shifting both bounds forward shows the period in the detectors' time zone; the
			// picker handlers subtract the same offset, so a value survives the round trip.
			StartTime = StartTime + offset;
			EndTime = EndTime + offset;

			// Setting Value can raise ValueChanged, whose handler ends in UpdateGraphic, which
			// walks _SelectedDetectors; the list is created above so that walk finds an empty list
			// rather than null.
			dateTimePickerStart.Value = StartTime;
			dateTimePickerEnd.Value = EndTime;

            DataTable tbl = GetDataSetDetectors();

            checkBoxComboBox1.Items.Clear();
            checkBoxComboBox1.DropDownHeight = 250;

            // i counts every detector row, not just selected ones, so a detector keeps the same
            // colour whatever is checked.
            int i = 0;

            // Set while items are checked in code, so the combo's change handler returns early
            // instead of rebuilding the selection mid-fill.
            updateDetectorList = true;
            // Remaining quotas for the default selection: the first 2 digital and the first 4
            // analogue detectors in detector_id order are checked, matching the limits
            // UpdateDetectorList enforces.
            int n_d = 2, n_a = 4;

            foreach (DataRow row in tbl.Rows) {
                string strUnit = Convert.ToString(row["unit_name"]);

                checkBoxComboBox1.Items.Add(new ListObject(Convert.ToString(row["name"]), Convert.ToInt32(row["detector_id"]), Convert.ToInt32(row["type"]), strUnit, GetColorByIndex(i)));

                bool bIsSelected = false;

                if (IsDigitalType(Convert.ToInt32(row["type"])))
                {
                    if (n_d > 0) { bIsSelected = true; n_d--; }
                }
                else
                {
                    if (n_a > 0) { bIsSelected = true; n_a--; }
                }

                if (bIsSelected)
                {
                    // The item just added is the last one, so both collections are indexed by
                    // Count - 1 to reach it.
                    _SelectedDetectors.Add((checkBoxComboBox1.Items[checkBoxComboBox1.Items.Count - 1] as ListObject));
                    checkBoxComboBox1.CheckBoxItems[checkBoxComboBox1.CheckBoxItems.Count - 1].Checked = true;
                }
                i++;
            }
            updateDetectorList = false;

            // Chart context menu: the first entry steps back one zoom level, the second restores
            // the full range.
            menu = new ContextMenuStrip();
            menu.Items.Add("Уменьшить", null, new System.EventHandler(MainForm_ZoomOut));
			menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Сбросить масштаб", null, new System.EventHandler(MainForm_ZoomReset));

            chart1.ContextMenuStrip = menu;

            // Lets the user drag a selection on the time axis to zoom; IntervalType Minutes with
            // Interval 0.5 snaps the cursor and selection to 30-second steps.
            chart1.ChartAreas["Default"].CursorX.IsUserEnabled = true;
            chart1.ChartAreas["Default"].CursorX.IsUserSelectionEnabled = true;
            chart1.ChartAreas["Default"].CursorX.IsUserEnabled = true;
            chart1.ChartAreas["Default"].CursorX.IsUserSelectionEnabled = true;
			chart1.ChartAreas["Default"].CursorX.IntervalType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Minutes;
			chart1.ChartAreas["Default"].CursorX.Interval = 0.5;
            
            // Scrolling the zoomed time axis also moves in 30-second steps.
            chart1.ChartAreas["Default"].AxisX.ScaleView.SmallScrollSizeType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Minutes;
            chart1.ChartAreas["Default"].AxisX.ScaleView.SmallScrollSize = 0.5;
            chart1.ChartAreas["Default"].AxisX.ScaleView.Zoomable = true;
            chart1.ChartAreas["Default"].AxisX.LabelStyle.Format = "dd.MM.yyyy HH:mm";
			chart1.ChartAreas["Default"].AxisX.Title = "Время";

            // Manual inner plot layout, in percent of the area; CreateYAxis copies it into the
            // overlay areas, which line up only because it is fixed.
            chart1.ChartAreas["Default"].InnerPlotPosition.Auto = false;
            chart1.ChartAreas["Default"].InnerPlotPosition.Height = 75f;
            chart1.ChartAreas["Default"].InnerPlotPosition.Width = 88f;
            chart1.ChartAreas["Default"].InnerPlotPosition.X = 4f;
            chart1.ChartAreas["Default"].InnerPlotPosition.Y = 2f;

            // Range bars are horizontal, so time lies on this area's Y axis, and the cursor, zoom
            // and scroll settings below go on Y instead of X.
            chart1.ChartAreas["Range"].AxisY.ScrollBar.Enabled = false;
            chart1.ChartAreas["Range"].AxisY.IsLabelAutoFit = false;
            chart1.ChartAreas["Range"].AxisY.MajorTickMark.Enabled = false;
			chart1.ChartAreas["Range"].AxisY.ScrollBar.Enabled = false;

			chart1.ChartAreas["Range"].AxisY.LabelStyle.Enabled = false;
            chart1.ChartAreas["Range"].AxisY.IsStartedFromZero = false;
            chart1.ChartAreas["Range"].AxisY.ScaleView.Zoomable = true;
            chart1.ChartAreas["Range"].AxisX.ScaleView.Zoomable = true;
            chart1.ChartAreas["Range"].AxisX.LabelStyle.IsEndLabelVisible = false;
            chart1.ChartAreas["Range"].AxisY.ScaleView.SmallScrollSizeType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Minutes;
            chart1.ChartAreas["Range"].AxisY.ScaleView.SmallScrollSize = 0.5;

            chart1.ChartAreas["Range"].CursorY.IsUserEnabled = true;
            chart1.ChartAreas["Range"].CursorY.IsUserSelectionEnabled = true;
            chart1.ChartAreas["Range"].CursorY.IntervalType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Minutes;
            chart1.ChartAreas["Range"].CursorY.Interval = 0.5;

            // Draws the default selection for the loaded period.
            UpdateGraphic();

            this.CenterToScreen();
        }

        /// <summary>
        /// Rebuilds _SelectedDetectors from the checked items in list order, unchecking each
        /// analogue item past the fourth and each digital item past the second. It returns false
        /// without doing anything when a rebuild is already running, and true otherwise. Example:
        /// with five analogue items checked, the first four are selected, the fifth is unchecked,
        /// and the warning appears because n_ad reached 5.
        /// </summary>
        public bool UpdateDetectorList()
        {
            if (updateDetectorList) return false;
            // Set before any item is unchecked below, so a change event raised by that unchecking
            // returns early here.
            updateDetectorList = true;

            _SelectedDetectors = new List<ListObject>();
            int n_ad = 0, n_dd = 0;

            foreach (CheckBoxComboBoxItem item in checkBoxComboBox1.CheckBoxItems)
            {
                if (item.Checked)
                {
                    ListObject obj = item.ComboBoxItem as ListObject;
                    if (!IsDigitalType(obj.Type))
                    {
                        n_ad++;
                        if (n_ad > 4)
                        {
                            item.Checked = false;
                            continue;
                        }
                    }
                    else
                    {
                        n_dd++;
                        if (n_dd > 2)
                        {
                            item.Checked = false;
                            continue;
                        }
                    }
                    _SelectedDetectors.Add(obj);
                }
            }

            // Sort uses ListObject's own ordering, so ListObject must be comparable; the series
            // order in UpdateGraphic follows the sorted list.
            _SelectedDetectors.Sort();

            // The counters include the rejected items, so they exceed a limit exactly when
            // something was unchecked.
            if (n_ad > 4 || n_dd > 2)
            {
                MessageBox.Show("Возможно отображение не более 4-х аналоговых и не более 2-х цифровых датчиков", "Внимание");
            }

            updateDetectorList = false;
            return true;
        }

        /// <summary>
        /// Accepts a new start only if it is not after MaxTime; otherwise the picker goes back to
        /// the previous start held in MinTime and a message is shown.
        /// </summary>
        private void dateTimePickerStart_ValueChanged(object sender, EventArgs e)
        {
            DateTime dt = dateTimePickerStart.Value;

            if (dt > MaxTime)
            {
                dateTimePickerStart.Value = MinTime;
                MessageBox.Show("Начальное значение периода больше чем конечное", "Ошибка");
                return;
            }

			TimeSpan offset = new TimeSpan(Convert.ToInt32(_TimeZone) / 60, Convert.ToInt32(_TimeZone) % 60, 0);

            // Stored before the redraw, because UpdateGraphic fixes the axis ranges and pads
            // series from MinTime.
            MinTime = dt;

            // Example: with _TimeZone 180, a picker value of 12:00 is stored as 09:00 in
            // _StartTime, undoing the offset that Load added.
            dt = dt - offset;

			_StartTime = dt.ToString("yyyy-MM-dd HH:mm:ss");

            UpdateGraphic();
        }

        /// <summary>
        /// Mirror of the start handler: a new end earlier than MinTime is rejected and the picker
        /// returns to the previous end in MaxTime; otherwise MaxTime and _EndTime are updated and
        /// the chart is redrawn.
        /// </summary>
        private void dateTimePickerEnd_ValueChanged(object sender, EventArgs e)
        {
            DateTime dt = dateTimePickerEnd.Value;

            if (dt < MinTime)
            {
                dateTimePickerEnd.Value = MaxTime;
                MessageBox.Show("Начальное значение периода больше чем конечное", "Ошибка");
                return;
            }

			TimeSpan offset = new TimeSpan(Convert.ToInt32(_TimeZone) / 60, Convert.ToInt32(_TimeZone) % 60, 0);

            MaxTime = dt;

            dt = dt - offset;

			_EndTime = dt.ToString("yyyy-MM-dd HH:mm:ss");

            UpdateGraphic();
        }

        /// <summary>
        /// Digital and mechanism detectors are both drawn as on/off bars in "Range" and count
        /// toward the limit of two; every other type is treated as analogue.
        /// </summary>
        private bool IsDigitalType(int nType)
        {
            if (nType == (int)DETECTOR_TYPE.DETECTOR_TYPE_DIGITAL || nType == (int)DETECTOR_TYPE.DETECTOR_TYPE_MECHANISM) return true;

            return false;
        }

        /// <summary>
        /// Finds the detector's position in _SelectedDetectors, which is also its series index in
        /// chart1, and fills the three ref outputs from it. It returns -1 and leaves the outputs
        /// unchanged when the ID is not selected.
        /// </summary>
        private int GetSeriesNumberByDetectorID(int nDetectorID, ref bool bIsDigital, ref string strName, ref int nDetectorType)
        {
            int i = 0;
            foreach (ListObject obj in _SelectedDetectors)
            {
                if (nDetectorID == obj.ID)
                {
                    bIsDigital = IsDigitalType(obj.Type);
                    strName = obj.Name;
                    nDetectorType = obj.Type;

                    return i;
                }
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Rebuilds the chart from scratch: one series per selected detector, data from a fresh
        /// query, placeholder series for detectors without data, extra Y axes for the third and
        /// fourth analogue series, and fixed time ranges on both areas. Every series index used
        /// below equals the detector's position in _SelectedDetectors; that holds because all
        /// series are cleared first and then created in that order.
        /// </summary>
        private void UpdateGraphic()
        {
            // Очищаем старые данные
            chart1.Series.Clear();

            chart1.Titles.Clear();

            // Areas past the first two were added by CreateYAxis on the previous draw; "Default"
            // and "Range" are added first in InitializeComponent, so removing from index 2 keeps
            // only them.
            System.Windows.Forms.DataVisualization.Charting.Series series = new System.Windows.Forms.DataVisualization.Charting.Series();

            // Очищаем старые области
            while (chart1.ChartAreas.Count > 2)
                chart1.ChartAreas.RemoveAt(2);

            // Создаем серии
            int n_ad = 0;
            int n_dd = 0;

            // Digital series are RangeBar with two Y values per point (bar start and end) and stay
            // out of the legend. Analogue series are FastLine and named "name, unit", e.g.
            // "Pressure, bar", or just the name when the unit is empty.
            foreach (ListObject obj in _SelectedDetectors) {
                series = new System.Windows.Forms.DataVisualization.Charting.Series();

                if (IsDigitalType(obj.Type))
                {
                    series.ChartArea = "Range";
                    series.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.RangeBar;
                    series.BorderWidth = 1;
                    series.Legend = "Default";
                    series.Name = obj.Name;
                    series.YValuesPerPoint = 2;
                    // Alpha 192 makes overlapping bars partly see-through.
                    series.Color = Color.FromArgb(192, obj.Color.R, obj.Color.G, obj.Color.B);
                    series.IsVisibleInLegend = false;
                    series["DrawSideBySide"] = "false";
                    n_dd++;
                }
                else
                {
                    series.ChartArea = "Default";
                    series.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
                    series.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.DateTime;
                    series.BorderWidth = 1;
                    series.Legend = "Default";

                    string strN = obj.Name;

                    if (obj.Unit.Length > 0)
                        strN = strN + ", " + obj.Unit;

                    series.Name = strN;
                    series.ToolTip = "#VALX{dd.MM.yyyy HH:mm:ss}: #VAL";
                    series.Color = obj.Color;
                    n_ad++;
                }
                chart1.Series.Add(series);
            }

            // Runs WorkerMethod behind a wait message; the table is read right after, so this
            // relies on Show returning only once the query has finished.
            WaitTools.WaitWindow.Show(WorkerMethod, "Идёт загрузка данных. Подождите...");

            DataTable tbl = m_dt;

            // Loop state: cur_detector and cur_numseries identify the run being read, and
            // cur_value is the previous row's value. StartDateTime is the start of an open
            // on-interval, n_SeriesOfRangeBar is the current digital detector's bar row, and
            // n_NewSeries counts the digital detectors that already have a bar.
            int cur_detector = -1;
            int cur_numseries = 0;
            double cur_value = 0;
            int n_SeriesOfRangeBar = 0;
            int n_NewSeries = 0;
            bool bIsDigital = false;
            bool bIsSeriaAdded = false;
            string strName = "";
            DateTime MinDateTime = new DateTime(2100, 1, 1);
            DateTime MaxDateTime = new DateTime(1900, 1, 1);
            DateTime StartDateTime = new DateTime();
            int nDetectorType = 0;

            int new_size = 0;
            int num_messages = 0;

            // Each change of dt_id starts a new detector, so a detector's rows must be consecutive
            // and in time order. Digital example: values 0, 1, 0, 1 at 10:00, 10:05, 10:20 and
            // 10:30 open an interval at 10:05, draw a bar 10:05–10:20 and open again at 10:30; the
            // final flush then draws 10:30–MaxTime.
            foreach (DataRow row in tbl.Rows) {
                int nDetectorID = Convert.ToInt32(row["dt_id"]);
                double nValue = Convert.ToDouble(row["dt_value"]);

                DateTime dt = Convert.ToDateTime(row["capture_datetime"]);
                if (dt < MinDateTime) MinDateTime = dt;
                if (dt > MaxDateTime) MaxDateTime = dt;

                if (nDetectorID != cur_detector)
                {
                    // Closes the previous digital detector when its last value was still on: the
                    // bar runs to MaxTime, the end of the period.
                    if (bIsDigital && cur_detector > 0 && cur_value > 0)
                    {
                        (chart1.Series[cur_numseries]).Points.AddXY(n_SeriesOfRangeBar + 1, StartDateTime, MaxTime);
                        // A detector's first bar labels its row with the detector name and uses up
                        // the next row number.
                        if (!bIsSeriaAdded)
                        {
                            bIsSeriaAdded = true;
                            (chart1.Series[cur_numseries]).Points[0].AxisLabel = strName;
                            n_NewSeries++;
                        }
                    }

                    cur_detector = nDetectorID;
                    cur_numseries = GetSeriesNumberByDetectorID(cur_detector, ref bIsDigital, ref strName, ref nDetectorType);
                    if (bIsDigital)
                    {
                        // A digital detector's bars go on row n_NewSeries + 1, right after the
                        // rows already labelled.
                        n_SeriesOfRangeBar = n_NewSeries;
                    }
                    else
                    {
                        new_size += 5;
                        num_messages++;
                    }
                    // The first row seeds the comparison value and the interval start, so the
                    // branch below sees no change for it.
                    cur_value = nValue;
                    StartDateTime = dt;
                    bIsSeriaAdded = false;

                    if (!bIsDigital)
                    {
                        // A speed sensor starts its line at its own first timestamp with zero; other
                        // analogue types repeat their first value at MinTime, so the line reaches
                        // the left edge of the period.
                        if (nDetectorType == (int)DETECTOR_TYPE.DETECTOR_TYPE_SPEED)
                        {
                            (chart1.Series[cur_numseries]).Points.AddXY(dt.ToOADate(), 0);
                        }
                        else
                        {
                            (chart1.Series[cur_numseries]).Points.AddXY(MinTime.ToOADate(), nValue);
                        }                        
                    }
                }

                // Продолжаем набивать серию
                if (!bIsDigital)
                {
                    (chart1.Series[cur_numseries]).Points.AddXY(dt.ToOADate(), nValue);
                }
                else if (cur_value != nValue)
                {
                    // A change away from a positive value closes the interval opened at
                    // StartDateTime; a change away from zero or below opens one at this row's
                    // time.
                    if (cur_value > 0)
                    {
                        (chart1.Series[cur_numseries]).Points.AddXY(n_SeriesOfRangeBar + 1, StartDateTime, dt);
                        if (!bIsSeriaAdded)
                        {
                            bIsSeriaAdded = true;
                            (chart1.Series[cur_numseries]).Points[0].AxisLabel = strName;
                            n_NewSeries++;
                        }
                    }
                    else
                    {
                        StartDateTime = dt;
                    }
                }
                cur_value = nValue;
            }

            // Добавляем последние точки в серии
            if (bIsDigital && cur_detector > 0 && cur_value > 0)
            {
                (chart1.Series[cur_numseries]).Points.AddXY(n_SeriesOfRangeBar + 1, StartDateTime, MaxTime);
                // This flush repeats the detector-change step for the last run, which no later row
                // closes.
                if (!bIsSeriaAdded)
                {
                    bIsSeriaAdded = true;
                    (chart1.Series[cur_numseries]).Points[0].AxisLabel = strName;
                    n_NewSeries++;
                }
            }

            // Создаем фиктивные серии для отсутствующих датчиков
            cur_numseries = 0;
            // Pads series that got no rows so every selected detector still shows. An analogue one
            // gets three zero points, one and two seconds after MinTime and one second before
            // MaxTime, drawn with zero line width. A digital one gets a transparent bar over the
            // whole period on the next free row, labelled with its name.
            foreach (ListObject obj in _SelectedDetectors)
            {
                System.Windows.Forms.DataVisualization.Charting.Series series1 = (chart1.Series[cur_numseries]);

                if (!IsDigitalType(obj.Type))
                {
                    if (series1.Points.Count == 0)
                    {
						DateTime dt = MinTime;
						dt = dt.AddSeconds(1);
						series1.Points.AddXY(dt.ToOADate(), 0);
						dt = dt.AddSeconds(1);
						series1.Points.AddXY(dt.ToOADate(), 0);

						dt = MaxTime;
						dt = dt.AddSeconds(-1);
                        series1.Points.AddXY(dt, 0);
                        new_size += 5;
                        num_messages++;
                        series1.BorderWidth = 0;
                    }
                }
                else
                {
                    if (series1.Points.Count == 0)
                    {
                        series1.Points.AddXY(n_NewSeries + 1, MinTime.ToOADate(), MaxTime.ToOADate());
                        series1.Color = System.Drawing.Color.Transparent;
                        series1.Points[0].AxisLabel = obj.Name;
                        n_NewSeries++;
                    }
                }

                cur_numseries++;
            }

            int nTotalSize = new_size;
            new_size = 0;

            // Получаем координаты верхней области
            RectangleF positionX1 = chart1.ChartAreas["Default"].Position.ToRectangleF();
            RectangleF innerPositionX1 = chart1.ChartAreas["Default"].InnerPlotPosition.ToRectangleF();

            // The upper area is fixed to the chosen period before the loop below, since CreateYAxis
            // copies its X range into the areas it adds.
			chart1.ChartAreas["Default"].AxisX.Minimum = MinTime.ToOADate();
            chart1.ChartAreas["Default"].AxisX.Maximum = MaxTime.ToOADate();

            int n_nonDigObj = 0;
            cur_numseries = 0;

            // Gives the analogue series their Y axes in selection order: the first uses the
            // primary axis of "Default", the second AxisY2, and the third and fourth each get
            // overlay areas from CreateYAxis (secondary, then primary). Each axis is tinted with
            // its series colour, so lines and scales can be matched.
            foreach (ListObject obj in _SelectedDetectors) {
                System.Windows.Forms.DataVisualization.Charting.Series curr_series = (chart1.Series[cur_numseries]);

                if (!IsDigitalType(obj.Type)) {
                    if (n_nonDigObj == 0) {
                        chart1.ChartAreas["Default"].AxisY.LineWidth = 1;
                        chart1.ChartAreas["Default"].AxisY.LineColor = Color.FromArgb(95, 105, 108);
                        chart1.ChartAreas["Default"].AxisY.TitleAlignment = StringAlignment.Far;
                        chart1.ChartAreas["Default"].AxisY.LabelStyle.ForeColor = curr_series.Color;
                        chart1.ChartAreas["Default"].AxisY.MajorTickMark.LineColor = curr_series.Color;
                        chart1.ChartAreas["Default"].AxisY.MinorTickMark.LineColor = curr_series.Color;
                        chart1.ChartAreas["Default"].AxisY.TitleForeColor = curr_series.Color;
                    }
                    else if (n_nonDigObj == 1) {
                        chart1.ChartAreas["Default"].AxisY2.LineWidth = 1;
                        chart1.ChartAreas["Default"].AxisY2.LineColor = Color.FromArgb(95, 105, 108);
                        chart1.ChartAreas["Default"].AxisY2.TitleAlignment = StringAlignment.Far;
                        chart1.ChartAreas["Default"].AxisY2.LabelStyle.ForeColor = curr_series.Color;
                        chart1.ChartAreas["Default"].AxisY2.MajorTickMark.LineColor = curr_series.Color;
                        chart1.ChartAreas["Default"].AxisY2.MinorTickMark.LineColor = curr_series.Color;
                        chart1.ChartAreas["Default"].AxisY2.TitleForeColor = curr_series.Color;

                        curr_series.YAxisType = System.Windows.Forms.DataVisualization.Charting.AxisType.Secondary;
                    }
                    else if (n_nonDigObj == 2) {
                        CreateYAxis(chart1, chart1.ChartAreas["Default"], curr_series, obj.Unit, (new_size - 5), 0, true, true);
                    }
                    else if (n_nonDigObj == 3) {
                        CreateYAxis(chart1, chart1.ChartAreas["Default"], curr_series, obj.Unit, (new_size - 5), 0, false, true);
                    }
                    nTotalSize -= 5;
                    n_nonDigObj++;
                }
                cur_numseries++;
            }

            // With no analogue detector selected, an invisible "---" series spanning the period
            // keeps the time axis of "Default" drawn.
            if (n_ad == 0) {
                series = new System.Windows.Forms.DataVisualization.Charting.Series();
                series.BorderColor = System.Drawing.Color.FromArgb(180, 26, 59, 105);
                series.ChartArea = "Default";
                series.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                series.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.DateTime;
                series.BorderWidth = 0;
                series.Legend = "Default";
                series.IsVisibleInLegend = false;
                series.Name = "---";
                series.ToolTip = "#VALX{dd.MM.yyyy HH:mm:ss}: #VAL";
				
				DateTime dt = MinTime;
				dt = dt.AddSeconds(1);
				series.Points.AddXY(dt.ToOADate(), 0);
				dt = dt.AddSeconds(1);
				series.Points.AddXY(dt.ToOADate(), 0);
				dt = MaxTime;
				dt = dt.AddSeconds(-1);
                series.Points.AddXY(dt, 0);
                
				series.Color = System.Drawing.Color.Transparent;

                chart1.Series.Add(series);
            }

            // With no digital detector selected, a transparent "+++" bar spanning the period, plus
            // transparent labels, keeps "Range" laid out without visible content; otherwise its
            // labels are white on the dark background.
            if (n_dd == 0) {
                series = new System.Windows.Forms.DataVisualization.Charting.Series();
                series.ChartArea = "Range";
                series.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.RangeBar;
                series.BorderWidth = 1;
                series.Legend = "Default";
                series.Name = "+++";
                series.YValuesPerPoint = 2;
                series.Color = System.Drawing.Color.Transparent;
                series.IsVisibleInLegend = false;
                series["DrawSideBySide"] = "false";
                series.Points.AddXY(1, MinTime, MaxTime);
                series.Points[0].AxisLabel = "___________";
                chart1.Series.Add(series);

				chart1.ChartAreas["Range"].AxisX.LabelStyle.ForeColor = System.Drawing.Color.Transparent;
				chart1.ChartAreas["Range"].AxisY.LabelStyle.ForeColor = System.Drawing.Color.Transparent;
			} else {
				chart1.ChartAreas["Range"].AxisX.LabelStyle.ForeColor = Color.White;
				chart1.ChartAreas["Range"].AxisY.LabelStyle.ForeColor = Color.White;
			}

			// The Range area is fixed to the chosen period too; it shows time on its Y axis
			// because RangeBar bars are horizontal.
            chart1.ChartAreas["Range"].AxisY.Minimum = MinTime.ToOADate();
            chart1.ChartAreas["Range"].AxisY.Maximum = MaxTime.ToOADate();

            // Clears any zoom kept from before, so a new period or selection is shown in full,
            // then aligns all areas.
            while (chart1.ChartAreas["Default"].AxisX.ScaleView.IsZoomed)
                 chart1.ChartAreas["Default"].AxisX.ScaleView.ZoomReset();

            while (chart1.ChartAreas["Default"].AxisY.ScaleView.IsZoomed)
                chart1.ChartAreas["Default"].AxisY.ScaleView.ZoomReset();

            UpdateAreaPositionBy(chart1.ChartAreas["Default"]);
        }

        /// <summary>
        /// Adds a separate Y axis for a series by stacking two transparent areas over area, at the
        /// same position and plot rectangle. The first, "ChartArea_" + series name, takes over the
        /// series with labels and grids off. The second, "AxisY_" + that area's name, holds an
        /// invisible copy of the series only so that its Y axis is scaled to the same values and
        /// drawn with labels in the series colour. Both copy area's X range, so that range must be
        /// set beforehand.
        /// </summary>
        public void CreateYAxis(System.Windows.Forms.DataVisualization.Charting.Chart chart,
                                System.Windows.Forms.DataVisualization.Charting.ChartArea area,
                                System.Windows.Forms.DataVisualization.Charting.Series series,
                                string axisTitle,
                                float axisOffset,
                                float labelsSize,
                                bool bSecondary,
                                bool bCrossingMinMax)
        {
            // Создаем новую область диаграммы
            System.Windows.Forms.DataVisualization.Charting.ChartArea newArea = chart.ChartAreas.Add("ChartArea_" + series.Name);
            newArea.BackColor = System.Drawing.Color.Transparent;
            newArea.BorderColor = System.Drawing.Color.Transparent;

            // Копируем параметры исходной области
            newArea.Position.FromRectangleF(area.Position.ToRectangleF());
            // The overlays stay aligned only while area's position and inner plot are fixed, as
            // MainForm_Load sets them.
            newArea.InnerPlotPosition.FromRectangleF(area.InnerPlotPosition.ToRectangleF());

            // Отключаем ось X для новой области
            newArea.AxisX.MajorGrid.Enabled = false;
            newArea.AxisX.MajorTickMark.Enabled = false;
            newArea.AxisX.LabelStyle.Enabled = false;
            newArea.AxisX.ScrollBar.Enabled = false;
            newArea.AxisX.IsLabelAutoFit = false;
            newArea.AxisX.MajorTickMark.Enabled = false;
            newArea.AxisX.LabelStyle.Enabled = false;
            newArea.AxisX.ScaleView.Zoomable = false;
            newArea.AxisX.Minimum = area.AxisX.Minimum;
            newArea.AxisX.Maximum = area.AxisX.Maximum;

            // Отключаем ось Y для новой области
            newArea.AxisY.MajorGrid.Enabled = false;
            newArea.AxisY.MajorTickMark.Enabled = false;
            newArea.AxisY.LabelStyle.Enabled = false;
            newArea.AxisY.IsStartedFromZero = area.AxisY.IsStartedFromZero;
            newArea.AxisY.LabelAutoFitStyle = area.AxisY.LabelAutoFitStyle;
            newArea.AxisY.IsLabelAutoFit = true;

            // Отключаем ось Y2 для новой области
            newArea.AxisY2.MajorGrid.Enabled = false;
            newArea.AxisY2.MajorTickMark.Enabled = false;
            newArea.AxisY2.LabelStyle.Enabled = false;
            newArea.AxisY2.IsStartedFromZero = area.AxisY.IsStartedFromZero;
            newArea.AxisY2.LabelAutoFitStyle = area.AxisY.LabelAutoFitStyle;
            newArea.AxisY2.IsLabelAutoFit = true;

            // Copying the alignment keeps the overlays aligned the same way area is, and "Default"
            // follows "Range" by plot position.
            newArea.AlignmentOrientation = area.AlignmentOrientation;
            newArea.AlignmentStyle = area.AlignmentStyle;
            newArea.AlignWithChartArea = area.AlignWithChartArea;

            // From here the series draws in the overlay, not in area.
            series.ChartArea = newArea.Name;

            // Создаем новую область для оси Y и заполняем ее аналогичной серией
            System.Windows.Forms.DataVisualization.Charting.ChartArea axisY = chart.ChartAreas.Add("AxisY_" + series.ChartArea);
            axisY.BackColor = System.Drawing.Color.Transparent;
            axisY.BorderColor = System.Drawing.Color.Transparent;
            axisY.Position.FromRectangleF(area.Position.ToRectangleF());
            axisY.InnerPlotPosition.FromRectangleF(area.InnerPlotPosition.ToRectangleF());

            axisY.AlignmentOrientation = area.AlignmentOrientation;
            axisY.AlignmentStyle = area.AlignmentStyle;
            axisY.AlignWithChartArea = area.AlignWithChartArea;

            axisY.AxisX.ScrollBar.Enabled = false;
            axisY.AxisX.IsLabelAutoFit = false;
            axisY.AxisX.MajorTickMark.Enabled = false;
            axisY.AxisX.LabelStyle.Enabled = false;
            axisY.AxisX.ScaleView.Zoomable = false;

            // Делаем копию серии для новой области
            System.Windows.Forms.DataVisualization.Charting.Series newSeries = chart.Series.Add(series.Name + "_Copy");
            newSeries.ChartType = series.ChartType;

            // Делаем копию вершин серии
            foreach (System.Windows.Forms.DataVisualization.Charting.DataPoint dp in series.Points)
                newSeries.Points.AddXY(dp.XValue, dp.YValues[0]);

            // Скрываем ее
            newSeries.IsVisibleInLegend = false;
            newSeries.Color = System.Drawing.Color.Transparent;
            newSeries.BorderColor = System.Drawing.Color.Transparent;

            // Назначаем серию в область новой области
            newSeries.ChartArea = axisY.Name;

            // Добавляем в область, соответствующую оси Y все необходимые настройки
            axisY.AxisX.LineWidth = 0;
            axisY.AxisX.MajorGrid.Enabled = false;
            axisY.AxisX.MajorTickMark.Enabled = false;
            axisY.AxisX.LabelStyle.Enabled = false;

            axisY.AxisY.IsLabelAutoFit = false;
            axisY.AxisY.MajorGrid.Enabled = false;
            axisY.AxisY.LabelStyle.Enabled = true;
            axisY.AxisY.IsStartedFromZero = area.AxisY.IsStartedFromZero;
            axisY.AxisY.LineWidth = 1;
            axisY.AxisY.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            axisY.AxisY.Title = "";
            axisY.AxisY.TitleAlignment = StringAlignment.Far;
            axisY.AxisY.LabelStyle.ForeColor = series.Color;
            axisY.AxisY.MajorTickMark.LineColor = series.Color;
            axisY.AxisY.MinorTickMark.LineColor = series.Color;
            axisY.AxisY.LabelStyle.Font = area.AxisY.LabelStyle.Font;

            axisY.AxisY2.IsLabelAutoFit = false;
            axisY.AxisY2.MajorGrid.Enabled = false;
            axisY.AxisY2.LabelStyle.Enabled = true;
            axisY.AxisY2.IsStartedFromZero = area.AxisY.IsStartedFromZero;
            axisY.AxisY2.LineWidth = 1;
            axisY.AxisY2.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            axisY.AxisY2.Title = "";
            axisY.AxisY2.TitleAlignment = StringAlignment.Far;
            axisY.AxisY2.LabelStyle.ForeColor = series.Color;
            axisY.AxisY2.MajorTickMark.LineColor = series.Color;
            axisY.AxisY2.MinorTickMark.LineColor = series.Color;
            axisY.AxisY2.LabelStyle.Font = area.AxisY2.LabelStyle.Font;

            // Устанавливаем прозначность осей X обеих областей
            axisY.AxisX.LineColor = System.Drawing.Color.Transparent;
            axisY.AxisX2.LineColor = System.Drawing.Color.Transparent;
            newArea.AxisX.LineColor = System.Drawing.Color.Transparent;
            newArea.AxisX2.LineColor = System.Drawing.Color.Transparent;

            // Синхронизируем координаты создаваемой области оси Y и исходной оси X
            axisY.AxisX.Minimum = area.AxisX.Minimum;
            axisY.AxisX.Maximum = area.AxisX.Maximum;

            // With bSecondary, both series use AxisY2, so the new scale appears on the secondary
            // side; UpdateGraphic passes true for the third analogue series and false for the
            // fourth.
            if (bSecondary) {
                newSeries.YAxisType = System.Windows.Forms.DataVisualization.Charting.AxisType.Secondary;
                series.YAxisType = System.Windows.Forms.DataVisualization.Charting.AxisType.Secondary;
            }

            // A crossing of double.MinValue or double.MaxValue pins the crossing point to an end
            // of the scale instead of a data value; which end follows bSecondary.
            if (bCrossingMinMax) {
                if (bSecondary) {
                    newArea.AxisX.Crossing = double.MinValue;
                    axisY.AxisX.Crossing = double.MinValue;
                }
                else {
                    newArea.AxisX.Crossing = double.MaxValue;
                    axisY.AxisX.Crossing = double.MaxValue;
                }
            }
        }

        /// <summary>
        /// Copies the scale view (position, size and size type) of _ca to every other area, so all
        /// time axes zoom and scroll together. Time lies on X everywhere except "Range", whose time
        /// axis is Y, so views go from X to Y when the target is "Range" and from Y to X when the
        /// source is. Example: zooming "Default" to one hour sets the Range area's Y view to that
        /// hour.
        /// </summary>
        public void UpdateAreaPositionBy(System.Windows.Forms.DataVisualization.Charting.ChartArea _ca)
        {
            foreach (System.Windows.Forms.DataVisualization.Charting.ChartArea area in chart1.ChartAreas)
            {
                if (area != _ca)
                {
                    if (area == chart1.ChartAreas["Range"])
                    {
                        area.AxisY.ScaleView.Position = _ca.AxisX.ScaleView.Position;
                        area.AxisY.ScaleView.Size = _ca.AxisX.ScaleView.Size;
                        area.AxisY.ScaleView.SizeType = _ca.AxisX.ScaleView.SizeType;
                    }
                    else if (_ca == chart1.ChartAreas["Range"])
                    {
                        area.AxisX.ScaleView.Position = _ca.AxisY.ScaleView.Position;
                        area.AxisX.ScaleView.Size = _ca.AxisY.ScaleView.Size;
                        area.AxisX.ScaleView.SizeType = _ca.AxisY.ScaleView.SizeType;
                    }
                    else
                    {
                        area.AxisX.ScaleView.Position = _ca.AxisX.ScaleView.Position;
                        area.AxisX.ScaleView.Size = _ca.AxisX.ScaleView.Size;
                        area.AxisX.ScaleView.SizeType = _ca.AxisX.ScaleView.SizeType;
                    }
                }
            }
        }

        /// <summary>
        /// Raised after the user zooms or scrolls an axis, so a change in any area spreads to the
        /// rest.
        /// </summary>
        private void chart1_AxisViewChanged(object sender, System.Windows.Forms.DataVisualization.Charting.ViewEventArgs e)
        {
            UpdateAreaPositionBy(e.ChartArea);
        }

        private void MainForm_Click(object sender, EventArgs e)
        {
        }

        private void chart1_Click(object sender, EventArgs e)
        {
        }

        private void checkBoxComboBox1_DropDownClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Redraws only when UpdateDetectorList actually rebuilt the selection; calls made while
        /// the flag is set, such as those from items checked in code, are skipped.
        /// </summary>
        private void checkBoxComboBox1_CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            if (UpdateDetectorList())
                UpdateGraphic();
        }

        /// <summary>
        /// Work run behind the wait window, and the only place m_dt is written.
        /// </summary>
        private void WorkerMethod(object sender, WaitTools.WaitWindowEventArgs e)
        {
            m_dt = GetDataSetDetectorsData();
        }

        /// <summary>
        /// Disposes the designer components; base.Dispose releases the form and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// "Default" and "Range" must stay the first two areas added, because UpdateGraphic removes
        /// every area after index 1. "Range" fills the top 20% of the chart and "Default" the 80%
        /// below it, aligned to Range's plot position so their plot rectangles line up.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea2 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            PresentationControls.CheckBoxProperties checkBoxProperties1 = new PresentationControls.CheckBoxProperties();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.label1 = new System.Windows.Forms.Label();
            this.dateTimePickerStart = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerEnd = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxComboBox1 = new PresentationControls.CheckBoxComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            this.SuspendLayout();
            // 
            // chart1
            // 
            this.chart1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chart1.BackColor = System.Drawing.Color.FromArgb(8, 32, 57);
            this.chart1.BackSecondaryColor = System.Drawing.Color.White;
            this.chart1.BorderlineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            this.chart1.BorderlineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid;
            this.chart1.BorderlineWidth = 2;
            chartArea1.AlignmentStyle = System.Windows.Forms.DataVisualization.Charting.AreaAlignmentStyles.PlotPosition;
            chartArea1.AlignWithChartArea = "Range";
            chartArea1.Area3DStyle.Inclination = 15;
            chartArea1.Area3DStyle.IsClustered = true;
            chartArea1.Area3DStyle.IsRightAngleAxes = false;
            chartArea1.Area3DStyle.Perspective = 10;
            chartArea1.Area3DStyle.Rotation = 10;
            chartArea1.Area3DStyle.WallWidth = 0;
            chartArea1.AxisX.IsLabelAutoFit = false;
            chartArea1.AxisX.LabelStyle.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            chartArea1.AxisX.LabelStyle.ForeColor = System.Drawing.Color.Gray;
            chartArea1.AxisX.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisX.MajorGrid.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisX.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea1.AxisX.MajorTickMark.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisX.MinorGrid.Enabled = true;
            chartArea1.AxisX.MinorGrid.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisX.MinorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea1.AxisX.MinorTickMark.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisX.ScrollBar.BackColor = System.Drawing.Color.White;
            chartArea1.AxisX.ScrollBar.ButtonColor = System.Drawing.Color.FromArgb(224, 224, 224);
            chartArea1.AxisX.ScrollBar.LineColor = System.Drawing.Color.Black;
            chartArea1.AxisX.ScrollBar.Size = 12D;
            chartArea1.AxisX.TitleFont = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            chartArea1.AxisX.TitleForeColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisX2.IsLabelAutoFit = false;
            chartArea1.AxisX2.LabelStyle.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            chartArea1.AxisX2.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisX2.MajorGrid.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisX2.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea1.AxisX2.MajorTickMark.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisX2.MinorGrid.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisX2.MinorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea1.AxisX2.MinorTickMark.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisX2.TitleFont = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            chartArea1.AxisX2.TitleForeColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisY.IsLabelAutoFit = false;
            chartArea1.AxisY.LabelAutoFitStyle = ((System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles)(((System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles.StaggeredLabels | System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles.LabelsAngleStep30) 
            | System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles.WordWrap)));
            chartArea1.AxisY.LabelStyle.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            chartArea1.AxisY.LabelStyle.ForeColor = System.Drawing.Color.Gray;
            chartArea1.AxisY.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisY.MajorGrid.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisY.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea1.AxisY.MajorTickMark.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisY.MinorGrid.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisY.MinorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea1.AxisY.MinorTickMark.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisY.ScrollBar.BackColor = System.Drawing.Color.White;
            chartArea1.AxisY.ScrollBar.ButtonColor = System.Drawing.Color.FromArgb(224, 224, 224);
            chartArea1.AxisY.ScrollBar.LineColor = System.Drawing.Color.Black;
            chartArea1.AxisY.ScrollBar.Size = 12D;
            chartArea1.AxisY.TextOrientation = System.Windows.Forms.DataVisualization.Charting.TextOrientation.Horizontal;
            chartArea1.AxisY.TitleFont = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            chartArea1.AxisY.TitleForeColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisY2.IsLabelAutoFit = false;
            chartArea1.AxisY2.LabelAutoFitStyle = ((System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles)(((System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles.StaggeredLabels | System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles.LabelsAngleStep30) 
            | System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles.WordWrap)));
            chartArea1.AxisY2.LabelStyle.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            chartArea1.AxisY2.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisY2.MajorGrid.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisY2.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea1.AxisY2.MajorTickMark.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisY2.MinorGrid.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisY2.MinorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea1.AxisY2.MinorTickMark.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.AxisY2.TextOrientation = System.Windows.Forms.DataVisualization.Charting.TextOrientation.Horizontal;
            chartArea1.AxisY2.TitleFont = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            chartArea1.AxisY2.TitleForeColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.BackColor = System.Drawing.Color.FromArgb(8, 32, 57);
            chartArea1.BackSecondaryColor = System.Drawing.Color.White;
            chartArea1.BorderColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea1.BorderDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid;
            chartArea1.Name = "Default";
            chartArea1.Position.Auto = false;
            chartArea1.Position.Height = 80F;
            chartArea1.Position.Width = 100F;
            chartArea1.Position.Y = 20F;
            chartArea1.ShadowColor = System.Drawing.Color.Transparent;
            chartArea2.AlignmentStyle = System.Windows.Forms.DataVisualization.Charting.AreaAlignmentStyles.PlotPosition;
            chartArea2.AxisX.IsLabelAutoFit = false;
            chartArea2.AxisX.LabelStyle.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            chartArea2.AxisX.LabelStyle.ForeColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisX.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisX.MajorGrid.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisX.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea2.AxisX.MajorTickMark.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisX.MinorGrid.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisX.MinorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea2.AxisX.MinorTickMark.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisX.TitleFont = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            chartArea2.AxisX.TitleForeColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisX2.IsLabelAutoFit = false;
            chartArea2.AxisX2.LabelStyle.Enabled = false;
            chartArea2.AxisX2.LabelStyle.ForeColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisX2.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisX2.TitleForeColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisY.IsLabelAutoFit = false;
            chartArea2.AxisY.LabelStyle.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            chartArea2.AxisY.LabelStyle.ForeColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisY.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisY.MajorGrid.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisY.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea2.AxisY.MajorTickMark.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisY.MinorTickMark.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisY.TitleFont = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            chartArea2.AxisY.TitleForeColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisY2.IsLabelAutoFit = false;
            chartArea2.AxisY2.LabelStyle.Enabled = false;
            chartArea2.AxisY2.LabelStyle.ForeColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisY2.LineColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.AxisY2.TitleForeColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.BackColor = System.Drawing.Color.FromArgb(8, 32, 57);
            chartArea2.BorderColor = System.Drawing.Color.FromArgb(95, 105, 108);
            chartArea2.Name = "Range";
            chartArea2.Position.Auto = false;
            chartArea2.Position.Height = 20F;
            chartArea2.Position.Width = 100F;
            this.chart1.ChartAreas.Add(chartArea1);
            this.chart1.ChartAreas.Add(chartArea2);
            legend1.Alignment = System.Drawing.StringAlignment.Center;
            legend1.BackColor = System.Drawing.Color.Transparent;
            legend1.Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Bottom;
            legend1.Font = new System.Drawing.Font("Trebuchet MS", 8F, System.Drawing.FontStyle.Bold);
            legend1.ForeColor = System.Drawing.Color.LightGray;
            legend1.IsTextAutoFit = false;
            legend1.Name = "Default";
            legend1.TableStyle = System.Windows.Forms.DataVisualization.Charting.LegendTableStyle.Wide;
            legend1.TitleForeColor = System.Drawing.Color.LightGray;
            legend1.TitleSeparatorColor = System.Drawing.Color.LightGray;
            this.chart1.Legends.Add(legend1);
            this.chart1.Location = new System.Drawing.Point(1, 30);
            this.chart1.Name = "chart1";
            this.chart1.Size = new System.Drawing.Size(984, 633);
            this.chart1.TabIndex = 2;
            this.chart1.AxisViewChanged += new System.EventHandler<System.Windows.Forms.DataVisualization.Charting.ViewEventArgs>(this.chart1_AxisViewChanged);
            this.chart1.Click += new System.EventHandler(this.chart1_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Период";
            // 
            // dateTimePickerStart
            // 
            this.dateTimePickerStart.CustomFormat = "dd MMM yyyy HH:mm:ss";
            this.dateTimePickerStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerStart.Location = new System.Drawing.Point(63, 3);
            this.dateTimePickerStart.Name = "dateTimePickerStart";
            this.dateTimePickerStart.Size = new System.Drawing.Size(175, 20);
            this.dateTimePickerStart.TabIndex = 4;
            this.dateTimePickerStart.ValueChanged += new System.EventHandler(this.dateTimePickerStart_ValueChanged);
            // 
            // dateTimePickerEnd
            // 
            this.dateTimePickerEnd.CustomFormat = "dd MMM yyyy HH:mm:ss";
            this.dateTimePickerEnd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerEnd.Location = new System.Drawing.Point(244, 3);
            this.dateTimePickerEnd.Name = "dateTimePickerEnd";
            this.dateTimePickerEnd.Size = new System.Drawing.Size(159, 20);
            this.dateTimePickerEnd.TabIndex = 4;
            this.dateTimePickerEnd.ValueChanged += new System.EventHandler(this.dateTimePickerEnd_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(418, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Датчики";
            // 
            // checkBoxComboBox1
            // 
            this.checkBoxComboBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            checkBoxProperties1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkBoxComboBox1.CheckBoxProperties = checkBoxProperties1;
            this.checkBoxComboBox1.DisplayMemberSingleItem = "";
            this.checkBoxComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.checkBoxComboBox1.FormattingEnabled = true;
            this.checkBoxComboBox1.Location = new System.Drawing.Point(474, 2);
            this.checkBoxComboBox1.Name = "checkBoxComboBox1";
            this.checkBoxComboBox1.Size = new System.Drawing.Size(498, 21);
            this.checkBoxComboBox1.TabIndex = 6;
            this.checkBoxComboBox1.CheckBoxCheckedChanged += new System.EventHandler(this.checkBoxComboBox1_CheckBoxCheckedChanged);
            this.checkBoxComboBox1.DropDownClosed += new System.EventHandler(this.checkBoxComboBox1_DropDownClosed);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(984, 661);
            this.Controls.Add(this.checkBoxComboBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dateTimePickerEnd);
            this.Controls.Add(this.dateTimePickerStart);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chart1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(1000, 700);
            this.Name = "MainForm";
            this.Text = "Анализ данных телеметрии";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.Click += new System.EventHandler(this.MainForm_Click);
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
