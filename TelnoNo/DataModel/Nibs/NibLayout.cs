using System;
using System.Drawing;
using System.Windows.Forms;
using NextStep;
using NextStep.Controls;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// Lays a nib's controls out top to bottom in a container, each row a label and a control, and
    /// wraps each in its NextStep class with its target and action.
    /// </summary>
    public class NibLayout
    {
        public const int LabelWidth = 150, RowHeight = 26, Margin = 8;
        protected Control _parent;
        protected int _y = Margin, _width;

        public NibLayout(Control parent, int width)
        {
            _parent = parent;
            _width = width;
        }

        public int y { get { return _y; } set { _y = value; } }

        /// <summary>Puts the control on the next row, after its label when there is one.</summary>
        public T place<T>(T control, string label, int height) where T : Control
        {
            int x = Margin;
            if (label != null)
            {
                _parent.Controls.Add(new Label { Text = label, Location = new Point(x, _y + 3), Size = new Size(LabelWidth - 4, 18) });
                x += LabelWidth;
            }
            control.Location = new Point(x, _y);
            control.Size = new Size(_width - x - Margin, height);
            _parent.Controls.Add(control);
            _y += Math.Max(height, RowHeight - 4) + 4;
            return control;
        }

        protected static T wire<T>(T control, NSObject target, IBActionEvent action) where T : NSControl
        {
            if (action != null)
            {
                control.setTarget(target);
                control.setAction(action);
            }
            return control;
        }

        public NSButton checkbox(string title, NSObject target, IBActionEvent action)
        {
            return wire(new NSButton(place(new CheckBox { Text = title }, null, 20), null), target, action);
        }

        public NSButton button(string title, NSObject target, IBActionEvent action)
        {
            return wire(new NSButton(place(new Button { Text = title }, null, 24), null), target, action);
        }

        public NSTextField textField(string label, NSObject target, IBActionEvent action)
        {
            return wire(new NSTextField(place(new TextBox(), label, 20), null), target, action);
        }

        public NSSecureTextField secureTextField(string label, NSObject target, IBActionEvent action)
        {
            return (NSSecureTextField)wire(new NSSecureTextField(place(new TextBox { UseSystemPasswordChar = true }, label, 20), null), target, action);
        }

        /// <summary>A read-only text, as a label in a nib is.</summary>
        public NSTextField label(string text)
        {
            NSTextField field = new NSTextField(place(new TextBox { ReadOnly = true, BorderStyle = BorderStyle.None, Text = text }, null, 20), null);
            return field;
        }

        public NSSlider slider(string label, double min, double max, NSObject target, IBActionEvent action)
        {
            NSSlider slider = wire(new NSSlider(place(new TrackBar { AutoSize = false, TickStyle = TickStyle.None }, label, 24), null), target, action);
            slider.setMinValue(min);
            slider.setMaxValue(max);
            // Mono's TrackBar keeps its value below a raised minimum and moves it there, sending
            // Scroll (so the action), when its handle is made; starting at the minimum avoids that.
            slider.setDoubleValue(min);
            return slider;
        }

        public NSStepper stepper(string label, NSObject target, IBActionEvent action)
        {
            return wire(new NSStepper(place(new UpDown(), label, 22), null), target, action);
        }

        public NSPopUpButton popup(string label, NSObject target, IBActionEvent action, params string[] items)
        {
            ComboBox box = place(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, label, 22);
            box.Items.AddRange(items);
            return wire(new NSPopUpButton(box, null), target, action);
        }

        public NSColorWell colorWell(string label, NSObject target, IBActionEvent action)
        {
            return wire(new NSColorWell(place(new Button { FlatStyle = FlatStyle.Flat }, label, 22), null), target, action);
        }

        /// <summary>A matrix of radio buttons, one row of columns; each button's tag is given.</summary>
        public NSMatrix matrix(string label, NSObject target, IBActionEvent action, string[] titles, object[] tags)
        {
            Panel panel = place(new Panel(), label, 24);
            int width = panel.Width / Math.Max(1, titles.Length);
            for (int i = 0; i < titles.Length; i++)
                panel.Controls.Add(new RadioButton { Text = titles[i], Tag = tags != null ? tags[i] : (object)i, Location = new Point(i * width, 0), Size = new Size(width, 22), Checked = i == 0 });
            return wire(new NSMatrix(panel, null), target, action);
        }

        public NSBox box(string title, int height)
        {
            return new NSBox(place(new GroupBox { Text = title }, null, height), null);
        }

        public NSProgressIndicator progress()
        {
            return new NSProgressIndicator(place(new ProgressBar(), null, 16), null);
        }

        public NSTableView table(int height, params NSTableColumn[] columns)
        {
            NSTableView table = new NSTableView(place(new DataGrid(), null, height), null);
            foreach (NSTableColumn column in columns)
                table.addTableColumn(column);
            return table;
        }

        public NSOutlineView outline(int height, params NSTableColumn[] columns)
        {
            NSOutlineView outline = new NSOutlineView(place(new DataGrid(), null, height), null);
            foreach (NSTableColumn column in columns)
                outline.addTableColumn(column);
            return outline;
        }

        /// <summary>Gives a custom view the next rows of the given height.</summary>
        public T view<T>(T view, int height) where T : NSView
        {
            place(view.winControl, null, height);
            return view;
        }

        /// <summary>A tab view filling the rest of the container, with a page per identifier.</summary>
        public NSTabView tabView(int height, params string[] identifiers)
        {
            TabControl tabs = place(new TabControl(), null, height);
            NSTabView tabView = new NSTabView(tabs, null);
            foreach (string identifier in identifiers)
            {
                tabView.addTabViewItem(new NSTabViewItem(new TabPage(identifier), (NSString)identifier));
            }
            return tabView;
        }
    }
}
