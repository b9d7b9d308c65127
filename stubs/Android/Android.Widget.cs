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
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast();

        public void Show()
        {
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public string Text { get; set; } = "";
        public Android.Text.TextPaint Paint { get; } = new Android.Text.TextPaint();

        public void SetTextColor(Color color)
        {
        }

        public void SetSingleLine(bool singleLine)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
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

        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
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

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ImageView : View
    {
        public sealed class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType Matrix = new ScaleType();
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

        public void SetScaleType(ScaleType scaleType) => this.scaleType = scaleType;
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

        GravityFlags horizontalGravity;

        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Orientation Orientation { get; set; }
        public float WeightSum { get; set; }

        public void SetHorizontalGravity(GravityFlags gravity) => horizontalGravity = gravity;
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

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class TabHost : FrameLayout
    {
        public interface ITabContentFactory : Android.Runtime.IJavaObject
        {
            View CreateTabContent(string tag);
        }

        public class TabSpec : Java.Lang.Object
        {
        }

        public TabHost(Context context) : base(context)
        {
        }

        public TabHost(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void Setup()
        {
        }
    }

    public interface ISpinnerAdapter : Android.Runtime.IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, ISpinnerAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public void NotifyDataSetChanged()
        {
        }
    }

    /// <summary>A drop-down list: setting an adapter selects its first row, or none when it is empty, as on Android.</summary>
    public class Spinner : ViewGroup
    {
        ISpinnerAdapter adapter;

        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Prompt { get; set; }
        public int SelectedItemPosition { get; private set; } = -1;

        public ISpinnerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                SelectedItemPosition = value != null && value.Count > 0 ? 0 : -1;
            }
        }

        public void SetSelection(int position) => SelectedItemPosition = position;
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

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
        }
    }
}
