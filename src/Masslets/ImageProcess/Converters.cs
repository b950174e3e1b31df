/*
 * Helpers that move data between unmanaged memory, byte arrays, blittable structures and GDI+
 * images, plus two small message structs. Structure conversions go through a temporary HGlobal
 * buffer sized by Marshal.SizeOf. Image conversions either encode through a MemoryStream or copy
 * raw 24-bit pixels with LockBits.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Net;


namespace Masslets.ImageProcess
{
  public class Converters
  {
    /// <summary>
    /// The structure argument is used only for its runtime type; its field values are ignored.
    /// </summary>
    public static object GetStructure(IntPtr ptr, ValueType structure)
    {
      return Marshal.PtrToStructure(ptr, structure.GetType());
    }
    public static object GetStructure(int ptr, ValueType structure)
    {
       return GetStructure(new IntPtr(ptr), structure);
    }
    public static void Copy(IntPtr ptr, Byte[] data)
    {
      Marshal.Copy(ptr, data, 0, data.Length);
    }
    public static void Copy(int ptr, Byte[] data)
    {
       Copy(new IntPtr(ptr), data);
    }
    public static int SizeOf(object structure)
    {
      return Marshal.SizeOf(structure);
    }
    public static Byte[] StructureToByteArray(ValueType obj)
    {
      int len = Marshal.SizeOf(obj);
      Byte[] arr = new Byte[len];
      IntPtr ptr = Marshal.AllocHGlobal(len);
      // The buffer is freshly allocated, so there is no old content to release (false), and the
      // bytes are copied out before the buffer is freed.
      Marshal.StructureToPtr(obj, ptr, false);
      Marshal.Copy(ptr, arr, 0, len);
      Marshal.FreeHGlobal(ptr);
      return arr;
    }

    //ByteArray转结构体

    public static object ByteArrayToStructure(byte[] bytearray, ValueType obj)
    {

      // Exactly SizeOf(obj) bytes are read, so bytearray must be at least that long; extra bytes
      // are ignored, and obj only supplies the type.
      int len = Marshal.SizeOf(obj);


      IntPtr ptr = Marshal.AllocHGlobal(len);

      Marshal.Copy(bytearray, 0, ptr, len);



      object newobj = Marshal.PtrToStructure(ptr, obj.GetType());

      Marshal.FreeHGlobal(ptr);

      return newobj;

    }

    public static Byte[] imageToByteArray(Image imageIn, ImageFormat format)
    {
      MemoryStream ms = new MemoryStream();
      imageIn.Save(ms, format);
      return ms.ToArray();
    }

    public static Image byteArrayToImage(Byte[] byteArrayIn)
    {
      MemoryStream ms = new MemoryStream(byteArrayIn);
      return new Bitmap(ms);
    }
    public static Image dataToImage(int width, int height, int lpdata)
    {
      Bitmap ret = new Bitmap(width, height, PixelFormat.Format24bppRgb);
      BitmapData bits = ret.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
      // The source memory must already use the bitmap's own row layout of Stride bytes per row,
      // padding included: with Stride 32 and height 5, 160 bytes are read from lpdata.
      Byte[] data = new Byte[bits.Stride * height];
      Copy(lpdata, data);
      Marshal.Copy(data, 0, bits.Scan0, data.Length);
      ret.UnlockBits(bits);
      return ret;
    }

    public static Byte[] imageToJpegByteArray(Image imageIn, long qulity)
    {
      MemoryStream ms = new MemoryStream();
      EncoderParameters parameters = new EncoderParameters(1);
      parameters.Param[0] = new EncoderParameter(Encoder.Quality, qulity);
      // The JPEG encoder is chosen by matching its FormatID to the JPEG format GUID, and it gets a
      // single Quality parameter.
      imageIn.Save(ms, Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid), parameters);
      return ms.ToArray();
    }
    public static Image StretchImage(Image imageIn, int width, int height)
    {
      Bitmap img = new Bitmap(width, height, PixelFormat.Format24bppRgb);
      Graphics g = Graphics.FromImage(img);
      // The whole source is scaled to fill the target rectangle, so each axis scales on its own
      // and the aspect ratio can change.
      g.DrawImage(imageIn, new Rectangle(0, 0, width, height), new Rectangle(0, 0, imageIn.Width, imageIn.Height), GraphicsUnit.Pixel);
      g.Dispose();
      return img;
    }
  }

  public struct UDPMSG
  {
    public int IPAddr;
    public int mdata;
    public UDPMSG(IPAddress ip, byte[] dt)
    {
      // Both fields take the first four bytes through BitConverter, in the machine's byte order;
      // an IPv4 address gives exactly four bytes.
      IPAddr = BitConverter.ToInt32(ip.GetAddressBytes(), 0);
      mdata = BitConverter.ToInt32(dt, 0);
    }
  }

  public struct IMAGEMSG
  {
    Image mImage;
    public IMAGEMSG(Image im)
    {
      mImage = im;
    }
    public Image m_Image
    {
      get { return mImage; }
      set { mImage = value; }
    }
  }

}
