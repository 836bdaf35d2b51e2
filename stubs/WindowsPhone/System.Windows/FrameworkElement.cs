// Stand-in for the phone platform: System.Windows.FrameworkElement (size without layout, names, resources, Loaded).
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;

namespace System.Windows
{
	public abstract class FrameworkElement : UIElement
	{
		// The phone frame: the size of an element with no Width/Height and no parent.
		internal const double FrameWidth = 480;
		internal const double FrameHeight = 800;

		public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN, OnSizePropertyChanged));
		public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN, OnSizePropertyChanged));
		public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), new PropertyMetadata(new Thickness()));
		public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
		public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
		public static readonly DependencyProperty CursorProperty = DependencyProperty.Register("Cursor", typeof(Cursor), typeof(FrameworkElement), new PropertyMetadata(null));
		public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), new PropertyMetadata(null));
		public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), new PropertyMetadata(null, OnStyleChanged));

		// While XAML is being loaded no element gets a size: the code-behind fields are not assigned yet.
		[ThreadStatic]
		private static int s_sizeEventsSuspended;

		// Elements with LayoutUpdated handlers, and whether a raise of it is queued.
		private static readonly List<FrameworkElement> s_layoutListeners = new List<FrameworkElement>();
		private static bool s_layoutUpdateQueued;

		private EventHandler _layoutUpdated;

		private Dictionary<string, object> _nameScope;
		private ResourceDictionary _resources;
		private bool _hasSize;
		private Size _size;

		public event RoutedEventHandler Loaded;

		public event RoutedEventHandler Unloaded;

		public event SizeChangedEventHandler SizeChanged;

		/// <summary>
		/// There is no layout pass: it is raised through the dispatcher, once, after elements joined or left a tree or
		/// changed size or visibility, on every shown element that has handlers.
		/// </summary>
		public event EventHandler LayoutUpdated
		{
			add
			{
				if (_layoutUpdated == null && value != null)
				{
					s_layoutListeners.Add(this);
				}
				_layoutUpdated += value;
				QueueLayoutUpdated();
			}
			remove
			{
				_layoutUpdated -= value;
				if (_layoutUpdated == null)
				{
					s_layoutListeners.Remove(this);
				}
			}
		}

		public Style Style
		{
			get { return (Style)GetValue(StyleProperty); }
			set { SetValue(StyleProperty, value); }
		}

		public double Width
		{
			get { return (double)GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}

		public double Height
		{
			get { return (double)GetValue(HeightProperty); }
			set { SetValue(HeightProperty, value); }
		}

		/// <summary>
		/// Width when set, else the parent's actual width, else the phone frame's.
		/// </summary>
		public double ActualWidth
		{
			get { return GetActualSize().Width; }
		}

		public double ActualHeight
		{
			get { return GetActualSize().Height; }
		}

		public Thickness Margin
		{
			get { return (Thickness)GetValue(MarginProperty); }
			set { SetValue(MarginProperty, value); }
		}

		public HorizontalAlignment HorizontalAlignment
		{
			get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); }
			set { SetValue(HorizontalAlignmentProperty, value); }
		}

		public VerticalAlignment VerticalAlignment
		{
			get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); }
			set { SetValue(VerticalAlignmentProperty, value); }
		}

		public Cursor Cursor
		{
			get { return (Cursor)GetValue(CursorProperty); }
			set { SetValue(CursorProperty, value); }
		}

		public string Name
		{
			get { return (string)GetValue(NameProperty); }
			set { SetValue(NameProperty, value); }
		}

		public object Tag
		{
			get { return GetValue(TagProperty); }
			set { SetValue(TagProperty, value); }
		}

		public DependencyObject Parent
		{
			get { return ParentElement; }
		}

		public ResourceDictionary Resources
		{
			get
			{
				if (_resources == null)
				{
					_resources = new ResourceDictionary { Owner = this };
				}
				return _resources;
			}
			set
			{
				_resources = value;
				if (value != null)
				{
					value.Owner = this;
				}
			}
		}

		/// <summary>
		/// The resources if any were created, for look-ups that must not create them.
		/// </summary>
		internal ResourceDictionary ExistingResources
		{
			get { return _resources; }
		}

		internal override Size OwnSize
		{
			get { return GetActualSize(); }
		}

		/// <summary>
		/// Looks the name up in the name scope of the nearest element (this one or a parent) that owns one, which is the
		/// root filled by XAML loading.
		/// </summary>
		public object FindName(string name)
		{
			FrameworkElement owner = FindNameScopeOwner();
			if (owner != null && name != null && owner._nameScope.TryGetValue(name, out object value))
			{
				return value;
			}
			return null;
		}

		/// <summary>
		/// Registers a name in the nearest name scope, creating one on this element if there is none.
		/// </summary>
		public void RegisterName(string name, object scopedElement)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("A name is required.", nameof(name));
			}
			FrameworkElement owner = FindNameScopeOwner() ?? this;
			if (owner._nameScope == null)
			{
				owner._nameScope = new Dictionary<string, object>();
			}
			if (owner._nameScope.TryGetValue(name, out object existing) && existing != scopedElement)
			{
				throw new ArgumentException("The name '" + name + "' is already registered in this name scope.");
			}
			owner._nameScope[name] = scopedElement;
		}

		/// <summary>
		/// Makes this element own a name scope (the root of a XAML load).
		/// </summary>
		internal void CreateNameScope()
		{
			if (_nameScope == null)
			{
				_nameScope = new Dictionary<string, object>();
			}
		}

		internal static void QueueLayoutUpdated()
		{
			if (s_layoutUpdateQueued || s_layoutListeners.Count == 0)
			{
				return;
			}
			s_layoutUpdateQueued = true;
			Dispatcher.Current.BeginInvoke(RaiseLayoutUpdated);
		}

		protected virtual Size MeasureOverride(Size availableSize)
		{
			double width = 0;
			double height = 0;
			foreach (UIElement child in LogicalChildren)
			{
				child.Measure(availableSize);
				width = Math.Max(width, child.DesiredSize.Width);
				height = Math.Max(height, child.DesiredSize.Height);
			}
			return new Size(width, height);
		}

		protected virtual Size ArrangeOverride(Size finalSize)
		{
			return finalSize;
		}

		/// <summary>
		/// Width/Height where set, else what MeasureOverride asks for; Margin added.
		/// </summary>
		internal override Size MeasureCore(Size availableSize)
		{
			Thickness margin = Margin;
			Size inner = new Size(Math.Max(0, availableSize.Width - margin.Left - margin.Right), Math.Max(0, availableSize.Height - margin.Top - margin.Bottom));
			double width = Width;
			double height = Height;
			if (double.IsNaN(width) || double.IsNaN(height))
			{
				Size measured = MeasureOverride(new Size(double.IsNaN(width) ? inner.Width : width, double.IsNaN(height) ? inner.Height : height));
				width = double.IsNaN(width) ? measured.Width : width;
				height = double.IsNaN(height) ? measured.Height : height;
			}
			return new Size(width + margin.Left + margin.Right, height + margin.Top + margin.Bottom);
		}

		internal override void ArrangeCore(Rect finalRect)
		{
			ArrangeOverride(new Size(finalRect.Width, finalRect.Height));
		}

		internal static void SuspendSizeEvents()
		{
			s_sizeEventsSuspended++;
		}

		internal static void ResumeSizeEvents()
		{
			s_sizeEventsSuspended--;
		}

		internal Size GetActualSize()
		{
			double width = Width;
			double height = Height;
			if (double.IsNaN(width) || double.IsNaN(height))
			{
				Size parentSize = ParentElement is FrameworkElement parent ? parent.GetActualSize() : new Size(FrameWidth, FrameHeight);
				if (double.IsNaN(width))
				{
					width = parentSize.Width;
				}
				if (double.IsNaN(height))
				{
					height = parentSize.Height;
				}
			}
			return new Size(width, height);
		}

		/// <summary>
		/// Raises SizeChanged when the actual size differs from the last one raised (or was never raised), then does the
		/// same for the children, whose size may follow this one.
		/// </summary>
		internal void UpdateActualSize()
		{
			if (s_sizeEventsSuspended > 0)
			{
				return;
			}
			Size size = GetActualSize();
			if (!_hasSize || size != _size)
			{
				Size previousSize = _size;
				_hasSize = true;
				_size = size;
				SizeChanged?.Invoke(this, new SizeChangedEventArgs(previousSize, size) { OriginalSource = this });
				QueueLayoutUpdated();
			}
			foreach (UIElement child in new List<UIElement>(LogicalChildren))
			{
				if (child is FrameworkElement element && element.ParentElement == this)
				{
					element.UpdateActualSize();
				}
			}
		}

		internal override void OnParentChanged()
		{
			UpdateActualSize();
		}

		private static void RaiseLayoutUpdated()
		{
			s_layoutUpdateQueued = false;
			foreach (FrameworkElement element in s_layoutListeners.ToArray())
			{
				if (element.IsLive)
				{
					element._layoutUpdated?.Invoke(element, EventArgs.Empty);
				}
			}
		}

		private static void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(e.NewValue as Style)?.ApplyTo((FrameworkElement)d);
		}

		/// <summary>
		/// Loaded comes through the dispatcher, as on the phone, so handlers added just after the element joined still get it.
		/// </summary>
		internal override void OnEnteredLiveTree()
		{
			Dispatcher.BeginInvoke(() =>
			{
				if (IsLive)
				{
					Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
				}
			});
		}

		internal override void OnLeftLiveTree()
		{
			Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
		}

		internal override Point GetLayoutOffset()
		{
			Point offset = base.GetLayoutOffset();
			Thickness margin = Margin;
			return new Point(offset.X + margin.Left, offset.Y + margin.Top);
		}

		private FrameworkElement FindNameScopeOwner()
		{
			for (UIElement element = this; element != null; element = element.ParentElement)
			{
				if (element is FrameworkElement frameworkElement && frameworkElement._nameScope != null)
				{
					return frameworkElement;
				}
			}
			return null;
		}

		private static void OnSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((FrameworkElement)d).UpdateActualSize();
		}
	}
}
