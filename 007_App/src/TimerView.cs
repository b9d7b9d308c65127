/*
 * Shows a stopwatch row: a button beside either a running chronometer or a read-only text box
 * holding a recorded time. The state field, typed as Alignment, drives a three-step cycle: Left is
 * ready, Right is running, and Center is stopped with elapsedSeconds recorded. OnButtonClick and
 * the ElapsedText setter change state, and UpdateState then sets the button text, the chronometer
 * format and which view is visible. Attach must run before any other member, since it creates the
 * button and chronometer that the rest use.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Storage;

namespace App
{
	public class TimerView : LinearLayout, IReportSource
	{
		Alignment state;
		Chronometer chronometer;
		nornedex.Android.UI.TextBox displayBox;
		Button button;

		LookupField host;

		/// <summary>
		/// Re-entry guard so OnSizeChanged does not recurse while it resizes this view.
		/// </summary>
		bool resizing;

		/// <summary>
		/// Whole seconds of the last stopped run, or -1 when no time is recorded.
		/// </summary>
		int elapsedSeconds = -1;

		public TimerView(Context context) : base(context)
		{
		}

		public Chronometer Chronometer
		{
			get
			{
				return chronometer;
			}
		}

		public void Attach(LookupField field)
		{
			host = field;

			button = ViewHelpers.InflateButton(field.Activity, SwitchState.Off);
			button.Click += new System.EventHandler(OnButtonClick);

			chronometer = new Chronometer(field.Activity);


			DisplayBox = ViewHelpers.InflateTextBox(host.Activity);

			ViewHelpers.DisableTextBox(DisplayBox, true);

			// Starts in the ready state, with the chronometer visible rather than the display box.
			state = Alignment.Left;

			ViewHelpers.ConfigureTab(button, this);
			ViewHelpers.ConfigureTab(chronometer, this);
			ViewHelpers.ConfigureTab(DisplayBox, this);

			ViewHelpers.SetSize(this, base.Width, ChronometerHeight);

			this.SetGravity(GravityFlags.CenterVertical);
			chronometer.Gravity = GravityFlags.Center;


			ShowChronometer(true);
			UpdateState();
		}

		void SetFormat(string format)
		{
			chronometer.Format = format;
		}

		void OnButtonClick(object sender, System.EventArgs args)
		{
			// Left goes to Right and starts timing, Right goes to Center and records the time, and
			// Center goes back to Left for another run.
			switch (state)
			{
				case Alignment.Center:
					state = Alignment.Left;
					break;

				case Alignment.Left:
					StartStopwatch();
					break;

				case Alignment.Right:
					state = Alignment.Center;
					chronometer.Stop();
					// Base was set to ElapsedRealtime at start, so the difference is the run time
					// in ms; for example 65400 ms becomes 65 s, because integer division drops the
					// fraction.
					long elapsed = SystemClock.ElapsedRealtime() - chronometer.Base;
					elapsedSeconds = (int)(elapsed / 1000);
					break;
			}

			UpdateState();
		}

		//start stop watch
		void StartStopwatch()
		{
			// Clears any earlier result so ElapsedText reads empty while the timer runs.
			elapsedSeconds = -1;
			state = Alignment.Right;
			chronometer.Base = SystemClock.ElapsedRealtime();
			chronometer.Start();
		}

		public LookupField Host
		{
			set
			{
				host = value;
				OnSizeChanged(null);
			}
		}


		int ChronometerHeight
		{
			get
			{
				return chronometer.Height;
			}
		}

		protected void OnSizeChanged(System.EventArgs args)
		{
			// chronometer is null until Attach, so size changes before then do nothing.
			if (resizing == false && chronometer != null)
			{
				resizing = true;

				RefreshLayout();

				ViewHelpers.SetMinimumHeight(this, ChronometerHeight);

				resizing = false;
			}
		}

		public string ElapsedText
		{
			get
			{
				// An empty string means no time is recorded.
				return (elapsedSeconds == -1)? "" : elapsedSeconds.ToString();
			}

			set
			{

				// A numeric value restores a stopped timer showing that many seconds; the
				// chronometer is reset but not started.
				if (!string.IsNullOrEmpty(value))
				{
					if (int.TryParse(value, out elapsedSeconds))
					{
						state = Alignment.Center;
						chronometer.Base = SystemClock.ElapsedRealtime();
						ShowChronometer(false);
					}
				}
				else
				{
					// Empty input keeps any recorded time on show, and otherwise returns to the
					// ready state.
					if (elapsedSeconds == -1)
					{
						state = Alignment.Left;
					}
					else
					{
						state = Alignment.Center;
					}
				}

				UpdateState();
			}
		}


		//****** LOGIC ******//

		public nornedex.Android.UI.TextBox DisplayBox
		{
			get
			{
				return displayBox;
			}
			set
			{
				displayBox = value;
			}
		}

		void ShowChronometer(bool showChronometer)
		{
			Android.Views.View shown = (!showChronometer) ? DisplayBox : chronometer;
			Android.Views.View hidden = (showChronometer) ? DisplayBox : chronometer;

			ViewHelpers.SetViewVisible(shown, true);
			ViewHelpers.SetViewVisible(hidden, false);

			// Zero widths with weight 50 each, out of WeightSum 100, split the row evenly between
			// the button and the visible view.
			button.LayoutParameters = new LinearLayout.LayoutParams(0, LayoutParams.WrapContent, 50);
			shown.LayoutParameters = new LinearLayout.LayoutParams(0, LayoutParams.WrapContent, 50);
			this.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
			this.WeightSum = 100;
		}

		void UpdateState()
		{
			string buttonText = "";
			string format = "";

			switch (state)
			{
				// In the stopped state the display box shows the recorded seconds in formatted
				// form.
				case Alignment.Center:
					buttonText = StringDecoder.DecodeString(90041);
					ShowChronometer(false);
					ViewHelpers.SetViewText(DisplayBox, DateFormatter.cf3e3ca3c6d000ee36be196cb249b06d2(elapsedSeconds));
					format = StringDecoder.DecodeString(90052) + DateFormatter.cf3e3ca3c6d000ee36be196cb249b06d2(elapsedSeconds) + StringDecoder.DecodeString(90057);
					break;

				case Alignment.Left:
					buttonText = StringDecoder.DecodeString(63551);
					ShowChronometer(true);
					format = StringDecoder.DecodeString(3964);
					break;

				// In the running state visibility stays as the earlier ready state left it, with
				// the chronometer shown.
				case Alignment.Right:
					buttonText = StringDecoder.DecodeString(90062);
					format = StringDecoder.DecodeString(90071);
					break;
			}

			ViewHelpers.SetViewText(button, buttonText);
			SetFormat(format);
		}

		public void RefreshLayout()
		{
		}

		internal void ResetLayout()
		{
		}

		public TextPair CreateReport()
		{
			// Only a running timer yields a report entry; every other state returns null.
			if (state == Alignment.Right)
			{
				return new TextPair() { Name = StringDecoder.DecodeString(90076) };
			}

			return null;
		}
	}
}
