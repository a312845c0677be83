/*
 * Xamarin.Forms view whose public Fire methods raise its loaded and failed events.
 */
using System;

using Xamarin.Forms;

namespace JalneTix.Controls
{
    public class AdmobView : View
    {
        public event EventHandler OnLoaded;
        public event EventHandler OnFailed;

        public void FireLoadedEvent()
        {
            // Does nothing when no handler is subscribed.
            OnLoaded?.Invoke(this, EventArgs.Empty);

        }

        public void FireFailedEvent()
        {
            OnFailed?.Invoke(this, EventArgs.Empty);
        }
    }
}
