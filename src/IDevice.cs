/*
 * Lists the reader operations DOTR900 implements, from opening the link to handling each read.
 */
namespace SelvaVel
{
    internal interface IDevice
    {
        bool Open();
        void Close();
        void Link();
        void StartReading(bool continuous = false, bool clearDeviceMemory = true);
        void StopReading();
        bool isActive();
        void ProcessRead(string tagread);
    }

}
