// Stand-in for the handheld's magnetic-stripe reader service (device.common IMsrService, reached over Binder on the
// device): it answers every call plainly, as a reader with no card in it would. Only a started read does work: it
// hands the result given at construction to the callback the reader was opened with.
using Device.Common;

namespace Device.StandIn
{
    public class MsrReader : Java.Lang.Object, IMsrService
    {
        readonly int resultP0;
        readonly int resultP1;
        IMsrResultCallback callback;

        public MsrReader(int p0, int p1)
        {
            resultP0 = p0;
            resultP1 = p1;
        }

        public int Msr_Open(IMsrResultCallback p0)
        {
            callback = p0;
            return 0;
        }

        public int Msr_StartRead()
        {
            callback?.OnResult(resultP0, resultP1);
            return 0;
        }

        public int Msr_Close()
        {
            callback = null;
            return 0;
        }

        public string FirmwareVersion => null;
        public bool SetPublicKey(string p0) => false;
        public byte[] Msr_Command(byte[] p0) => null;
        public MsrResult Msr_GetData(int p0) => null;
        public int Msr_StopRead() => 0;
        public bool Msr_UseEncryption(byte[] p0, byte[] p1) => false;
        public bool Msr_endFirmwareUpdate() => false;
        public byte[] Msr_getEncryptionData() => null;
        public int Msr_rdi_clear() => 0;
        public int Msr_rdi_close() => 0;
        public int Msr_rdi_enable(int p0) => 0;
        public int Msr_rdi_is_enabled() => 0;
        public int Msr_rdi_nelem() => 0;
        public int Msr_rdi_open() => 0;
        public int Msr_rdi_read(byte[] p0, int p1) => 0;
        public int Msr_rdi_write(byte[] p0, int p1) => 0;
        public bool Msr_sendFirmwareData(byte[] p0, int p1) => false;
        public bool Msr_startFirmwareUpdate() => false;
    }
}
