using System;
using System.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Specifies a digital output which can be remotely operated.
    /// </summary>
    public class DigitalOutput : DeviceFunction
    {
        /// <summary>
        /// Gets or sets the name of the digital output.
        /// </summary>
        public string DoName { get; set; }

        /// <summary>
        /// Gets or sets the index of the bit relatively to the starting register of the device.
        /// </summary>
        public int BitIndex { get; set; }

        /// <summary>
        /// Gets or sets the command to set the digital output from return to operated.
        /// </summary>
        public string ActiveCommand { get; set; }

        /// <summary>
        /// Gets or sets the command to set the digital output from operated to return.
        /// </summary>
        public string ReturnCommand { get; set; }

        /// <summary>
        /// Gets or sets whether the signal the digital output will return after the device return power.
        /// </summary>
        public bool IsNormallyOpen { get; set; }

        /// <summary>
        /// Backing field, so a change is reported only when the value differs.
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// Gets or sets whether the digital output at the current state..
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set 
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    NotifyPropertyChanged("IsActive");
                }
            }
        }

        public DigitalOutput(Uri doUri) : base(doUri)
        {
            
        }

        /// <summary>
        /// IsActive is left out, so a clone always starts in the inactive state.
        /// </summary>
        public DigitalOutput Clone()
        {
            return new DigitalOutput(Uri)
                {
                    DoName = DoName,
                    BitIndex = BitIndex,
                    ActiveCommand = ActiveCommand,
                    ReturnCommand = ReturnCommand,
                    IsNormallyOpen = IsNormallyOpen
                };
        }

        /// <summary>
        /// Sends the command for the requested state; IsActive is not updated here.
        /// </summary>
        public void SetDo(RemoteControlCommandExecutor executor, bool isActive)
        {
            string command = isActive ? ActiveCommand : ReturnCommand;
            executor.ExecuteComannad(command);
        }
    }
}
