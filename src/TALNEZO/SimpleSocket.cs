/*
 * Runs a TCP client over one IPv4 socket that reads length-prefixed packets and reports connects,
 * disconnects and received packets through the delegate fields. The constructor starts an
 * asynchronous connect, and its callback starts a receive loop in which each receive callback
 * starts the next BeginReceive. A SocketConnection passed as async state holds the loop's buffer,
 * its parse state and the body bytes still outstanding. The state moves from header to data to
 * complete and then back to header. Pings are answered with a pong through Send.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using UnityEngine;
using BSON;

namespace TALNEZO { namespace Network {

public class SimpleSocket
{
  Socket mSocket;

  public delegate void OnConnected(SimpleSocket socket);
  public OnConnected OnConnectedEvent;

  public delegate void OnDisconnected(SimpleSocket socket);
  public OnDisconnected OnDisconnectedEvent;

  public delegate void OnReceive(Packet packet);
  public OnReceive OnReceiveEvent;

  public SimpleSocket (string ip, int port)
  {
    mSocket = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
    mSocket.BeginConnect (new IPEndPoint(IPAddress.Parse(ip),port), new AsyncCallback(OnSocketConnected), mSocket);
  }

  private void OnSocketConnected(IAsyncResult result)
  {
    try {
      ((Socket)result.AsyncState).EndConnect (result);
    } catch(SocketException ex) {
      // A failed connect is reported as a disconnect, and no receive loop starts.
      Debug.Log("[SocketException] " + ex.SocketErrorCode);
      if (OnDisconnectedEvent != null)
        OnDisconnectedEvent (this);
      return;
    }

    if (OnConnectedEvent != null)
      OnConnectedEvent (this);

    Socket mSocket = (Socket)result.AsyncState;
    // The buffer starts at three bytes, which is one header: a type byte and a two-byte body
    // length.
    SocketConnection conn = new SocketConnection (mSocket, new SimpleBuffer (3));
    mSocket.BeginReceive (conn.NetworkBuffer.Bytes, 0, 3, 0, new AsyncCallback (OnSocketReceiveData), conn);
  }

  private void OnSocketReceiveData(IAsyncResult result)
  {
    SocketConnection conn = (SocketConnection)result.AsyncState;
    try 
    {     
      // A count of zero means the peer closed the stream, which leads to Disconnect below.
      int nbytes = conn.Socket.EndReceive (result);

      int needByte = 0;

      if (nbytes > 0) {  
        // While a body is read, byte 0 still holds the header's type byte, because body bytes land
        // at offset 3 onward.
        PacketType pType = (PacketType)conn.NetworkBuffer.Bytes [0];
        Debug.Log("[Simple Socket] / received /" + nbytes + " / " + pType + "/ ");

        // A header that came in part waits for its other bytes before it is read.
        if (conn.State == SocketConnection.SocketConnectionstate.StateHeader && conn.NetworkBuffer.Position + nbytes < 3) {
          // For example, after one byte arrives Position becomes 1, and the next receive asks for
          // the other 2 bytes at offset 1.
          conn.NetworkBuffer.Position = conn.NetworkBuffer.Position + nbytes;
          needByte = 3 - conn.NetworkBuffer.Position;
        } else
        switch (pType) {
          case PacketType.kStreamPacket: {
              switch (conn.State) {
              case SocketConnection.SocketConnectionstate.StateHeader:

                  MemoryStream ms = new MemoryStream(conn.NetworkBuffer.Bytes);
                  BinaryReader br = new BinaryReader(ms);
                  byte type = br.ReadByte();
                  // BinaryReader reads little-endian, so header bytes [t, 0x05, 0x00] give a
                  // length of 5. The buffer is then grown to 8, and the body is read into offsets
                  // 3 to 7.
                  ushort length = br.ReadUInt16();
                  br.Close();
                  ms.Dispose();
                          
                  needByte = System.Convert.ToInt32 (length);
                                          
                  conn.ReadedByteSize = needByte;
        
                  conn.NetworkBuffer.Position = 3;
                  conn.State = conn.State + 1;

                break;
 // end state header
              case SocketConnection.SocketConnectionstate.StateReadingData:
                  
                // A short read moves Position forward and lowers ReadedByteSize to what is still
                // missing. With 5 expected and 2 received, Position goes from 3 to 5 and the next
                // receive asks for 3.
                if (nbytes < conn.ReadedByteSize) {
                  conn.NetworkBuffer.Position = conn.NetworkBuffer.Position + nbytes;
                  needByte = conn.ReadedByteSize - nbytes;
                  conn.ReadedByteSize = needByte;
                } else {
                  // The whole buffer goes to Packet.Parse, and it may be longer than this packet
                  // because the buffer never shrinks.
                  Packet packet = Packet.Parse (conn.NetworkBuffer.Bytes);
                  OnReceivedPacket (packet);

                  needByte = 3;
                  conn.NetworkBuffer.Position = 0;


                  GC.Collect ();
                  conn.State = conn.State + 1;
                }
                        
                break;
              }// end switch conn.state
            }// end PacketType.kStreamPacket

            break;
          case PacketType.kHandShakePing: {
                // A ping is handled as a header only. No body is read, and the next receive waits
                // for a new three-byte header at offset 0.
                needByte = 3;
                conn.NetworkBuffer.Position = 0;
                Packet pongPacket = Packet.Create (PacketType.kHandShakePong, new byte[0]);
                Send(pongPacket);

                conn.State = SocketConnection.SocketConnectionstate.StateReadingDataComplete;
              }
              break;
        } // end switch pType

        // Grows the buffer so that the next receive fits from Position up to Position plus
        // needByte. The buffer only ever grows.
        if((conn.NetworkBuffer.Position + needByte ) > conn.NetworkBuffer.Bytes.Length)
        {
          int resizeByteLen = conn.NetworkBuffer.Position + needByte;
          conn.NetworkBuffer.Resize(resizeByteLen);
        }

        // A finished packet or ping sends the loop back to header parsing before the next receive.
        conn.State  = conn.State >= SocketConnection.SocketConnectionstate.StateReadingDataComplete ? 
                      SocketConnection.SocketConnectionstate.StateHeader : conn.State;
        
        conn.Socket.BeginReceive (conn.NetworkBuffer.Bytes, conn.NetworkBuffer.Position, needByte, 0, new AsyncCallback (OnSocketReceiveData), conn);

      }else{
        Disconnect();
      }

    } catch(SocketException ex) {
      // A socket error ends the loop without another receive and is reported as a disconnect.
      Debug.Log("[SocketException] " + ex.SocketErrorCode);
      if (OnDisconnectedEvent != null)
        OnDisconnectedEvent (this);
    }
  }

  public bool isConnected
  {
    get{
      if (!mSocket.Connected) {
        if((mSocket.Poll(1000,SelectMode.SelectRead) && mSocket.Available == 0) || 
           (mSocket.Poll(1000,SelectMode.SelectWrite) == true && mSocket.Available == 0)){
          return false;
        }
      }
      return mSocket.Connected;
    }
  }

  public void OnReceivedPacket(Packet packet)
  {
    if (OnReceiveEvent != null)
      OnReceiveEvent (packet);
  }

  public void Send(Packet packet)
  {
    byte[] data = packet.ToByteArray ();
    // No callback is given, so the method returns at once. The log counts the bytes handed to the
    // send, not bytes confirmed as sent.
    mSocket.BeginSend (data, 0, data.Length, 0, null, mSocket);

    Debug.Log("[Simple Socket] / sent /" + data.Length);
  }

  public void Disconnect()
  {
    if (mSocket.Connected && mSocket != null) {
      // This SocketConnection has no buffer and only carries the socket to the callback.
      SocketConnection conn = new SocketConnection (mSocket, null);
      mSocket.BeginDisconnect (true, new AsyncCallback (OnSocketDisconnected), conn);
    }
  }

  public void OnSocketDisconnected(IAsyncResult IAsyncResult){
    SocketConnection conn = (SocketConnection) IAsyncResult.AsyncState;
    // OnDisconnectedEvent is raised only if the socket no longer reports a connection.
    if (!conn.Socket.Connected) {
      Debug.Log ("diconnectedddddddddddd");
      Debug.Log ("[Simple Socket] isConnected" + isConnected);
      if (OnDisconnectedEvent != null)
        OnDisconnectedEvent (this);
    }
    conn.Socket.EndDisconnect (IAsyncResult);
  }
}


public class SocketConnection {

  /// <summary>
  /// The values must stay consecutive, because the receive loop advances with State + 1 and returns
  /// to StateHeader at StateReadingDataComplete or above.
  /// </summary>
  public enum SocketConnectionstate
  {
    StateHeader=0,
    StateReadingData=1,
    StateReadingDataComplete=2
  };

  private Socket socket;
  private SocketConnectionstate state;
  private SimpleBuffer buffer;
  /// <summary>
  /// Holds the body bytes still to read for the current packet. It is set from the header length
  /// and lowered after each short read.
  /// </summary>
  private int readedByteSize;
  public SocketConnection(Socket soc,SimpleBuffer simpleBuffer)
  {
    socket = soc;
    buffer = simpleBuffer;
    state = SocketConnectionstate.StateHeader;
  }

  public Socket Socket
  {
    get{return socket;}
    set{socket = value;}
  }

  public SocketConnectionstate State
  {
    get{return state;}
    set{state = value;}
  }

  public SimpleBuffer NetworkBuffer
  {
    get{return buffer;}
    set{buffer = value;}
  }

  public int ReadedByteSize
  {
    get{return readedByteSize;}
    set{readedByteSize = value;}
  }
}

}}
