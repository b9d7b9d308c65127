/*
 * Supplies Android views for a file list and a settings form. FileListAdapter turns FileSystemInfo
 * items into list rows and reuses rows through a holder kept in each view's Tag. SeekBarRow pairs
 * a seek bar with an image for a SimplePreference, and TimeSpanEditor spreads one text value
 * across several small text boxes. SeekBarRow and TimeSpanEditor create their child views in Bind,
 * so Bind must run before their other members, because those child fields stay null until then.
 * TimeSpanEditor splits and rebuilds its text through ValueText, and repositions its first two
 * boxes when its host is replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Android.Content;
using Android.Views;
using Android.Widget;
using nornedex.Android.UI;
using nornedex.General.Forms;
using nornedex.General.Utilities;

namespace App
{
    public class FileListAdapter : ArrayAdapter<FileSystemInfo>
    {
        private readonly Context _context;

        /// <summary>
        /// The same resource number given to the base constructor is inflated again in GetView for
        /// each new row, so both must change together.
        /// </summary>
        public FileListAdapter(
            Context context,
            Collection<FileSystemInfo> data)
            : base(context, 2131361825, data)
        {
            _context = context;
        }

        public override int Count
        {
            get
            {
                return base.Count;
            }
        }

        // useful method to update the ArrayAdapter items with a different Collection
        public void ReplaceItems(Collection<FileSystemInfo> newData)
        {
            // Clearing first means a null argument leaves the adapter empty, and the list is then
            // told its data is invalid rather than merely changed.
            Clear();
            // replace with the listview items
            if (newData != null)
            {
                foreach (var item in newData)
                {
                    Add(item);
                }
                NotifyDataSetChanged();
            }
            else
            {
                NotifyDataSetInvalidated();
            }
        }

        // inflates the layouts as required and populates with data
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var fsi = GetItem(position);
            // A recycled convertView already carries its FileRowHolder in Tag, so child lookups by
            // id happen only once per inflated row rather than on every scroll.
            FileRowHolder holder;
            View view;
            if (convertView == null)
            {
                // Passing false for attachToRoot lets the ListView attach the row itself while
                // still using parent's layout parameters.
                view = LayoutInflater.From(_context).Inflate(2131361825, parent, false);
                holder = new FileRowHolder(
                view.FindViewById<TextView>(2131230809),
                view.FindViewById<ImageView>(2131230807),
                view.FindViewById<TextView>(2131230808),
                view.FindViewById<TextView>(2131230806));
                view.Tag = holder;
            }
            else
            {
                view = convertView;
                holder = (FileRowHolder)view.Tag;
            }

            // Directories get only a name and icon; every other item must be a FileInfo, since it
            // is cast directly to read Length, its size in bytes, which is formatted together with
            // its last write time.
            if (FileBrowserView.IsDirectory(fsi))
                holder.Bind(
                    fsi.Name,
                    2131099765);
            else
            {
                var fileSize = ((FileInfo)fsi).Length;

                holder.BindWithDetails(fsi.Name,
                                    2131099762,
                                    Misc.FormatMegabytes(fileSize),
                                    Misc.FormatShortDateAndTime(fsi.LastWriteTime));
            }
            return view;
        }
    }

    public class SeekBarRow : LinearLayout
    {
        /// <summary>
        /// These stay null until Bind runs, so ProgressText used before Bind throws a
        /// NullReferenceException.
        /// </summary>
        SeekBar _seeker;
        ImageView _imageView;
        SimplePreference _owner;

        public SeekBarRow(Context context) : base(context)
        {
        }

        public void Bind(
            SimplePreference owner)
        {
            _owner = owner;

            _seeker = ViewHelpers.CreateSeekBar(owner.Context.MainActivity, false);
            _imageView = new ImageView(owner.Context.MainActivity);
            _imageView.SetImageDrawable(Resources.GetDrawable(2131099850));

            ViewHelpers.ConfigureTab(_seeker, this);
            ViewHelpers.ConfigureTab(_imageView, this);

            // Vertical orientation with MatchParent widths gives each child the full row width.
            Orientation = Orientation.Vertical;

            _seeker.LayoutParameters = new LayoutParams(
                LayoutParams.MatchParent,
                LayoutParams.WrapContent);

            _imageView.LayoutParameters = new LayoutParams(
                LayoutParams.MatchParent,
                LayoutParams.WrapContent);

            LayoutParameters = new ViewGroup.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);
        }

        /// <summary>
        /// Replaces the owner without rebuilding the views that Bind created for the previous
        /// owner.
        /// </summary>
        public SimplePreference Owner
        {
            set { _owner = value; }
        }

        public string ProgressText
        {
            get
            {
                return _seeker.Progress.ToString();
            }
            // Null, empty or non-integer text leaves the current progress unchanged; for example
            // "42" sets progress 42, while "4.2" does nothing.
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    var numValue = -1;
                    if (Int32.TryParse(value, out numValue))
                    {
                        _seeker.Progress = numValue;
                    }
                }
            }
        }

        internal void ResetState()
        {
        }
    }

    public class TimeSpanEditor : LinearLayout
    {
        private NumericTextBox _dayView;
        private NumericTextBox _monthView;
        private NumericTextBox _yearView;
        private NumericTextBox _fourthView;
        private TextBox _suffixView;
        private SecondaryNuggetLabel _hyphen1Label;
        private SecondaryNuggetLabel _hyphen2Label;
        private ChoiceField _host;
        /// <summary>
        /// Reentrancy guard, so that resizing triggered while the pickers are being laid out does
        /// not start another layout pass.
        /// </summary>
        private bool _preventBlink;

        public event EventHandler Changed;

        public TimeSpanEditor(Context context)
            : base(context)
        {
        }

        public void Bind(ChoiceField host)
        {
            _host = host;

            // Maximum lengths follow the box order: 3, 2, 2 and 3 characters for the four numeric
            // boxes, and 1 for the suffix.
            _dayView = ViewHelpers.CreateLabeledEditor(host.Context.MainActivity, false);
            ViewHelpers.SetTextBoxMaxLength(_dayView, 3);
            _monthView = ViewHelpers.CreateLabeledEditor(host.Context.MainActivity, false);
            ViewHelpers.SetTextBoxMaxLength(_monthView, 2);
            _yearView = ViewHelpers.CreateLabeledEditor(host.Context.MainActivity, false);
            ViewHelpers.SetTextBoxMaxLength(_yearView, 2);
            _fourthView = ViewHelpers.CreateLabeledEditor(host.Context.MainActivity, false);
            ViewHelpers.SetTextBoxMaxLength(_fourthView, 3);
            _suffixView = ViewHelpers.CreateFlaggedView(host.Context.MainActivity, true);
            ViewHelpers.SetTextBoxMaxLength(_suffixView, 1);
            _hyphen1Label = ViewHelpers.CreateSecondaryLabel(host, AlertLevel.Notice);
            _hyphen2Label = ViewHelpers.CreateSecondaryLabel(host, AlertLevel.Notice);
            ViewHelpers.SetViewText(_hyphen1Label, StringDecoder.DecodeString(3961));
            ViewHelpers.SetViewText(_hyphen2Label, StringDecoder.DecodeString(92467));

            // The calls run in the on-screen order: day, first separator, month, second separator,
            // year, fourth box, suffix.
            ViewHelpers.ConfigureTab(_dayView, this);
            ViewHelpers.ConfigureTab(_hyphen1Label, this);
            ViewHelpers.ConfigureTab(_monthView, this);
            ViewHelpers.ConfigureTab(_hyphen2Label, this);
            ViewHelpers.ConfigureTab(_yearView, this);
            ViewHelpers.ConfigureTab(_fourthView, this);
            ViewHelpers.ConfigureTab(_suffixView, this);

            ViewHelpers.SetSize((View)this, Width, TextHeight);
            SetGravity(GravityFlags.CenterVertical);

            // With zero widths the row's width is shared out by weight: 20+5+20+5+20+20+10 adds up
            // to the WeightSum of 100, so each numeric box gets a fifth, each separator a
            // twentieth and the suffix a tenth.
            _dayView.LayoutParameters = new LayoutParams(0, LayoutParams.WrapContent, 20);
            _hyphen1Label.LayoutParameters = new LayoutParams(0, LayoutParams.WrapContent, 5);
            _monthView.LayoutParameters = new LayoutParams(0, LayoutParams.WrapContent, 20);
            _hyphen2Label.LayoutParameters = new LayoutParams(0, LayoutParams.WrapContent, 5);
            _yearView.LayoutParameters = new LayoutParams(0, LayoutParams.WrapContent, 20);
            _fourthView.LayoutParameters = new LayoutParams(0, LayoutParams.WrapContent, 20);
            _suffixView.LayoutParameters = new LayoutParams(0, LayoutParams.WrapContent, 10);

            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            
            WeightSum = 100;
        }

        public ChoiceField Host
        {
            set
            {
                _host = value;
                // Before Bind, _dayView is null, so setting the host then stores it without any
                // layout.
                RaiseResized(null);
            }
        }

        private int TextHeight
        {
            get
            {
                return _dayView.Height;
            }
        }

        protected void RaiseResized(EventArgs e)
        {
            // A call arriving while the flag is set returns at once; the flag is cleared again
            // after the minimum height is applied.
            if (_preventBlink)
                return;

            if (_dayView != null)
            {
                _preventBlink = true;
                LayoutPickers();
                ViewHelpers.SetMinimumHeight(this, TextHeight);
                _preventBlink = false;
            }
        }

        public string ValueText
        {
            get
            {
                // Each box's text fills the decoded format string in order: day, month, year,
                // fourth box, suffix.
                return String.Format(StringDecoder.DecodeString(92470),
                                        ViewHelpers.GetViewText(_dayView),
                                        ViewHelpers.GetViewText(_monthView),
                                        ViewHelpers.GetViewText(_yearView),
                                        ViewHelpers.GetViewText(_fourthView),
                                        ViewHelpers.GetViewText(_suffixView));
            }
            set
            {
                // Expects text of the form "day/month year rest". For "5/11 22 333Z": splitting on
                // '/' gives "5" and "11 22 333Z"; the day box gets "5"; the space split gives
                // "11", "22" and "333Z"; month gets "11"; year gets "22" with the decoded marker
                // removed; the last character "Z" goes to the suffix box and "333" to the fourth
                // box.
                if (!String.IsNullOrEmpty(value))
                {
                    var components = value.Split('/');
                    // Text that does not match this shape is only partly applied. Without exactly
                    // one '/', nothing is set. With one '/' but not exactly three space-separated
                    // parts, only the day box is set. A last part of a single character leaves the
                    // fourth and suffix boxes unchanged.
                    if (components.Length == 2)
                    {
                        ViewHelpers.SetViewText(_dayView, components[0]);
                        var dayParts = components[1].Split(' ');
                        if (dayParts.Length == 3)
                        {
                            ViewHelpers.SetViewText(_monthView, dayParts[0]);
                            ViewHelpers.SetViewText(_yearView, dayParts[1].Replace(StringDecoder.DecodeString(92467), ""));
                            if (dayParts[2].Length > 1)
                            {
                                var hyphen = dayParts[2].Substring(dayParts[2].Length - 1);
                                ViewHelpers.SetViewText(_fourthView, dayParts[2].Replace(hyphen, ""));
                                ViewHelpers.SetViewText(_suffixView, hyphen);
                            }
                        }
                    }
                }
            }
        }

        public void LayoutPickers()
        {
            // The month box is at least as wide as the day box. Both boxes are centred vertically
            // against TextHeight, and the month box starts one scaled margin to the right of the
            // day box's right edge.
            ViewHelpers.SetMinimumWidth(_monthView, _dayView.Width);
            ViewHelpers.SetPosition(_dayView, 0, (TextHeight - _dayView.Height) / 2);

            ViewHelpers.SetPosition(_monthView,
                _dayView.Right + _host.ScaleWidth(App.Layout.Margin),
                (TextHeight - _dayView.Height) / 2);
        }

        internal void ResetState()
        {
        }
    }
}
