using System;
using Device.Common;
using Device.StandIn;

namespace DeviceMsr
{
    /// <summary>
    /// What a caller of 001 does: gets the stripe reader, opens it with a callback, starts a read and prints the
    /// result handed to the callback. The reader is the stand-in in stubs/Device, built with the result it delivers.
    /// </summary>
    class Program
    {
        class PrintingCallback : Java.Lang.Object, IMsrResultCallback
        {
            public void OnResult(int p0, int p1)
            {
                Console.WriteLine("OnResult(" + p0 + ", " + p1 + ")");
            }
        }

        static void Main()
        {
            IMsrService msr = new MsrReader(0, 7);
            Console.WriteLine("Msr_Open: " + msr.Msr_Open(new PrintingCallback()));
            Console.WriteLine("Msr_StartRead: " + msr.Msr_StartRead());
            msr.Msr_Close();
        }
    }
}
