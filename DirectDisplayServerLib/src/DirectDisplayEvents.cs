/*
 * The event halves of the type-library import: each role's event interface, which ties the
 * DirectDisplayEvent event to its dispatch interface and provider, and the other half of each
 * provider, which binds the event to its add_/remove_ methods and unadvises every helper when the
 * provider goes away.
 */
namespace DirectDisplayServerLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Marks the event interface that pairs the sink's dispatch interface with its provider class,
    /// hidden from type-library browsers and not exposed to COM.
    /// </summary>
    [ComEventInterface(typeof(_IDirectDisplaySinkEvents), typeof(_IDirectDisplaySinkEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _IDirectDisplaySinkEvents_Event
    {
        event _IDirectDisplaySinkEvents_DirectDisplayEventEventHandler DirectDisplayEvent;
    }

    /// <summary>
    /// Same pairing as the sink interface, for the source role.
    /// </summary>
    [ComEventInterface(typeof(_IDirectDisplaySourceEvents), typeof(_IDirectDisplaySourceEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _IDirectDisplaySourceEvents_Event
    {
        event _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler DirectDisplayEvent;
    }

    internal sealed partial class _IDirectDisplaySinkEvents_EventProvider
    {
        /// <summary>
        /// Explicit implementation, so subscribing or unsubscribing through the event interface
        /// calls this provider's add_DirectDisplayEvent or remove_DirectDisplayEvent.
        /// </summary>
        event _IDirectDisplaySinkEvents_DirectDisplayEventEventHandler _IDirectDisplaySinkEvents_Event.DirectDisplayEvent
        {
            add { add_DirectDisplayEvent(value); }
            remove { remove_DirectDisplayEvent(value); }
        }

        /// <summary>
        /// Tears down under the provider's lock. A null connection point means no advise happened
        /// or teardown already ran, so a second call returns at once.
        /// </summary>
        private void Finalize()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    return;
                // Each helper's cookie is unadvised before the connection point itself is
                // released.
                foreach (_IDirectDisplaySinkEvents_SinkHelper helper in m_aEventSinkHelpers)
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                // Decrements the runtime callable wrapper's reference count. Nulling both fields
                // afterwards makes the next call return early.
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }

    internal sealed partial class _IDirectDisplaySourceEvents_EventProvider
    {
        event _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler _IDirectDisplaySourceEvents_Event.DirectDisplayEvent
        {
            add { add_DirectDisplayEvent(value); }
            remove { remove_DirectDisplayEvent(value); }
        }

        /// <summary>
        /// Same teardown as the sink provider, for the source helpers.
        /// </summary>
        private void Finalize()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    return;
                foreach (_IDirectDisplaySourceEvents_SinkHelper helper in m_aEventSinkHelpers)
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}
