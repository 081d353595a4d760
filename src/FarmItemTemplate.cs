/*
 * An editor-created asset that describes one farm item type: its id, its width and depth, the
 * prefab to build, and the static, movable and passable flags. Each of these is exposed through a
 * read-only property.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Farm Item Template")]
public class FarmItemTemplate : ScriptableObject
{
    [SerializeField]
    int id;
    [SerializeField]
    int width;
    [SerializeField]
    int depth;
    [SerializeField]
    GameObject buildingPrefab;
    [SerializeField]
    bool isStatic;
    [SerializeField]
    bool isMovable;
    [SerializeField]
    bool isPassable;

    public GameObject Prefab { get { return buildingPrefab; } }
    public int Id { get { return id; } }
    public int Width { get { return width; } }
    public int Depth { get { return depth; } }
    public bool Static { get { return isStatic; } }
    public bool Movable { get { return isMovable; } }
    public bool Passable { get { return isPassable; } }
}
