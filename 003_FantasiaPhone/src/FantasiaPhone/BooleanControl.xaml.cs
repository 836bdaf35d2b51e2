/*
 * Check box whose Title setter stores the text and copies it into the textTitle element of its
 * layout.
 */
namespace FantasiaPhone
{
	using System.Windows;
	using System.Windows.Controls;

	public partial class BooleanControl : CheckBox
	{
        private string _title;

		public BooleanControl()
		{
			this.InitializeComponent();
		}

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                this.textTitle.Text = _title;
            }
        }
    }
}
