using System.Windows.Controls;

namespace FanSetting
{
    /// <summary>
    /// The slider of each fan's simple mode. MainWindow uses only Slider's own members on it.
    /// </summary>
    public class FormattedSlider : Slider
    {
    }
}
