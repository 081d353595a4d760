// Stand-in for the Unity engine: the assets of the missing project. Data files come from the repository's
// Resources folder; everything else is a blank placeholder of the asked type and name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Assets
    {
        // Prefabs whose component is not named by the path's last segment, and what a prefab holds (Build). A key ending in "/" covers a folder;
        // bundle assets are keyed "bundle/asset"; trailing digits of a name are dropped when looking up.
        static readonly Dictionary<string, string> s_Prefabs = new Dictionary<string, string>
        {
            { "Prefab/HUD/RenameHUD", "DonkuRenameHUD" },
            { "Prefab/HUD/PlayProfileHUD", "PlayerProfileHUD" },
            { "Prefab/HUD/SettingHUD", "DonkuSettingHUD\nBg/BtnHelp/Text: Text\nBg/BtnCredit/Text: Text\nBg/BtnWebsite/Text: Text\nBg/BtnFacebook/Text: Text\nBg/Toggles/Quality/Label/Text: Text\nBg/Toggles/Quality/Slider: Slider {\"maxValue\": 2, \"wholeNumbers\": true}\nBg/Toggles/Quality/Slider/txtLow: Text\nBg/Toggles/Quality/Slider/txtHigh: Text" },
            { "Prefab/HUD/ShareHUD", "ShareHUD\nBg/Content/Facebook: Button\nBg/Content/WhatsApp: Button\nBg/Content/WeChat: Button\nBg/Content/Instagram: Button" },
            { "Prefab/HUD/GalleryHUD", "GalleryHUD\nBg/UI_GridView: GridView, RectTransform {\"sizeDelta\": [600, 1000]}" },
            { "Prefab/EmojiGridViewItem", "EmojiGridViewItem\nImage: Image, RectTransform {\"anchorMin\": [0, 0], \"anchorMax\": [1, 1], \"sizeDelta\": [0, 0]}" },
            { "Prefab/HUD/LoadingHUD", "McLoading" },
            { "Prefab/HUD/TutorialHUD", "TutorialHUD {\"prefab\": [\"grow_harvest\", \"ar\", \"feeding\", \"status\", \"tennis\", \"bathing\", \"health_personality\", \"health_volution\", \"person_taining\", \"barn\", \"quests\"], \"titleKey\": [\"tutorial/title/0\", \"tutorial/title/1\", \"tutorial/title/2\", \"tutorial/title/3\", \"tutorial/title/4\", \"tutorial/title/5\", \"tutorial/title/6\", \"tutorial/title/7\", \"tutorial/title/8\", \"tutorial/title/9\", \"tutorial/title/10\"]}" },
            { "Prefab/Layer/MainGame/MilkLayer", "FeedMilkLayer" },
            { "Prefab/Layer/MainGame/FeedPetLayer", "FeedPetLayer\nImage: Image, BoxCollider2D {\"size\": [800, 40]}" },
            { "Prefab/Layer/MainGame/FishLayer", "FishingLayer" },
            { "Prefab/Layer/MainGame/GrowFarmLayer", "GrowLayer" },
            { "Prefab/Layer/MainGame/FarmLayer", "FarmUIManager" },
            { "Prefab/Layer/MainGame/HomeLayer", "HomeLayer\nMenu: DonkuMenu" },
            { "Prefab/FarmFragment", "BoxCollider {\"center\": [0, 0.5, 0]}, FarmFragmentHandler, MeshRenderer" },
            { "Prefab/Plinko/egg", "PlinkoEgg, Rigidbody, CapsuleCollider {\"radius\": 0.15, \"height\": 0.4}" },
            { "Prefab/Plinko/PlinkoPin", "PlinkoPin, SphereCollider {\"radius\": 0.1}" },
            { "Prefab/VIPRoom/Room", "VIPRoomSlot {\"slotsTransform\": [\"Slot1\", \"Slot2\", \"Slot3\", \"Slot4\"], \"slotColliders\": [\"Slot1\", \"Slot2\", \"Slot3\", \"Slot4\"]}\nSlot1: BoxCollider, Transform {\"localPosition\": [0, 0, -2.25]}\nSlot2: BoxCollider, Transform {\"localPosition\": [0, 0, -0.75]}\nSlot3: BoxCollider, Transform {\"localPosition\": [0, 0, 0.75]}\nSlot4: BoxCollider, Transform {\"localPosition\": [0, 0, 2.25]}" },
            { "Prefab/VIPRoom/Bed", "VIPRoomSlotContent {\"locator\": \"Locator\", \"nameText\": \"Name\"}\nLocator: Transform\nName: TextMesh" },
            { "Prefab/food", "ItemCollisionHandler, Rigidbody, SpriteRenderer, SphereCollider {\"radius\": 0.15}" },
            { "Prefab/HUD/CastleGateOpenHUD", "CastleGateOpenHUD\nBg/Container/Content/Middle/CharAttr/Right/imgChart/chart: UnityEngine.UI.Extensions.UIPolygon {\"VerticesDistances\": [0, 0, 0, 0, 0, 0]}" },
            { "Prefab/HUD/DonkuProfileHUDNew", "DonkuProfileHUDNew\nBg/Container/EvolutionInfo/Individuality/imgChart/chart: UnityEngine.UI.Extensions.UIPolygon {\"VerticesDistances\": [0, 0, 0, 0, 0, 0]}" },
            { "Prefab/GameIdle/", "RectTransform" },
            { "tutorial_loading/", "RectTransform" },
            { "fragments/", "FragmentInstance" },
            // KeepAttack: the units stop the player's bullets (layer 8) and take their damage (tag Defender); a unit's attack
            // range is a trigger sphere; the bullet's trigger box is as long as it moves in a frame (200 u/s), so it passes no unit.
            // Each unit's Animator (on its model, Model) plays Idle, move and Attack (UnitAnimator); the fighter's weapon is a
            // trigger box in front of it; the bat drops its bomb from its locator, whose scale sizes the bomb and its blast.
            { "Prefab/TALNEZO/KeepAttack/SoldierBat", "#Defender @8: BoxCollider, Rigidbody {\"isKinematic\": true}, TALNEZO.ShootBat {\"_attackRange\": \"Range\", \"_animMgr\": \"Model\", \"_bombLocator\": \"BombLocator\"}\nRange: SphereCollider {\"isTrigger\": true}, TALNEZO.ShootAttackRange\nBombLocator: Transform {\"localScale\": [3, 3, 3]}" + UnitAnimator("") },
            { "Prefab/TALNEZO/KeepAttack/SoldierFighter", "#Defender @8: BoxCollider {\"size\": [1, 2, 1]}, Rigidbody {\"isKinematic\": true}, TALNEZO.ShootFighter {\"_attackRange\": \"Range\", \"_animMgr\": \"Model\", \"_weapon\": \"Weapon\"}\nRange: SphereCollider {\"isTrigger\": true}, TALNEZO.ShootAttackRange\nWeapon: BoxCollider {\"isTrigger\": true, \"size\": [1, 1, 1.5], \"center\": [0, 0, 2.5]}, TALNEZO.ShootMeleeWeapon" + UnitAnimator(AttackHit) },
            { "Prefab/TALNEZO/KeepAttack/SoldierThrower", "#Defender @8: BoxCollider {\"size\": [1, 2, 1]}, Rigidbody {\"isKinematic\": true}, TALNEZO.ShootThrower {\"_attackRange\": \"Range\", \"_animMgr\": \"Model\"}\nRange: SphereCollider {\"isTrigger\": true}, TALNEZO.ShootAttackRange" + UnitAnimator(AttackHit) },
            { "Prefab/TALNEZO/KeepAttack/Supporter", "BoxCollider {\"size\": [1, 2, 1]}, Rigidbody {\"isKinematic\": true}, TALNEZO.ShootCharacterBaseObj {\"_attackRange\": \"Range\", \"_animMgr\": \"Model\"}\nRange: SphereCollider {\"isTrigger\": true}, TALNEZO.ShootAttackRange" + UnitAnimator(AttackHit) },
            { "Prefab/TALNEZO/KeepAttack/Bomb", "SphereCollider {\"isTrigger\": true}, Rigidbody {\"isKinematic\": true}, MeshRenderer, TALNEZO.ShootBomb" },
            { "Prefab/TALNEZO/KeepAttack/Bullet", "BoxCollider {\"isTrigger\": true, \"size\": [0.2, 0.2, 4], \"center\": [0, 0, -2]}, Rigidbody {\"isKinematic\": true}, TALNEZO.ShootBullet" },
            { "Prefab/TALNEZO/KeepAttack/BloodHit", "ParticleSystem, TALNEZO.ShootHitParticle {\"objectKey\": \"Prefab/TALNEZO/KeepAttack/BloodHit\"}" },
        };
        // A KeepAttack unit's Animator and its controller: the trigger Attack plays Attack from any other state, the bool isMove
        // switches between Idle and move, and Attack goes back to Idle at its clip's end through a 0.25 s transition. Each
        // clip is a second long; the attack clip sends AttackHit (the damage) halfway, the bat's nothing (its damage is the bomb).
        const string AttackHit = "{\"time\": 0.5, \"functionName\": \"AttackHit\"}";
        static string UnitAnimator(string events)
        {
            return "\nModel: Animator {\"runtimeAnimatorController\": {\"states\": [{\"name\": \"Idle\"}, {\"name\": \"move\"}, {\"name\": \"Attack\", \"events\": [" + events + "]}], "
                + "\"transitions\": [{\"to\": \"Attack\", \"parameter\": \"Attack\"}, {\"from\": \"Idle\", \"to\": \"move\", \"parameter\": \"isMove\"}, "
                + "{\"from\": \"move\", \"to\": \"Idle\", \"parameter\": \"isMove\", \"value\": false}, {\"from\": \"Attack\", \"to\": \"Idle\", \"exitTime\": 1, \"duration\": 0.25}]}}, TALNEZO.ShootAnimatorMgr";
        }
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static string s_Root;

        static Assets()
        {
            Cloner.FillPlaceholder = FillObject;
            Cloner.FillComponent = c =>
            {
                var r = c as Renderer;
                if (r != null && r.m_Materials.Length == 0) r.m_Materials = new[] { new Material((Shader)null) { name = c.name } };
                if (c.GetType().Assembly == typeof(Object).Assembly) return;
                var before = c.transform.m_Children.ToList();
                FillFields(c, c.gameObject, 1);
                // The parts made for its fields wake as any object of the scene does.
                foreach (var t in c.transform.m_Children.Except(before).ToList())
                    if (t.gameObject.activeInHierarchy) Lifecycle.Activate(t.gameObject);
            };
        }

        // A picture that a placeholder gives takes no touches unless its object is a control: placeholders have no
        // layout, and would cover what lies under the middle of the screen.
        static void Untouchable(Component c)
        {
            var g = c as UI.Graphic;
            if (g != null && !c.gameObject.m_Components.Any(x => x is UI.Selectable || x is EventSystems.IEventSystemHandler)) g.raycastTarget = false;
        }

        // A part that the code asks a placeholder for: a picture as above; a second toggle under one parent joins the
        // first in a group where one is on.
        internal static void MadeOnDemand(Component c)
        {
            if (!(c is EventSystems.IEventSystemHandler)) Untouchable(c);
            var toggle = c as UI.Toggle;
            var parent = c.transform.parent;
            var first = toggle == null || parent == null ? null : parent.m_Children.Select(t => t.m_GameObject.m_Components.OfType<UI.Toggle>().FirstOrDefault()).FirstOrDefault(t => t != null && t != toggle);
            if (first == null) return;
            var group = first.group ?? parent.gameObject.m_Components.OfType<UI.ToggleGroup>().FirstOrDefault() ?? parent.gameObject.AddComponent<UI.ToggleGroup>();
            toggle.isOn = false;
            toggle.group = group;
            if (first.group == null) first.group = group;
        }

        // Setting UNITY_RESOURCES_PATH, else the folder "Resources" found walking up from the program's folder.
        internal static string ResourcesRoot
        {
            get
            {
                if (s_Root != null) return s_Root;
                s_Root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); string.IsNullOrEmpty(s_Root) && d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) s_Root = Path.Combine(d.FullName, "Resources");
                return s_Root = s_Root ?? "";
            }
        }

        // Any extension matches; Unity's text asset extensions come first (db.bytes before its source db.sql).
        static readonly string[] s_TextExtensions = { ".bytes", ".txt", ".json", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        // The files Resources/<path>.<extension>, or the files in the folder Resources/<path>, one per name.
        internal static string[] Files(string path, bool folder)
        {
            if (ResourcesRoot.Length == 0) return new string[0];
            var full = Path.Combine(ResourcesRoot, path);
            var dir = folder ? full : Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta") && (folder || Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)))
                .GroupBy(f => Path.GetFileNameWithoutExtension(f)).OrderBy(g => g.Key, StringComparer.Ordinal)
                .Select(g => g.OrderBy(f => s_TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()) ? 0 : 1).First()).ToArray();
        }

        internal static Object FromFile(string file, Type type)
        {
            var name = Path.GetFileNameWithoutExtension(file);
            if (type.IsAssignableFrom(typeof(TextAsset)))
                return Cached(file, () => new TextAsset { name = name, m_Bytes = File.ReadAllBytes(file) });
            if (typeof(ScriptableObject).IsAssignableFrom(type) && file.EndsWith(".json"))
                return Cached(file, () => AssetData.Load(File.ReadAllText(file), name, type));
            return Placeholder(Path.GetDirectoryName(file) + "/" + name, type);
        }

        internal static Object Cached(string key, Func<Object> make)
        {
            Object o;
            if (!s_Cache.TryGetValue(key, out o) || !o) s_Cache[key] = o = make();
            return o;
        }

        static string LastSegment(string key) { return key.Substring(key.LastIndexOf('/') + 1); }

        // A blank asset of the asked type, the same object each time it is asked for.
        internal static Object Placeholder(string key, Type type, string components = null)
        {
            if (type == typeof(Object)) type = typeof(GameObject);
            return Cached(key + "|" + type.FullName + "|" + components, () => (Object)Blank(type, LastSegment(key), null, 0, components ?? PrefabComponents(key)));
        }

        static string PrefabComponents(string key)
        {
            string v;
            var bare = key.TrimEnd("0123456789".ToCharArray());
            if (s_Prefabs.TryGetValue(key, out v) || s_Prefabs.TryGetValue(bare, out v)) return v;
            var folder = s_Prefabs.Keys.Where(k => k.EndsWith("/") && key.StartsWith(k)).OrderByDescending(k => k.Length).FirstOrDefault();
            if (folder != null) return s_Prefabs[folder];
            var t = FindType(LastSegment(key)) ?? FindType(LastSegment(bare));
            return t != null && typeof(Component).IsAssignableFrom(t) ? t.Name : null;
        }

        // A type by its full or short name, over the loaded assemblies (the game's first).
        internal static Type FindType(string name)
        {
            Type t;
            if (s_Types.TryGetValue(name, out t)) return t;
            if (s_Types.Count == 0)
                foreach (var a in new[] { "Assembly-CSharp", "Assembly-CSharp-firstpass" })
                    try { Assembly.Load(a); } catch (Exception) { }
            var all = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } });
            return s_Types[name] = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
        }

        // What a scene or a prefab holds, in one syntax (the scene table, the prefab table, asset bundle lines): the object's
        // components, "Component, !Component, Component {\"field\": value}" ("!" starts it disabled; the JSON sets fields or
        // properties; a prefab's own "#Tag @Layer:" may lead them), then its children, a line each, "Child/Path #Tag @Layer: components". A reference value is a path
        // (a scene root and below it, or below the prefab), else a Resources path; [x, y, z] makes a vector, rect or colour.
        // Makes the children and adds the components; the values wait for Finish, when every object of the scene is made.
        internal static void Build(GameObject go, string spec, List<GameObject> made, List<KeyValuePair<Component, string>> values)
        {
            var lines = (spec ?? "").Split('\n');
            made.Add(go);
            if (lines[0].TrimStart().StartsWith("#") || lines[0].TrimStart().StartsWith("@")) Header(lines[0], n => go, out lines[0]);
            AddComponents(go, lines[0], values);
            foreach (var line in lines.Skip(1).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                string components;
                var child = Header(line, n => Child(go.transform, n, made), out components);
                AddComponents(child, components, values);
            }
        }

        // "Name #Tag @Layer: components": the object that make(Name) gives, with its tag and layer; the components after the colon.
        internal static GameObject Header(string line, Func<string, GameObject> make, out string components)
        {
            int colon = line.IndexOf(':'), cut = line.IndexOfAny(new[] { '#', '@' });
            var head = colon < 0 ? line : line.Substring(0, colon);
            components = colon < 0 ? null : line.Substring(colon + 1);
            if (cut > head.Length) cut = -1;
            var go = make((cut < 0 ? head : head.Substring(0, cut)).Trim());
            foreach (var part in (cut < 0 ? "" : head.Substring(cut)).Split(' ').Where(p => p.Length > 1))
                if (part[0] == '#') go.tag = part.Substring(1); else if (part[0] == '@') go.layer = int.Parse(part.Substring(1));
            return go;
        }

        static GameObject Child(Transform t, string path, List<GameObject> made)
        {
            foreach (var n in path.Split('/'))
            {
                var next = t.m_Children.FirstOrDefault(c => c.name == n);
                if (next == null)
                {
                    var go = new GameObject(n);
                    if (t.GetType() != typeof(Transform)) go.AddComponent(t.GetType());
                    go.transform.SetParentSilently(t);
                    made.Add(go);
                    next = go.transform;
                }
                t = next;
            }
            return t.gameObject;
        }

        // The made objects become placeholders with their values set (find gives an object by path) and blanks in the rest.
        internal static void Finish(List<GameObject> made, List<KeyValuePair<Component, string>> values, Func<string, GameObject> find, int depth = 0)
        {
            foreach (var v in values) AssetData.Set(v.Key, v.Value, find);
            foreach (var go in made) go.m_IsPlaceholder = true;
            foreach (var go in made) FillObject(go, depth);
        }

        // Adds the components named in a list ("A, !B, C {...}") to the object; their JSON values go to values.
        static void AddComponents(GameObject go, string components, List<KeyValuePair<Component, string>> values)
        {
            foreach (var item in AssetData.SplitTop(components ?? "").Select(s => s.Trim()).Where(s => s.Length > 0))
            {
                int brace = item.IndexOf('{');
                var n = (brace < 0 ? item : item.Substring(0, brace)).Trim().TrimStart('!');
                var t = FindType(n);
                if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) { Debug.LogWarning("No component type " + n + " for " + go.name); continue; }
                var c = go.m_Components.FirstOrDefault(x => x.GetType() == t) ?? go.AddComponent(t);
                if (item.StartsWith("!")) c.GetType().GetProperty("enabled").SetValue(c, false, null);
                if (brace >= 0) values.Add(new KeyValuePair<Component, string>(c, item.Substring(brace)));
            }
        }

        // A blank value of a type, as Unity's loader would give: assets are blank, a prefab is an asset object carrying
        // its components; under a host object, a GameObject or component is a placeholder child named after the field.
        static object Blank(Type type, string name, GameObject host, int depth, string components = null, object self = null)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (host != null && typeof(Component).IsAssignableFrom(type) && !typeof(Transform).IsAssignableFrom(type))
            {
                // A part that refers to the object it belongs to: the prefab's reference is that component.
                for (var t = host.transform; t != null; t = t.m_Parent)
                {
                    var own = t.m_GameObject.m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !ReferenceEquals(c, self));
                    if (own != null) return own;
                }
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract && components == null || host != null && depth > 3) return null;
                var go = host == null ? GameObject.NewAsset(name) : new GameObject(name);
                if (host != null)
                {
                    go.m_ActiveSelf = false;
                    if (host.transform.GetType() != typeof(Transform)) go.AddComponent(host.transform.GetType());
                    go.transform.SetParentSilently(host.transform);
                }
                var made = new List<GameObject>();
                var values = new List<KeyValuePair<Component, string>>();
                Build(go, components, made, values);
                if (type != typeof(GameObject) && !type.IsAbstract && go.m_Components.All(x => !type.IsInstanceOfType(x))) go.AddComponent(type);
                var rect = FindType("UnityEngine.RectTransform");
                if (host == null && rect != null && IsUi(go)) go.AddComponent(rect);
                var c = type == typeof(GameObject) ? null : go.GetComponent(type);
                if (host != null) foreach (var g in go.m_Components.ToArray()) Untouchable(g);
                Finish(made, values, p => p.Length == 0 ? go : go.transform.FindExisting(p)?.gameObject, depth + 1);
                go.m_ActiveSelf = true;
                return type == typeof(GameObject) ? (object)go : c;
            }
            if (type.IsAbstract || type.IsInterface) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                // A data asset that a prefab refers to reads its data from Resources/<Type>.json where there is one.
                var data = Files(type.Name, false).FirstOrDefault(f => f.EndsWith(".json"));
                if (data != null) return FromFile(data, type);
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = name;
                FillFields(so, null, depth + 1);
                Lifecycle.CallOn(so, "Awake");
                Lifecycle.CallOn(so, "OnEnable");
                return so;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o;
                if (type == typeof(Sprite)) o = Sprite.Create((Texture2D)Blank(typeof(Texture2D), name, null, depth), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
                else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(64, 64);
                else if (type == typeof(Material)) o = new Material((Shader)null);
                else if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                else o = (Object)Activator.CreateInstance(type, true);
                o.name = name;
                return o;
            }
            if (depth < 6 && type.IsClass && !(type.Namespace ?? "").StartsWith("System") && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var v = Activator.CreateInstance(type);
                FillFields(v, host, depth + 1);
                return v;
            }
            return null;
        }

        internal static void FillObject(GameObject go) { FillObject(go, 0); }
        static void FillObject(GameObject go, int depth)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                var r = c as Renderer;
                if (r != null && r.m_Materials.Length == 0) r.m_Materials = new[] { new Material((Shader)null) { name = go.name } };
                if (c.GetType().Assembly != typeof(Object).Assembly) FillFields(c, go, depth);
            }
        }

        // The fields Unity serializes: public or [SerializeField], of the game's (not the engine's) types.
        static IEnumerable<FieldInfo> Serialized(Type type)
        {
            return Fields(type).Where(f => !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)));
        }

        // A prefab is a UI one (its root a RectTransform) when its components are UI ones or hold UI parts.
        static bool IsUi(GameObject go)
        {
            Func<Type, bool> ui = t => t.Namespace == "UnityEngine.UI" || t.Name == "RectTransform";
            return go.m_Components.Any(c => ui(c.GetType()) || Fields(c.GetType()).Any(f => ui(f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType)));
        }
        // Every instance field of the game's types in a type's hierarchy.
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
        }

        // The serialized fields that are still empty get blank values, and so do the empty elements of an array of assets
        // or parts that the code sized (the prefab's array holds as many).
        internal static void FillFields(object target, GameObject host, int depth)
        {
            foreach (var f in Serialized(target.GetType()))
            {
                var a = f.GetValue(target) as Array;
                var e = f.FieldType.GetElementType();
                for (int i = 0; a != null && typeof(Object).IsAssignableFrom(e) && i < a.Length; i++)
                    if (a.GetValue(i) == null) a.SetValue(Blank(e, f.Name + i, host, depth, null, target), i);
                if (f.GetValue(target) != null) continue;
                var v = Blank(f.FieldType, f.Name, host, depth, null, target);
                if (v != null) f.SetValue(target, v);
            }
        }
    }
}
