namespace TALNEZO { namespace Network {
using BSON;

// Chat messages from the server, by their "type": 1 the user list, 3 a message, 4 and 5 a user
// coming or going.
public class SimpleChatUserList
{
  public BSONObject data;

  public SimpleChatUserList (BSONObject bs)
  {
    data = bs;
  }
}

public class SimpleChatReceive
{
  public BSONObject data;

  public SimpleChatReceive (BSONObject bs)
  {
    data = bs;
  }
}

public class SimpleChatBoardcast
{
  public int id;

  public SimpleChatBoardcast (BSONObject bs)
  {
    id = bs["id"];
  }
}

}}
