/*
 * Tracks serial-port radios for the whole program through one lazily made instance. Refresh holds
 * a lock on GetDevices for a whole scan, so timer scans never interleave with each other or with
 * Dispose. StateChanged is raised inside that lock, on whichever thread runs the scan. A removed
 * device gets Removing while it is still listed and Removed after it has been taken out and its
 * channel closed. Dispose raises no events for the devices it clears.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Communication.BasicChannel;

namespace WELRITO.Service.DeviceService
{
    /// <summary>
    /// The radios on the serial ports: one device per port the system lists. InitDevices lists
    /// them and then looks again every second, so a radio plugged in or out later is added to or
    /// removed from GetDevices (changes come on a worker thread). Dispose stops the watch and
    /// closes the devices' channels.
    /// </summary>
    public class DeviceManager : IDisposable
    {
        /// <summary>
        /// Guards both the singleton creation and the _watch timer field, which InitDevices and
        /// Dispose share.
        /// </summary>
        private static readonly object _lock = new object();
        private static DeviceManager _instance;
        private Timer _watch;

        public static DeviceManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DeviceManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private DeviceManager()
        {
            GetDevices = new ObservableCollection<DeviceBase>();
        }

        public ObservableCollection<DeviceBase> GetDevices { get; private set; }

        public event DriverStateChangedEventHandler StateChanged;

        /// <summary>
        /// The serial port names the system lists now.
        /// </summary>
        public string[] GetComList()
        {
            return UartChannel.EnumPort();
        }

        public void InitDevices()
        {
            // The first scan runs on the caller's thread, so GetDevices is already filled when
            // InitDevices returns; later scans run on timer threads.
            Refresh();
            lock (_lock)
            {
                // A repeated InitDevices only rescans; it never starts a second timer.
                if (_watch == null)
                {
                    // Due after 1000 ms, then every 1000 ms; System.Threading.Timer may overlap
                    // callbacks when a scan runs long, and the lock in Refresh makes them wait
                    // their turn.
                    _watch = new Timer(x => Refresh(), null, 1000, 1000);
                }
            }
        }

        private void Refresh()
        {
            lock (GetDevices)
            {
                try
                {
                    var ports = GetComList();
                    // Ports are matched to devices by exact name: with ports COM3 and COM4 listed
                    // and only COM3 known, only COM4 is added.
                    foreach (var port in ports.Where(x => !GetDevices.Any(d => d.Name == x)))
                    {
                        var device = new DeviceBase(port);
                        GetDevices.Add(device);
                        OnStateChanged(device, DeviceStateChange.Added);
                    }
                    // ToList takes a snapshot, because removing from the collection while
                    // enumerating it directly would throw.
                    foreach (var device in GetDevices.Where(x => !ports.Contains(x.Name)).ToList())
                    {
                        OnStateChanged(device, DeviceStateChange.Removing);
                        GetDevices.Remove(device);
                        // The channel is closed before Removed, so handlers of Removed see it
                        // disconnected.
                        Close(device);
                        OnStateChanged(device, DeviceStateChange.Removed);
                    }
                }
                catch (Exception ex)
                {
                    // A failure ends only this scan; the timer keeps running and the next tick
                    // tries again from the current list.
                    Logger.Error("DeviceManager refresh: " + ex.Message, ex);
                }
            }
        }

        private void OnStateChanged(DeviceBase device, DeviceStateChange state)
        {
            // Handlers run on the scanning thread while the collection lock is held.
            if (StateChanged != null)
            {
                StateChanged(new DriverStateChangedEventArgs(device, state));
            }
        }

        private static void Close(DeviceBase device)
        {
            // Channels that are null or not connected are left alone.
            if (device.Channel != null && device.Channel.IsConnected)
            {
                device.Channel.Disconnect();
            }
        }

        public void Dispose()
        {
            // The timer is stopped first so later ticks cannot refill the list; _watch goes back
            // to null, so a later InitDevices on the same instance starts watching again.
            lock (_lock)
            {
                if (_watch != null)
                {
                    _watch.Dispose();
                    _watch = null;
                }
            }
            lock (GetDevices)
            {
                foreach (var device in GetDevices)
                {
                    Close(device);
                }
                GetDevices.Clear();
            }
        }
    }
}
