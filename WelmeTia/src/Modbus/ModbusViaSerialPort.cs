/*
 * Wraps two serial ports, one on the slave side and one on the client side, and republishes each
 * port's six notifications as public events of this class. The constructor subscribes private
 * handlers to both ports. Each handler passes the original sender and event arguments unchanged to
 * the matching public event, so subscribers receive the port instance as sender. No port is
 * opened, configured or written in this class; it only relays notifications and inherits
 * everything else from ModbusBase.
 */
using System;
using static WelmeTia.Modbus.ModbusMessage;

namespace WelmeTia.Modbus
{
    public class ModbusViaSerialPort : ModbusBase, IDisposable
    {


        /// <summary>
        /// Slave-side port, created with the instance and never replaced because the property has
        /// no setter; its events feed the OnSlaveCOMPort events.
        /// </summary>
        protected IO.Ports.SerialPort SlavePort { get; } = new IO.Ports.SerialPort();

        /// <summary>
        /// Client-side port, created the same way; its events feed the OnClientCOMPort events.
        /// </summary>
        protected IO.Ports.SerialPort ClientPort { get; } = new IO.Ports.SerialPort();


        public ModbusViaSerialPort() : base()
        {
            // Subscriptions are made once per instance, and no code in this class removes them, so
            // they stay attached for the object's lifetime.
            SlavePort.OnCOMPortDataReceived += SlavePort_OnCOMPortDataReceived;
            SlavePort.OnCOMPortReadingTimeOut += SlavePort_OnCOMPortReadingTimeOut;
            SlavePort.OnCOMPortCommunicating += SlavePort_OnCOMPortCommunicating;
            SlavePort.OnCOMPortGeneralError += SlavePort_OnCOMPortGeneralError;
            SlavePort.OnCOMPortInvalidOperationError += SlavePort_OnCOMPortInvalidOperationError;
            SlavePort.OnCOMPortIOError += SlavePort_OnCOMPortIOError;

            // The client port gets the same six subscriptions, each pointed at a client binder
            // instead of a slave one.
            ClientPort.OnCOMPortDataReceived += ClientPort_OnCOMPortDataReceived;
            ClientPort.OnCOMPortReadingTimeOut += ClientPort_OnCOMPortReadingTimeOut;
            ClientPort.OnCOMPortCommunicating += ClientPort_OnCOMPortCommunicating;
            ClientPort.OnCOMPortGeneralError += ClientPort_OnCOMPortGeneralError;
            ClientPort.OnCOMPortInvalidOperationError += ClientPort_OnCOMPortInvalidOperationError;
            ClientPort.OnCOMPortIOError += ClientPort_OnCOMPortIOError;
        }

        #region Dispose
        /// <summary>
        /// Set on the first Dispose call so that later calls skip the body.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Only flips disposedValue on the first call; the disposing flag is not consulted, so the
        /// explicit and finalizer paths behave the same.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
            Dispose(disposing: true);
            // Tells the runtime not to run a finalizer for this object once it has been disposed
            // explicitly.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Interface
        /// <summary>
        /// Slave-side events are raised by the Port Binder handlers with the SerialPort as sender,
        /// and stay null until something subscribes.
        /// </summary>
        public event EventHandler<EventArgs>? OnSlaveCOMPortDataReceived;
        public event EventHandler<EventArgs>? OnSlaveCOMPortReadingTimeOut;
        public event EventHandler<IO.Ports.SerialPort.ComPortCommunicationEventArgs>? OnSlaveCOMPortCommunicating;
        public event EventHandler<IO.Ports.SerialPort.ComPortGeneralErrorEventArgs>? OnSlaveCOMPortGeneralError;
        public event EventHandler<IO.Ports.SerialPort.ComPortGeneralErrorEventArgs>? OnSlaveCOMPortInvalidOperationError;
        public event EventHandler<IO.Ports.SerialPort.ComPortGeneralErrorEventArgs>? OnSlaveCOMPortIOError;

        /// <summary>
        /// Client-side counterparts, fed from ClientPort in the same way.
        /// </summary>
        public event EventHandler<EventArgs>? OnClientCOMPortDataReceived;
        public event EventHandler<EventArgs>? OnClientCOMPortReadingTimeOut;
        public event EventHandler<IO.Ports.SerialPort.ComPortCommunicationEventArgs>? OnClientCOMPortCommunicating;
        public event EventHandler<IO.Ports.SerialPort.ComPortGeneralErrorEventArgs>? OnClientCOMPortGeneralError;
        public event EventHandler<IO.Ports.SerialPort.ComPortGeneralErrorEventArgs>? OnClientCOMPortInvalidOperationError;
        public event EventHandler<IO.Ports.SerialPort.ComPortGeneralErrorEventArgs>? OnClientCOMPortIOError;
        #endregion

        #region Port Binder
        /// <summary>
        /// Each binder uses a null-conditional Invoke, so an event with no subscribers is skipped
        /// without error, and the sender and arguments pass through unchanged.
        /// </summary>
        private void SlavePort_OnCOMPortIOError(object? sender, IO.Ports.SerialPort.ComPortGeneralErrorEventArgs e)
        {
            OnSlaveCOMPortIOError?.Invoke(sender, e);
        }

        private void SlavePort_OnCOMPortInvalidOperationError(object? sender, IO.Ports.SerialPort.ComPortGeneralErrorEventArgs e)
        {
            OnSlaveCOMPortInvalidOperationError?.Invoke(sender, e);
        }

        private void SlavePort_OnCOMPortGeneralError(object? sender, IO.Ports.SerialPort.ComPortGeneralErrorEventArgs e)
        {
            OnSlaveCOMPortGeneralError?.Invoke(sender, e);
        }

        private void SlavePort_OnCOMPortCommunicating(object? sender, IO.Ports.SerialPort.ComPortCommunicationEventArgs e)
        {
            OnSlaveCOMPortCommunicating?.Invoke(sender, e);
        }

        private void SlavePort_OnCOMPortReadingTimeOut(object? sender, EventArgs e)
        {
            OnSlaveCOMPortReadingTimeOut?.Invoke(sender, e);
        }

        private void SlavePort_OnCOMPortDataReceived(object? sender, EventArgs e)
        {
            OnSlaveCOMPortDataReceived?.Invoke(sender, e);
        }

        /// <summary>
        /// The client binders mirror the slave binders one for one, differing only in which public
        /// event they raise.
        /// </summary>
        private void ClientPort_OnCOMPortIOError(object? sender, IO.Ports.SerialPort.ComPortGeneralErrorEventArgs e)
        {
            OnClientCOMPortIOError?.Invoke(sender, e);
        }

        private void ClientPort_OnCOMPortInvalidOperationError(object? sender, IO.Ports.SerialPort.ComPortGeneralErrorEventArgs e)
        {
            OnClientCOMPortInvalidOperationError?.Invoke(sender, e);
        }

        private void ClientPort_OnCOMPortGeneralError(object? sender, IO.Ports.SerialPort.ComPortGeneralErrorEventArgs e)
        {
            OnClientCOMPortGeneralError?.Invoke(sender, e);
        }

        private void ClientPort_OnCOMPortCommunicating(object? sender, IO.Ports.SerialPort.ComPortCommunicationEventArgs e)
        {
            OnClientCOMPortCommunicating?.Invoke(sender, e);
        }

        private void ClientPort_OnCOMPortReadingTimeOut(object? sender, EventArgs e)
        {
            OnClientCOMPortReadingTimeOut?.Invoke(sender, e);
        }

        private void ClientPort_OnCOMPortDataReceived(object? sender, EventArgs e)
        {
            OnClientCOMPortDataReceived?.Invoke(sender, e);
        }
        #endregion

    }
}
