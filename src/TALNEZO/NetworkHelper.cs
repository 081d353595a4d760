/*
 * A lazily created singleton owns the one socket connection and subscribes to its connect, receive
 * and disconnect events. It relays each event onto the Unity thread, where it becomes a
 * notification; received packet bytes go to NetworkBaseReceiver. Outgoing bytes are wrapped as a
 * stream packet, and BSON objects are dumped to bytes first. ConnectSocket must run before send or
 * Disconnect, since both use the socket field directly.
 */
namespace TALNEZO { namespace Network {

  public class NetworkHelper
  {
    /// <summary>
    /// Created on the first read of Instance, without locking.
    /// </summary>
    private static NetworkHelper mSocketManager;
    private SimpleSocket curSocketConnection;
    private NetworkBaseReceiver netReceiver;

    public NetworkHelper ()
    {
      netReceiver = new NetworkBaseReceiver();
      ThreadHelper.InitThreadHandler ();
    }

    public static NetworkHelper Instance
    {
      get
      {
        if(mSocketManager == null)
        {
          mSocketManager = new NetworkHelper ();
        }
        return mSocketManager;
      }
    }
      
    public void ConnectSocket(string ip,int port)
    {  
      // A call while connected does not reconnect: it closes the current socket, so repeated calls
      // toggle the connection.
      if (curSocketConnection == null || !curSocketConnection.isConnected) {
        curSocketConnection = new SimpleSocket (ip, port);
        curSocketConnection.OnConnectedEvent += DidSocketConnected;
        curSocketConnection.OnReceiveEvent += DidReceivedPacket;
        curSocketConnection.OnDisconnectedEvent += DidSocketDisconnected;
      } else {
        curSocketConnection.Disconnect ();
      }
  	}

    public void Disconnect() 
    {
      	curSocketConnection.Disconnect ();      
    }

    public void DidSocketDisconnected(SimpleSocket simpSocket)
    {
      UnityEngine.Debug.Log ("discounnet");
      ThreadHelper.RunInUnityThread(() =>
      {
          NotificationHelper.Instance.notice("net/socket/disconnected", null);
      });
    }

    public void DidSocketConnected(SimpleSocket simpSocket) 
    {
        ThreadHelper.RunInUnityThread(() =>
        {
            NotificationHelper.Instance.notice("net/socket/connected", null);
        });
    }

    public void DidReceivedPacket(Packet pak)
    {
        ThreadHelper.RunInUnityThread(() =>
        {
            netReceiver.ReceiveCommand(pak.Bytes);
        });
    }

    public void send (byte[] data)
    {
      curSocketConnection.Send (Packet.Create (PacketType.kStreamPacket, data));
    }

    public void send (BSON.BSONObject b)
    {
      send (BSON.SimpleBSON.Dump (b));
    }
  }

}}
