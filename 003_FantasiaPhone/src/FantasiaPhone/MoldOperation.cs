using System.Windows;
using FantasiaPhone.Brushes;

namespace FantasiaPhone
{
    /// <summary>
    /// Informacao de pincel que vem do lado de fora do molde: operacoes de viewport, pincel atual, etc.
    /// </summary>
    public class MoldOperation
    {
        /// <summary>
        /// Estimated size of one instance, to be used when sizing buffers of stored operations.
        /// </summary>
        public const int APPROXIMATE_SIZE_BYTES = 44;

        public MoldOperationFunction Function;

        //parameters for MoldOperation
        public float OneOverZoom;
        public Point PosRelativeToFrame;
        public Point PosRelativeToImage;
        public int DisplaceX;
        public int DisplaceY;
        public DisplacementBrushMode BrushMode;
        public float MultiplyFactor;

        /// <summary>
        /// Only Function is set here; every other field keeps its default until the caller fills it
        /// in.
        /// </summary>
        public MoldOperation(MoldOperationFunction function)
        {
            Function = function;
        }
    }
}
