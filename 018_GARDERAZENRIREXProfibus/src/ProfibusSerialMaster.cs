using System;
using System.IO.Ports;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Profibus master using serial connection
    /// </summary>
    public class ProfibusSerialMaster : ProfibusMaster, IProfibusSerialMaster
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProfibusSerialMaster(ProfibusTransport transport)
            : base(transport)
        {
        }

        #region IProfibusSerialMaster Members

        /// <summary>
        /// <see cref="IProfibusSerialMaster.Transport"/>
        /// </summary>
        ProfibusSerialTransport IProfibusSerialMaster.Transport
        {
            // The cast throws InvalidCastException when the master was built on a transport that
            // is not a serial transport.
            get { return (ProfibusSerialTransport)Transport; }
        }

        #endregion

        #region Static Members

        /// <summary>
        /// Create Profibus RTU master using serial port.
        /// </summary>
        /// <param name="serialPort">serial port for communication</param>
        /// <returns>Profibus master</returns>
        public static ProfibusSerialMaster CreateRtu(SerialPort serialPort)
        {
            // Checked here so the adapter is never built around a null port.
            if (serialPort == null)
            {
                throw new ArgumentNullException("invalid serialPort");
            }

            // Wraps the port so the RTU transport reads and writes through IStreamResource only.
            return CreateRtu(new SerialPortAdapter(serialPort));
        }

        /// <summary>
        /// Create Profibus RTU master using stream resource.
        /// </summary>
        /// <param name="streamResource">stream resource for communication</param>
        /// <returns>Profibus master</returns>
        public static ProfibusSerialMaster CreateRtu(IStreamResource streamResource)
        {
            if (streamResource == null)
            {
                throw new ArgumentNullException("invalid streamResource");
            }

            // Every master made by these factories uses RTU framing.
            return new ProfibusSerialMaster(new ProfibusRtuTransport(streamResource));
        }
        #endregion
    }
}
