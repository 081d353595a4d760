using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites by name from every atlas loaded so far; a later atlas replaces sprites of the same name.
/// </summary>
public class CCSpriteController
{
    private static CCSpriteController instance;
    private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    public static CCSpriteController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CCSpriteController();
            }
            return instance;
        }
    }

    public void loadSpriteAltas(string resourcePath)
    {
        loadSpriteAltas(Resources.LoadAll<Sprite>(resourcePath));
    }

    /// <summary>
    /// A missing bundle gives null, which loads nothing.
    /// </summary>
    public void loadSpriteAltas(Sprite[] atlas)
    {
        if (atlas == null)
        {
            return;
        }
        foreach (var sprite in atlas)
        {
            sprites[sprite.name] = sprite;
        }
    }

    public bool CheckNameExist(string name)
    {
        return sprites.ContainsKey(name);
    }

    /// <summary>
    /// The art is not shipped, so a name no atlas holds gets a blank sprite of that name.
    /// </summary>
    public Sprite getSpriteByName(string name)
    {
        Sprite sprite;
        if (!sprites.TryGetValue(name, out sprite))
        {
            sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
        }
        return sprite;
    }

    /// <summary>
    /// The sprite of that name for the current language.
    /// </summary>
    public Sprite getSpriteByName_Lang(string name)
    {
        return getSpriteByName(name + LanguageMgr.getSuffix());
    }

    public void removeCCTexture()
    {
        sprites.Clear();
    }
}
