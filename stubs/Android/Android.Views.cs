// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public class KeyEvent : Java.Lang.Object
    {
    }

    public enum Keycode
    {
        Back = 4,
        Focus = 80,
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public enum LayerType
    {
        Software = 1,
        Hardware = 2,
    }

    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        HorizontalGravityMask = 7,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        VerticalGravityMask = 112,
    }

    public enum DescendantFocusability
    {
        BeforeDescendants = 0x20000,
        BlockDescendants = 0x60000,
    }

    public enum ShowAsAction
    {
        Always = 2,
    }

    [Flags]
    public enum SoftInput
    {
        StateHidden = 2,
    }

    /// <summary>A context with a theme: the base of an activity.</summary>
    public class ContextThemeWrapper : ContextWrapper
    {
    }

    public interface IMenuItem : Android.Runtime.IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetIcon(int iconRes);
    }

    public interface IMenu : Android.Runtime.IJavaObject
    {
        IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);
        ISubMenu AddSubMenu(int groupId, int itemId, int order, string title);
    }

    public interface ISubMenu : IMenu
    {
        IMenuItem Item { get; }
        ISubMenu SetIcon(int iconRes);
    }

    public interface IContextMenu : IMenu
    {
    }

    public interface IContextMenuContextMenuInfo : Android.Runtime.IJavaObject
    {
    }

    public enum TextAlignment
    {
        Center = 4,
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
    }

    public interface IViewParent : Android.Runtime.IJavaObject
    {
        IViewParent Parent { get; }
        void RequestLayout();
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
    }

    /// <summary>A view's state and its place in the tree. No layout pass runs here: views lie at (0, 0) with no size.</summary>
    public class View : Java.Lang.Object
    {
        /// <summary>A size and a mode in one int: the mode in the top two bits, as Android packs them.</summary>
        public static class MeasureSpec
        {
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        bool focused;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyle) : this(context)
        {
        }

        public class TouchEventArgs : EventArgs
        {
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<TouchEventArgs> Touch;

        public Context Context { get; }
        public Android.Content.Res.Resources Resources => Context.Resources;
        public IViewParent Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int Id { get; set; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public bool Clickable { get; set; }
        public bool Selected { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewStates Visibility { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public Drawable Background { get; private set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public bool IsFocused => focused;
        public virtual bool HasFocus => focused;

        /// <summary>The token of the window the view is attached to: the root of its tree stands for it here.</summary>
        public Android.OS.IBinder WindowToken
        {
            get
            {
                View root = this;
                while (root.Parent is View parent)
                {
                    root = parent;
                }
                return root.windowToken;
            }
        }

        readonly Android.OS.Binder windowToken = new Android.OS.Binder();

        /// <summary>The view's top-left corner on the screen: the sum of its and its parents' positions.</summary>
        public void GetLocationOnScreen(int[] location)
        {
            location[0] = Left;
            location[1] = Top;
            for (View parent = Parent as View; parent != null; parent = parent.Parent as View)
            {
                location[0] += parent.Left;
                location[1] += parent.Top;
            }
        }

        public void GetLocationInWindow(int[] location) => GetLocationOnScreen(location);

        public virtual View FindViewById(int id) => Id == id ? this : null;

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        /// <summary>A click on the view: raises Click; true when a handler took it.</summary>
        public bool PerformClick()
        {
            if (Click == null)
            {
                return false;
            }
            Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>A focusable view takes the focus and raises FocusChange.</summary>
        public bool RequestFocus()
        {
            if (!Focusable)
            {
                return false;
            }
            if (!focused)
            {
                focused = true;
                FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            }
            return true;
        }

        public void ClearFocus()
        {
            if (focused)
            {
                focused = false;
                FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
            }
        }

        public void StartAnimation(Android.Views.Animations.Animation animation)
        {
        }

        public void Invalidate()
        {
        }

        public void PostInvalidate()
        {
        }

        public void RequestLayout()
        {
        }

        public void InvalidateDrawable(Drawable drawable)
        {
        }

        public void SetBackgroundResource(int resid) => Background = Resources.GetDrawable(resid);

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundDrawable(Drawable background) => Background = background;

        public void SetLayerType(LayerType layerType, Paint paint)
        {
        }

        public int MinimumWidth { get; private set; }
        public int MinimumHeight { get; private set; }

        public void SetMinimumWidth(int minWidth) => MinimumWidth = minWidth;

        public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;

        /// <summary>Places the view in its parent; a change of size calls OnSizeChanged first, then OnLayout runs, as on Android.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            int oldWidth = Width, oldHeight = Height;
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            if (Width != oldWidth || Height != oldHeight)
            {
                OnSizeChanged(Width, Height, oldWidth, oldHeight);
            }
            OnLayout(changed, l, t, r, b);
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetForegroundGravity(GravityFlags gravity)
        {
        }

        /// <summary>Draws the view: here that is its OnDraw.</summary>
        public void Draw(Canvas canvas) => OnDraw(canvas);

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public virtual Android.Views.InputMethods.IInputConnection OnCreateInputConnection(Android.Views.InputMethods.EditorInfo outAttrs) => null;

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        /// <summary>As Android: the spec's size unless the spec leaves it open, then the minimum size.</summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(DefaultSize(MinimumWidth, widthMeasureSpec), DefaultSize(MinimumHeight, heightMeasureSpec));
        }

        static int DefaultSize(int size, int measureSpec) => MeasureSpec.GetMode(measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        internal void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        /// <summary>Called by the inflater once the view's children from the layout are added.</summary>
        protected internal virtual void OnFinishInflate()
        {
        }
    }

    public class ViewGroup : View, IViewParent
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            readonly int[] margins = new int[4];

            public int BottomMargin
            {
                get => margins[3];
                set => margins[3] = value;
            }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                margins[0] = left;
                margins[1] = top;
                margins[2] = right;
                margins[3] = bottom;
            }
        }

        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public int IndexOfChild(View child) => children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1);

        public void AddView(View child, LayoutParams layoutParams) => AddView(child, -1, layoutParams);

        /// <summary>Index -1 adds at the end. A view that already has a parent is refused, as on Android.</summary>
        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent.");
            }
            children.Insert(index < 0 ? children.Count : index, child);
            child.Parent = this;
        }

        public void AddView(View child, int index, LayoutParams layoutParams)
        {
            child.LayoutParameters = layoutParams;
            AddView(child, index);
        }

        public void RemoveView(View view)
        {
            if (children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public void RemoveViewAt(int index) => RemoveView(children[index]);

        public void RemoveAllViews()
        {
            while (children.Count > 0)
            {
                RemoveView(children[children.Count - 1]);
            }
        }

        public DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;

        public override bool HasFocus => base.HasFocus || children.Any(c => c.HasFocus);

        internal View FindFocus() => IsFocused ? this : children.Select(c => c is ViewGroup g ? g.FindFocus() : (c.IsFocused ? c : null)).FirstOrDefault(v => v != null);

        protected virtual void MeasureChildren(int widthMeasureSpec, int heightMeasureSpec)
        {
            foreach (View child in children.Where(c => c.Visibility != ViewStates.Gone))
            {
                MeasureChild(child, widthMeasureSpec, heightMeasureSpec);
            }
        }

        /// <summary>The child gets the parent's specs less the parent's padding; there is no layout parameter arithmetic here.</summary>
        protected virtual void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec)
        {
            child.Measure(Less(parentWidthMeasureSpec, PaddingLeft + PaddingRight), Less(parentHeightMeasureSpec, PaddingTop + PaddingBottom));
        }

        static int Less(int measureSpec, int padding) => (measureSpec & unchecked((int)0xC0000000)) | Math.Max(0, MeasureSpec.GetSize(measureSpec) - padding);

        public override View FindViewById(int id)
        {
            return base.FindViewById(id) ?? children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 0xff,
        PointerIndexMask = 0xff00,
    }

    /// <summary>A touch: the action (with the index of the pointer it concerns in bits 8-15) and where each pointer is.</summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
        public sealed class PointerCoords : Java.Lang.Object
        {
            public float X;
            public float Y;
        }

        readonly PointerCoords[] pointers;

        MotionEvent(MotionEventActions action, PointerCoords[] pointers)
        {
            Action = action;
            this.pointers = pointers;
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent(action, new[] { new PointerCoords { X = x, Y = y } });
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, int pointerCount, int[] pointerIds, PointerCoords[] pointerCoords, int metaState, float xPrecision, float yPrecision, int deviceId, int edgeFlags, int source, int flags)
        {
            return new MotionEvent(action, pointerCoords.Take(pointerCount).Select(p => new PointerCoords { X = p.X, Y = p.Y }).ToArray());
        }

        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public int ActionIndex => ((int)Action & (int)MotionEventActions.PointerIndexMask) >> 8;
        public int PointerCount => pointers.Length;
        public float RawX => pointers[0].X;
        public float RawY => pointers[0].Y;

        public float GetX() => pointers[0].X;
        public float GetY() => pointers[0].Y;
        public float GetX(int pointerIndex) => pointers[pointerIndex].X;
        public float GetY(int pointerIndex) => pointers[pointerIndex].Y;

        public override string ToString() => "MotionEvent { action=" + Action + ", x=" + GetX() + ", y=" + GetY() + ", pointers=" + PointerCount + " }";
    }

    /// <summary>
    /// Follows two or more pointers as Android does: the span is the pointers' spread about their focus, a gesture
    /// begins once the span has changed, and each move reports the ratio of the span to the span of the last
    /// reported move. There is no slop here.
    /// </summary>
    public class ScaleGestureDetector : Java.Lang.Object
    {
        public interface IOnScaleGestureListener : Android.Runtime.IJavaObject
        {
            bool OnScaleBegin(ScaleGestureDetector detector);
            bool OnScale(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScaleBegin(ScaleGestureDetector detector) => true;
            public virtual bool OnScale(ScaleGestureDetector detector) => false;
            public virtual void OnScaleEnd(ScaleGestureDetector detector)
            {
            }
        }

        readonly IOnScaleGestureListener listener;
        float initialSpan;
        float prevSpan;
        float currSpan;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener)
        {
            this.listener = listener;
        }

        bool inProgress;
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }
        public float ScaleFactor => prevSpan > 0 ? currSpan / prevSpan : 1;

        public bool OnTouchEvent(MotionEvent e)
        {
            MotionEventActions action = e.ActionMasked;
            bool configChanged = action != MotionEventActions.Move;
            int skip = action == MotionEventActions.PointerUp ? e.ActionIndex : -1;
            if (configChanged && inProgress)
            {
                listener.OnScaleEnd(this);
                inProgress = false;
            }
            if (action == MotionEventActions.Up || action == MotionEventActions.Cancel)
            {
                return true;
            }
            List<int> pointers = Enumerable.Range(0, e.PointerCount).Where(i => i != skip).ToList();
            FocusX = pointers.Average(i => e.GetX(i));
            FocusY = pointers.Average(i => e.GetY(i));
            float spanX = 2 * pointers.Average(i => Math.Abs(e.GetX(i) - FocusX));
            float spanY = 2 * pointers.Average(i => Math.Abs(e.GetY(i) - FocusY));
            float span = (float)Math.Sqrt(spanX * spanX + spanY * spanY);
            if (configChanged)
            {
                initialSpan = prevSpan = currSpan = span;
            }
            if (!inProgress && pointers.Count > 1 && span > 0 && span != initialSpan)
            {
                prevSpan = currSpan = span;
                inProgress = listener.OnScaleBegin(this);
            }
            if (action == MotionEventActions.Move)
            {
                currSpan = span;
                if (inProgress && listener.OnScale(this))
                {
                    prevSpan = currSpan;
                }
            }
            return true;
        }
    }

    public class Display : Java.Lang.Object
    {
        readonly DisplayMetrics metrics;

        internal Display(DisplayMetrics metrics)
        {
            this.metrics = metrics;
        }

        public int Width => metrics.WidthPixels;
        public int Height => metrics.HeightPixels;

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.Density = metrics.Density;
            outMetrics.WidthPixels = metrics.WidthPixels;
            outMetrics.HeightPixels = metrics.HeightPixels;
            outMetrics.Xdpi = metrics.Xdpi;
            outMetrics.Ydpi = metrics.Ydpi;
        }
    }

    public interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal class WindowManager : Java.Lang.Object, IWindowManager
    {
        public WindowManager(DisplayMetrics metrics)
        {
            DefaultDisplay = new Display(metrics);
        }

        public Display DefaultDisplay { get; }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
        {
        }

        public int CopyFrom(WindowManagerLayoutParams o)
        {
            Width = o.Width;
            Height = o.Height;
            return 0;
        }
    }

    /// <summary>The window of an activity or dialog: its decor view holds the content view.</summary>
    public class Window : Java.Lang.Object
    {
        WindowManagerFlags flags;
        Format format;
        int backgroundResource;

        public Window(Context context)
        {
            DecorView = new Android.Widget.FrameLayout(context);
        }

        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public View DecorView { get; }

        public View CurrentFocus => ((ViewGroup)DecorView).FindFocus();

        internal void SetContentView(View view)
        {
            ((ViewGroup)DecorView).RemoveAllViews();
            ((ViewGroup)DecorView).AddView(view);
        }

        public View FindViewById(int id) => DecorView.FindViewById(id);

        public void AddFlags(WindowManagerFlags flags) => this.flags |= flags;

        public void SetFormat(Format format) => this.format = format;

        public void SetBackgroundDrawableResource(int resId) => backgroundResource = resId;
    }

    /// <summary>Builds views from the app's layout files: each element becomes the view class it names, with its android:id.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        readonly Context context;

        LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>With a root, the view is added to it and the root answered.</summary>
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            XmlDocument layout = new XmlDocument();
            using (Stream stream = Android.Content.Res.Resources.Open(resource))
            {
                if (stream == null)
                {
                    throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x"));
                }
                layout.Load(stream);
            }
            View view = Create(layout.DocumentElement);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        View Create(XmlElement element)
        {
            string name = element.LocalName;
            Type type = name.Contains('.')
                ? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetTypes()).First(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                : typeof(View).Assembly.GetType("Android.Widget." + name) ?? typeof(View).Assembly.GetType("Android.Views." + name);
            View view = (View)type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }).Invoke(new object[] { context, null });
            string id = element.GetAttribute("id", AndroidNamespace);
            if (id.Length > 0)
            {
                view.Id = Android.Content.Res.Resources.FindId("id", id.Substring(id.IndexOf('/') + 1));
            }
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                ((ViewGroup)view).AddView(Create(child));
            }
            view.OnFinishInflate();
            return view;
        }
    }
}
