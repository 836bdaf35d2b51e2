using System.Windows;

namespace Fantasia.Imaging
{
    /// <summary>
    /// A panel a page shows over its content: the page calls OnDisplaying before showing it,
    /// OnDisplayed once it is shown and OnHiding when it goes, and passes it the Back key first.
    /// </summary>
    public interface IDialog
    {
        FrameworkElement Element { get; }

        event DialogResultHandler Result;

        void OnDisplaying();
        void OnDisplayed();
        void OnHiding();

        /// <summary>
        /// True when the dialog used the key itself.
        /// </summary>
        bool BackKeyPressed();
    }
}
