using Adorners;

namespace FantasiaPhone
{
    /// <summary>
    /// The phone has no mouse cursor: this one shows nothing and only keeps the zoom the tools read.
    /// </summary>
    public class NullCursor : ICursor
    {
        private double _zoom = 1;
        private float _oneOverZoom = 1;

        public void Show(CursorType type)
        {
        }

        public void SetSize(double width, double height)
        {
        }

        public void SetPos(double x, double y)
        {
        }

        public void SetAngle(double angleDegrees)
        {
        }

        public double Zoom
        {
            get { return _zoom; }
            set
            {
                _zoom = value;
                _oneOverZoom = (float)(1.0 / value);
            }
        }

        public float OneOverZoom
        {
            get { return _oneOverZoom; }
        }
    }
}
