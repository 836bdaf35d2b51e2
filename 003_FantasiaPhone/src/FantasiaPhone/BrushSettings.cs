using Fantasia.Brushes;

namespace FantasiaPhone
{
    /// <summary>
    /// The face chosen for a brush and the settings stored for each face. Plain faces are indexed
    /// by their value (0..9), bitmap tip i by 10 + i.
    /// </summary>
    public class BrushSettings
    {
        /// <summary>
        /// 10 plain face slots plus the 14 bitmap tips.
        /// </summary>
        private const int FACE_SETTINGS_COUNT = 24;

        /// <summary>
        /// The face chosen for the brush; null until one is chosen or the brush's own first face is stored with its
        /// settings, so the brush keeps that face.
        /// </summary>
        public BrushFaceType? FaceType;
        public BrushFaceSettings[] FaceSettings = new BrushFaceSettings[FACE_SETTINGS_COUNT];
    }
}
