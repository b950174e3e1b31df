using System;
using System.Drawing;
using System.IO;
using Masslets.ImageProcess;

namespace Thumbnail
{
  // Thumbnail IN OUT WIDTH HEIGHT QUALITY: writes IN stretched to WIDTH x HEIGHT as a JPEG.
  class Program
  {
    static void Main(string[] args)
    {
      Image image = Converters.byteArrayToImage(File.ReadAllBytes(args[0]));
      Image thumb = Converters.StretchImage(image, int.Parse(args[2]), int.Parse(args[3]));
      // QUALITY is parsed as long to match the parameter type of imageToJpegByteArray.
      Byte[] jpeg = Converters.imageToJpegByteArray(thumb, long.Parse(args[4]));
      // OUT is written only after decoding, stretching and encoding have all succeeded, so a
      // failing step leaves no file.
      File.WriteAllBytes(args[1], jpeg);
      Console.WriteLine("{0} bytes", jpeg.Length);
    }
  }
}
