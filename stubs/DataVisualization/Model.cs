// Stand-in for the chart control's model: the areas, axes, views, series and points that
// GraphicPlugin's MainForm sets and reads. Style members are kept, not drawn.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum ChartDashStyle { NotSet, Dash, DashDot, DashDotDot, Dot, Solid }
    [Flags] public enum AreaAlignmentStyles { None = 0, Position = 1, PlotPosition = 2, AxesView = 4, Cursor = 8, All = 15 }
    [Flags] public enum AreaAlignmentOrientations { None = 0, Vertical = 1, Horizontal = 2, All = 3 }
    [Flags] public enum LabelAutoFitStyles { None = 0, IncreaseFont = 1, DecreaseFont = 2, StaggeredLabels = 4, LabelsAngleStep30 = 8, LabelsAngleStep45 = 16, LabelsAngleStep90 = 32, WordWrap = 64 }
    public enum TextOrientation { Auto, Horizontal, Rotated90, Rotated270, Stacked }
    public enum Docking { Top, Right, Bottom, Left }
    public enum LegendTableStyle { Auto, Wide, Tall }
    public enum DateTimeIntervalType { Auto, Number, Years, Months, Weeks, Days, Hours, Minutes, Seconds, Milliseconds, NotSet }
    public enum SeriesChartType { Point, FastPoint, Line, FastLine, RangeBar }
    public enum ChartValueType { Auto, Double, Int32, DateTime }
    public enum AxisType { Primary, Secondary }

    public class ViewEventArgs : EventArgs
    {
        public ViewEventArgs(Axis axis, ChartArea chartArea)
        {
            Axis = axis;
            ChartArea = chartArea;
        }

        public Axis Axis { get; private set; }
        public ChartArea ChartArea { get; private set; }
    }

    /// <summary>A rectangle in percent of the chart (or of the area for an inner plot); Auto until set.</summary>
    public class ElementPosition
    {
        private float _x, _y, _width = 100, _height = 100;

        public ElementPosition()
        {
            Auto = true;
        }

        public bool Auto { get; set; }
        public float X { get { return _x; } set { _x = value; Auto = false; } }
        public float Y { get { return _y; } set { _y = value; Auto = false; } }
        public float Width { get { return _width; } set { _width = value; Auto = false; } }
        public float Height { get { return _height; } set { _height = value; Auto = false; } }

        public void FromRectangleF(RectangleF rect)
        {
            X = rect.X;
            Y = rect.Y;
            Width = rect.Width;
            Height = rect.Height;
        }

        public RectangleF ToRectangleF()
        {
            return Auto ? new RectangleF(0, 0, 100, 100) : new RectangleF(_x, _y, _width, _height);
        }
    }

    /// <summary>
    /// The visible range of an axis: Position and Size are NaN until zoomed. Zoom saves the view it
    /// replaces and ZoomReset goes back to it; with none saved the view is cleared. A change of
    /// Position or Size, or of its axis's Minimum or Maximum, is told to the chart through Changed.
    /// </summary>
    public class AxisScaleView
    {
        private readonly Stack<double[]> _saved = new Stack<double[]>();
        private double _position, _size;
        internal Action Changed;

        public AxisScaleView()
        {
            Position = double.NaN;
            Size = double.NaN;
        }

        public double Position { get { return _position; } set { _position = value; if (Changed != null) Changed(); } }
        public double Size { get { return _size; } set { _size = value; if (Changed != null) Changed(); } }
        public DateTimeIntervalType SizeType { get; set; }
        public DateTimeIntervalType SmallScrollSizeType { get; set; }
        public double SmallScrollSize { get; set; }
        public bool Zoomable { get; set; }
        public bool IsZoomed { get { return !double.IsNaN(Position) && !double.IsNaN(Size); } }

        public void Zoom(double viewStart, double viewEnd)
        {
            _saved.Push(new[] { Position, Size });
            Position = Math.Min(viewStart, viewEnd);
            Size = Math.Abs(viewEnd - viewStart);
        }

        public void ZoomReset()
        {
            double[] view = _saved.Count > 0 ? _saved.Pop() : new[] { double.NaN, double.NaN };
            Position = view[0];
            Size = view[1];
        }
    }

    public class Grid
    {
        public Grid()
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }
        public Color LineColor { get; set; }
        public ChartDashStyle LineDashStyle { get; set; }
    }

    public class TickMark : Grid
    {
    }

    public class LabelStyle
    {
        public LabelStyle()
        {
            Enabled = true;
            IsEndLabelVisible = true;
        }

        public bool Enabled { get; set; }
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public string Format { get; set; }
        public bool IsEndLabelVisible { get; set; }
    }

    public class AxisScrollBar
    {
        public bool Enabled { get; set; }
        public Color BackColor { get; set; }
        public Color ButtonColor { get; set; }
        public Color LineColor { get; set; }
        public double Size { get; set; }
    }

    public class Axis
    {
        private double _minimum = double.NaN, _maximum = double.NaN;

        public Axis()
        {
            ScaleView = new AxisScaleView();
            LabelStyle = new LabelStyle();
            MajorGrid = new Grid();
            MinorGrid = new Grid { Enabled = false };
            MajorTickMark = new TickMark();
            MinorTickMark = new TickMark { Enabled = false };
            ScrollBar = new AxisScrollBar { Enabled = true };
            LineWidth = 1;
        }

        public double Minimum { get { return _minimum; } set { _minimum = value; if (ScaleView.Changed != null) ScaleView.Changed(); } }
        public double Maximum { get { return _maximum; } set { _maximum = value; if (ScaleView.Changed != null) ScaleView.Changed(); } }
        public double Crossing { get; set; }
        public AxisScaleView ScaleView { get; private set; }
        public LabelStyle LabelStyle { get; set; }
        public Grid MajorGrid { get; set; }
        public Grid MinorGrid { get; set; }
        public TickMark MajorTickMark { get; set; }
        public TickMark MinorTickMark { get; set; }
        public AxisScrollBar ScrollBar { get; private set; }
        public bool IsLabelAutoFit { get; set; }
        public LabelAutoFitStyles LabelAutoFitStyle { get; set; }
        public bool IsStartedFromZero { get; set; }
        public Color LineColor { get; set; }
        public int LineWidth { get; set; }
        public string Title { get; set; }
        public StringAlignment TitleAlignment { get; set; }
        public Font TitleFont { get; set; }
        public Color TitleForeColor { get; set; }
        public TextOrientation TextOrientation { get; set; }

        /// <summary>The shown range: the zoomed view, else Minimum..Maximum, else the data's own range.</summary>
        internal void GetView(double dataMin, double dataMax, out double min, out double max)
        {
            if (ScaleView.IsZoomed)
            {
                min = ScaleView.Position;
                max = ScaleView.Position + ScaleView.Size;
                return;
            }
            min = double.IsNaN(Minimum) ? dataMin : Minimum;
            max = double.IsNaN(Maximum) ? dataMax : Maximum;
        }
    }

    public class Cursor
    {
        public bool IsUserEnabled { get; set; }
        public bool IsUserSelectionEnabled { get; set; }
        public DateTimeIntervalType IntervalType { get; set; }
        public double Interval { get; set; }
    }

    public class Area3DStyle
    {
        public int Inclination { get; set; }
        public bool IsClustered { get; set; }
        public bool IsRightAngleAxes { get; set; }
        public int Perspective { get; set; }
        public int Rotation { get; set; }
        public int WallWidth { get; set; }
    }

    public class ChartArea
    {
        public ChartArea()
        {
            AxisX = new Axis();
            AxisX2 = new Axis();
            AxisY = new Axis();
            AxisY2 = new Axis();
            CursorX = new Cursor();
            CursorY = new Cursor();
            Position = new ElementPosition();
            InnerPlotPosition = new ElementPosition();
            Area3DStyle = new Area3DStyle();
            BackColor = Color.White;
        }

        public ChartArea(string name) : this()
        {
            Name = name;
        }

        public string Name { get; set; }
        public Axis AxisX { get; private set; }
        public Axis AxisX2 { get; private set; }
        public Axis AxisY { get; private set; }
        public Axis AxisY2 { get; private set; }
        public Cursor CursorX { get; private set; }
        public Cursor CursorY { get; private set; }
        public ElementPosition Position { get; private set; }
        public ElementPosition InnerPlotPosition { get; private set; }
        public Area3DStyle Area3DStyle { get; private set; }
        public AreaAlignmentStyles AlignmentStyle { get; set; }
        public AreaAlignmentOrientations AlignmentOrientation { get; set; }
        public string AlignWithChartArea { get; set; }
        public Color BackColor { get; set; }
        public Color BackSecondaryColor { get; set; }
        public Color BorderColor { get; set; }
        public ChartDashStyle BorderDashStyle { get; set; }
        public Color ShadowColor { get; set; }
    }

    public class DataPoint
    {
        public DataPoint(double xValue, double[] yValues)
        {
            XValue = xValue;
            YValues = yValues;
        }

        public double XValue { get; set; }
        public double[] YValues { get; set; }
        public string AxisLabel { get; set; }
    }

    public class DataPointCollection : List<DataPoint>
    {
        internal Action Changed;

        /// <summary>DateTime values are stored as OLE Automation dates, other values as doubles.</summary>
        public DataPoint AddXY(object xValue, params object[] yValue)
        {
            var yValues = new double[yValue.Length];
            for (int i = 0; i < yValue.Length; i++)
                yValues[i] = ToDouble(yValue[i]);
            var point = new DataPoint(ToDouble(xValue), yValues);
            Add(point);
            if (Changed != null)
                Changed();
            return point;
        }

        private static double ToDouble(object value)
        {
            return value is DateTime ? ((DateTime)value).ToOADate() : Convert.ToDouble(value);
        }
    }

    public class Series
    {
        private readonly Dictionary<string, string> _customProperties = new Dictionary<string, string>();

        public Series()
        {
            Points = new DataPointCollection();
            ChartArea = "";
            ChartType = SeriesChartType.Line;
            BorderWidth = 1;
            YValuesPerPoint = 1;
            IsVisibleInLegend = true;
        }

        public Series(string name) : this()
        {
            Name = name;
        }

        public string Name { get; set; }
        public string ChartArea { get; set; }
        public SeriesChartType ChartType { get; set; }
        public ChartValueType XValueType { get; set; }
        public AxisType YAxisType { get; set; }
        public int BorderWidth { get; set; }
        public Color BorderColor { get; set; }
        public Color Color { get; set; }
        public string Legend { get; set; }
        public bool IsVisibleInLegend { get; set; }
        public string ToolTip { get; set; }
        public int YValuesPerPoint { get; set; }
        public DataPointCollection Points { get; private set; }

        public string this[string name]
        {
            get { string value; return _customProperties.TryGetValue(name, out value) ? value : null; }
            set { _customProperties[name] = value; }
        }
    }

    public class Legend
    {
        public string Name { get; set; }
        public StringAlignment Alignment { get; set; }
        public Color BackColor { get; set; }
        public Docking Docking { get; set; }
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public bool IsTextAutoFit { get; set; }
        public LegendTableStyle TableStyle { get; set; }
        public Color TitleForeColor { get; set; }
        public Color TitleSeparatorColor { get; set; }
    }

    public class Title
    {
        public string Text { get; set; }
    }

    /// <summary>Tells its chart of each area added or removed, and hands the chart's Changed to the area's views.</summary>
    public class ChartAreaCollection : List<ChartArea>
    {
        internal Action Changed;

        public ChartArea this[string name]
        {
            get { return Find(a => a.Name == name); }
        }

        public ChartArea Add(string name)
        {
            var area = new ChartArea(name);
            Add(area);
            return area;
        }

        public new void Add(ChartArea area)
        {
            foreach (Axis axis in new[] { area.AxisX, area.AxisX2, area.AxisY, area.AxisY2 })
                axis.ScaleView.Changed = Changed;
            base.Add(area);
            Changed();
        }

        public new void RemoveAt(int index)
        {
            base.RemoveAt(index);
            Changed();
        }
    }

    /// <summary>Tells its chart of each series added and of Clear, and hands the chart's Changed to the series' points.</summary>
    public class SeriesCollection : List<Series>
    {
        internal Action Changed;

        public Series this[string name]
        {
            get { return Find(s => s.Name == name); }
        }

        public Series Add(string name)
        {
            var series = new Series(name);
            Add(series);
            return series;
        }

        public new void Add(Series series)
        {
            series.Points.Changed = Changed;
            base.Add(series);
            Changed();
        }

        public new void Clear()
        {
            base.Clear();
            Changed();
        }
    }
}
