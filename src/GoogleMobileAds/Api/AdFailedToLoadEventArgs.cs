/*
 * Event arguments carrying the text of an ad load failure in Message.
 */
namespace GoogleMobileAds.Api {
    using System;

    public class AdFailedToLoadEventArgs : EventArgs {
        public string Message {
            get;
            set;
        }
    }
}
