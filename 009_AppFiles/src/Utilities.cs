using System;
using System.Collections;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content.Res;

using System.Runtime.InteropServices;


namespace App.Files
{
    /// <summary>
    /// Starts the external activity as soon as it is constructed. The other members return fixed
    /// values or do nothing.
    /// </summary>
    public class AppLauncher : IDisposable
    {
        JniClassCache classCache;

        public AppLauncher(Activity activity, string barcodeValue)
        {
            var intent = new Intent();
            intent.SetPackage("com.google.android.apps.maps");

            intent.PutExtra("BarcodeValidation", barcodeValue);

            // Request code 20 comes back in the activity's OnActivityResult and identifies this
            // launch's result there.
            activity.StartActivityForResult(intent, 20);
        }

        public bool IsAvailable
        {
            get { return false;
                }
        }

        public double Scale
        {
            get { return 0; }
            set { }
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public double Offset
        {
            get { return 0; }
            set { }
        }

        public void SendCommand(string command)
        {
        }

        public void SetPosition(string command, double first, double second)
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void SetMode(int mode)
        {
        }

        public void Flush()
        {
        }

        public void Open()
        {
        }

        public void Close()
        {
        }

        public void Update()
        {
        }

        public void Initialize()
        {
        }

        public void Release()
        {
        }

        public void Connect()
        {
        }

        public void Refresh()
        {
            SendCommand(string.Empty);
        }

        public void Disconnect()
        {
            ReleaseCache();
        }

        /// <summary>
        /// Shared by Disconnect and Dispose. It only clears the field, so calling it again changes
        /// nothing further.
        /// </summary>
        void ReleaseCache()
        {
            if (classCache != null)
            {
                classCache = null;
            }
        }


        public void Dispose()
        {
            ReleaseCache();
        }

        public void ProcessArgs(string[] args, int start)
        {
            Refresh();
        }

        public void ProcessArgsRange(string[] args, int start, int count)
        {
            Refresh();
        }

        public void Reload()
        {
        }

        public void SetValue(string command, double value)
        {
            // Scale always reads 0, so 0 is the value passed as the second number.
            SetPosition(command, value, Scale);
        }
    }

    class JniClassCache
    {
        public JniClassCache()
        {
        }

        /// <summary>
        /// Looked up once, during the type's static initialization.
        /// </summary>
        static IntPtr callbackClass = JNIEnv.FindClass("android/accounts/AccountManagerCallback");
    }

    /// <summary>
    /// Each entry is a copy of one process's data taken at snapshot time, and it is not refreshed
    /// afterward.
    /// </summary>
    public class ProcessEntry
    {
        string exeName;
        IntPtr handle;
        int threadCount;
        int basePriority;

        [DllImport("toolhelp.dll")]
        public static extern IntPtr CreateToolhelp32Snapshot(uint flags, uint processId);

        [DllImport("toolhelp.dll")]
        public static extern int CloseToolhelp32Snapshot(IntPtr handle);

        [DllImport("toolhelp.dll")]
        public static extern int Process32First(IntPtr handle, byte[] entryBuffer);

        [DllImport("toolhelp.dll")]
        public static extern int Process32Next(IntPtr handle, byte[] entryBuffer);

        [DllImport("coredll.dll")]
        private static extern IntPtr OpenProcess(int flags, bool inheritHandle, int processId);

        [DllImport("coredll.dll")]
        private static extern bool TerminateProcess(IntPtr processHandle, uint exitCode);

        [DllImport("coredll.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        const int SnapshotProcess = 2;
        const int SnapshotNoHeaps = 0x40000000;
        const int Success = 1;
        const int InvalidHandleValue = -1;

        public ProcessEntry()
        {
        }

        private ProcessEntry(IntPtr processHandle, string processExeName,
            int processThreadCount, int processBasePriority)
        {
            handle = processHandle;
            exeName = processExeName;
            threadCount = processThreadCount;
            basePriority = processBasePriority;
        }

        public override string ToString()
        {
            return exeName;
        }



        public int BasePriority
        {
            get { return basePriority; }
        }

        public int ThreadCountValue
        {
            get { return threadCount; }
        }

        public IntPtr Handle
        {
            get { return handle; }
        }

        public string ExeName
        {
            get { return exeName; }
        }

        public int PriorityClass
        {
            get { return basePriority; }
        }

        public void Kill()
        {
            // The stored handle holds the snapshot's process id and is passed as the id to open.
            IntPtr process = OpenProcess(1, false, (int)handle);
            // Only -1 counts as a failed open here.
            if (process != new IntPtr(-1))
            {
                // The terminate result is not checked, and the opened handle is closed either way.
                TerminateProcess(process, 0);
                CloseHandle(process);
            }
        }

        public static bool ContainsExeName(string name)
        {
            foreach (ProcessEntry process in GetProcesses())
            {
                // Suffix match using culture-sensitive, case-sensitive comparison. An empty name
                // matches the first entry, and a null name throws. Each call takes a fresh
                // snapshot.
                if (process.ExeName.EndsWith(name))
                {
                    return true;
                }
            }
            return false;
        }

        public static ProcessEntry[] GetProcesses()
        {
            var processes = new ArrayList();

            IntPtr snapshot = CreateToolhelp32Snapshot(4, 0);
            // Zero or any negative value, including -1, is treated as failure and ends in the
            // exception below.
            if ((int)snapshot > 0)
            {
                try
                {
                    ProcessEntryRecord entry = new ProcessEntryRecord();
                    byte[] processInfoBytes = entry.CreateBuffer();
                    int result = Process32First(snapshot, processInfoBytes);
                    // The walk stops at the first call that returns anything other than 1.
                    while (result == Success)
                    {
                        // All records come from one reused buffer, so each entry's values are
                        // copied out before Process32Next overwrites it.
                        var record = new ProcessEntryRecord(processInfoBytes);
                        // The handle argument carries the process id, and base priority comes from
                        // Reserved1 at offset 556.
                        ProcessEntry process = new ProcessEntry(
                            new IntPtr((int)record.ProcessIdentifier),
                            record.ExeFileName,
                            (int)record.ThreadCountValue,
                            (int)record.ReservedValue);
                        int index = processes.Add(process);
                        result = Process32Next(snapshot,
                            processInfoBytes);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure becomes a plain Exception that carries only the inner message.
                    throw new Exception("Error retrieving processes: " + ex.Message);
                }

                CloseToolhelp32Snapshot(snapshot);
                return (ProcessEntry[])processes.ToArray(typeof(ProcessEntry));
            }
            throw new Exception("Error retrieving processes: Could not create snapshot.");
        }

        /// <summary>
        /// Decodes the native process entry by fixed byte offsets rather than by a marshalled
        /// struct.
        /// </summary>
        private class ProcessEntryRecord
        {
            const int SizeOffset = 0;
            const int UsageCountOffset = 4;
            const int ProcessIdOffset = 8;
            const int DefaultHeapIdOffset = 12;
            const int ModuleIdOffset = 16;
            const int ThreadCountOffset = 20;
            const int ParentProcessIdOffset = 24;
            const int PriorityClassBaseOffset = 28;
            const int FlagsOffset = 32;
            const int ExeFileOffset = 36;
            const int Reserved1Offset = 556;
            const int Reserved2Offset = 560;
            /// <summary>
            /// Layout totals 564 bytes: 36 bytes of fixed fields, then 520 for the file name
            /// (offsets 36 to 555), then Reserved1 at 556 and Reserved2 at 560, each 4 bytes.
            /// </summary>
            const int EntrySize = 564;
            const int MaxPath = 260;

            public uint Size;
            public uint UsageCount;
            public uint ProcessId;
            public uint DefaultHeapId;
            public uint ModuleId;
            public uint ThreadCount;
            public uint ParentProcessId;
            public long PriorityClassBase;
            public uint Flags;
            public string ExeFileRaw;
            public uint Reserved1;
            public uint Reserved2;

            public ProcessEntryRecord()
            {
            }

            public ProcessEntryRecord(byte[] buffer)
            {
                Size = ReadUInt32(buffer, 0);
                UsageCount = ReadUInt32(buffer, 4);
                ProcessId = ReadUInt32(buffer, 8);
                DefaultHeapId = ReadUInt32(buffer, 12);
                ModuleId = ReadUInt32(buffer, 16);
                ThreadCount = ReadUInt32(buffer, 20);
                ParentProcessId = ReadUInt32(buffer, 24);
                // The 4-byte value is widened into the long field.
                PriorityClassBase = ReadUInt32(buffer, 28);
                Flags = ReadUInt32(buffer, 32);
                // Decodes 260 bytes as UTF-16, so at most 130 characters, taken from offsets 36 to
                // 295.
                ExeFileRaw = ReadString(buffer, 36, MaxPath);
                Reserved1 = ReadUInt32(buffer, Reserved1Offset);
                Reserved2 = ReadUInt32(buffer, Reserved2Offset);
            }

            private static uint ReadUInt32(byte[] buffer, int offset)
            {
                // Reads in the machine's byte order.
                return BitConverter.ToUInt32(buffer, offset);
            }

            private static void WriteInt32(byte[] buffer, int offset, int value)
            {
                byte[] bytes = BitConverter.GetBytes(value);
                Buffer.BlockCopy(bytes, 0, buffer, offset, bytes.Length);
            }

            private static string ReadString(byte[] buffer, int offset, int length)
            {
                return Encoding.Unicode.GetString(buffer, offset, length);
            }

            public byte[] CreateBuffer()
            {
                byte[] result = new byte[EntrySize];
                // The size field goes into the first 4 bytes before the first Process32First call,
                // as the snapshot functions expect.
                WriteInt32(result, 0, EntrySize);
                return result;
            }

            public string ExeFileName
            {
                // Keeps text up to the first NUL. If the decoded text has no NUL, IndexOf gives -1
                // and Substring throws.
                get { return ExeFileRaw.Substring(0, ExeFileRaw.IndexOf('\0')); }
            }

            public ulong ProcessIdentifier
            {
                get { return ProcessId; }
            }

            public ulong ReservedValue
            {
                get { return Reserved1; }
            }

            public ulong ThreadCountValue
            {
                get { return ThreadCount; }
            }
        }
    }
}
