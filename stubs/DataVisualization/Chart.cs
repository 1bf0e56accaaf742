// Stand-in for the chart control: a plain painter of the model (each area at its position, line
// series as polylines over the X view, range bars as horizontal bars in lanes over the Y view) and
// zoom by dragging the mouse across an area whose cursor allows user selection; it repaints
// whenever its areas, series, points, axis ranges or views change. No labels, legend, grid or
// styles.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control, ISupportInitialize
    {
        private Point? _dragStart;
        private Point _dragEnd;

        public Chart()
        {
            ChartAreas = new ChartAreaCollection { Changed = Invalidate };
            Series = new SeriesCollection { Changed = Invalidate };
            Legends = new List<Legend>();
            Titles = new List<Title>();
            DoubleBuffered = true;
        }

        public ChartAreaCollection ChartAreas { get; private set; }
        public SeriesCollection Series { get; private set; }
        public List<Legend> Legends { get; private set; }
        public List<Title> Titles { get; private set; }
        public Color BackSecondaryColor { get; set; }
        public Color BorderlineColor { get; set; }
        public ChartDashStyle BorderlineDashStyle { get; set; }
        public int BorderlineWidth { get; set; }

        public event EventHandler<ViewEventArgs> AxisViewChanged;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected virtual void OnAxisViewChanged(ViewEventArgs e)
        {
            if (AxisViewChanged != null)
                AxisViewChanged(this, e);
        }

        private RectangleF AreaRectangle(ChartArea area)
        {
            RectangleF p = area.Position.ToRectangleF();
            return new RectangleF(p.X * Width / 100f, p.Y * Height / 100f, p.Width * Width / 100f, p.Height * Height / 100f);
        }

        private RectangleF PlotRectangle(ChartArea area)
        {
            RectangleF a = AreaRectangle(area);
            RectangleF p = area.InnerPlotPosition.Auto ? new RectangleF(5, 5, 90, 90) : area.InnerPlotPosition.ToRectangleF();
            return new RectangleF(a.X + p.X * a.Width / 100f, a.Y + p.Y * a.Height / 100f, p.Width * a.Width / 100f, p.Height * a.Height / 100f);
        }

        private IEnumerable<Series> SeriesOf(ChartArea area)
        {
            return Series.Where(s => s.ChartArea == area.Name);
        }

        /// <summary>The range of the area's time values: X of line series, or the Y values of range bars.</summary>
        private void TimeView(ChartArea area, bool onY, out double min, out double max)
        {
            var values = onY
                ? SeriesOf(area).SelectMany(s => s.Points).SelectMany(p => p.YValues)
                : SeriesOf(area).SelectMany(s => s.Points).Select(p => p.XValue);
            var list = values.ToList();
            (onY ? area.AxisY : area.AxisX).GetView(list.Count > 0 ? list.Min() : 0, list.Count > 0 ? list.Max() : 1, out min, out max);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            foreach (ChartArea area in ChartAreas)
            {
                if (area.BackColor.A > 0)
                    using (var brush = new SolidBrush(area.BackColor))
                        g.FillRectangle(brush, AreaRectangle(area));
                RectangleF plot = PlotRectangle(area);
                g.SetClip(plot);
                foreach (Series series in SeriesOf(area))
                {
                    if (series.ChartType == SeriesChartType.RangeBar)
                        PaintRangeBars(g, area, plot, series);
                    else
                        PaintLine(g, area, plot, series);
                }
                g.ResetClip();
            }
            if (_dragStart.HasValue)
                using (var brush = new SolidBrush(Color.FromArgb(80, Color.White)))
                    g.FillRectangle(brush, Math.Min(_dragStart.Value.X, _dragEnd.X), 0, Math.Abs(_dragEnd.X - _dragStart.Value.X), Height);
        }

        private void PaintLine(Graphics g, ChartArea area, RectangleF plot, Series series)
        {
            if (series.Points.Count < 2 || series.BorderWidth <= 0 || series.Color.A == 0)
                return;
            double xMin, xMax;
            TimeView(area, false, out xMin, out xMax);
            double yMin = series.Points.Min(p => p.YValues[0]), yMax = series.Points.Max(p => p.YValues[0]);
            if (yMax - yMin < 1e-9) { yMin -= 1; yMax += 1; }
            if (xMax - xMin < 1e-12) xMax = xMin + 1;
            var points = series.Points.Select(p => new PointF(
                plot.Left + (float)((p.XValue - xMin) / (xMax - xMin)) * plot.Width,
                plot.Bottom - (float)((p.YValues[0] - yMin) / (yMax - yMin)) * plot.Height)).ToArray();
            using (var pen = new Pen(series.Color, series.BorderWidth))
                g.DrawLines(pen, points);
        }

        private void PaintRangeBars(Graphics g, ChartArea area, RectangleF plot, Series series)
        {
            if (series.Color.A == 0)
                return;
            double min, max;
            TimeView(area, true, out min, out max);
            if (max - min < 1e-12) max = min + 1;
            double lanes = Math.Max(1, SeriesOf(area).SelectMany(s => s.Points).Select(p => p.XValue).DefaultIfEmpty(1).Max());
            float laneHeight = plot.Height / (float)lanes;
            using (var brush = new SolidBrush(series.Color))
                foreach (DataPoint point in series.Points.Where(p => p.YValues.Length > 1))
                {
                    float left = plot.Left + (float)((point.YValues[0] - min) / (max - min)) * plot.Width;
                    float right = plot.Left + (float)((point.YValues[1] - min) / (max - min)) * plot.Width;
                    float top = plot.Top + (float)(point.XValue - 1) * laneHeight + laneHeight * 0.2f;
                    g.FillRectangle(brush, Math.Min(left, right), top, Math.Max(1, Math.Abs(right - left)), laneHeight * 0.6f);
                }
        }

        private ChartArea SelectableAreaAt(Point point)
        {
            return ChartAreas.FirstOrDefault(a => (a.CursorX.IsUserSelectionEnabled || a.CursorY.IsUserSelectionEnabled)
                                                  && PlotRectangle(a).Contains(point));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left && SelectableAreaAt(e.Location) != null)
                _dragStart = _dragEnd = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_dragStart.HasValue)
                return;
            _dragEnd = e.Location;
            Invalidate();
        }

        /// <summary>Zooms the dragged area's time axis to the dragged span and raises AxisViewChanged.</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!_dragStart.HasValue)
                return;
            Point start = _dragStart.Value;
            _dragStart = null;
            Invalidate();
            ChartArea area = SelectableAreaAt(start);
            if (area == null || Math.Abs(e.X - start.X) < 3)
                return;
            bool onY = !area.CursorX.IsUserSelectionEnabled;
            double min, max;
            TimeView(area, onY, out min, out max);
            RectangleF plot = PlotRectangle(area);
            double from = min + (Math.Min(start.X, e.X) - plot.Left) / plot.Width * (max - min);
            double to = min + (Math.Max(start.X, e.X) - plot.Left) / plot.Width * (max - min);
            Axis axis = onY ? area.AxisY : area.AxisX;
            axis.ScaleView.Zoom(Math.Max(min, from), Math.Min(max, to));
            OnAxisViewChanged(new ViewEventArgs(axis, area));
        }
    }
}
