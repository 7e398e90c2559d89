/*
 * NeedlePosition is a mutable X, Y, Z coordinate triple, and its public constructor sets all three
 * values at once.
 */
namespace WelmeTia.Devices.AS
{
    public class NeedlePosition
    {
        private NeedlePosition()
        {

        }
        public NeedlePosition(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
