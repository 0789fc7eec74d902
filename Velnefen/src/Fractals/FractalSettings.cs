/*
 * Holds the numbers that define one fractal image as a serializable set of properties, each a
 * plain get and set over a private field with no checks. The two constructors differ only in
 * whether the name, C, center and scale are given; everything else keeps the field defaults.
 */
using System;

namespace FractalLibrary
{
    /// <summary>
    /// The attribute lets runtime serializers store the private fields, so renaming or retyping one
    /// changes the stored form.
    /// </summary>
    [Serializable]
    public class FractalSettings
    {
        #region Fields
        private double _realCenter = 0.0;
        private double _imgCenter = 0.0;
        private double _h = 0.0;
        private FractalColorMode _style;
        private string _name = "Fractal";
        /// <summary>
        /// Defaults used when neither a constructor nor a reader sets a value: a fixed C, scale
        /// 0.005, 512 iterations, Type -1 and A 1.0.
        /// </summary>
        private double _realC = -0.629578;
        private double _imgC = -0.41524;
        private double _scale = 0.005;
        private int _MaxIter = 512;
        private string _gradient = "";
        private int _type = -1;
        private double _a = 1.0;
        #endregion

        #region Constructors
        public FractalSettings() { }

        /// <summary>
        /// Sets only these six values; iterations, H, style, gradient, type and A keep their
        /// defaults.
        /// </summary>
        public FractalSettings(string name, double realC, double imgC, double realCenter, double imgCenter, double scale)
        {
            Name = name;
            RealCenter = realCenter;
            ImgCenter = imgCenter;
            RealC = realC;
            ImgC = imgC;
            Scale = scale;
        }
        #endregion

        #region Public Properties

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Exposes the field _MaxIter under the name Iterations.
        /// </summary>
        public int Iterations
        {
            get { return _MaxIter; }
            set { _MaxIter = value; }
        }

        public double Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        public double RealCenter
        {
            get { return _realCenter; }
            set { _realCenter = value; }
        }

        public double ImgCenter
        {
            get { return _imgCenter; }
            set { _imgCenter = value; }
        }

        public double RealC
        {
            get { return _realC; }
            set { _realC = value; }
        }

        public double ImgC
        {
            get { return _imgC; }
            set { _imgC = value; }
        }

        public double H
        {
            get { return _h; }
            set { _h = value; }
        }

        public FractalColorMode Style
        {
            get { return _style; }
            set { _style = value; }
        }

        public string Gradient
        {
            get { return _gradient; }
            set { _gradient = value; }
        }

        /// <summary>
        /// The FractalType as a number; -1 (files without it) lets the reader choose by C.
        /// </summary>
        public int Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Damping of the Newton step.
        /// </summary>
        public double A
        {
            get { return _a; }
            set { _a = value; }
        }

        #endregion
    }
}
