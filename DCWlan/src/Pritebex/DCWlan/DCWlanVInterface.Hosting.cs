using System;

namespace Pritebex.DCWlan
{
    partial class DCWlanVInterface
    {
        /// <summary>
        /// Finds how this adapter can host a network: the OS hosted network (recorded for its
        /// events, and whether it was already on), else the vendor IHV extension, which answers
        /// its allowed channel list query.
        /// </summary>
        private unsafe void CheckIHVExtension()
        {
            _win7Support = m_pAdapter.IsHostedNetworkCapable();
            if (_win7Support)
            {
                _hostedNetworkAlreadyEnabled = m_pAdapter.IsHostedNetworkEnabled();
                NativeWifi.RegisterAdapterHostedNetworkEvents(this);
            }
            else
            {
                byte* buf = (byte*)Module1.@new(64);
                Module1.memset(buf, 0, 64);
                _ihvExtension = m_pAdapter.WlanGetOid(0xFFA40002u, buf, 64) == 0;
                Module1.delete(buf);
            }
        }

        /// <summary>Whether this adapter can run a soft AP.</summary>
        public bool softAPSupport
        {
            get { return _win7Support || _ihvExtension; }
        }

        /// <summary>
        /// Every adapter event: the P2P peer list and the host interface are updated first, then
        /// ProcessEvent subscribers get it.
        /// </summary>
        private void _wlanIntfEventHandler(DCEventArgs arg)
        {
            WpaWlanAdapter p2p = _p2pInterface as WpaWlanAdapter;
            if (p2p != null)
            {
                p2p.UpdateP2PPeerList(arg);
            }
            if (_hostInterface != null && _hostInterface.ProcessEvent(arg))
            {
                _mode = _hostInterface.p2pMode;
                OnPropertyChanged("mode");
            }
            raise_ProcessEvent(this, arg);
        }
    }
}
