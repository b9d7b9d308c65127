// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class Toast : Java.Lang.Object
    {
        /// <summary>The texts of the toasts shown, in order.</summary>
        public static readonly System.Collections.Generic.List<string> Shown = new System.Collections.Generic.List<string>();

        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            lock (Shown)
            {
                Shown.Add(text);
            }
        }
    }

    /// <summary>
    /// Text shown in a view. Setting the text runs it through the input filters, as Android does, and raises
    /// TextChanged.
    /// </summary>
    public class TextView : View
    {
        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
        }

        Java.Lang.ICharSequence text = new Java.Lang.String("");
        Android.Text.IInputFilter[] filters = new Android.Text.IInputFilter[0];
        Color textColor = Color.Black;
        int width;
        int height;
        bool selectAllOnFocus;
        int minLines = -1;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => text.ToString();
            set => SetText(new Java.Lang.String(value), BufferType.Normal);
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => text;
            set => SetText(value, BufferType.Normal);
        }

        public string Hint { get; set; }
        public Android.Text.InputTypes InputType { get; set; }
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Left;
        public Typeface Typeface { get; set; }
        public float TextSize { get; private set; } = 14;
        public Android.Text.TextPaint Paint { get; } = new Android.Text.TextPaint();

        public void SetText(Java.Lang.ICharSequence text, BufferType type)
        {
            Java.Lang.ICharSequence filtered = text ?? new Java.Lang.String("");
            Android.Text.SpannableString none = new Android.Text.SpannableString("");
            foreach (Android.Text.IInputFilter filter in filters)
            {
                filtered = filter.FilterFormatted(filtered, 0, filtered.Length(), none, 0, 0) ?? filtered;
            }
            this.text = filtered;
            TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs());
        }

        public Android.Text.IInputFilter[] GetFilters() => filters;

        public void SetFilters(Android.Text.IInputFilter[] filters) => this.filters = filters;

        public void SetTextColor(Color color) => textColor = color;

        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);

        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);

        public void SetWidth(int pixels) => width = pixels;

        public void SetHeight(int pixels) => height = pixels;

        public void SetSelectAllOnFocus(bool selectAllOnFocus) => this.selectAllOnFocus = selectAllOnFocus;

        public void SetSingleLine(bool singleLine)
        {
        }

        public void SetMinLines(int minLines) => this.minLines = minLines;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>The caret; no user moves it here, so it stays at the start.</summary>
        public int SelectionStart { get; private set; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class CompoundButton : Button
    {
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }

        bool isChecked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>A change raises CheckedChange.</summary>
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        public void SetButtonDrawable(Drawable drawable)
        {
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public sealed class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType Matrix = new ScaleType();
            public static readonly ScaleType FitStart = new ScaleType();
            public static readonly ScaleType FitXy = new ScaleType();
        }

        readonly Matrix imageMatrix = new Matrix();
        ScaleType scaleType;

        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Drawable Drawable { get; private set; }

        /// <summary>The view's own matrix: setting it copies the values in, as on Android.</summary>
        public Matrix ImageMatrix
        {
            get => imageMatrix;
            set
            {
                float[] values = new float[9];
                (value ?? new Matrix()).GetValues(values);
                imageMatrix.SetValues(values);
            }
        }

        public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(bm);

        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        /// <summary>The drawable resource's image; an id with no image leaves the view empty, as Android does (it only logs).</summary>
        public void SetImageResource(int resId)
        {
            try
            {
                Drawable = Resources.GetDrawable(resId);
            }
            catch (Android.Content.Res.Resources.NotFoundException e)
            {
                Drawable = null;
                Log.Warn("ImageView", "Unable to find resource: " + resId + "\n" + e.Message);
            }
        }

        public void SetScaleType(ScaleType scaleType) => this.scaleType = scaleType;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }
    }

    /// <summary>Radio buttons of which one at most is checked: checking one unchecks the others.</summary>
    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
        }

        public override void AddView(View child, int index)
        {
            base.AddView(child, index);
            if (child is RadioButton button)
            {
                button.CheckedChange += (sender, e) =>
                {
                    if (e.IsChecked)
                    {
                        for (int i = 0; i < ChildCount; i++)
                        {
                            if (GetChildAt(i) is RadioButton other && other != sender)
                            {
                                other.Checked = false;
                            }
                        }
                    }
                };
            }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public float Weight { get; set; }
        }

        GravityFlags gravity = GravityFlags.Top | GravityFlags.Left;

        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Orientation Orientation { get; set; }
        public float WeightSum { get; set; }

        public void SetGravity(GravityFlags gravity) => this.gravity = gravity;

        public void SetHorizontalGravity(GravityFlags gravity) => this.gravity = (this.gravity & ~GravityFlags.HorizontalGravityMask) | (gravity & GravityFlags.HorizontalGravityMask);

        public void SetVerticalGravity(GravityFlags gravity) => this.gravity = (this.gravity & ~GravityFlags.VerticalGravityMask) | (gravity & GravityFlags.VerticalGravityMask);
    }

    public class RelativeLayout : ViewGroup
    {
        GravityFlags gravity;

        public RelativeLayout(Context context) : base(context)
        {
        }

        public void SetVerticalGravity(GravityFlags gravity) => this.gravity = (this.gravity & ~GravityFlags.VerticalGravityMask) | (gravity & GravityFlags.VerticalGravityMask);
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }
    }

    /// <summary>The row of tab indicators.</summary>
    public class TabWidget : LinearLayout
    {
        public TabWidget(Context context) : base(context)
        {
        }

        public View GetChildTabViewAt(int index) => GetChildAt(index);
    }

    /// <summary>
    /// Tabs, each an indicator in the TabWidget and content made by its factory when the tab is first shown. The
    /// first tab added becomes current; changing the current tab raises TabChanged with its tag, as on Android.
    /// </summary>
    public class TabHost : FrameLayout
    {
        public interface ITabContentFactory : Android.Runtime.IJavaObject
        {
            View CreateTabContent(string tag);
        }

        public class TabSpec : Java.Lang.Object
        {
            internal TabSpec(string tag)
            {
                Tag = tag;
            }

            internal string Tag { get; }
            internal string Label { get; private set; }
            internal ITabContentFactory Factory { get; private set; }
            internal View Content { get; set; }

            public TabSpec SetIndicator(string label)
            {
                Label = label;
                return this;
            }

            public TabSpec SetContent(ITabContentFactory contentFactory)
            {
                Factory = contentFactory;
                return this;
            }
        }

        public class TabChangeEventArgs : EventArgs
        {
        }

        readonly System.Collections.Generic.List<TabSpec> tabs = new System.Collections.Generic.List<TabSpec>();
        readonly FrameLayout tabContent;
        int currentTab = -1;

        public TabHost(Context context) : base(context)
        {
            TabWidget = new TabWidget(context);
            tabContent = new FrameLayout(context);
            AddView(TabWidget);
            AddView(tabContent);
        }

        public TabHost(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public event EventHandler<TabChangeEventArgs> TabChanged;

        public TabWidget TabWidget { get; }

        public int CurrentTab
        {
            get => currentTab;
            set
            {
                if (value < 0 || value >= tabs.Count || value == currentTab)
                {
                    return;
                }
                currentTab = value;
                TabSpec spec = tabs[value];
                if (spec.Content == null && spec.Factory != null)
                {
                    spec.Content = spec.Factory.CreateTabContent(spec.Tag);
                    tabContent.AddView(spec.Content);
                }
                for (int i = 0; i < tabs.Count; i++)
                {
                    if (tabs[i].Content != null)
                    {
                        tabs[i].Content.Visibility = i == value ? ViewStates.Visible : ViewStates.Gone;
                    }
                }
                TabChanged?.Invoke(this, new TabChangeEventArgs());
            }
        }

        public void Setup()
        {
        }

        public TabSpec NewTabSpec(string tag) => new TabSpec(tag);

        public void AddTab(TabSpec tabSpec)
        {
            RelativeLayout indicator = new RelativeLayout(Context) { LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1) };
            TabWidget.AddView(indicator);
            tabs.Add(tabSpec);
            if (currentTab == -1)
            {
                CurrentTab = 0;
            }
        }
    }

    public interface IAdapter : Android.Runtime.IJavaObject
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public void NotifyDataSetChanged()
        {
        }

        public void NotifyDataSetInvalidated()
        {
        }
    }

    /// <summary>An adapter over a list of items: rows are made by the subclass, ids are positions.</summary>
    public abstract class ArrayAdapter : BaseAdapter
    {
        protected readonly System.Collections.ArrayList Items = new System.Collections.ArrayList();

        public override int Count => Items.Count;

        public override Java.Lang.Object GetItem(int position) => Items[position] as Java.Lang.Object;

        public override long GetItemId(int position) => position;

        public void Clear() => Items.Clear();
    }

    public abstract class ArrayAdapter<T> : ArrayAdapter
    {
        protected ArrayAdapter(Context context, int textViewResourceId, System.Collections.Generic.IList<T> objects)
        {
            foreach (T item in objects ?? new T[0])
            {
                Items.Add(item);
            }
        }

        public new T GetItem(int position) => (T)Items[position];

        public void Add(T item) => Items.Add(item);
    }

    /// <summary>A view whose children come from an adapter; it raises ItemSelected. No row is clicked here, so ItemClick is not raised.</summary>
    public abstract class AdapterView : ViewGroup
    {
        public class ItemClickEventArgs : EventArgs
        {
            public int Position { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
        }

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        protected abstract IAdapter RawAdapter { get; }

        public int SelectedItemPosition { get; private set; } = -1;

        /// <summary>Selects the row; a change raises ItemSelected.</summary>
        public virtual void SetSelection(int position)
        {
            if (position != SelectedItemPosition)
            {
                SelectedItemPosition = position;
                if (position >= 0 && RawAdapter != null && position < RawAdapter.Count)
                {
                    ItemSelected?.Invoke(this, new ItemSelectedEventArgs());
                }
            }
        }

        protected void ResetSelection(int position) => SelectedItemPosition = position;
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public abstract T Adapter { get; set; }

        protected override IAdapter RawAdapter => Adapter;
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }

        IListAdapter adapter;

        protected AbsListView(Context context) : base(context)
        {
        }

        public override IListAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                ResetSelection(-1);
            }
        }

        public void InvalidateViews()
        {
        }

        /// <summary>The row whose laid-out child holds the point, or -1.</summary>
        public int PointToPosition(int x, int y)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                if (x >= child.Left && x < child.Right && y >= child.Top && y < child.Bottom)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    public enum StretchMode
    {
        StretchColumnWidth = 2,
        SpacingWidthUniform = 3,
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }

        int numColumns = 1;
        int verticalSpacing;
        int horizontalSpacing;
        int columnWidth;

        public StretchMode StretchMode { get; set; } = StretchMode.StretchColumnWidth;

        GravityFlags gravity = GravityFlags.Left;

        public void SetGravity(GravityFlags gravity) => this.gravity = gravity;

        public void SetNumColumns(int numColumns) => this.numColumns = numColumns;

        public void SetVerticalSpacing(int verticalSpacing) => this.verticalSpacing = verticalSpacing;

        public void SetHorizontalSpacing(int horizontalSpacing) => this.horizontalSpacing = horizontalSpacing;

        public void SetColumnWidth(int columnWidth) => this.columnWidth = columnWidth;
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }
    }

    /// <summary>A drop-down list: setting an adapter selects its first row, or none when it is empty, as on Android.</summary>
    public class Spinner : AdapterView<ISpinnerAdapter>
    {
        ISpinnerAdapter adapter;

        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Prompt { get; set; }

        public override ISpinnerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                ResetSelection(value != null && value.Count > 0 ? 0 : -1);
            }
        }
    }

    /// <summary>A query box; nothing is typed into it here, so QueryTextChange and QueryTextSubmit are not raised.</summary>
    public class SearchView : LinearLayout
    {
        public class QueryTextChangeEventArgs : EventArgs
        {
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
        }

        string queryHint;
        bool iconifiedByDefault = true;

        public SearchView(Context context) : base(context)
        {
        }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        public string Query { get; private set; } = "";
        public bool Iconified { get; set; } = true;
        public bool SubmitButtonEnabled { get; set; }

        public void SetIconifiedByDefault(bool iconified) => iconifiedByDefault = iconified;

        public void SetQueryHint(string hint) => queryHint = hint;
    }

    public class ProgressBar : View
    {
        int progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Indeterminate { get; set; }
        public int Max { get; set; } = 100;
        public int SecondaryProgress { get; set; }

        /// <summary>Kept within 0 and Max, as on Android.</summary>
        public virtual int Progress
        {
            get => progress;
            set => progress = Math.Max(0, Math.Min(Max, value));
        }
    }

    /// <summary>A slider: a change of its progress raises ProgressChanged.</summary>
    public class SeekBar : ProgressBar
    {
        public class ProgressChangedEventArgs : EventArgs
        {
        }

        public SeekBar(Context context) : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public override int Progress
        {
            get => base.Progress;
            set
            {
                int before = base.Progress;
                base.Progress = value;
                if (base.Progress != before)
                {
                    ProgressChanged?.Invoke(this, new ProgressChangedEventArgs());
                }
            }
        }
    }

    /// <summary>Counts up from Base (an ElapsedRealtime) while started.</summary>
    public class Chronometer : TextView
    {
        bool started;

        public Chronometer(Context context) : base(context)
        {
            Base = Android.OS.SystemClock.ElapsedRealtime();
        }

        public long Base { get; set; }
        public string Format { get; set; }

        public void Start() => started = true;

        public void Stop() => started = false;
    }

    /// <summary>Holds the picked date (months 0-11), today at first.</summary>
    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context)
        {
            UpdateDate(DateTime.Today.Year, DateTime.Today.Month - 1, DateTime.Today.Day);
        }

        public DatePicker(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }
        public bool SpinnersShown { get; set; } = true;
        public bool CalendarViewShown { get; set; } = true;

        /// <summary>Raised when the date set differs from the one shown, as the picker's date-changed listener hears it.</summary>
        public event EventHandler<DateChangedEventArgs> DateChanged;

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            bool changed = year != Year || month != Month || dayOfMonth != DayOfMonth;
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
            if (changed)
            {
                DateChanged?.Invoke(this, new DateChangedEventArgs());
            }
        }

        public class DateChangedEventArgs : EventArgs
        {
        }
    }
}
