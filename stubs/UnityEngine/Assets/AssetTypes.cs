// Stand-in for the Unity engine: the asset types (textures, sprites, materials, fonts, meshes, clips, text assets).
// They keep what the code sets and draw or play nothing.
namespace UnityEngine
{
    public partial class Texture : Object { }
    public partial class Texture2D : Texture { }
    public sealed partial class Sprite : Object { }
    public partial class Shader : Object { }
    public partial class Material : Object { }
    public sealed partial class Font : Object { }
    public sealed partial class Mesh : Object { }
    public sealed partial class AudioClip : Object { }
    public partial class TextAsset : Object { }
}
