/*
 * Defines an abstract start/stop contract for Masslet components, and event argument types that
 * hand either a raw byte array or an Image to handlers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Masslets
{
  public delegate void MassletDataReadyEventHandler(object sender, MassletEventArgs e);
  public delegate void ImageRefReadyEventHandler(object sender, ImageEventArgs e);

  public abstract class Masslet
  {
    public abstract bool Start();
    public abstract bool Stop();
  }

  public class MassletEventArgs : EventArgs
  {
    byte[] data;
    public MassletEventArgs(byte[] dt)
    {
       // The array is stored as given, not copied, so handlers share it with the sender.
       data = dt;
    }
    public byte[] mData
    {
      get { return data;}
    }
  }


  public class ImageEventArgs : EventArgs
  {
    Image image;
    public ImageEventArgs(Image im)
    {
      image = im;
    }
    public Image mImage
    {
      get { return image;}
    }
  }


}
