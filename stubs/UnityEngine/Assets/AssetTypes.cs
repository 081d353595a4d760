// Stand-in for the Unity engine: the asset types (textures, sprites, materials, fonts, meshes, clips, text assets).
// They keep what the code sets and draw or play nothing.
namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public sealed class Sprite : Object { }
    public class Shader : Object { }
    public class Material : Object { }
    public sealed class Font : Object { }
    public sealed class Mesh : Object { }
    public sealed class AudioClip : Object { }
    public class TextAsset : Object { }
}
