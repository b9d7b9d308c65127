// Stand-in for the camera barcode scanner (a customised ZXing scanner fragment and its options): there is no camera
// here, so no code is ever read and no torch lights. It keeps what the scanner screen hands it and gives back the
// stores it was given. It takes the part's ScanStore, so 002_Annotation compiles it into its own assembly.
using System;
using System.Collections.Generic;

namespace Annotation
{
    public class ScanOptions
    {
        public bool? AutoRotate { get; set; }
    }

    public class ScannerFragment : Android.Support.V4.App.Fragment
    {
        private readonly ScanStore readyStore;

        public ScannerFragment(Action<ScanStore> scanned, ScanOptions options, int numUniqueScans, ScanStore dailyStore, bool pureCode128, string existingResult)
            : this(scanned, options, numUniqueScans, dailyStore, pureCode128, existingResult, null)
        {
        }

        public ScannerFragment(Action<ScanStore> scanned, ScanOptions options, int numUniqueScans, ScanStore dailyStore, bool pureCode128, string existingResult, List<string> existingResults)
        {
            NumUniqueScans = numUniqueScans;
            DailyStore = dailyStore;
            PureCode128 = pureCode128;
            ExistingResult = existingResult;
            readyStore = new ScanStore(existingResult);
        }

        public Android.Views.View CustomOverlayView { get; set; }
        public bool UseCustomView { get; set; }
        public string TopText { get; set; }
        public string BottomText { get; set; }
        public int NumUniqueScans { get; set; }
        public ScanStore DailyStore { get; set; }
        public bool PureCode128 { get; set; }
        public string ExistingResult { get; set; }

        /// <summary>The day's store the scans go into.</summary>
        public ScanStore BaseStore
        {
            get { return DailyStore; }
        }

        /// <summary>This session's result: what it started with, as no camera adds to it.</summary>
        public ScanStore ReadyStore
        {
            get { return readyStore; }
        }

        /// <summary>Switches the torch: with no camera, there is none.</summary>
        public void HandleFlipButton(bool useFlash)
        {
        }

        /// <summary>Reads the camera's frame now: with no camera, nothing is read and no result is reported.</summary>
        public void HandleDoneButton()
        {
        }
    }
}
