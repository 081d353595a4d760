/// <summary>
/// The animation editor's emoji player; it queues frames the same way as EmojiDisplayMgr.
/// </summary>
public class EmojiControllerEditor : EmojiDisplayMgr
{
}
