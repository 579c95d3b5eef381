using System.Collections.ObjectModel;

namespace Pritebex.DirectClient
{
    /// <summary>
    /// Description:
    ///     This class defines a read-only list of direct devices that
    /// notifies about changes of the underlying collection.
    /// </summary>
    public class ReadOnlyDirectDeviceList : ReadOnlyObservableCollection<DirectDevice>
    {
        /// <summary>
        /// Wraps the caller's collection without copying it, so later changes made to that
        /// collection show through here and raise change notifications.
        /// </summary>
        public ReadOnlyDirectDeviceList(ObservableCollection<DirectDevice> _list)
            : base(_list)
        {
        }
    }
}
