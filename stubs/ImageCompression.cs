// Stand-in for an outside PSD library (namespace PhotoshopFile), written for this program's callers:
// the compression of a PSD image plane as stored in the file (Raw planes or PackBits RLE rows).
namespace PhotoshopFile
{
	public enum ImageCompression
	{
		Raw = 0,
		Rle = 1,
		Zip = 2,
		ZipPrediction = 3
	}
}
