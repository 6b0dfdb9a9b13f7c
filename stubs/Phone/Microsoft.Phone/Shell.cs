// Stand-in for Microsoft.Phone.Shell (the application service with its four lifetime events, which
// a host raises, and the application bar whose buttons and menu items a host or test clicks),
// Microsoft.Phone.Tasks (the composed e-mail, SMS and store review are printed) and
// Microsoft.Phone.Net.NetworkInformation (the machine's network state, which a host may set off).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell {
    public enum IdleDetectionMode {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs {
    }

    public class ActivatedEventArgs : EventArgs {
    }

    public class DeactivatedEventArgs : EventArgs {
    }

    public class ClosingEventArgs : EventArgs {
    }

    public class PhoneApplicationService {
        public PhoneApplicationService() {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>
        /// The lifetime events fire only when a host calls these Raise methods, not from the system
        /// as on the phone.
        /// </summary>
        public void RaiseLaunching() {
            if (this.Launching != null) {
                this.Launching(this, new LaunchingEventArgs());
            }
        }

        public void RaiseActivated() {
            if (this.Activated != null) {
                this.Activated(this, new ActivatedEventArgs());
            }
        }

        public void RaiseDeactivated() {
            if (this.Deactivated != null) {
                this.Deactivated(this, new DeactivatedEventArgs());
            }
        }

        public void RaiseClosing() {
            if (this.Closing != null) {
                this.Closing(this, new ClosingEventArgs());
            }
        }
    }

    public class ApplicationBar {
        public IList Buttons { get; } = new List<object>();

        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarIconButton {
        public string Text { get; set; }

        public bool IsEnabled { get; set; } = true;

        public event EventHandler Click;

        /// <summary>Input from a host or test; a disabled button takes no tap.</summary>
        public void RaiseClick() {
            if (this.IsEnabled && this.Click != null) {
                this.Click(this, EventArgs.Empty);
            }
        }
    }

    public class ApplicationBarMenuItem {
        public string Text { get; set; }

        public event EventHandler Click;

        public void RaiseClick() {
            if (this.Click != null) {
                this.Click(this, EventArgs.Empty);
            }
        }
    }
}

namespace Microsoft.Phone.Tasks {
    public class EmailComposeTask {
        public string To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public void Show() {
            Console.WriteLine("email: to=" + this.To + "; subject=" + this.Subject + "; body=" + this.Body);
        }
    }

    public class SmsComposeTask {
        public string Body { get; set; }

        public void Show() {
            Console.WriteLine("sms: " + this.Body);
        }
    }

    public class MarketplaceReviewTask {
        public void Show() {
            Console.WriteLine("store review");
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation {
    public static class DeviceNetworkInformation {
        private static bool? _Available;

        public static bool IsNetworkAvailable {
            // Unlike the phone's read-only property, this one has a setter. Once a value is set,
            // it replaces the machine's network state for the rest of the run, since a bool cannot
            // put the field back to null.
            get { return _Available ?? System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable(); }
            set { _Available = value; }
        }
    }
}
