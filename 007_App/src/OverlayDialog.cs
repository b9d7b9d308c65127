using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Annotation;

namespace App
{
    /// <summary>
    /// The texts and overlay of the scanner screen shown over the camera.
    /// </summary>
    public interface OverlayOptions
    {
        bool UseCustomOverlay { get; set; }
        string TopText { get; set; }
        string BottomText { get; set; }
    }

    /// <summary>
    /// Opens the scanner screen (002's ScannerActivity) with its options and gives back the codes
    /// it read when it closes.
    /// </summary>
    public class OverlayDialog : OverlayOptions
    {
        private readonly Context context;

        public OverlayDialog(Context context)
        {
            this.context = context;
        }

        public bool UseCustomOverlay { get; set; }
        public string TopText { get; set; }
        public string BottomText { get; set; }

        /// <summary>
        /// The scan ends when the screen closes: when the codes asked for are read, or when the
        /// user leaves it, confirming with every code read, cancelling with the preset it started
        /// with. The scanner takes its plain options.
        /// </summary>
        public Task<ScanStore> ScanAsync(int numUniqueScans, ScanStore preset, bool pureCode128, string existingResult, List<string> existingResults)
        {
            TaskCompletionSource<ScanStore> done = new TaskCompletionSource<ScanStore>();
            Action<ScanStore> finished = null;
            finished = delegate (ScanStore store)
            {
                ScannerActivity.ScanSucceeded -= finished;
                ScannerActivity.ScanFinished -= finished;
                done.TrySetResult(store);
            };
            ScannerActivity.ScanSucceeded += finished;
            ScannerActivity.ScanFinished += finished;
            ScannerActivity.ScanningOptions = new ScanOptions();
            ScannerActivity.UseCustomView = UseCustomOverlay;
            ScannerActivity.TopText = TopText;
            ScannerActivity.BottomText = BottomText;
            ScannerActivity.NumUniqueScans = numUniqueScans;
            ScannerActivity.DailyStore = preset;
            ScannerActivity.PureCode128 = pureCode128;
            ScannerActivity.ExistingResult = existingResult;
            ScannerActivity.ExistingResults = existingResults;
            context.StartActivity(new Intent(context, typeof(ScannerActivity)));
            return done.Task;
        }
    }
}
