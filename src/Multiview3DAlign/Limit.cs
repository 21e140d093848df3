/*
 * Holds six doubles, three grouped under category T and three under R, and renders them as one
 * comma-separated line.
 */
using LotusAPI;
namespace WELDEFEN.App.Multiview3DAlign
{
    [JsonSerializable]
    public class Limit
    {
        /// <summary>
        /// The Category attribute groups properties under that heading in property-grid style
        /// editors.
        /// </summary>
        [System.ComponentModel.Category("T")]
        public double X { get; set; }

        [System.ComponentModel.Category("T")]
        public double Y { get; set; }

        [System.ComponentModel.Category("T")]
        public double Z { get; set; }

        [System.ComponentModel.Category("R")]
        public double Rx { get; set; }
        [System.ComponentModel.Category("R")]
        public double Ry { get; set; }
        [System.ComponentModel.Category("R")]
        public double Rz { get; set; }

        public override string ToString()
        {
            // Each value gets exactly three decimals in order X,Y,Z,Rx,Ry,Rz, e.g. X=1.5, rest
            // zero gives "1.500,0.000,0.000,0.000,0.000,0.000".
            return $"{X.ToString("0.000")},{Y.ToString("0.000")},{Z.ToString("0.000")},{Rx.ToString("0.000")},{Ry.ToString("0.000")},{Rz.ToString("0.000")}";
        }

    }
}
