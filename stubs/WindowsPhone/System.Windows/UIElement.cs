// Stand-in for the phone platform: System.Windows.UIElement, a node of the element tree with transforms and mouse events.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
	public abstract class UIElement : DependencyObject
	{
		public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible, OnVisibilityChanged));
		public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
		public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), new PropertyMetadata(null));
		public static readonly DependencyProperty RenderTransformOriginProperty = DependencyProperty.Register("RenderTransformOrigin", typeof(Point), typeof(UIElement), new PropertyMetadata(new Point()));
		public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));
		public static readonly DependencyProperty ClipProperty = DependencyProperty.Register("Clip", typeof(Geometry), typeof(UIElement), new PropertyMetadata(null));
		public static readonly DependencyProperty CacheModeProperty = DependencyProperty.Register("CacheMode", typeof(CacheMode), typeof(UIElement), new PropertyMetadata(null));

		public static readonly RoutedEvent MouseLeftButtonDownEvent = new RoutedEvent("MouseLeftButtonDown");
		public static readonly RoutedEvent MouseLeftButtonUpEvent = new RoutedEvent("MouseLeftButtonUp");
		internal static readonly RoutedEvent MouseMoveEvent = new RoutedEvent("MouseMove");
		internal static readonly RoutedEvent LostMouseCaptureEvent = new RoutedEvent("LostMouseCapture");
		internal static readonly RoutedEvent TapEvent = new RoutedEvent("Tap");
		internal static readonly RoutedEvent GotFocusEvent = new RoutedEvent("GotFocus");
		internal static readonly RoutedEvent LostFocusEvent = new RoutedEvent("LostFocus");
		internal static readonly RoutedEvent ManipulationStartedEvent = new RoutedEvent("ManipulationStarted");
		internal static readonly RoutedEvent ManipulationDeltaEvent = new RoutedEvent("ManipulationDelta");

		private readonly List<RoutedHandler> _handlers = new List<RoutedHandler>();
		private UIElement _parent;
		private bool _isLive;
		private Size _desiredSize;

		public event MouseButtonEventHandler MouseLeftButtonDown
		{
			add { AddHandler(MouseLeftButtonDownEvent, value, false); }
			remove { RemoveHandler(MouseLeftButtonDownEvent, value); }
		}

		public event MouseButtonEventHandler MouseLeftButtonUp
		{
			add { AddHandler(MouseLeftButtonUpEvent, value, false); }
			remove { RemoveHandler(MouseLeftButtonUpEvent, value); }
		}

		public event MouseEventHandler MouseMove
		{
			add { AddHandler(MouseMoveEvent, value, false); }
			remove { RemoveHandler(MouseMoveEvent, value); }
		}

		public event MouseEventHandler LostMouseCapture
		{
			add { AddHandler(LostMouseCaptureEvent, value, false); }
			remove { RemoveHandler(LostMouseCaptureEvent, value); }
		}

		public event EventHandler<GestureEventArgs> Tap
		{
			add { AddHandler(TapEvent, value, false); }
			remove { RemoveHandler(TapEvent, value); }
		}

		public event RoutedEventHandler GotFocus
		{
			add { AddHandler(GotFocusEvent, value, false); }
			remove { RemoveHandler(GotFocusEvent, value); }
		}

		public event RoutedEventHandler LostFocus
		{
			add { AddHandler(LostFocusEvent, value, false); }
			remove { RemoveHandler(LostFocusEvent, value); }
		}

		public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted
		{
			add { AddHandler(ManipulationStartedEvent, value, false); }
			remove { RemoveHandler(ManipulationStartedEvent, value); }
		}

		public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta
		{
			add { AddHandler(ManipulationDeltaEvent, value, false); }
			remove { RemoveHandler(ManipulationDeltaEvent, value); }
		}

		public Visibility Visibility
		{
			get { return (Visibility)GetValue(VisibilityProperty); }
			set { SetValue(VisibilityProperty, value); }
		}

		public double Opacity
		{
			get { return (double)GetValue(OpacityProperty); }
			set { SetValue(OpacityProperty, value); }
		}

		public Transform RenderTransform
		{
			get { return (Transform)GetValue(RenderTransformProperty); }
			set { SetValue(RenderTransformProperty, value); }
		}

		public Point RenderTransformOrigin
		{
			get { return (Point)GetValue(RenderTransformOriginProperty); }
			set { SetValue(RenderTransformOriginProperty, value); }
		}

		public bool IsHitTestVisible
		{
			get { return (bool)GetValue(IsHitTestVisibleProperty); }
			set { SetValue(IsHitTestVisibleProperty, value); }
		}

		public Geometry Clip
		{
			get { return (Geometry)GetValue(ClipProperty); }
			set { SetValue(ClipProperty, value); }
		}

		public CacheMode CacheMode
		{
			get { return (CacheMode)GetValue(CacheModeProperty); }
			set { SetValue(CacheModeProperty, value); }
		}

		/// <summary>
		/// The size the last Measure asked for (there is no layout pass: only explicit Measure calls set it).
		/// </summary>
		public Size DesiredSize
		{
			get { return _desiredSize; }
		}

		/// <summary>
		/// The element's own size: its actual width and height.
		/// </summary>
		public Size RenderSize
		{
			get { return OwnSize; }
		}

		/// <summary>
		/// The element that has the focus (Control.Focus, a tap on a TextBox), or null.
		/// </summary>
		internal static UIElement FocusedElement { get; private set; }

		/// <summary>
		/// The element holding the mouse capture, which gets the moves and the release.
		/// </summary>
		internal static UIElement MouseCaptor { get; private set; }

		internal UIElement ParentElement
		{
			get { return _parent; }
		}

		/// <summary>
		/// True while the element is part of the shown tree (the root visual or, later, the page shown).
		/// </summary>
		internal bool IsLive
		{
			get { return _isLive; }
		}

		internal virtual IEnumerable<UIElement> LogicalChildren
		{
			get { return Array.Empty<UIElement>(); }
		}

		/// <summary>
		/// The element's own size used for RenderTransformOrigin.
		/// </summary>
		internal virtual Size OwnSize
		{
			get { return new Size(); }
		}

		public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
		{
			if (routedEvent == null)
			{
				throw new ArgumentNullException(nameof(routedEvent));
			}
			if (handler != null)
			{
				_handlers.Add(new RoutedHandler(routedEvent, handler, handledEventsToo));
			}
		}

		public void RemoveHandler(RoutedEvent routedEvent, Delegate handler)
		{
			int index = _handlers.FindLastIndex(h => h.Event == routedEvent && Equals(h.Handler, handler));
			if (index >= 0)
			{
				_handlers.RemoveAt(index);
			}
		}

		public bool CaptureMouse()
		{
			UIElement previous = MouseCaptor;
			if (previous == this)
			{
				return true;
			}
			MouseCaptor = this;
			if (previous != null)
			{
				RaiseRoutedEvent(previous, LostMouseCaptureEvent, new MouseEventArgs(PhoneInput.RootPosition));
			}
			return true;
		}

		public void ReleaseMouseCapture()
		{
			if (MouseCaptor != this)
			{
				return;
			}
			MouseCaptor = null;
			RaiseRoutedEvent(this, LostMouseCaptureEvent, new MouseEventArgs(PhoneInput.RootPosition));
		}

		/// <summary>
		/// Sets DesiredSize to the size the element asks for: collapsed elements ask for nothing.
		/// </summary>
		public void Measure(Size availableSize)
		{
			_desiredSize = Visibility == Visibility.Collapsed ? new Size() : MeasureCore(availableSize);
		}

		/// <summary>
		/// Gives the element its slot. Positions still come from Canvas.Left/Top, Margin and RenderTransform.
		/// </summary>
		public void Arrange(Rect finalRect)
		{
			ArrangeCore(finalRect);
		}

		public GeneralTransform TransformToVisual(UIElement visual)
		{
			Matrix matrix = GetRootMatrix();
			if (visual != null)
			{
				matrix = Matrix.Multiply(matrix, visual.GetRootMatrix().Invert());
			}
			return new MatrixTransform { Matrix = matrix };
		}

		/// <summary>
		/// Maps a point of this element to the root of its tree: RenderTransform about RenderTransformOrigin,
		/// then Canvas.Left/Top (under a Canvas) and Margin, then the same for each parent.
		/// </summary>
		internal Matrix GetRootMatrix()
		{
			Matrix matrix = Matrix.Identity;
			for (UIElement element = this; element != null; element = element._parent)
			{
				matrix = Matrix.Multiply(matrix, element.GetLocalMatrix());
			}
			return matrix;
		}

		/// <summary>
		/// Maps a point from root coordinates to this element's coordinates; null stands for the root itself.
		/// </summary>
		internal static Point FromRoot(Point rootPoint, UIElement relativeTo)
		{
			return relativeTo == null ? rootPoint : relativeTo.GetRootMatrix().Invert().Transform(rootPoint);
		}

		/// <summary>
		/// Offset of the element within its parent, before the render transform is applied.
		/// </summary>
		internal virtual Point GetLayoutOffset()
		{
			return _parent == null ? new Point() : _parent.GetChildOffset(this);
		}

		/// <summary>
		/// Where the parent puts a child (Canvas.Left/Top under a Canvas, minus the offsets in a ScrollViewer).
		/// </summary>
		internal virtual Point GetChildOffset(UIElement child)
		{
			return new Point();
		}

		internal virtual Size MeasureCore(Size availableSize)
		{
			return new Size();
		}

		internal virtual void ArrangeCore(Rect finalRect)
		{
		}

		/// <summary>
		/// Moves the focus: LostFocus on the element that had it, then GotFocus on the new one (both bubbling).
		/// </summary>
		internal static void MoveFocusTo(UIElement element)
		{
			UIElement previous = FocusedElement;
			if (previous == element)
			{
				return;
			}
			FocusedElement = element;
			if (previous != null)
			{
				RaiseRoutedEvent(previous, LostFocusEvent, new RoutedEventArgs());
			}
			if (element != null)
			{
				RaiseRoutedEvent(element, GotFocusEvent, new RoutedEventArgs());
			}
		}

		/// <summary>
		/// Called on the element and then on its children when it joins the shown tree.
		/// </summary>
		internal void EnterLiveTree()
		{
			if (_isLive)
			{
				return;
			}
			_isLive = true;
			OnEnteredLiveTree();
			foreach (UIElement child in new List<UIElement>(LogicalChildren))
			{
				if (child._parent == this)
				{
					child.EnterLiveTree();
				}
			}
		}

		internal void LeaveLiveTree()
		{
			if (!_isLive)
			{
				return;
			}
			_isLive = false;
			foreach (UIElement child in new List<UIElement>(LogicalChildren))
			{
				child.LeaveLiveTree();
			}
			OnLeftLiveTree();
		}

		internal virtual void OnEnteredLiveTree()
		{
		}

		internal virtual void OnLeftLiveTree()
		{
		}

		internal virtual void OnParentChanged()
		{
		}

		/// <summary>
		/// Makes <paramref name="child"/> a child of this element (throws if it already has a parent).
		/// </summary>
		internal void AttachChild(UIElement child)
		{
			if (child._parent != null)
			{
				throw new InvalidOperationException("Element is already the child of another element.");
			}
			child._parent = this;
			child.OnParentChanged();
			FrameworkElement.QueueLayoutUpdated();
			if (_isLive)
			{
				child.EnterLiveTree();
			}
		}

		internal void DetachChild(UIElement child)
		{
			if (child == null || child._parent != this)
			{
				return;
			}
			child._parent = null;
			child.LeaveLiveTree();
			if (FocusedElement != null && FocusedElement.IsInSubtreeOf(child))
			{
				MoveFocusTo(null);
			}
			FrameworkElement.QueueLayoutUpdated();
		}

		/// <summary>
		/// Changed callback of single-child properties (Content, Child): the old element leaves, the new one joins.
		/// </summary>
		internal static void OnChildPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UIElement owner = (UIElement)d;
			owner.DetachChild(e.OldValue as UIElement);
			if (e.NewValue is UIElement child)
			{
				owner.AttachChild(child);
			}
		}

		/// <summary>
		/// Raises a bubbling event from <paramref name="source"/> up the parent chain: at each element the class handling
		/// (the On... methods of controls) runs first, then the handlers, skipping those not asking for handled events once
		/// the event is handled.
		/// </summary>
		internal static void RaiseRoutedEvent(UIElement source, RoutedEvent routedEvent, RoutedEventArgs e)
		{
			e.OriginalSource = source;
			for (UIElement element = source; element != null; element = element._parent)
			{
				if (!e.IsHandled)
				{
					element.OnRoutedEvent(routedEvent, e);
				}
				foreach (RoutedHandler handler in element._handlers.ToArray())
				{
					if (handler.Event == routedEvent && (!e.IsHandled || handler.HandledEventsToo))
					{
						Invoke(handler.Handler, element, e);
					}
				}
			}
		}

		/// <summary>
		/// Class handling of a routed event before the element's handlers run.
		/// </summary>
		internal virtual void OnRoutedEvent(RoutedEvent routedEvent, RoutedEventArgs e)
		{
		}

		private bool IsInSubtreeOf(UIElement ancestor)
		{
			for (UIElement element = this; element != null; element = element._parent)
			{
				if (element == ancestor)
				{
					return true;
				}
			}
			return false;
		}

		private static void OnVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FrameworkElement.QueueLayoutUpdated();
		}

		private static void Invoke(Delegate handler, object sender, RoutedEventArgs e)
		{
			try
			{
				handler.DynamicInvoke(sender, e);
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
		}

		private Matrix GetLocalMatrix()
		{
			Matrix matrix = Matrix.Identity;
			Transform transform = RenderTransform;
			if (transform != null)
			{
				Size size = OwnSize;
				Point origin = RenderTransformOrigin;
				double originX = origin.X * size.Width;
				double originY = origin.Y * size.Height;
				matrix = Matrix.Multiply(Matrix.Multiply(Matrix.CreateTranslation(-originX, -originY), transform.Value), Matrix.CreateTranslation(originX, originY));
			}
			Point offset = GetLayoutOffset();
			return Matrix.Multiply(matrix, Matrix.CreateTranslation(offset.X, offset.Y));
		}

		private sealed class RoutedHandler
		{
			public RoutedHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
			{
				Event = routedEvent;
				Handler = handler;
				HandledEventsToo = handledEventsToo;
			}

			public RoutedEvent Event { get; }

			public Delegate Handler { get; }

			public bool HandledEventsToo { get; }
		}
	}
}
