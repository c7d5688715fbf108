/// <summary>
/// States of the game flow; GameManager opens the screen of each state.
/// </summary>
public enum GameState
{
    TapToStart,
    Game,
    Pause,
    Popup,
    Result,
    Roulette,
    Characters,
    Shop,
    Settings,
    FacebookIncentive
}

/// <summary>
/// Difficulty of a chunk in the generation queues.
/// </summary>
public enum ChunkType
{
    easy,
    normal,
    hard,
    candy
}

/// <summary>
/// Playable characters. The value is the character id the game stores (last_character, character costs,
/// available characters), in the order the characters were released; Helly is the default one (id 0).
/// </summary>
public enum CharacterType
{
    Helly,
    Catacopter,
    Turtle,
    Cheesy,
    Sheep,
    Octo,
    Alien,
    Unicorn,
    Parrot,
    Pumpkin,
    Ghost,
    Robot,
    Cop,
    Burger,
    Piggie,
    Bee,
    Sushi,
    Hermit,
    PopCorn,
    Skull,
    Plant,
    Dragon,
    Chilli,
    Corn,
    Garlic
}

/// <summary>
/// Types of level components. Pickup_score1..chiliPickup follow the order of PickupChunkPrefabLink.PickableType.
/// </summary>
public enum LevelComponentType
{
    None,
    topBlock,
    bottomBlock,
    obstacles,
    pickup,
    candyChunk,
    Pickup_score1,
    Pickup_score2,
    Pickup_score3,
    coinPickup,
    headstartPickup,
    revivePickup,
    shieldPickup,
    evilCheesePickup,
    chiliPickup
}

/// <summary>
/// Environment skins in the order they follow each other during a run (the last one wraps to the first).
/// </summary>
public enum Skin
{
    ForestDay,
    ForestSunset,
    ForestNight,
    Cave,
    DesertNight,
    DesertSunset,
    DesertDay,
    BazarDay,
    BazarSunset,
    BazarNight,
    NewYorkNight,
    NewYorkSunset,
    NewYorkDay
}

/// <summary>
/// Block sets: the block set of every skin, and three transition sets after each skin that leads to another place
/// (ForestNight to Cave, Cave to DesertNight, DesertDay to BazarDay, BazarNight to NewYorkNight, NewYorkDay to ForestDay).
/// The value indexes the block prefabs of LevelComponentsDataManager.
/// </summary>
public enum BlockType
{
    ForestDay,
    ForestSunset,
    ForestNight,
    ForestToCave1,
    ForestToCave2,
    ForestToCave3,
    Cave,
    CaveToDesert1,
    CaveToDesert2,
    CaveToDesert3,
    DesertNight,
    DesertSunset,
    DesertDay,
    DesertToBazar1,
    DesertToBazar2,
    DesertToBazar3,
    BazarDay,
    BazarSunset,
    BazarNight,
    BazarToNewYork1,
    BazarToNewYork2,
    BazarToNewYork3,
    NewYorkNight,
    NewYorkSunset,
    NewYorkDay,
    NewYorkToForest1,
    NewYorkToForest2,
    NewYorkToForest3
}

public enum LevelReward
{
    Token,
    headstart,
    Candy,
    Lives
}

public enum RouletteRewardType
{
    CharacterToken,
    Headstart,
    ReviveToken
}

/// <summary>
/// Kinds of random background stuff shown by RootRandomStuff.
/// </summary>
public enum RandomStuffType
{
    None
}

public enum SkinSoundType
{
    AlienInvader,
    Bee,
    BurgerPlane,
    Catacopter,
    Cheesy,
    Chilli,
    ClockworkBird,
    Corn,
    Dragon,
    FlyingRam,
    Garlic,
    Hellycopter,
    Hermit,
    MrFluffy,
    MrsGoldy,
    OfficerDonut,
    Otto,
    PizzaTurtle,
    Plant,
    PopCorn,
    PumpkinJack,
    RoboFlyer,
    Skull,
    Spooky,
    Sushi
}

public enum ProposalMenuType
{
    None,
    MissionProgress,
    MissionClaim,
    MissionNextTimer,
    RouletteSpin,
    FreeGift,
    FreeGiftTimer,
    TryForFree,
    BuyTriedCharacter,
    AdToCoins,
    AdToCoinsComplete,
    FaceBook,
    Twitter,
    Instagram,
    Vk
}

/// <summary>
/// Result of a proposal (ProposalManager keeps the current one).
/// </summary>
public enum ProposalResultType
{
}

/// <summary>
/// Score lines on the level; a line replaces a nearby line of the same or a lower type.
/// </summary>
public enum MultipleLineType
{
    HighScore,
    LastScore,
    Friends,
    Multiple
}

public enum AfterVideoAction
{
    None,
    AdToCoin,
    FreeSpin,
    TryFree
}
