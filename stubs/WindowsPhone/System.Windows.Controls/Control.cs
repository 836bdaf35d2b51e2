// Stand-in for the phone platform: System.Windows.Controls.Control (appearance properties kept, templates, class handling of mouse events).
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
	/// <summary>
	/// The template is applied when the control joins the shown tree (before Loaded), or at once when a template is set
	/// on a control already shown, or by ApplyTemplate. With no Template the default style of DefaultStyleKey is looked
	/// up in Themes/generic.xaml of that type's assembly. The template's elements hang under the control; a Content or
	/// Child the control holds itself stays the control's own child.
	/// </summary>
	public abstract class Control : FrameworkElement
	{
		public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), new PropertyMetadata(null));
		public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), new PropertyMetadata(null));
		public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Control), new PropertyMetadata(new Thickness()));
		public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Control), new PropertyMetadata(new Thickness()));
		public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(20.0));
		public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Control), new PropertyMetadata(new FontFamily("Segoe WP")));
		public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(Control), new PropertyMetadata(HorizontalAlignment.Left));
		public static readonly DependencyProperty VerticalContentAlignmentProperty = DependencyProperty.Register("VerticalContentAlignment", typeof(VerticalAlignment), typeof(Control), new PropertyMetadata(VerticalAlignment.Top));
		/// <summary>
		/// IsEnabled is a plain stored value with no change callback here, so nothing is raised
		/// when it changes; the platform's Control raises IsEnabledChanged.
		/// </summary>
		public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true));
		public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), new PropertyMetadata(null, OnTemplateChanged));
		protected static readonly DependencyProperty DefaultStyleKeyProperty = DependencyProperty.Register("DefaultStyleKey", typeof(object), typeof(Control), new PropertyMetadata(null));

		private UIElement _templateRoot;
		private Dictionary<string, object> _templateNames;
		private bool _defaultStyleApplied;

		public Brush Background
		{
			get { return (Brush)GetValue(BackgroundProperty); }
			set { SetValue(BackgroundProperty, value); }
		}

		public Brush Foreground
		{
			get { return (Brush)GetValue(ForegroundProperty); }
			set { SetValue(ForegroundProperty, value); }
		}

		public Thickness BorderThickness
		{
			get { return (Thickness)GetValue(BorderThicknessProperty); }
			set { SetValue(BorderThicknessProperty, value); }
		}

		public Thickness Padding
		{
			get { return (Thickness)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
		}

		public double FontSize
		{
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		public FontFamily FontFamily
		{
			get { return (FontFamily)GetValue(FontFamilyProperty); }
			set { SetValue(FontFamilyProperty, value); }
		}

		public HorizontalAlignment HorizontalContentAlignment
		{
			get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
			set { SetValue(HorizontalContentAlignmentProperty, value); }
		}

		public VerticalAlignment VerticalContentAlignment
		{
			get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); }
			set { SetValue(VerticalContentAlignmentProperty, value); }
		}

		public bool IsEnabled
		{
			get { return (bool)GetValue(IsEnabledProperty); }
			set { SetValue(IsEnabledProperty, value); }
		}

		public ControlTemplate Template
		{
			get { return (ControlTemplate)GetValue(TemplateProperty); }
			set { SetValue(TemplateProperty, value); }
		}

		protected object DefaultStyleKey
		{
			get { return GetValue(DefaultStyleKeyProperty); }
			set { SetValue(DefaultStyleKeyProperty, value); }
		}

		internal override IEnumerable<UIElement> LogicalChildren
		{
			get
			{
				if (_templateRoot != null)
				{
					yield return _templateRoot;
				}
			}
		}

		/// <summary>
		/// Builds the template's elements if they are not built yet; true when it built them.
		/// </summary>
		public bool ApplyTemplate()
		{
			if (_templateRoot != null)
			{
				return false;
			}
			if (Template == null && !_defaultStyleApplied)
			{
				_defaultStyleApplied = true;
				DefaultStyles.Apply(this, DefaultStyleKey);
				if (_templateRoot != null)
				{
					// The style's Template was applied as it was set.
					return true;
				}
			}
			ControlTemplate template = Template;
			if (template == null)
			{
				return false;
			}
			Dictionary<string, object> names = new Dictionary<string, object>();
			UIElement root = template.LoadContent(this, names) as UIElement;
			_templateNames = names;
			if (root != null)
			{
				_templateRoot = root;
				AttachChild(root);
			}
			OnApplyTemplate();
			return true;
		}

		public virtual void OnApplyTemplate()
		{
		}

		/// <summary>
		/// Moves the focus here (LostFocus on the element that had it, then GotFocus here); false when disabled.
		/// </summary>
		public bool Focus()
		{
			// Only IsEnabled is checked here; the platform's Focus also returns false for a
			// control that is not a tab stop, is not visible or is not in the shown tree.
			if (!IsEnabled)
			{
				return false;
			}
			MoveFocusTo(this);
			return true;
		}

		protected DependencyObject GetTemplateChild(string childName)
		{
			if (_templateNames != null && childName != null && _templateNames.TryGetValue(childName, out object child))
			{
				return child as DependencyObject;
			}
			return null;
		}

		protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
		}

		protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
		}

		protected virtual void OnMouseMove(MouseEventArgs e)
		{
		}

		protected virtual void OnLostMouseCapture(MouseEventArgs e)
		{
		}

		protected virtual void OnGotFocus(RoutedEventArgs e)
		{
		}

		protected virtual void OnLostFocus(RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Only these six routed events reach class handlers in this stub; the platform's Control
		/// also calls OnKeyDown, OnKeyUp, OnMouseEnter, OnMouseLeave and other On methods.
		/// </summary>
		internal override void OnRoutedEvent(RoutedEvent routedEvent, RoutedEventArgs e)
		{
			if (routedEvent == MouseLeftButtonDownEvent)
			{
				OnMouseLeftButtonDown((MouseButtonEventArgs)e);
			}
			else if (routedEvent == MouseLeftButtonUpEvent)
			{
				OnMouseLeftButtonUp((MouseButtonEventArgs)e);
			}
			else if (routedEvent == MouseMoveEvent)
			{
				OnMouseMove((MouseEventArgs)e);
			}
			else if (routedEvent == LostMouseCaptureEvent)
			{
				OnLostMouseCapture((MouseEventArgs)e);
			}
			else if (routedEvent == GotFocusEvent)
			{
				OnGotFocus(e);
			}
			else if (routedEvent == LostFocusEvent)
			{
				OnLostFocus(e);
			}
		}

		internal override void OnEnteredLiveTree()
		{
			ApplyTemplate();
			base.OnEnteredLiveTree();
		}

		private void RemoveTemplate()
		{
			UIElement root = _templateRoot;
			_templateRoot = null;
			_templateNames = null;
			DetachChild(root);
		}

		private static void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Control control = (Control)d;
			control.RemoveTemplate();
			if (control.IsLive)
			{
				control.ApplyTemplate();
			}
		}
	}
}
