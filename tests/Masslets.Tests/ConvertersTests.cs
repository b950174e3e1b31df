/*
 * Tests the Converters helpers by round trips: structures to bytes and back, images through PNG
 * and JPEG bytes, stretching, and unmanaged memory read through an int address. Tests taking an
 * int address share the one page in Page: they write it with Marshal, then read it through
 * Converters.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Runtime.InteropServices;
using Masslets.ImageProcess;
using Xunit;

namespace Masslets.Tests
{
  public class ConvertersTests
  {
    /// <summary>
    /// Fields of different sizes, so the byte form must carry the layout's padding too.
    /// </summary>
    struct Pair { public int A; public short B; public long C; }

    [DllImport("libc")]
    static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);
    // The int pointer forms need an address below 2 GiB: one page, mapped once.
    static readonly int Page = checked((int)mmap(new IntPtr(0x10000000), new UIntPtr(4096), 3, 0x22, -1, IntPtr.Zero).ToInt64());

    [Fact]
    public void StructureToBytesAndBack()
    {
      // C exceeds 32 bits, so a round trip that kept only the low half would fail.
      Pair p = new Pair { A = 1, B = -2, C = 3L << 40 };
      byte[] bytes = Converters.StructureToByteArray(p);
      Assert.Equal(Converters.SizeOf(p), bytes.Length);
      Assert.Equal(p, (Pair)Converters.ByteArrayToStructure(bytes, new Pair()));
    }

    [Fact]
    public void ReadsUnmanagedMemoryThroughIntPointer()
    {
      Pair p = new Pair { A = 7, B = 8, C = 9 };
      Marshal.StructureToPtr(p, new IntPtr(Page), false);
      Assert.Equal(p, (Pair)Converters.GetStructure(Page, new Pair()));
      byte[] data = new byte[5];
      Converters.Copy(Page, data);
      // A occupies the first four bytes little-endian (7,0,0,0); the fifth byte is the low byte of
      // B.
      Assert.Equal(new byte[] { 7, 0, 0, 0, 8 }, data);
    }

    [Fact]
    public void ImageToPngAndBack()
    {
      Bitmap b = new Bitmap(3, 2);
      b.SetPixel(2, 1, Color.Red);
      Bitmap back = (Bitmap)Converters.byteArrayToImage(Converters.imageToByteArray(b, ImageFormat.Png));
      Assert.Equal(Color.Red.ToArgb(), back.GetPixel(2, 1).ToArgb());
    }

    [Fact]
    public void StretchImageKeepsRegions()
    {
      Bitmap src = new Bitmap(10, 10);
      using (Graphics g = Graphics.FromImage(src)) { g.Clear(Color.Blue); g.FillRectangle(Brushes.Red, 0, 0, 5, 10); }
      Bitmap big = (Bitmap)Converters.StretchImage(src, 40, 20);
      Assert.Equal(new Size(40, 20), big.Size);
      // Red covers x 0–4 of 10 columns, which stretch by 4 to x 0–19; x 5 is inside red and x 35
      // is inside blue (20–39).
      Assert.Equal(Color.Red.ToArgb(), big.GetPixel(5, 10).ToArgb());
      Assert.Equal(Color.Blue.ToArgb(), big.GetPixel(35, 10).ToArgb());
    }

    [Fact]
    public void DataToImageCopiesPaddedRows()
    {
      byte[] data = new byte[24]; // 2 rows of 3 pixels (blue, green, red), each padded to 12 bytes
      data[2] = 255;
      // Pixel (2,1) starts at 12 + 2×3 = 18; byte 1 of a pixel is green, giving Lime.
      data[12 + 6 + 1] = 255;
      Marshal.Copy(data, 0, new IntPtr(Page), 24);
      Bitmap im = (Bitmap)Converters.dataToImage(3, 2, Page);
      // Zeroing the page before the checks makes them pass only if the bitmap holds its own copy
      // of the pixels.
      Marshal.Copy(new byte[24], 0, new IntPtr(Page), 24);
      Assert.Equal(Color.Red.ToArgb(), im.GetPixel(0, 0).ToArgb());
      Assert.Equal(Color.Lime.ToArgb(), im.GetPixel(2, 1).ToArgb());
      Assert.Equal(Color.Black.ToArgb(), im.GetPixel(0, 1).ToArgb());
    }

    [Fact]
    public void JpegQualityChangesSize()
    {
      Bitmap b = new Bitmap(64, 64);
      using (Graphics g = Graphics.FromImage(b)) g.DrawEllipse(Pens.Red, 5, 5, 50, 40);
      byte[] low = Converters.imageToJpegByteArray(b, 5), high = Converters.imageToJpegByteArray(b, 95);
      foreach (byte[] jpeg in new[] { low, high })
      {
        Image im = Converters.byteArrayToImage(jpeg);
        Assert.Equal(ImageFormat.Jpeg.Guid, im.RawFormat.Guid);
        Assert.Equal(b.Size, im.Size);
      }
      // A lower quality value must produce fewer bytes.
      Assert.True(low.Length < high.Length);
    }

    [Fact]
    public void UdpMessageCarriesAddressAndData()
    {
      IPAddress ip = IPAddress.Parse("127.0.0.1");
      byte[] sent = Converters.StructureToByteArray(new UDPMSG(ip, new byte[] { 1, 2, 0, 0 }));
      UDPMSG m = (UDPMSG)Converters.ByteArrayToStructure(sent, new UDPMSG());
      Assert.Equal(ip.GetAddressBytes(), BitConverter.GetBytes(m.IPAddr));
      // Data bytes 1,2,0,0 read little-endian give 0x201.
      Assert.Equal(0x201, m.mdata);
    }
  }
}
