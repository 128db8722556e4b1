using System.Windows.Controls.Primitives;

namespace GARDERA.DRALAVIA.DeviceControl
{
    /// <summary>
    /// Toggle button of one digital output: checked means the contact is closed.
    /// </summary>
    public class OutputButton : ToggleButton
    {
    }
}
