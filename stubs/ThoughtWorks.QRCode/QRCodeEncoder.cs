// Stand-in for ThoughtWorks.QRCode's encoder, which NuGet does not serve. It keeps only the
// members that clsPrintPOS calls; the QR encoding itself is done by the NuGet package QRCoder.
using System.Drawing;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { ALPHA_NUMERIC, NUMERIC, BYTE }
        public enum ERROR_CORRECTION { L, M, Q, H }

        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;
        public int QRCodeScale { get; set; } = 4;
        public int QRCodeVersion { get; set; } = 7;

        /// <summary>
        /// Encodes the text at QRCodeVersion (0 lets the size follow the text) and draws each
        /// module as a QRCodeScale-pixel square; a text too long for that version throws.
        /// </summary>
        public Bitmap Encode(string content)
        {
            QRCodeGenerator.ECCLevel ecc = (QRCodeGenerator.ECCLevel)(int)QRCodeErrorCorrect;
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, ecc, false, false, QRCodeGenerator.EciMode.Default, QRCodeVersion > 0 ? QRCodeVersion : -1))
            {
                int nModules = data.ModuleMatrix.Count;
                Bitmap bmp = new Bitmap(nModules * QRCodeScale, nModules * QRCodeScale);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    for (int y = 0; y < nModules; y++)
                    {
                        for (int x = 0; x < nModules; x++)
                        {
                            if (data.ModuleMatrix[y][x])
                            {
                                g.FillRectangle(Brushes.Black, x * QRCodeScale, y * QRCodeScale, QRCodeScale, QRCodeScale);
                            }
                        }
                    }
                }
                return bmp;
            }
        }
    }
}
