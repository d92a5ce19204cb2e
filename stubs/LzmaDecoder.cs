// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA.Decoder, which NuGet does not serve.
// It keeps the two members the updater calls and hands the decoding on to SharpCompress.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    public class Decoder
    {
        private byte[] properties;

        public void SetDecoderProperties(byte[] properties)
        {
            this.properties = properties;
        }

        // As in the SDK, inSize is not used: the data ends after outSize bytes, or at the end
        // marker when outSize is -1 (size unknown).
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, object progress)
        {
            using (LzmaStream lzma = new LzmaStream(properties, inStream, -1, outSize))
            {
                lzma.CopyTo(outStream);
            }
        }
    }
}
