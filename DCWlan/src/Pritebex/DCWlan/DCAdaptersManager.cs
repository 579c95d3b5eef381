/*
 * Keeps the list of Wi-Fi adapters that support the DC feature and turns WLAN notifications into
 * broadcast events. The default DCAdaptersManager constructor fills an observable list from
 * FindAllSupportedAdapters and registers itself with NativeWifi, which allows one manager per
 * process and later calls RaiseDCEvent on it. Adapter arrival and removal are passed to the
 * creating thread's dispatcher, where the list is updated before BroadcastEvent fires; other
 * events are broadcast at once. Each DCAdapterImpl pairs an adapter's name and guid with its own
 * DCWlanVInterface.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;

using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;

using System.Management;
using System.Diagnostics.Tracing;
using DCWlanProfile;
using System.Net.Sockets;
using System.Xml.Serialization;

namespace Pritebex.DCWlan
{
    internal partial class DCAdapterImpl : DCAdapter
    {
        /// <summary>
        /// Adapter description, returned by both name and Description.
        /// </summary>
        private string _name;
        private Guid _guid;
        private bool _vInterface;
        private bool _supportDC;
        private DCMode _type;
        private DCWlanVInterface _wlanInterface;

        public DCAdapterImpl(string desc, Guid guid)
        {
            _name = desc;
            _guid = guid;

            // Each adapter object gets its own virtual interface for the same guid.
            _wlanInterface = new DCWlanVInterface(_guid);
        }

        // determine whether DC support from driver
        public virtual bool IsAdapterSupported()
        {
            // Delegates to the two-argument overload with this adapter's name and guid.
            return IsAdapterSupported(name, guid);
        }

        public virtual string name
        {
            get
            {
                return _name;
            }
        }

        public virtual Guid guid
        {
            get
            {
                return _guid;
            }
        }

        public virtual bool vInterface
        {
            get
            {
                return _vInterface;
            }
            set
            {
                _vInterface = value;
            }
        }

        public virtual bool supportDC
        {
            get
            {
                return _supportDC;
            }
            set
            {
                _supportDC = value;
            }
        }

        public virtual DCMode type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public virtual string Description
        {
            get
            {
                return _name;
            }
        }


        public virtual DCWlanVInterface wlanInterface
        {
            get
            {
                return _wlanInterface;
            }
        }
    }

    #region DC Adapter Manager
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComSourceInterfaces("Pritebex.DCWlan.IBroadCastEvents, DCWlan")]
    public partial class DCAdaptersManager : Component
    {
        #region Event Declaration

        // delegate for managed wpf event handler
        public delegate void MyWpfEventHandler(DCAdapterEventArgs arg);

        // for unmanaged component - com to broadcast events to clients
        public event DCEventHandler BroadcastEvent;

        #endregion

        #region Declaration
        private System.ComponentModel.Container components = null;
        private ObservableCollection<DCAdapter> _adapters; // observable collection that change as new adapter are observed
        /// <summary>
        /// Dispatcher of the constructing thread, or null when it has none; arrival and removal are
        /// then broadcast without updating _adapters.
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// Handed out by wlanAdapters, and it reflects every later change to _adapters.
        /// </summary>
        private ReadOnlyObservableCollection<DCAdapter> _ras; // read-only view of _adapters
        #endregion Declaration

        #region Constructor
        /// <summary>
        /// Only joins the container; this constructor does not build the adapter list, keep a
        /// dispatcher or register for WLAN events.
        /// </summary>
        public DCAdaptersManager(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///

            bool successState = false;
            try
            {
                container.Add(this);
                InitializeComponent();
                successState = true;
            }
            finally
            {
                if (successState == false)
                {
                    // to handle WLAN manager exception in the managed wlan manager object
                    // the consumer of this object is not responsible for calling Dispose
                    base.Dispose(true);
                }
            }
        }

        public DCAdaptersManager()
        {
            bool successState = false;
            try
            {
                InitializeComponent();



                // initialize a dispatcher so that events are transfered to Ui thread
                _dispatcher = Dispatcher.FromThread(Thread.CurrentThread);

                // find all supported adapters
                _adapters = new ObservableCollection<DCAdapter>(); DCAdapter[] adp = FindAllSupportedAdapters();
                // A null result from FindAllSupportedAdapters leaves the list empty.
                for (int i = 0; adp != null && i < adp.Length; i++)
                {
                    _adapters.Add(adp[i]);
                }

                _ras = new ReadOnlyObservableCollection<DCAdapter>(_adapters);

                // register for events
                RegisterForWlanEvents();

                successState = true;
            }
            finally
            {
                // Any throw, including the one raised when a manager already exists, disposes the
                // component before the exception leaves the constructor.
                if (successState == false)
                {
                    // to handle WLAN manager exception in the managed wlan manager object
                    // the consumer of this object is not responsible for calling Dispose
                    base.Dispose(true);
                }
            }
        }

        #endregion Constructor

        #region Destructor

        /// <summary>
        /// The container of child components is disposed first; base disposal still runs if that
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
        #endregion Destructor 

        private void InitializeComponent()
        {
            components = new Container();

        }

        /// <summary>
        /// NativeWifi keeps only the first manager; a second one in the same process gets false,
        /// and construction fails with DCException.
        /// </summary>
        private void RegisterForWlanEvents()
        {
            // register for Wlan Events - pass a copy of this instance to register
            if(NativeWifi.RegisterWlanEvents(this) ==false)
            {
               
                throw new DCException("Cannot regist for events, manager already exists!");
            }
        }

        /// <summary>
        /// The delegate is copied so that a subscriber removed between the check and the call does
        /// not leave a null to invoke.
        /// </summary>
        private void RaiseBroadcastEvent(DCEventArgs args)
        {
            DCEventHandler handler = BroadcastEvent;
            if (handler != null)
            {
                handler(this, args);
            }
        }


        /// <summary>
        /// Enumerates the adapters again on every read, unlike wlanAdapters, which returns the kept
        /// list.
        /// </summary>
        public DCAdapter[] m_adapters
        {
            get
            {
                return FindAllSupportedAdapters();
            }
        }

        public ReadOnlyObservableCollection<DCAdapter> wlanAdapters
        {
            get
            {
                return _ras;
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch: each listed adapter is removed with a remove broadcast,
        /// then every adapter found now is added with an arrival broadcast. All of these run on the
        /// caller's thread, not through the dispatcher.
        /// </summary>
        public void Reset()
        {
            // remove the dc adapters first
            while (_adapters.Count > 0)
            {
                DCAdapter a = _adapters[0];
                if (_adapters.Remove(a))
                {
                    // add remove event
                    DCEventArgs arg = new DCEventArgs(DCEventType.DC_Event_AdapterRemove, "Remove by S3S4");
                    DCAdapterEventArgs eva = new DCAdapterEventArgs(a.guid, arg);
                    RaiseBroadcastEvent(eva);
                }
            }

            DCAdapter[] da = FindAllSupportedAdapters();
            for (int i = 0; da != null && i < da.Length; i++)
            {
                DCAdapter adp = da[i];
                // The list is empty at this point, so this check only skips an adapter that the
                // enumeration returned twice.
                if (_adapters.Contains(adp) == false)
                {
                    _adapters.Add(adp);

                    // add arrival event
                    DCEventArgs arg = new DCEventArgs(DCEventType.DC_Event_AdapterArrival, "Add by Resume");
                    DCAdapterEventArgs eva = new DCAdapterEventArgs(adp.guid, arg);
                    RaiseBroadcastEvent(eva);

                }
            }

        }

        #region Callbacks for events
        /// <summary>
        /// NativeWifi.RaiseDCEvent calls this while holding its mutex, for event types inside its
        /// range. Arrival and removal go to _AdapterEventHandler on the dispatcher thread so the
        /// observable list changes there; everything else is broadcast now on the calling thread.
        /// </summary>
        internal void RaiseDCEvent(Guid id, DCEventType type, Object description)
        {
            DCEventArgs args = new DCEventArgs(type, description);
            if (_dispatcher != null)
            {
                if (type == DCEventType.DC_Event_AdapterArrival || type == DCEventType.DC_Event_AdapterRemove)
                {
                    DCAdapterEventArgs adpargs = new DCAdapterEventArgs(id, args);
                    _dispatcher.BeginInvoke(DispatcherPriority.Normal, new MyWpfEventHandler(this._AdapterEventHandler), adpargs);
                }
                else
                {
                    RaiseBroadcastEvent(args);
                }

            }
            else
            {
                // Without a dispatcher, even arrival and removal are broadcast as plain
                // DCEventArgs and the list is left unchanged.
                RaiseBroadcastEvent(args);
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread. For an arrival it enumerates again and adds the first
        /// unlisted adapter with the event's guid; for a removal it drops the first listed adapter
        /// with that guid. The event is broadcast afterwards in either case, even when nothing
        /// matched.
        /// </summary>
        internal void _AdapterEventHandler(DCAdapterEventArgs arg)
        {
            if (arg.type == DCEventType.DC_Event_AdapterArrival)
            {
                DCAdapter[] da = FindAllSupportedAdapters();
                for (int i = 0; da != null && i < da.Length; i++)
                {
                    if (_adapters.Contains(da[i]) == false)
                    {
                        if (da[i].guid == arg.adapterId)
                        {
                            _adapters.Add(da[i]);
                            break;
                        }
                    }
                }
            }
            else if (arg.type == DCEventType.DC_Event_AdapterRemove)
            {
                for (int i = 0; i < _adapters.Count; i++)
                {
                    if (_adapters[i].guid == arg.adapterId)
                    {
                        _adapters.RemoveAt(i);
                        break;
                    }
                }
            }

            RaiseBroadcastEvent(arg);
        }
        #endregion Callbacks
    }
    #endregion

}
