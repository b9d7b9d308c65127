/*
 * Holds an Android graphics Matrix together with scalar values kept alongside it: a scale, two
 * integers, two translations, a rotation and two further floats. Each value is exposed through a
 * plain get/set property with no validation. No property rebuilds the matrix when a scalar
 * changes, so callers must keep the two in step themselves. MatrixValues copies the nine matrix
 * entries out on read and writes them into the held matrix on set. The Preserve attribute keeps
 * every member through linking even when nothing refers to it by name.
 */
using Android.Graphics;
using Preserve = Android.Runtime.PreserveAttribute;

namespace Annotation
{
    [Preserve(AllMembers = true)]
    public class MatrixTransformState
    {
        // Encapsulates both the Matrix, and the data for the Matrix

        private Matrix theMatrix;
        private float theScale;
        private int theDefaultOrientation, theCameraOrientation;
        private float theShiftX, theShiftY;
        private int theDisplayRotation;
        private float theWallpaperDepthRatio;
        private float theScaleAdjust;

        /// <summary>
        /// Stores the given matrix reference without copying it, so later changes made through the
        /// caller's reference show up here.
        /// </summary>
        public MatrixTransformState(Matrix amatrix, float ascale,
                              int adefaultorientation, int acameraorientation,
                              float ashiftx, float ashifty,
                              int adisplayrotation, float awallpaperdepthratio,
                              float ascaleadjust)
        {
            theMatrix = amatrix;
            theScale = ascale;
            theDefaultOrientation = adefaultorientation;
            theCameraOrientation = acameraorientation;
            theShiftX = ashiftx;
            theShiftY = ashifty;
            theDisplayRotation = adisplayrotation;
            theWallpaperDepthRatio = awallpaperdepthratio;
            theScaleAdjust = ascaleadjust;
        }

        /// <summary>
        /// Starts from an identity matrix via Reset, with scale 1 and every other value zero.
        /// </summary>
        public MatrixTransformState()
        {
            theMatrix = new Matrix();
            theMatrix.Reset();
            theScale = 1.0f;
            theDefaultOrientation = 0;
            theCameraOrientation = 0;
            theShiftX = 0.0f;
            theShiftY = 0.0f;
            theDisplayRotation = 0;
            theWallpaperDepthRatio = 0.0f;
            theScaleAdjust = 0.0f;
        }

        /// <summary>
        /// Exposes the held matrix object itself, so changing the returned object changes this
        /// state. It must not be set to null, because MatrixValues dereferences it.
        /// </summary>
        public Matrix Transform
        {
            get { return theMatrix; }
            set { theMatrix = value; }
        }

        /// <summary>
        /// The getter returns a fresh nine-element array, so editing that array leaves the matrix
        /// untouched. The setter needs at least nine values, since SetValues reads a full 3x3
        /// array.
        /// </summary>
        public float[] MatrixValues
        {
            get
            {
                float[] values = new float[9];
                theMatrix.GetValues(values);
                return values;
            }
            set { theMatrix.SetValues(value); }
        }

        public float Scale
        {
            get { return theScale; }
            set { theScale = value; }
        }

        /// <summary>
        /// ViewWidth reads and writes theDefaultOrientation, and ViewHeight reads and writes
        /// theCameraOrientation.
        /// </summary>
        public int ViewWidth
        {
            get { return theDefaultOrientation; }
            set { theDefaultOrientation = value; }
        }

        public int ViewHeight
        {
            get { return theCameraOrientation; }
            set { theCameraOrientation = value; }
        }

        public float TranslateX
        {
            get { return theShiftX; }
            set { theShiftX = value; }
        }

        public float TranslateY
        {
            get { return theShiftY; }
            set { theShiftY = value; }
        }

        /// <summary>
        /// Backed by the field theDisplayRotation, which the default constructor sets to 0.
        /// </summary>
        public int RotationDegrees
        {
            get { return theDisplayRotation; }
            set { theDisplayRotation = value; }
        }

        /// <summary>
        /// PivotX is backed by theWallpaperDepthRatio and PivotY by theScaleAdjust, and both start
        /// at 0 in the default constructor.
        /// </summary>
        public float PivotX
        {
            get { return theWallpaperDepthRatio; }
            set { theWallpaperDepthRatio = value; }
        }

        public float PivotY
        {
            get { return theScaleAdjust; }
            set { theScaleAdjust = value; }
        }
    }

}
