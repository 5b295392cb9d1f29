/*
 * Wraps the UHF reader library as one device object. The library's inventory callback passes each
 * read tag ID into a DeviceMemory, which dedupes and counts it, and then the Changed event fires.
 * A separate timer raises TickChanged at a fixed interval, whether or not tags are read.
 * StartReading clears memory, opens the device and starts an inventory, and the first successful
 * Open subscribes handlers that close the device on link loss or power resume.
 */
using System;
using SelvaVel.Model;
using UHFAPI_NET;

namespace SelvaVel
{
    public class DOTR900 : SingletonBaseClass<DOTR900>, IDevice
    {
        public delegate void ProcessReadEventHandler();
        public delegate void DTR900ReadTagEventHandler(String tag);
        public delegate void DTR900LinkLostEventHandler();
        public delegate void DTR900PowerResumeEventHandler();

        System.Timers.Timer tickerChange;

        Model.DeviceMemory _memory;
        UHFAPI_NET.UHFAPI_NET _R900APP;
        /// <summary>
        /// Set by the first successful Open so the library events are subscribed only once; without
        /// it each reopen would add another Close handler.
        /// </summary>
        Boolean _localHandlersConfigured;
        public DOTR900()
        {
            _memory = new Model.DeviceMemory();
            tickerChange = new System.Timers.Timer();

            // Reading R900APP here creates the library object, and every EPC it reports then flows
            // through ProcessRead into memory and the Changed event.
            R900APP.evtInventoryEPC += new UHFAPI_NET.UHFAPI_NET.InventoryEPCDispacher(this.ProcessRead);

            ConfigTickerChangeElapseTime();
            tickerChange.Elapsed += OnTickChanged;
        }

        public UHFAPI_NET.UHFAPI_NET R900APP
        {
            get
            {
                if (_R900APP == null)
                    _R900APP = new UHFAPI_NET.UHFAPI_NET();

                return _R900APP;
            }
        }
        public Model.DeviceMemory Memory
        {
            get { return _memory; }
        }

        public bool Open()
        {
            Link();
            if (R900APP.UHFAPI_Open())
            {
                // The first successful Open subscribes these handlers; later opens keep them.
                ConfigLocalHandlers();
                return true;
            }
            return false;
        }
        public void Close() { R900APP.UHFAPI_Close(); }
        public void Link() { R900APP.UHFAPI_HWND_EX(0x00000000, 0x00000000); }
        public void StartReading(Boolean continuous = false, Boolean clearDeviceMemory = true)
        {
            // Clearing runs before Open, so stale tags are dropped even if opening fails; LastTag
            // becomes null, which isLastTagValid reports as false.
            if (clearDeviceMemory)
            {
                _memory.ClearLastTag(); _memory.ClearTagList();
            }

            // If Open returns false no inventory starts, and StartReading returns nothing to
            // signal it.
            if (Open())
                R900APP.UHFAPI_Inventory(InventoryParameter(continuous), false);
        }
        public void StopReading() { R900APP.UHFAPI_Stop(); }
        public Boolean isActive() { return R900APP.UHFAPI_IsOpen(); }

        public void ProcessRead(String tagread)
        {
            // Memory is updated before listeners hear Changed, so handlers already see the new
            // LastTag and counts.
            _memory.ProcessRead(tagread);
            OnChanged();
        }

        public void ConfigTickerChangeElapseTime(Int32 seconds = 1)
        {
            // Seconds become milliseconds, e.g. 2 gives 2000; zero or a negative value makes the
            // Timer reject the interval with ArgumentException.
            tickerChange.Interval = seconds * 1000;
        }
        public void StartTickerChange() { tickerChange.Enabled = true; }
        public void StopTickerChange() { tickerChange.Enabled = false; }

        private ProcessReadEventHandler _changedEventHandler;
        private ProcessReadEventHandler _tickChangedEventHandler;

        public event ProcessReadEventHandler Changed
        {
            add { _changedEventHandler += value; }
            remove { _changedEventHandler -= value; }
        }
        public event ProcessReadEventHandler TickChanged
        {
            add { _tickChangedEventHandler += value; }
            remove { _tickChangedEventHandler -= value; }
        }
        private void OnChanged()
        {
            if (_changedEventHandler != null)
                _changedEventHandler();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread when no synchronizing object
        /// is set, so TickChanged listeners run off the caller's thread.
        /// </summary>
        private void OnTickChanged(object source, System.Timers.ElapsedEventArgs e)
        {
            if (_tickChangedEventHandler != null)
                _tickChangedEventHandler();
        }

        private UHFAPI_NET.UHFAPI_NET.structTAG_OP_PARAM InventoryParameter(Boolean continuous = false)
        {
            UHFAPI_NET.UHFAPI_NET.structTAG_OP_PARAM tag_options = new UHFAPI_NET.UHFAPI_NET.structTAG_OP_PARAM();
            // Continuous mode maps to single_tag 0 and a one-shot read to 1.
            tag_options.single_tag = continuous ? 0 : 1;
            tag_options.QuerySelected = 0;
            tag_options.timeout = 0;

            tag_options.mask.mskBits = 0;

            return tag_options;
        }
        private void ConfigLocalHandlers()
        {
            if (_localHandlersConfigured) return;
            _localHandlersConfigured = true;
            R900APP.evtR900TriggerEvent += new UHFAPI_NET.UHFAPI_NET.R900TriggerHandler(this.R900TriggerHandler);
            R900APP.evtCmdBegin += new UHFAPI_NET.UHFAPI_NET.BeginEventDispacher(R900CommandBegin);
            R900APP.evtCmdEnd += new UHFAPI_NET.UHFAPI_NET.EndEventDispacher(R900CommandEnd);
            R900APP.evtLinkLost += new UHFAPI_NET.UHFAPI_NET.LinkLostEventHandler(R900APP_evtLinkLost);
            R900APP.evtPlatformPowerResume += new UHFAPI_NET.UHFAPI_NET.PlatformPowerResumeEventHandler(R900APP_evtPlatformPowerResume);
        }

        /// <summary>
        /// Each call adds another library subscription alongside ProcessRead, so registering the
        /// same method twice invokes it twice per read.
        /// </summary>
        public void ReadTagEvent(DTR900ReadTagEventHandler readTagEventMethod)
        {
            R900APP.evtInventoryEPC += new UHFAPI_NET.UHFAPI_NET.InventoryEPCDispacher(readTagEventMethod.Invoke);
        }
        public void LinkLostEvent(DTR900LinkLostEventHandler linkLostEventMethod)
        {
            R900APP.evtLinkLost += new UHFAPI_NET.UHFAPI_NET.LinkLostEventHandler(linkLostEventMethod.Invoke);
        }
        public void PowerResumeEvent(DTR900PowerResumeEventHandler powerResumeEventMethod)
        {
            R900APP.evtPlatformPowerResume += new UHFAPI_NET.UHFAPI_NET.PlatformPowerResumeEventHandler(powerResumeEventMethod.Invoke);
        }

        internal void R900TriggerHandler(bool trigger_on)
        {
        }
        internal void R900CommandBegin(String cmd) { }
        internal void R900CommandEnd(String cmd) { }
        /// <summary>
        /// Once ConfigLocalHandlers has run, a lost link closes the device; the next StartReading
        /// reopens it through Open.
        /// </summary>
        private void R900APP_evtLinkLost()
        {
            Close();
        }
        private void R900APP_evtPlatformPowerResume()
        {
            Close();
        }

    }
}
