/*
 * Holds angle, position and size for IAdornedObject in auto-properties with no other behaviour; as
 * explicit implementations, they are reachable only through the interface.
 */
using Adorners;

namespace Adorners {
    /// <summary>
    /// A dummy adorned object
    /// </summary>
    public class DummyAdornedObject : IAdornedObject {

        #region IAdornedObject Members

        double IAdornedObject.Angle { get; set; }

        double IAdornedObject.X { get; set; }

        double IAdornedObject.Y { get; set; }

        double IAdornedObject.ObjectWidth { get; set; }

        double IAdornedObject.ObjectHeight { get; set; }

        #endregion
    }
}
