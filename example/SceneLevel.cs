using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Scene;

/// <summary>
/// The level part of the scene: the level with its chunk, block, pickup, tree, sky and line prefabs,
/// the environment skins, the character with a skin per character type, the shop's characters and the
/// world camera's settings. The cave: the floor's top at -Gap, the ceiling's bottom at +Gap, chunks of
/// CellsPerChunk cells flowing left from x 14, the character at x 0.
/// </summary>
public static class SceneLevel
{
    private const float Gap = 5f;           // half height of the cave
    private const float BlockHalf = 16f;     // half height of a floor/ceiling block (Level.CountLineYPos counts with 16)
    private const float CellWidth = 3f;
    private const int CellsPerChunk = 8;

    private static readonly Skin[] Skins = (Skin[])Enum.GetValues(typeof(Skin));
    private static readonly BlockType[] BlockTypes = (BlockType[])Enum.GetValues(typeof(BlockType));
    private static readonly CharacterType[] Characters = (CharacterType[])Enum.GetValues(typeof(CharacterType));

    /// <summary>Pickup prefab names in PickableType order, as Character.RegisterStatisticsFromPickup reads them.</summary>
    private static readonly string[] PickupNames =
        { "Score1Block", "Score2Block", "Score3Block", "CoinBlock", "HeadstartBlock", "ReviveBlock", "ShieldPickup", "EvilCheeseBlock", "ChilliBlock" };

    /// <summary>Skin sound sets whose name differs from the character's.</summary>
    private static readonly Dictionary<CharacterType, SkinSoundType> Sounds = new Dictionary<CharacterType, SkinSoundType>
    {
        { CharacterType.Helly, SkinSoundType.Hellycopter }, { CharacterType.Turtle, SkinSoundType.PizzaTurtle },
        { CharacterType.Sheep, SkinSoundType.FlyingRam }, { CharacterType.Octo, SkinSoundType.Otto },
        { CharacterType.Alien, SkinSoundType.AlienInvader }, { CharacterType.Unicorn, SkinSoundType.MrFluffy },
        { CharacterType.Parrot, SkinSoundType.ClockworkBird }, { CharacterType.Pumpkin, SkinSoundType.PumpkinJack },
        { CharacterType.Ghost, SkinSoundType.Spooky }, { CharacterType.Robot, SkinSoundType.RoboFlyer },
        { CharacterType.Cop, SkinSoundType.OfficerDonut }, { CharacterType.Burger, SkinSoundType.BurgerPlane },
        { CharacterType.Piggie, SkinSoundType.MrsGoldy },
    };

    /// <summary>
    /// Chunk layouts, one token per cell: upper case an obstacle (T hanging from the ceiling, M in the middle,
    /// B standing on the floor), lower case a pickup (u up, m middle, d down), '.' nothing.
    /// </summary>
    private static readonly string[] StartLayouts = { ". . . . . . . .", ". . . . . . . ." };
    private static readonly string[] EasyLayouts = { "u . T . . m . .", "d . . B . u . .", ". m . . M . . ." };
    private static readonly string[] NormalLayouts = { "T . u B . . . .", ". B . d T . . .", "M . u . B m . ." };
    private static readonly string[] HardLayouts = { "T . B . T d . .", "B u T . M . . .", ". M d T . B . ." };
    private static readonly string[] CandyLayouts = { "m u u m d d . .", "d d m u u m . ." };

    private static GameObject folder;

    public static void Build(GameObject root, GameObject prefabs)
    {
        folder = Child(prefabs, "Level");
        GameObject managers = root.transform.Find("Managers").gameObject;
        T Manager<T>() where T : Component => managers.GetComponentInChildren<T>(true);

        // The level shares the ChunkSpawner's object (Level.CurrentChunkSpawner); it wakes first, as
        // EnvironmentSkinManager.Awake turns on the level's sky.
        ChunkSpawner spawner = Manager<ChunkSpawner>();
        spawner.transform.SetAsFirstSibling();
        // StatisticsManager hears a state change before ChunkSpawner, which clears GameManager.IsFromSaveMe
        // when the run goes on after a revive; the statistics count that revive (RevivesUsed, the Save Me price).
        Manager<StatisticsManager>().transform.SetAsFirstSibling();
        Level level = spawner.gameObject.AddComponent<Level>();
        BuildLevel(level, Manager<RandomStuffManager>());
        BuildChunks(spawner);
        BuildComponents(Manager<LevelComponentsDataManager>());
        BuildEnvironment(Manager<EnvironmentSkinManager>());

        Set(Manager<GameManager>(), "directionalLightInGame", root.transform.Find("Directional Light").GetComponent<Light>());

        LevelManager levelManager = Manager<LevelManager>();
        Set(levelManager, "level", level);
        Set(levelManager, "characterPrefab", BuildCharacter());
        CharacterSkinData[] skins = BuildSkins();
        Set(levelManager.gameObject.AddComponent<SkinSwitcher>(), "characterSkinData", skins);
        ShopManager shop = Manager<ShopManager>();
        shop.allCharacters = BuildShopCharacters();
        Placeholders.LeaveEmpty(shop, "newItem"); // set when a new character comes; NewCharacterUnlockedPopUp checks it for null

        BuildCamera(root.transform.Find("Main Camera").GetComponent<CameraController>());
    }

    #region Level

    private static void BuildLevel(Level level, RandomStuffManager randomStuff)
    {
        GameObject sky = Child(folder, "Sky");
        Particles(Child(Child(sky, "Clouds"), "Container"), "Leaves");

        Set(level, "minDisplayedFriendScore", 10);
        Set(level, "minScoreBetweenLines", 20);
        Set(level, "skyPrefab", sky);
        Set(level, "multipleLinePrefab", BuildLine());
        Set(level, "nearTreePrefabs", Trees("NearTrees", true));
        Set(level, "nearTreeStartPosition", new Vector3(17f, -Gap + 1f, 4f));
        Set(level, "nearTreeEndPosition", new Vector3(-10f, -Gap + 1f, 4f));
        Set(level, "farTreePrefabs", Trees("FarTrees", false));
        Set(level, "farTreeStartPosition", new Vector3(20f, -Gap + 2f, 12f));
        Set(level, "farTreeEndPosition", new Vector3(-13f, -Gap + 2f, 12f));
        Set(level, "availableCellPositions", new[] { new Vector3(0f, -3f, 0f), Vector3.zero, new Vector3(0f, 3f, 0f) });
        Set(level, "availableCellRotationsY", new[] { 0, 90, 180, 270 });
        Set(level, "multipleLineStartPositionX", 16f);
        Set(level, "multipleLineCheckChunkPositionX", 14f);
        Set(level, "multipleLineEndPositionX", -8f);
        Set(level, "randomStuffManager", randomStuff);
    }

    /// <summary>The score line: multiplier, score and name labels and a friend's picture.</summary>
    private static GameObject BuildLine()
    {
        GameObject line = Child(folder, "MultipleLine", typeof(MultipleLine));
        MultipleLine component = line.GetComponent<MultipleLine>();
        Set(component, "multipleLabel", Child(line, "Multiple", typeof(TextMeshPro)).GetComponent<TextMeshPro>());
        Set(component, "scoreLabel", Child(line, "Score", typeof(TextMeshPro)).GetComponent<TextMeshPro>());
        Set(component, "friendNameLabel", Child(line, "Name", typeof(TextMeshPro)).GetComponent<TextMeshPro>());
        GameObject image = Child(line, "ImageRoot");
        Set(component, "imageRoot", image);
        Set(component, "friendImage", Child(image, "Picture", typeof(Image)).GetComponent<Image>());
        return line;
    }

    /// <summary>A tree set per environment skin (in Skin order): three trees, Level shows one at a time.</summary>
    private static GameObject[] Trees(string name, bool withStuff)
    {
        GameObject group = Child(folder, name);
        return Skins.Select(skin =>
        {
            GameObject set = Child(group, name + "_" + skin, typeof(BackgroundTree));
            for (int i = 1; i <= 3; i++)
            {
                GameObject tree = Child(set, "Tree" + i, typeof(MeshRenderer));
                if (withStuff)
                {
                    GameObject stuff = Child(tree, "RandomStuff", typeof(RootRandomStuff));
                    Child(Child(stuff, "Stuff", typeof(RandomStuffComponent)), "Animated", typeof(Animator));
                }
            }
            return set;
        }).ToArray();
    }

    #endregion Level

    #region Chunks and components

    private static void BuildChunks(ChunkSpawner spawner)
    {
        GameObject chunks = Child(folder, "Chunks");
        Chunk[] Chunks(string kind, string[] layouts, LevelComponentType pickup = LevelComponentType.pickup) =>
            layouts.Select((layout, i) => MakeChunk(chunks, kind + (i + 1), layout, pickup)).ToArray();

        Chunk[] start = Chunks("Start", StartLayouts);
        AddTextPlate(start[0].gameObject);
        Set(spawner, "availableStartChunks", start);
        Set(spawner, "availableEasyChunks", Chunks("Easy", EasyLayouts));
        Set(spawner, "availableNormalChunks", Chunks("Normal", NormalLayouts));
        Set(spawner, "availableHardChunks", Chunks("Hard", HardLayouts));
        Set(spawner, "availableCandyZoneChunks", Chunks("Candy", CandyLayouts, LevelComponentType.candyChunk));

        Set(spawner, "startGenerationQueue", new[] { ChunkType.easy, ChunkType.easy, ChunkType.easy, ChunkType.normal });
        Set(spawner, "middleGenerationQueue", new[] { ChunkType.easy, ChunkType.normal, ChunkType.normal, ChunkType.hard, ChunkType.normal });
        Set(spawner, "finishGenerationQueue", new[] { ChunkType.normal, ChunkType.hard, ChunkType.hard, ChunkType.normal, ChunkType.hard });
        Set(spawner, "candyGenerationQueue", new[] { ChunkType.candy, ChunkType.easy });
    }

    /// <summary>A chunk: floor and ceiling blocks every two cells, obstacles and pickups as the layout says.</summary>
    private static Chunk MakeChunk(GameObject parent, string name, string layout, LevelComponentType pickupType)
    {
        GameObject chunk = Child(parent, name, typeof(Chunk));
        Chunk component = chunk.GetComponent<Chunk>();
        component.CellWidth = CellWidth;
        component.ChunkSize = CellsPerChunk;

        string[] cells = layout.Split(' ');
        for (int i = 0; i < cells.Length; i++)
        {
            float x = (i - (CellsPerChunk - 1) / 2f) * CellWidth;
            if (i % 2 == 0)
            {
                float blockX = x + CellWidth / 2f;
                Link<ChunkPrefabLink>(chunk, "Top" + i, LevelComponentType.topBlock, blockX, Gap + BlockHalf);
                Link<ChunkPrefabLink>(chunk, "Bottom" + i, LevelComponentType.bottomBlock, blockX, -Gap - BlockHalf);
            }
            foreach (char token in cells[i].Where(c => c != '.'))
            {
                if (char.IsUpper(token))
                {
                    Link<ChunkPrefabLink>(chunk, "Obstacle" + i, LevelComponentType.obstacles, x, Height(token));
                }
                else
                {
                    Link<PickupChunkPrefabLink>(chunk, "Pickup" + i, pickupType, x, Height(token));
                }
            }
        }
        return component;
    }

    private static float Height(char token)
    {
        switch (char.ToUpperInvariant(token))
        {
            case 'T': case 'U': return Gap - 2f;
            case 'B': case 'D': return -Gap + 2f;
            default: return 0f;
        }
    }

    private static void Link<T>(GameObject chunk, string name, LevelComponentType type, float x, float y) where T : ChunkPrefabLink
    {
        GameObject link = Child(chunk, name, typeof(T));
        link.transform.localPosition = new Vector3(x, y, 0f);
        link.GetComponent<T>().ComponentType = type;
    }

    /// <summary>The sign with a random joke on the first start chunk.</summary>
    private static void AddTextPlate(GameObject chunk)
    {
        GameObject plate = Child(chunk, "TextPlate", typeof(TextPlate));
        plate.transform.localPosition = new Vector3(0f, -Gap + 1f, 1f);
        TextPlate component = plate.GetComponent<TextPlate>();
        foreach (string size in new[] { "large", "small" })
        {
            GameObject sizeRoot = Child(plate, size);
            sizeRoot.SetActive(false);
            Set(component, size + "TextPlateRootTransform", sizeRoot.transform);
            Set(component, size + "TextPlateRootGameObject", sizeRoot);
            Set(component, size + "TextLabel", Child(sizeRoot, "Label", typeof(TextMeshPro)).GetComponent<TextMeshPro>());
            Set(component, size + "TextKey", "textplate." + size);
            Set(component, size + "Count", 5);
        }
    }

    /// <summary>Block prefabs per type and block set (28, BlockType order), and one prefab per pickup type.</summary>
    private static void BuildComponents(LevelComponentsDataManager data)
    {
        GameObject blocks = Child(folder, "Blocks");
        Type setType = typeof(LevelComponentsDataManager).Assembly.GetType("DefaultLevelComponents");
        IList sets = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(setType));
        void AddSet(Func<BlockType, LevelComponent> make)
        {
            object set = Activator.CreateInstance(setType, true);
            Set(set, "LevelComponents", BlockTypes.Select(make).ToArray());
            sets.Add(set);
        }
        float width = 2f * CellWidth;
        AddSet(t => MakeBlock<TopBlock>(blocks, "TopBlock_" + t, LevelComponentType.topBlock, new Vector3(width, 2f * BlockHalf, width)));
        AddSet(t => MakeBlock<BottomBlock>(blocks, "BottomBlock_" + t, LevelComponentType.bottomBlock, new Vector3(width, 2f * BlockHalf, width)));
        AddSet(t => MakeBlock<ObstaclesBlock>(blocks, "Obstacle_" + t, LevelComponentType.obstacles, new Vector3(2f, 4f, 2f)));
        Set(data, "defaultLevelComponents", sets);

        GameObject pickups = Child(folder, "Pickups");
        Set(data, "pickupLevelComponents", PickupNames.Select((name, i) => (LevelComponent)MakePickup(pickups, name, LevelComponentType.Pickup_score1 + i)).ToList());
    }

    /// <summary>
    /// A block: a model and a solid box (square in x and z, as ChunkPrefabLink turns blocks around y). The
    /// character's trigger meets it; the shield's bouncing collider collides with it.
    /// </summary>
    private static LevelComponent MakeBlock<T>(GameObject parent, string name, LevelComponentType type, Vector3 size) where T : LevelComponent
    {
        GameObject block = Child(parent, name, typeof(T), typeof(BoxCollider));
        Child(block, "Model", typeof(MeshRenderer));
        BoxCollider box = block.GetComponent<BoxCollider>();
        box.size = size;
        T component = block.GetComponent<T>();
        component.ComponentType = type;
        return component;
    }

    private static Pickup MakePickup(GameObject parent, string name, LevelComponentType type)
    {
        GameObject pickup = Child(parent, name, typeof(Pickup));
        Pickup component = pickup.GetComponent<Pickup>();
        component.ComponentType = type;
        Set(component, "modelCachedTransform", Child(pickup, "Model", typeof(MeshRenderer)).transform);
        Set(component, "colliderObject", Collider(pickup, "Collider", 0.6f, true).gameObject);
        Set(component, "particles", Particles(pickup, "Particles"));
        Set(component, "particlsesOnCatch", Particles(pickup, "CatchParticles"));
        return component;
    }

    /// <summary>One environment skin per Skin: light direction, background texture, leaves in the forest.</summary>
    private static void BuildEnvironment(EnvironmentSkinManager manager)
    {
        Set(manager, "skins", Skins.Select((skin, i) =>
        {
            EnvironmentSkin environment = new EnvironmentSkin
            {
                Skin = skin,
                BackgroundTexture = new Texture2D(2, 2) { name = "Background" + skin },
                AreLeafParticlesEnabled = skin.ToString().StartsWith("Forest"),
            };
            Set(environment, "LightDirectionEuler", new Vector3(50f, -30f + 5f * i, 0f));
            return environment;
        }).ToList());
        Set(manager, "BackgroundMaterial", new Material { name = "Background" });
    }

    #endregion Chunks and components

    #region Character

    /// <summary>
    /// The character without skin: a rigidbody the game's own forces move (no gravity), a trigger that meets
    /// the level, a bouncing collider for the shield, the appear tween (from the left to x 0) and the hover tween.
    /// </summary>
    private static Character BuildCharacter()
    {
        GameObject body = Child(folder, "Character", typeof(Rigidbody), typeof(Character));
        body.GetComponent<Rigidbody>().useGravity = false;
        Character character = body.GetComponent<Character>();

        TweenPosition appear = Tween(body, new Vector3(-6f, 0f, 0f), Vector3.zero, 0.8f, UITweener.Style.Once);
        TweenPosition hover = Tween(body, new Vector3(0f, -0.3f, 0f), new Vector3(0f, 0.3f, 0f), 1.2f, UITweener.Style.PingPong);
        SphereCollider death = Collider(body, "DeathCollider", 0.5f, true);
        SphereCollider bounce = Collider(body, "BouncingCollider", 1f, false);
        bounce.enabled = false;

        Set(character, "characterRigidbody", body.GetComponent<Rigidbody>());
        Set(character, "moveUpFactor", 60f);
        Set(character, "moveDownFactor", 20f);
        Set(character, "moveUpVelocityLimit", 7f);
        Set(character, "moveDownVelocityLimit", -7f);
        Set(character, "lineRenderTurnOnDelay", 0.3f);
        Set(character, "appearTweener", appear);
        Set(character, "moveTweener", hover);
        Set(character, "emissionPercentFlyUp", 1f);
        Set(character, "emissionPercentFlyDown", 0.3f);
        Set(character, "deathCollider", death);
        Set(character, "bouncingCollider", bounce);
        Set(character, "headStartParticles", Particles(body, "HeadstartParticles"));
        Set(character, "doubleCandy", Child(folder, "DoubleCandy", typeof(MeshRenderer)));
        Set(character, "speedFactorMultiplier", 1.5f);
        Placeholders.LeaveEmpty(character, "skinComponent"); // found in the skin the character gets at run time
        return character;
    }

    /// <summary>A position tween that waits (disabled) until the game starts it.</summary>
    private static TweenPosition Tween(GameObject target, Vector3 begin, Vector3 end, float duration, UITweener.Style style)
    {
        TweenPosition tween = target.AddComponent<TweenPosition>();
        tween.beginPosition = begin;
        tween.endPosition = end;
        tween.duration = duration;
        tween.style = style;
        tween.method = Method.EaseInOut;
        tween.ignoreTimeScale = false;
        tween.enabled = false;
        return tween;
    }

    private static SphereCollider Collider(GameObject parent, string name, float radius, bool trigger)
    {
        SphereCollider collider = Child(parent, name, typeof(SphereCollider)).GetComponent<SphereCollider>();
        collider.radius = radius;
        collider.isTrigger = trigger;
        return collider;
    }

    /// <summary>A skin prefab per character type, with the parts they share (shield, explosions, effects, death effect).</summary>
    private static CharacterSkinData[] BuildSkins()
    {
        GameObject shared = Child(folder, "SkinParts");
        GameObject shield = Child(shared, "Shield", typeof(MeshRenderer));
        shield.GetComponent<MeshRenderer>().sharedMaterial = new Material { name = "Shield" };
        shield.SetActive(false);
        GameObject explosions = Child(shared, "ShieldExplosions", typeof(ShieldExplosions));
        ShieldExplosions explosion = explosions.GetComponent<ShieldExplosions>();
        explosion.shieldExplosion = Particles(explosions, "Explosion");
        explosion.shieldMediumExplosion = Particles(explosions, "MediumExplosion");
        explosion.shieldSmallExplosion = Particles(explosions, "SmallExplosion");
        ParticleSystem cheese = Particles(shared, "EvilCheeseEffect");
        Child(cheese.gameObject, "Trail", typeof(Trail), typeof(Animator));
        ParticleSystem chilli = Particles(shared, "ChilliEffect");
        GameObject deathFX = Particles(shared, "DeathFX").gameObject;

        GameObject skins = Child(folder, "Skins");
        return Characters.Select(type => new CharacterSkinData
        {
            characterType = type,
            characterSkinPrefab = MakeSkin(skins, type, shield, explosions, cheese, chilli),
            characterDeathFX = deathFX,
        }).ToArray();
    }

    /// <summary>
    /// A skin: its animator (with an avatar: the character's CachedAnimator), the model with two materials
    /// (Ghost and Pumpkin tint the second), the propeller, the effects (FlyUp has its boost as child 0) and a trail.
    /// </summary>
    private static GameObject MakeSkin(GameObject parent, CharacterType type, GameObject shield, GameObject explosions, ParticleSystem cheese, ParticleSystem chilli)
    {
        GameObject skin = Child(parent, type + "Skin", typeof(Animator), typeof(SkinComponent));
        skin.GetComponent<Animator>().avatar = new Avatar { name = type + "Avatar" };
        SkinComponent component = skin.GetComponent<SkinComponent>();

        Material[] active = { new Material { name = type + "Body" }, new Material { name = type + "Details" } };
        Material[] inactive = { new Material { name = type + "Locked" }, new Material { name = type + "Locked" } };
        GameObject model = Child(skin, "Model", typeof(SkinnedMeshRenderer));
        model.GetComponent<SkinnedMeshRenderer>().sharedMaterials = active;
        GameObject spin = Child(model, "Spin", typeof(Animator), typeof(SkinnedMeshRenderer));
        spin.GetComponent<SkinnedMeshRenderer>().sharedMaterials = active;
        GameObject fx = Child(skin, "FX");
        ParticleSystem flyUp = Particles(fx, "FlyUp");
        Particles(flyUp.gameObject, "Boost");
        GameObject trail = Child(skin, "Trail", typeof(Trail), typeof(Animator));

        Set(component, "FX_root", fx);
        Set(component, "spinAnimator", spin.GetComponent<Animator>());
        Set(component, "meshRenderer", model.GetComponent<SkinnedMeshRenderer>());
        Set(component, "spinRenderer", spin.GetComponent<SkinnedMeshRenderer>());
        Set(component, "activeCharacterMaterials", active);
        Set(component, "inactiveCharacterMaterials", inactive);
        Set(component, "soundType", Sounds.TryGetValue(type, out SkinSoundType sound) ? sound : (SkinSoundType)Enum.Parse(typeof(SkinSoundType), type.ToString()));
        Set(component, "flyIdleEffect", Particles(fx, "FlyIdle"));
        Set(component, "flyUpEffect", flyUp);
        Set(component, "trailAnimators", new[] { trail.GetComponent<Animator>() });
        Set(component, "ShieldPrefab", shield);
        Set(component, "ShieldExplosionPrefab", explosions);
        Set(component, "modelTransform", model.transform);
        Set(component, "evilCheeseEffect", cheese);
        Set(component, "chilliEffectParticleSystem", chilli);
        return skin;
    }

    /// <summary>The shop's character items (prefabs), one per character type; Helly is the free default one.</summary>
    private static List<ShopItem> BuildShopCharacters()
    {
        GameObject shop = Child(folder, "ShopCharacters");
        return Characters.Select(type =>
        {
            ShopItemCharacter item = Child(shop, type.ToString(), typeof(ShopItemCharacter)).GetComponent<ShopItemCharacter>();
            string key = "character." + type.ToString().ToLowerInvariant();
            Set(item, "id", (int)type);
            Set(item, "shopItemID", type.ToString().ToLowerInvariant());
            Set(item, "defaultCharacter", type == CharacterType.Helly);
            Set(item, "localizedName", key + ".name");
            Set(item, "localizedDescription", key + ".description");
            Set(item, "characterType", type);
            return (ShopItem)item;
        }).ToList();
    }

    #endregion Character

    /// <summary>The world camera: its place, the shake after a death and the move when the run starts.</summary>
    private static void BuildCamera(CameraController camera)
    {
        Vector3 place = new Vector3(3.5f, 0f, -20f);
        AnimationCurve fade = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        Set(camera, "fullScreenEffectPrefab", Child(folder, "FullScreenEffect"));
        Set(camera, "iPhoneEffectZ", -19f);
        Set(camera, "iPadEffectZ", -19f);
        Set(camera, "iPhonePosition", place);
        Set(camera, "iPadPosition", place);
        Set(camera, "shakeDelay", 0.4f);
        Set(camera, "YshakeAmount", 0.3f);
        Set(camera, "YattenuationCurve", fade);
        Set(camera, "XshakeAmount", 0.2f);
        Set(camera, "XattenuationCurve", fade);
        Set(camera, "startPositionTweener", Tween(camera.gameObject, place, place, 0.8f, UITweener.Style.Once));
    }

    private static ParticleSystem Particles(GameObject parent, string name)
    {
        return Child(parent, name, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
    }
}
