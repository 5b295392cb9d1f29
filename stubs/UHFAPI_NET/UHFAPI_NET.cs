// Stand-in for UHFAPI_NET, the .NET SDK of the handheld UHF RFID reader, which can't be had here.
// The reader itself is a device and is not rebuilt: the tags in its field are the EPCs in the
// environment variable UHFAPI_FIELD, separated by spaces or commas; unset, no reader is attached.
// Only the members that SelvaVel.DOTR900 uses are here.
using System;
using System.Threading;

namespace UHFAPI_NET
{
    public class UHFAPI_NET
    {
        public delegate void InventoryEPCDispacher(String epc);
        public delegate void R900TriggerHandler(bool trigger_on);
        public delegate void BeginEventDispacher(String cmd);
        public delegate void EndEventDispacher(String cmd);
        public delegate void LinkLostEventHandler();
        public delegate void PlatformPowerResumeEventHandler();

        public event InventoryEPCDispacher evtInventoryEPC;
        public event LinkLostEventHandler evtLinkLost;
        public event PlatformPowerResumeEventHandler evtPlatformPowerResume;
        // Declared only: nothing in the project acts on the trigger or on command begin and end.
#pragma warning disable CS0067
        public event R900TriggerHandler evtR900TriggerEvent;
        public event BeginEventDispacher evtCmdBegin;
        public event EndEventDispacher evtCmdEnd;
#pragma warning restore CS0067

        public struct structMASK
        {
            public int mskBits;
        }
        public struct structTAG_OP_PARAM
        {
            public int single_tag;
            public int QuerySelected;
            public int timeout;
            public structMASK mask;
        }

        private readonly object _sync = new object();
        private Boolean _open;
        private Timer _timer;
        private object _run;

        public void UHFAPI_HWND_EX(int hwnd, int msg) { }

        public bool UHFAPI_Open()
        {
            lock (_sync) { _open = Field() != null; }
            return _open;
        }
        public void UHFAPI_Close()
        {
            lock (_sync) { UHFAPI_Stop(); _open = false; }
        }
        public bool UHFAPI_IsOpen() { return _open; }

        /// <summary>
        /// Reports the field's first tag when single_tag is 1; otherwise every tag, then the field
        /// again about every 100 ms until UHFAPI_Stop or UHFAPI_Close.
        /// </summary>
        public void UHFAPI_Inventory(structTAG_OP_PARAM param, bool option)
        {
            lock (_sync)
            {
                if (!_open) return;
                UHFAPI_Stop();
                String[] field = Field();
                if (param.single_tag == 1)
                {
                    if (field.Length > 0) Report(field[0]);
                    return;
                }
                foreach (String epc in field) Report(epc);
                _run = new object();
                _timer = new Timer(ReadFieldAgain, _run, 100, 100);
            }
        }
        public void UHFAPI_Stop()
        {
            lock (_sync)
            {
                _run = null;
                if (_timer != null) _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// What the handheld does on its own, called only by tests: the link drops.
        /// </summary>
        public void DropLink()
        {
            if (evtLinkLost != null) evtLinkLost();
        }
        /// <summary>
        /// What the handheld does on its own, called only by tests: the platform wakes from suspend.
        /// </summary>
        public void ResumePower()
        {
            if (evtPlatformPowerResume != null) evtPlatformPowerResume();
        }

        private void ReadFieldAgain(object run)
        {
            // A tick that was already due when the read stopped finds another run, or none.
            lock (_sync)
            {
                if (run != _run) return;
                foreach (String epc in Field()) Report(epc);
            }
        }
        private void Report(String epc)
        {
            if (evtInventoryEPC != null) evtInventoryEPC(epc);
        }
        private static String[] Field()
        {
            String field = Environment.GetEnvironmentVariable("UHFAPI_FIELD");
            return field == null ? null : field.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
