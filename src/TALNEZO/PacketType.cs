namespace TALNEZO { namespace Network {

  // First byte of every packet on the chat socket. The server pings; the client answers with a pong.
  public enum PacketType : byte
  {
    kStreamPacket = 0,
    kHandShakePing,
    kHandShakePong
  }

}}
