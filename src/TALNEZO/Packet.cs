/*
 * Frames a payload as a one-byte type, a two-byte length, then the bytes. Parse reads that layout,
 * and ToByteArray writes it using Capacity as the length.
 */
namespace TALNEZO { namespace Network {  
  using System.IO;

  public class Packet : SimpleBuffer
  {
    private PacketType packetType;

    public Packet(PacketType type,byte[] data,int size) : base(size,data)
    {
      this.packetType = type;
    }

    public PacketType PacketType 
    {
      get {return packetType;}
      set {packetType = value;}
    }

    public static Packet Parse(byte[] buff)
    {
      MemoryStream ms = new MemoryStream(buff);
      BinaryReader br = new BinaryReader(ms);

      byte type = br.ReadByte();
      ushort length = br.ReadUInt16();

      // If the buffer ends early, ReadBytes returns fewer bytes, and Create sets capacity from
      // that shorter array.
      byte[] data = br.ReadBytes(System.Convert.ToInt32(length));
      br.Close();
      ms.Dispose();

      return Create((PacketType)type,data);
    }

    public static Packet Create(PacketType type,byte[] data)
    {
      Packet packet = new Packet(type,data,data.Length);
      return packet;
    }

    public byte[] ToByteArray()
    {
      MemoryStream ms = new MemoryStream();
      BinaryWriter bw = new BinaryWriter(ms);
      bw.Write((byte)packetType);

      // A zero capacity writes only the type byte, giving a one-byte result.
      if(Capacity > 0)
      {
          bw.Write((System.Int16)Capacity);
          bw.Write(Bytes);
      }
      bw.Close();

      byte[] bytes = ms.ToArray();
      ms.Dispose();
      return bytes;
    }
  }

  }}
