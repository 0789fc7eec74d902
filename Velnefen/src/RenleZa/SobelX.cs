namespace RenleZa
{
    /// <summary>
    /// Horizontal Sobel kernel: the columns on the right weigh against those on the left, so it
    /// reacts to intensity changes from left to right. SobelY is its vertical twin.
    /// </summary>
    public class SobelX : Correlation
    {
        public SobelX() : base(EffectType.Sobel, new int[,] { { -1, 0, 1 }, { -2, 0, 2 }, { -1, 0, 1 } }) { }
    }
}
