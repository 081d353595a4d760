/*
 * Draws a camera-facing quad or sprite mesh for every camera in OnRenderObject, in edit mode as
 * well as in play. Sprite meshes live in a static cache shared by all Billboards and keyed by
 * sprite, with a reference count per entry: the sprite setter and Awake take a reference, while
 * the setter and OnDestroy give one back, and the mesh is destroyed when the count reaches zero.
 * The sprite and the explicit texture exclude each other, so setting one clears the other. When
 * neither a material nor a sprite mesh is set, a shared Sprites/Default material and a shared 2x2
 * quad are used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Billboard : MonoBehaviour
{
    /// <summary>
    /// Starts with a count of 1 because an entry is only created for the caller that first asks for
    /// that sprite.
    /// </summary>
    class SpriteMeshCache
    {
        public readonly Sprite sprite;
        public Mesh spriteMesh;
        public int referencedCount;

        public SpriteMeshCache(Sprite sprite)
        {
            this.sprite = sprite;
            referencedCount = 1;
            spriteMesh = new Mesh
            {
                hideFlags = HideFlags.HideAndDontSave
            };
            UpdateMesh();
        }

        /// <summary>
        /// Rebuilds the mesh from the sprite's current geometry, so every Billboard sharing this
        /// entry sees the change. Sprite vertices are 2D and gain z = 0, and its ushort triangle
        /// indices are widened to int.
        /// </summary>
        public void UpdateMesh()
        {
            spriteMesh.Clear();
            spriteMesh.vertices = Array.ConvertAll(sprite.vertices, ToVector3);
            spriteMesh.uv = sprite.uv;
            spriteMesh.triangles = Array.ConvertAll(sprite.triangles, Convert.ToInt32);
        }
    }

    /// <summary>
    /// The lock guards lookups and count changes made through GenerateSpriteMesh and
    /// MarkSpriteMeshUnused.
    /// </summary>
    static readonly Dictionary<Sprite, SpriteMeshCache> meshCaches = new Dictionary<Sprite, SpriteMeshCache>();
    static object meshCacheReadLock = new object();
    static Material defaultMaterial;
    static Mesh defaultMesh;

    [SerializeField] Texture _mainTexture;
    [SerializeField] Sprite _sprite;
    [SerializeField] Material _material;
    /// <summary>
    /// Null whenever no sprite is set, which makes the mesh property fall back to the default quad.
    /// </summary>
    Mesh spriteMesh;

    public Color color = Color.white;
    public bool ignoreWorldRotation = true;
    public bool ignoreWorldScale = true;
    public bool parallelToCamera = true;

    public Texture mainTexture
    {
        get
        {
            if (_mainTexture)
                return _mainTexture;

            if (_sprite)
                return _sprite.texture;

            return null;
        }
        set
        {
            _mainTexture = value;

            // Goes through the sprite setter, so the cached mesh reference is released rather than
            // leaked.
            if (_mainTexture && _sprite)
                sprite = null;
        }
    }
    public Material material
    {
        get
        {
            if (_material)
                return _material;

            // Created once and shared by all Billboards without their own material; null is
            // returned when the shader can't be found.
            if (!defaultMaterial)
            {
                var shader = Shader.Find("Sprites/Default");
                if (!shader)
                    return null;
                defaultMaterial = new Material(shader)
                {
                    hideFlags = HideFlags.HideAndDontSave
                };
            }
            return defaultMaterial;
        }
        set { _material = value; }
    }
    public Sprite sprite
    {
        get { return _sprite; }
        set
        {
            // Assigning the same sprite again returns early, so its reference count is not raised
            // twice.
            if (_sprite == value)
                return;

            // The old reference is released before the new one is taken.
            MarkSpriteMeshUnused(_sprite);

            _sprite = value;

            if (value)
            {
                spriteMesh = GenerateSpriteMesh(_sprite);
                _mainTexture = null;
            }
            else
                spriteMesh = null;
        }
    }

    /// <summary>
    /// The fallback quad spans -1 to 1 on x and y, so a scale of 1 draws it 2 units wide; triangles
    /// 0,1,2 and 2,1,3 cover its four corners.
    /// </summary>
    Mesh mesh
    {
        get
        {
            if (spriteMesh)
                return spriteMesh;

            if (!defaultMesh)
            {
                defaultMesh = new Mesh
                {
                    vertices = new[]
                    {
                        new Vector3(1f, 1f, 0f),
                        new Vector3(1f, -1f, 0f),
                        new Vector3(-1f, 1f, 0f),
                        new Vector3(-1f, -1f, 0f)
                    },
                    uv = new[]
                    {
                        Vector2.one,
                        Vector2.right,
                        Vector2.up,
                        Vector2.zero
                    },
                    triangles = new[]
                    {
                        0, 1, 2,
                        2, 1, 3
                    },
                    colors = new[]
                    {
                        Color.white,
                        Color.white,
                        Color.white,
                        Color.white
                    },
                    hideFlags = HideFlags.HideAndDontSave
                };
            }
            return defaultMesh;
        }
    }

    /// <summary>
    /// Sprites that are null or not cached are ignored; otherwise, when the count drops below 1,
    /// the mesh is destroyed and the entry removed.
    /// </summary>
    static void MarkSpriteMeshUnused(Sprite sprite)
    {
        if (!sprite) return;

        lock (meshCacheReadLock)
        {
            SpriteMeshCache cache;
            if (!meshCaches.TryGetValue(sprite, out cache)) return;

            cache.referencedCount--;
            if (cache.referencedCount < 1)
            {
                DestroyIfExists(cache.spriteMesh);
                meshCaches.Remove(sprite);
            }
        }
    }

    static void DestroyIfExists(UnityEngine.Object obj)
    {
        if (!obj)
            return;
        Destroy(obj);
    }

    /// <summary>
    /// Each call must be matched by one MarkSpriteMeshUnused for the same sprite.
    /// </summary>
    static Mesh GenerateSpriteMesh(Sprite sprite)
    {
        lock (meshCacheReadLock)
        {
            SpriteMeshCache cache;

            if (meshCaches.TryGetValue(sprite, out cache))
                cache.referencedCount++;
            else
            {
                cache = new SpriteMeshCache(sprite);
                meshCaches.Add(sprite, cache);
            }

            return cache.spriteMesh;
        }
    }

    static Vector3 ToVector3(Vector2 v)
    {
        return v;
    }

    /// <summary>
    /// [Editor Only] The sprite also needs to be updated when the vertices are changed.
    /// Call this method to update the cached mesh of the sprite.
    /// </summary>
    public void UpdateMesh()
    {
        UpdateMesh(_sprite);
    }

    /// <summary>
    /// [Editor Only] The sprite also needs to be updated when the vertices are changed.
    /// Call this method to update the cached mesh of the sprite.
    /// </summary>
    public static void UpdateMesh(Sprite sprite)
    {
        SpriteMeshCache cache;
        // Only sprites that are already cached are refreshed.
        if (meshCaches.TryGetValue(sprite, out cache))
            cache.UpdateMesh();
    }

    void Awake()
    {
        // When both are serialized, the texture wins and the sprite is dropped without ever taking
        // a reference.
        if (_mainTexture)
            _sprite = null;
        else if (_sprite)
            spriteMesh = GenerateSpriteMesh(_sprite);
    }

    void OnDestroy()
    {
        MarkSpriteMeshUnused(_sprite);
    }
    void OnEnable()
    {
    }
    void OnRenderObject()
    {
        if (!isActiveAndEnabled || !mesh) return;

        Camera cam = Camera.current;

        // Skips cameras that don't render this layer; for example, layer 8 needs bit 256 set in
        // the culling mask.
        if ((cam.cullingMask & (1 << gameObject.layer)) == 0)
            return;

        var material = this.material;
        // The material may be the shared default, so texture and color are set again before each
        // pass.
        material.mainTexture = mainTexture;
        material.color = color;
        material.SetPass(0);

        var camTransform = cam.transform;

        // The rotation is either the camera's own, which keeps the quad parallel to the view, or a
        // look rotation from the camera to the object using the camera's up. It is then multiplied
        // by the local or world rotation, and the scale is likewise local or lossy.
        Graphics.DrawMeshNow(mesh, Matrix4x4.TRS(transform.position, (parallelToCamera ? camTransform.rotation : Quaternion.LookRotation(transform.position - camTransform.position, camTransform.up)) * (ignoreWorldRotation ? transform.localRotation : transform.rotation), ignoreWorldScale ? transform.localScale : transform.lossyScale));
    }
}
