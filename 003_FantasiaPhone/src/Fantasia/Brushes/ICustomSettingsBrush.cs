using System.Windows;
using FantasiaPhone;

namespace Fantasia.Brushes
{
    /// <summary>
    /// A brush that brings its own settings panel instead of the standard sliders.
    /// </summary>
    public interface ICustomSettingsBrush
    {
        FrameworkElement UserInterface { get; }

        /// <summary>
        /// Called back when the panel picks a colour.
        /// </summary>
        void SetColorChangedCallback(ColorSelectedHandler colorSelectedCallback);
    }
}
