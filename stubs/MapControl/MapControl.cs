// A stand-in for an outside map control that no registry serves: it draws no map, only the centre and the scale.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace csmapcontrol
{
    /// <summary>
    /// Shows the centre (latitude, longitude) and the scale (degrees of longitude per pixel).
    /// Dragging moves the centre and the wheel steps through DiscreteScales; both raise ViewChanged.
    /// </summary>
    public class MapControl : Control
    {
        public delegate void ViewChangedEventHandler(double lat, double lon, double scale);
        public event ViewChangedEventHandler ViewChanged;

        public static double[] DiscreteScales = new double[21];
        static MapControl()
        {
            for (int i = 0; i < DiscreteScales.Length; i++)
                DiscreteScales[i] = Math.Pow(2, i - 20);
        }

        double _lat, _lon, _scale = 0.00390625;
        Point _drag;
        bool _dragging, _moved;

        public MapControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
        }

        public double Latitude { get { return _lat; } set { _lat = value; Invalidate(); } }
        public double Longitude { get { return _lon; } set { _lon = value; Invalidate(); } }
        public double LonScale { get { return _scale; } set { _scale = value; Invalidate(); } }
        public bool HighlightEntities { get; set; }

        void OnViewChanged()
        {
            if (ViewChanged != null)
                ViewChanged(_lat, _lon, _scale);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int x = Width / 2, y = Height / 2;
            e.Graphics.DrawLine(Pens.Red, x - 10, y, x + 10, y);
            e.Graphics.DrawLine(Pens.Red, x, y - 10, x, y + 10);
            e.Graphics.DrawString(string.Format("{0:F4}, {1:F4}\nscale: {2} deg/px", _lat, _lon, _scale),
                Font, Brushes.Black, x + 4, y + 4);
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            _drag = e.Location;
            _dragging = e.Button == MouseButtons.Left;
            _moved = false;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_dragging && e.Location != _drag)
            {
                _lon -= (e.X - _drag.X) * _scale;
                _lat += (e.Y - _drag.Y) * _scale;
                _drag = e.Location;
                _moved = true;
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _dragging = false;
            if (_moved)
                OnViewChanged();
            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            int i = Array.IndexOf(DiscreteScales, _scale) - Math.Sign(e.Delta);
            if (i >= 0 && i < DiscreteScales.Length)
            {
                LonScale = DiscreteScales[i];
                OnViewChanged();
            }
            base.OnMouseWheel(e);
        }
    }
}
