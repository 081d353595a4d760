/*
 * Decodes an incoming BSON payload and switches on its integer "type" field. It wraps the payload
 * in a chat message object and posts it as a named notification.
 */
namespace TALNEZO { namespace Network {
using BSON;

public class NetworkBaseReceiver
{
  public NetworkBaseReceiver ()
  {

  }

  public void ReceiveCommand(byte[] data)
  {
    BSONObject bs =  SimpleBSON.Load (data);
    int type = (int)bs["type"];
    // Types 4 and 5 share one handler that posts only the id; any other type is dropped silently.
    switch (type) {
      case 1:
        SimpleChatUserList srcObj = new SimpleChatUserList (bs);
        NotificationHelper.Instance.notice ("net/socket/chat/userlist", srcObj);
        break;
      case 3:
        SimpleChatReceive srcObj2 = new SimpleChatReceive(bs);
        NotificationHelper.Instance.notice ("net/socket/chat/receive", srcObj2);
        break;
      case 4:
      case 5:
        SimpleChatBoardcast srcObj3 = new SimpleChatBoardcast (bs);
        NotificationHelper.Instance.notice ("net/socket/chat/boardcast", srcObj3.id);
        break;
    }
  }
}

}}
