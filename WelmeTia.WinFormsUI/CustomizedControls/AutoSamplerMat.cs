using WelmeTia.Devices.AS;

namespace WelmeTia.WinFormsUI.CustomizedControls
{
    /// <summary>
    /// Draws the mat of an auto-sampler as its MatLayout places it: the wash station and the
    /// standards rack in the top band, the sample racks below, one circle per position. Clicking a
    /// circle picks or unpicks that position. Positions are named as SamplePosition names them
    /// ("WS", "S1".."S6", "A1"..), with rack 0 for the standards and rack n for SampleRacks[n - 1].
    /// </summary>
    public class AutoSamplerMat : UserControl
    {
        private Mat? _mat;
        private bool _allowMultiSelect;
        private readonly List<(SamplePosition Position, RectangleF Bounds)> _positions = new();
        private readonly List<RectangleF> _rackOutlines = new();
        private readonly SortedSet<(int RackIndex, int SampleIndex)> _selected = new();

        public AutoSamplerMat()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        /// <summary>
        /// Raised whenever the set of picked positions changes, by a click or by a call.
        /// </summary>
        public event EventHandler? SampleSelectStatusChanged;

        /// <summary>
        /// With false, picking a position unpicks the others; switching to false keeps only the
        /// first picked position.
        /// </summary>
        public bool AllowMultiSelect
        {
            get => _allowMultiSelect;
            set
            {
                _allowMultiSelect = value;
                if (!value && _selected.Count > 1)
                {
                    var first = _selected.Min;
                    _selected.Clear();
                    _selected.Add(first);
                    OnSelectionChanged();
                }
            }
        }

        /// <summary>
        /// The names of the picked positions, in rack then sample order.
        /// </summary>
        public List<string> GetSelectedSampleNameList =>
            _selected.Select(a => SamplePosition.GeneratePositionString(a.RackIndex, a.SampleIndex)).ToList();

        /// <summary>
        /// Shows the given mat with nothing picked. A null mat shows an empty control.
        /// </summary>
        public void Initialize(Mat? mat, bool allowMultiSelect)
        {
            _mat = mat;
            _allowMultiSelect = allowMultiSelect;
            LayoutPositions();
            if (_selected.Count > 0)
            {
                _selected.Clear();
                OnSelectionChanged();
            }
            Invalidate();
        }

        /// <summary>
        /// Picks or unpicks one position. Positions that the current mat does not show are ignored.
        /// </summary>
        public void SetSelectedStatus(int rackIndex, int sampleIndex, bool selectedStatus)
        {
            if (!_positions.Exists(a => a.Position.RackIndex == rackIndex && a.Position.SampleIndex == sampleIndex)) return;

            var key = (rackIndex, sampleIndex);
            if (selectedStatus == _selected.Contains(key)) return;

            if (selectedStatus)
            {
                if (!_allowMultiSelect) _selected.Clear();
                _selected.Add(key);
            }
            else
            {
                _selected.Remove(key);
            }
            OnSelectionChanged();
        }

        private void OnSelectionChanged()
        {
            Invalidate();
            SampleSelectStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left) return;

            foreach (var (position, bounds) in _positions)
            {
                if (bounds.Contains(e.Location))
                {
                    SetSelectedStatus(position.RackIndex, position.SampleIndex,
                        !_selected.Contains((position.RackIndex, position.SampleIndex)));
                    return;
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutPositions();
        }

        /// <summary>
        /// Works out where every position is drawn. The layout's ratios give the three areas; the
        /// sample racks fill the slots of the sample area, ColumnsOfSampleRacks across, in column
        /// order when ColumnFirst. An oversized rack takes as many slots as its position allows,
        /// and the racks whose slots it covers are not shown.
        /// </summary>
        private void LayoutPositions()
        {
            _positions.Clear();
            _rackOutlines.Clear();
            if (_mat == null) return;

            MatLayout layout = _mat.MatLayout;
            RectangleF area = new(Padding.Left + 4, Padding.Top + 4,
                Math.Max(1, ClientSize.Width - Padding.Horizontal - 8), Math.Max(1, ClientSize.Height - Padding.Vertical - 8));
            RectangleF AreaOf(PointF position, SizeF size) => new(area.X + position.X * area.Width, area.Y + position.Y * area.Height,
                size.Width * area.Width, size.Height * area.Height);

            if (_mat.WashStations.Count > 0)
                AddRack(AreaOf(layout.WashStationsAreaPositionRatio, layout.WashStationsAreaSizeRatio), 1, 1, 0, 0);

            if (_mat.StandardRacks.Count > 0 && _mat.StandardRacks[0] is Rack standards)
                AddRack(AreaOf(layout.StandardsAreaPositionRatio, layout.StandardsAreaSizeRatio), standards.Rows, standards.Columns, 0, 1);

            RectangleF samplesArea = AreaOf(layout.SamplesAreaPositionRatio, layout.SamplesAreaSizeRatio);
            int slots = _mat.SampleRacks.Count;
            int columns = Math.Clamp(layout.ColumnsOfSampleRacks, 1, Math.Max(1, slots));
            int rows = Math.Max(1, (slots + columns - 1) / columns);
            float slotWidth = samplesArea.Width / columns, slotHeight = samplesArea.Height / rows;

            int slot = 0;
            for (int i = 0; i < _mat.SampleRacks.Count && slot < slots; i++)
            {
                Rack rack = _mat.SampleRacks[i];
                int row = layout.ColumnFirst ? slot % rows : slot / columns;
                int column = layout.ColumnFirst ? slot / rows : slot % columns;
                int span = rack != null && rack.IsOversizedRack && slot < layout.AllowedRackSizeAtPositions.Count
                    ? layout.AllowedRackSizeAtPositions[slot] : 1;
                span = Math.Clamp(span, 1, layout.ColumnFirst ? rows - row : columns - column);

                if (rack != null)
                {
                    RectangleF bounds = layout.ColumnFirst
                        ? new(samplesArea.X + column * slotWidth, samplesArea.Y + row * slotHeight, slotWidth, span * slotHeight)
                        : new(samplesArea.X + column * slotWidth, samplesArea.Y + row * slotHeight, span * slotWidth, slotHeight);
                    AddRack(bounds, rack.Rows, rack.Columns, i + 1, 1);
                }
                slot += span;
            }
        }

        /// <summary>
        /// Lays out one rack as a grid of round positions, numbered row by row from
        /// firstSampleIndex, centred in the given bounds. The positions are kept even while the
        /// control has no size yet, so they can be picked before it is shown.
        /// </summary>
        private void AddRack(RectangleF bounds, int rows, int columns, int rackIndex, int firstSampleIndex)
        {
            if (rows < 1 || columns < 1) return;
            bounds.Inflate(-3, -3);
            float cell = Math.Max(0, Math.Min(bounds.Width / columns, bounds.Height / rows));

            float left = bounds.X + (bounds.Width - cell * columns) / 2;
            float top = bounds.Y + (bounds.Height - cell * rows) / 2;
            _rackOutlines.Add(new RectangleF(left, top, cell * columns, cell * rows));

            float inset = cell * 0.1f;
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    var position = new SamplePosition(rackIndex, firstSampleIndex + r * columns + c);
                    _positions.Add((position, new RectangleF(left + c * cell + inset, top + r * cell + inset, cell - 2 * inset, cell - 2 * inset)));
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            using var outlinePen = new Pen(ForeColor);
            foreach (var outline in _rackOutlines)
                g.DrawRectangle(outlinePen, outline.X, outline.Y, outline.Width, outline.Height);

            using var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            using var textBrush = new SolidBrush(ForeColor);
            foreach (var (position, bounds) in _positions)
            {
                bool isSelected = _selected.Contains((position.RackIndex, position.SampleIndex));
                if (isSelected)
                    g.FillEllipse(SystemBrushes.Highlight, bounds);
                g.DrawEllipse(outlinePen, bounds);
                g.DrawString(position.ToString(), Font, isSelected ? SystemBrushes.HighlightText : textBrush, bounds, format);
            }
        }
    }
}
