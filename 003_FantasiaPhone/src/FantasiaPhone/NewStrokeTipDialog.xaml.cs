/*
 * A dialog control that hands itself to callers as its IDialog element and, when its OK button is
 * clicked, reports an OK result to listeners of Result. Its display and hide hooks do nothing.
 */
using System.Windows;
using System.Windows.Controls;

using Fantasia.Brushes;

using Fantasia.Imaging;
using System.Windows.Markup;

namespace FantasiaPhone
{ 
    public partial class NewStrokeTipDialog : UserControl, IDialog
    {
        public NewStrokeTipDialog()
        {
            InitializeComponent();

        }
        
        #region IDialog Members

        public FrameworkElement Element
        {
            get { return this; }
        }

        public event DialogResultHandler Result;

        #endregion

        public void OnDisplaying()
        {
            
        }

        public void OnHiding()
        {
            
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click is ignored; otherwise listeners receive this dialog,
            // ResultType.OK and true.
            if (Result != null)
                Result(this, ResultType.OK, true);
        }

        public bool BackKeyPressed()
        {
            return false;
        }

        public void OnDisplayed()
        {
            
        }
    }
}
