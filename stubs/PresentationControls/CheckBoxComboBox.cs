// Stand-in for a third-party control: a combo box whose drop-down shows a check box per item. The
// box's text lists the checked items; checking or unchecking raises CheckBoxCheckedChanged.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PresentationControls
{
    public class CheckBoxProperties
    {
        public Color ForeColor { get; set; }
    }

    public class CheckBoxComboBoxItem : CheckBox
    {
        public CheckBoxComboBoxItem(object comboBoxItem)
        {
            ComboBoxItem = comboBoxItem;
            Text = Convert.ToString(comboBoxItem);
            AutoSize = true;
        }

        public object ComboBoxItem { get; private set; }
    }

    public class CheckBoxComboBox : ComboBox
    {
        private readonly List<CheckBoxComboBoxItem> _checkBoxItems = new List<CheckBoxComboBoxItem>();
        private readonly ToolStripDropDown _dropDown = new ToolStripDropDown { AutoSize = true };
        private readonly FlowLayoutPanel _panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        private readonly ToolStripControlHost _host;

        public CheckBoxComboBox()
        {
            CheckBoxProperties = new CheckBoxProperties();
            DrawMode = DrawMode.OwnerDrawFixed;
            _host = new ToolStripControlHost(_panel) { AutoSize = false };
            _dropDown.Items.Add(_host);
            _dropDown.Closed += (s, e) => OnDropDownClosed(EventArgs.Empty);
        }

        public CheckBoxProperties CheckBoxProperties { get; set; }
        public string DisplayMemberSingleItem { get; set; }

        public event EventHandler CheckBoxCheckedChanged;

        /// <summary>One check box per item of Items, in the same order.</summary>
        public List<CheckBoxComboBoxItem> CheckBoxItems
        {
            get
            {
                var items = Items.Cast<object>().ToList();
                _checkBoxItems.RemoveAll(c => !items.Contains(c.ComboBoxItem));
                for (int i = 0; i < items.Count; i++)
                {
                    if (i < _checkBoxItems.Count && _checkBoxItems[i].ComboBoxItem == items[i])
                        continue;
                    var checkBox = _checkBoxItems.FirstOrDefault(c => c.ComboBoxItem == items[i]);
                    if (checkBox == null)
                    {
                        checkBox = new CheckBoxComboBoxItem(items[i]) { ForeColor = CheckBoxProperties.ForeColor };
                        checkBox.CheckedChanged += (s, e) => { Invalidate(); OnCheckBoxCheckedChanged(s, e); };
                    }
                    else
                        _checkBoxItems.Remove(checkBox);
                    _checkBoxItems.Insert(i, checkBox);
                }
                return _checkBoxItems;
            }
        }

        /// <summary>The checked items, comma separated.</summary>
        public override string Text
        {
            get { return string.Join(", ", CheckBoxItems.Where(c => c.Checked).Select(c => c.Text)); }
            set { }
        }

        protected virtual void OnCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            if (CheckBoxCheckedChanged != null)
                CheckBoxCheckedChanged(sender, e);
        }

        /// <summary>Disposes the drop-down, its one host and panel, and the check boxes with the combo box.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _dropDown.Dispose();
                _panel.Dispose();
                _checkBoxItems.ForEach(c => c.Dispose());
            }
            base.Dispose(disposing);
        }

        /// <summary>Opens the check boxes in place of the plain list, refilling the one panel.</summary>
        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            BeginInvoke((MethodInvoker)delegate
            {
                DroppedDown = false;
                _panel.Size = _host.Size = new Size(Width, Math.Max(40, DropDownHeight));
                _panel.Controls.Clear();
                _panel.Controls.AddRange(CheckBoxItems.ToArray());
                _dropDown.Show(this, 0, Height);
            });
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            string text = (e.State & DrawItemState.ComboBoxEdit) != 0 || e.Index < 0 ? Text : Convert.ToString(Items[e.Index]);
            TextRenderer.DrawText(e.Graphics, text, Font, e.Bounds, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }
}
