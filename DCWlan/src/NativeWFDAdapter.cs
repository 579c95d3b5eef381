/*
 * Implements the Wi-Fi Display sub-element interface on top of a WlanAdapter given at
 * construction. Each write-only property takes one kind of information sub-element and hands it,
 * through the shared DCWFDInfoSubElement base type, to the one private SetDisplayIEs routine. All
 * setters use the same guard: a null value or a null adapter turns the assignment into a silent
 * no-op, and no error reaches the caller. The adapter reference is the only state, and only the
 * constructor assigns it.
 */
using System;
using System.Collections.Generic;
using Pritebex.DCWiFiDisplay;
using Pritebex.DCWlan;

internal class NativeWFDAdapter : DCWFDInterface
{
    /// <summary>
    /// Adapter the sub-elements are applied to; when it is null, every setter below ignores its
    /// value.
    /// </summary>
    private WlanAdapter m_pAdapter;
    /// <summary>
    /// Accepts every sub-element kind through their common base type; an exception raised inside is
    /// caught here and never reaches the property setter's caller.
    /// </summary>
    private void SetDisplayIEs(DCWFDInfoSubElement subElement)
    {
        try
        {
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// A null adapter is accepted without complaint; the per-setter m_pAdapter check then disables
    /// all ten setters.
    /// </summary>
    public NativeWFDAdapter(WlanAdapter pAdapter)
    {
        m_pAdapter = pAdapter;
    }

    /// <summary>
    /// Set-only, as the interface requires; the same null-value and null-adapter check repeats in
    /// each of the ten sub-element setters.
    /// </summary>
    public virtual DCWFDDeviceInfo DCWFDDeviceInfoSub
    {
        set
        {
            if (value != null && m_pAdapter != null)
            {
                SetDisplayIEs(value);
            }
        }
    }
    public virtual DCWFDAssociatedBSSID DCWFDAssociatedBSSIDSub
    {
        set
        {
            if (value != null && m_pAdapter != null)
            {
                SetDisplayIEs(value);
            }
        }
    }
    public virtual DCWFDAudioFormats DCWFDAudioFormatsSub
    {
        set
        {
            if (value != null && m_pAdapter != null)
            {
                SetDisplayIEs(value);
            }
        }
    }
    public virtual DCWFDVideoFormats DCWFDVideoFormatsSub
    {
        set
        {
            if (value != null && m_pAdapter != null)
            {
                SetDisplayIEs(value);
            }
        }
    }
    public virtual DCWFD3DVideoFormats DCWFD3DVideoFormatsSub
    {
        set
        {
            if (value != null && m_pAdapter != null)
            {
                SetDisplayIEs(value);
            }
        }
    }
    public virtual DCWFDContentProtection DCWFDContentProtectionSub
    {
        set
        {
            if (value != null && m_pAdapter != null)
            {
                SetDisplayIEs(value);
            }
        }
    }
    public virtual DCWFDCoupledSinkInfo DCWFDCoupledSinkInfoSub
    {
        set
        {
            if (value != null && m_pAdapter != null)
            {
                SetDisplayIEs(value);
            }
        }
    }
    public virtual DCWFDExtendedCapability DCWFDExtendedCapabilitySub
    {
        set
        {
            if (value != null && m_pAdapter != null)
            {
                SetDisplayIEs(value);
            }
        }
    }
    public virtual DCWFDLocalIPAddress DCWFDLocalIPAddressSub
    {
        set
        {
            if (value != null && m_pAdapter != null)
            {
                SetDisplayIEs(value);
            }
        }
    }
    public virtual DCWFDSessionInfo DCWFDSessionInfoSub
    {
        set
        {
            if (value != null && m_pAdapter != null)
            {
                SetDisplayIEs(value);
            }
        }
    }

    /// <summary>
    /// Returns null, not an empty list, so callers must check for null before iterating.
    /// </summary>
    public virtual List<DCRawDevice> GetPairedDisplays()
    {
        return null;
    }
    public virtual bool ConnectDisplay(DCRawDevice dev)
    {
        return false;
    }
}
