/*
 * Shows a help bubble whose icon sits on the left or right, built from template parts looked up in
 * OnApplyTemplate. Title, Icon and IsRight may be set before the template exists, so each setter
 * stores its value with a flag, and OnApplyTemplate replays the flagged values onto the parts.
 * AnimateIn likewise records a pending request when its storyboard is not yet available, and
 * OnApplyTemplate starts it once the parts are found.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FantasiaPhone {
	public partial class ChatHelpControl : ContentControl {
		TextBlock textTitle;
		Image imgIcon;
		TextBlock textTap;
		ContentPresenter content;
		Storyboard animShowLeft;
		Storyboard animShowRight;
		Storyboard animNewContent;
		public ChatHelpControl() {
			InitializeComponent();
		}

		public void AnimateIn() {
			if (_isRight) {
				if (animShowRight != null) {
					animShowRight.Begin();
					_mustAnimateIn = false;
					return;
				}
			} else {
				if (animShowLeft != null) {
					animShowLeft.Begin();
					_mustAnimateIn = false;
					return;
				}
			}
			// No storyboard exists yet, so the request waits for OnApplyTemplate.
			_mustAnimateIn = true;
		}
		public void AnimateNewContent() {
			if (animNewContent != null) {
				animNewContent.Begin();
			}
		}
		bool _mustAnimateIn;
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			textTitle = (TextBlock)GetTemplateChild("textTitle");
			textTap = (TextBlock)GetTemplateChild("textTap");
			imgIcon = (Image)GetTemplateChild("imgIcon");
			content = (ContentPresenter)GetTemplateChild("content");
			animShowLeft = (Storyboard)GetTemplateChild("animShowLeft");
			animShowRight = (Storyboard)GetTemplateChild("animShowRight");
			animNewContent = (Storyboard)GetTemplateChild("animNewContent");
			if (_isRightSet) {
				UpdateIsRightView();
			}
			if (_isTitleSet) {
				textTitle.Text = _title;
			}
			if (_isSourceSet) {
				imgIcon.Source = _source;
			}
			if (_mustAnimateIn) {
				AnimateIn();
			}
		}

		/// <summary>
		/// The two layouts mirror each other: the side holding the icon gets wide margins of 94 or
		/// 105 so the text clears it, and the icon is pushed 32 past that edge.
		/// </summary>
		void UpdateIsRightView() {
			if (_isRight) {
				textTitle.Margin = new Thickness(12, 0, 94, 0);
				content.Margin = new Thickness(24, 0, 105, 0);
				textTap.Margin = new Thickness(24, 0, 105, 12);
				imgIcon.Margin = new Thickness(0, -12, -32, 0);
				imgIcon.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
			} else {
				textTitle.Margin = new Thickness(94, 0, 60, 0);
				content.Margin = new Thickness(105, 0, 24, 0);
				textTap.Margin = new Thickness(105, 0, 24, 12);
				imgIcon.Margin = new Thickness(-32, -12, 0, 0);
				imgIcon.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			}
		}
		bool _isRight;
		bool _isRightSet;
		public bool IsRight {
			get { return _isRight;}
			set {
				if (_isRight == value)
					return;
				// The flag is set only on a real change, so leaving IsRight at its default of
				// false keeps the template's own margins.
				_isRightSet = true;
				_isRight = value;
				if (content != null) {
					UpdateIsRightView();
				}
			}
		}
		string _title;
		bool _isTitleSet;
		public string Title {
			get { return _title; }
			set {
				_isTitleSet = true;
				_title = value;
				if (textTitle != null) {
					textTitle.Text = value;
				}
			}
		}
		ImageSource _source;
		bool _isSourceSet;
		public ImageSource Icon {
			get { return _source; }
			set {
				_isSourceSet = true;
				_source = value;
				if (imgIcon != null) {
					imgIcon.Source = value;
				}
			}
		}
	}
}
