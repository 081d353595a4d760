/*
 * Holds a byte array with a separately kept capacity and position. Resize only grows the array and
 * syncs capacity to its new length, while the Capacity setter can change capacity without touching
 * the array.
 */
using System;
using System.IO;

public class SimpleBuffer
{
  private int startPosition;
  private int mCapacity = 1;
  private byte[] mbytes;
  private MemoryStream memStream;

  public SimpleBuffer()
  {
    mbytes = new byte[1];
    mCapacity = 1;
  }

  public SimpleBuffer(int size,byte[] data)
  {
    mCapacity = size;
    mbytes = data;
  }

  public SimpleBuffer(int size)
  {
    mbytes = new byte[size];
    mCapacity = size;
  }


  public byte[] Bytes
  {
    get{return mbytes;}
  }

  public int Capacity
  {
    get{return mCapacity;}
    set{mCapacity = value;}
  }

  /// <summary>
  /// A size no larger than the current array leaves everything unchanged, and the result is always
  /// true.
  /// </summary>
  public bool Resize(int size)
  {
    if(mbytes.Length < size)
    {
      Array.Resize(ref mbytes,size);
      mCapacity = mbytes.Length;
    }
    return true;
  }

  public int Position
  {
    get{return startPosition;}
    set {startPosition = value;}
  }

}
