using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;


/// <summary>
/// Extended Component for game level object.
/// </summary>
public class Level : MonoBehaviour
{
    #region Consts

    /// <summary>
    /// x posion of character in chunk coordinats
    /// </summary>
    private const float CHARACTER_X_POSITION = 1.45f;

    /// <summary>
    /// Label shown on the line that marks the score from the previous game.
    /// </summary>
    private const string PREVIOUS = "LAST TIME";

    /// <summary>
    /// Label shown on the line that marks the high score.
    /// </summary>
    private const string TOP = "BEST";
    #endregion Consts

    #region Serialized Fields

    /// <summary>
    /// Minimal value of friend score that can be displayed on level
    /// </summary>
    [SerializeField]
    private int minDisplayedFriendScore;

    /// <summary>
    /// Minimal delta between displayed score lines on game level
    /// </summary>
    [SerializeField]
    private int minScoreBetweenLines;

    /// <summary>
    /// Clouds particle prefabs
    /// </summary>
    [SerializeField]
    private GameObject skyPrefab;

    /// <summary>
    /// Prefab for multiple line component on game level
    /// </summary>
    [SerializeField]
    private GameObject multipleLinePrefab;

    /// <summary>
    /// Near background tree prefabs
    /// </summary>
    [SerializeField]
    private GameObject[] nearTreePrefabs;

    /// <summary>
    /// Start position of near tree movement
    /// </summary>
    [SerializeField]
    private Vector3 nearTreeStartPosition;

    /// <summary>
    /// End position of near tree movement
    /// </summary>
    [SerializeField]
    private Vector3 nearTreeEndPosition;

    /// <summary>
    /// Far background tree prefabs
    /// </summary>
    [SerializeField]
    private GameObject[] farTreePrefabs;

    /// <summary>
    /// Start position of far tree movement
    /// </summary>
    [SerializeField]
    private Vector3 farTreeStartPosition;

    /// <summary>
    /// End position of far tree movement
    /// </summary>
    [SerializeField]
    private Vector3 farTreeEndPosition;

    /// <summary>
    /// Variants of Y positions of component
    /// </summary>
    [SerializeField]
    private Vector3[] availableCellPositions;

    /// <summary>
    /// Variants of Y rotation of component
    /// </summary>
    [SerializeField]
    private int[] availableCellRotationsY;

    /// <summary>
    /// Start x position for appearing of multiple line
    /// </summary>
    [SerializeField]
    private float multipleLineStartPositionX;

    /// <summary>
    /// position of line to checkIsForbidden chunk collider situation
    /// </summary>
    [SerializeField]
    private float multipleLineCheckChunkPositionX;

    /// <summary>
    /// end x position of multiple line
    /// </summary>
    [SerializeField]
    private float multipleLineEndPositionX;
    [SerializeField]
    private UnityEngine.Texture2D Image;

    [SerializeField]
    private RandomStuffManager randomStuffManager;
    #endregion Serialized Fields

    #region Fields

    /// <summary>
    /// Reference to last generated cell
    /// </summary>
    private GameObject lastCell;

    /// <summary>
    /// Reference to last generated obstacles component 
    /// </summary>
    private GameObject lastObstacles;

    /// <summary>
    /// Timer which controls cell generation process
    /// </summary>
    private float cellSpawnTimer;

    /// <summary>
    /// Timer which controls of generation process of obstacles component
    /// </summary>
    private float obstaclesSpawnTimer;

    /// <summary>
    /// Timer which controls near tree generation process
    /// </summary>
    private float nearTreeSpawnTimer;

    /// <summary>
    /// Timer which controls far tree generation process
    /// </summary>
    private float farTreeSpawnTimer;

    /// <summary>
    /// Timer which controls cloud generation process
    /// </summary>
    private float cloudSpawnTimer;

    #region Pool

    /// <summary>
    /// Pool for multiple line object
    /// </summary>
    private ObjectPool multipleLinePool;

    /// <summary>
    /// Array of pools for near tree objects
    /// </summary>
    private ObjectPool[] nearTreePools;

    /// <summary>
    /// Array of pools for far tree objects
    /// </summary>
    private ObjectPool[] farTreePools;

    /// <summary>
    /// previous tree index
    /// </summary>
    private int previousNearTreeIndex;

    /// <summary>
    /// previous tree index
    /// </summary>
    private int previousFarTreeIndex;
    #endregion Pool

    /// <summary>
    /// Container for smoke particles 
    /// </summary>
    private GameObject skyCopy;

    /// <summary>
    /// generation of background tree and clouds enabled or disabled
    /// </summary>
    private bool isGeneratorTreesEnabled = true;

    #endregion Fields

    /// <summary>
    /// character object on current game lvel
    /// </summary>
    public Character Character { get; set; }

    /// <summary>
    /// indicate of line display mode
    /// </summary>
    public bool HasMultipleLine { get; set; }

    /// <summary>
    /// indicate of line display mode
    /// </summary>
    public bool HasHighScoreLine { get; set; }

    /// <summary>
    /// indicate of line display mode
    /// </summary>
    public bool HasLastScoreLine { get; set; }

    /// <summary>
    /// indicate of line display mode
    /// </summary>
    public bool HasFriendLine { get; set; }

    /// <summary>
    /// Object which instantiate new chunks
    /// </summary>
    public ChunkSpawner CurrentChunkSpawner
    {
        get
        {
            // Looked up lazily. If this object has no ChunkSpawner, the field stays null and every
            // access queries again.
            if (currentChunkSpawner == null)
            {
                currentChunkSpawner = gameObject.GetComponent<ChunkSpawner>();
            }

            return currentChunkSpawner;
        }
    }

    /// <summary>
    /// Object which instantiate new chunks
    /// </summary>
    private ChunkSpawner currentChunkSpawner;

    #region Unity Methods

    /// <summary>
    /// Handles MonoBehaviour's Awake message.
    /// </summary>
    private void Awake()
    {
        // Created in Awake rather than Start, so EnableSkyParticles works even if it is called
        // before Start.
        skyCopy = Instantiate(skyPrefab);
        previousNearTreeIndex = previousFarTreeIndex = 0;
    }

    /// <summary>
    /// Handles MonoBehaviour's Start message.
    /// </summary>
    private void Start()
    {
        // Both pool arrays are sized from nearTreePrefabs, so farTreePrefabs needs at least as
        // many entries. Each index is a skin index (see GenerateCells).
        int length = nearTreePrefabs.Length;
        nearTreePools = new ObjectPool[length];
        farTreePools = new ObjectPool[length];
        for (int i = 0; i < length; i++)
        {
            nearTreePools[i] = PoolManager.Instance.PoolForObject(nearTreePrefabs[i]);
            farTreePools[i] = PoolManager.Instance.PoolForObject(farTreePrefabs[i]);
        }

        multipleLinePool = PoolManager.Instance.PoolForObject(multipleLinePrefab);

        // Must run after the pools above exist, because it pops trees from them.
        PreGenerateTrees();
        HasMultipleLine = false;
        HasHighScoreLine = false;
        HasFriendLine = false;
        HasLastScoreLine = false;
    }

    /// <summary>
    /// Handles MonoBehaviour's OnEnable message.
    /// </summary>
    private void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable, so a disabled level gets no pause or
        // score events.
        GameManager.OnGamePause += GameManager_OnGamePause;
        StatisticsManager.OnDistanceChange += StatisticsManager_OnScoreChanged;
    }

    /// <summary>
    /// Handles MonoBehaviour's OnDisable message.
    /// </summary>
    private void OnDisable()
    {
        GameManager.OnGamePause -= GameManager_OnGamePause;
        StatisticsManager.OnDistanceChange -= StatisticsManager_OnScoreChanged;
    }

    #endregion Unity Methods

    /// <summary>
    /// Set autogeneration enabled or disabled. It disables background trees generation
    /// </summary>
    /// <param name="enabled">Indacator of auto generation</param>
    public void EnableAutoGeneration(bool enabled)
    {
        this.isGeneratorTreesEnabled = enabled;
    }

    /// <summary>
    /// Update cell generation timer and generate on current level background trees 
    /// </summary>
    /// <param name="time">Time since last update</param>
    public void GenerateCells(float time)
    {
        if (isGeneratorTreesEnabled)
        {
            // The timers only advance while generation is enabled, so disabling it pauses spawning
            // without losing the time already counted.
            nearTreeSpawnTimer += time;
            farTreeSpawnTimer += time;
            cloudSpawnTimer += time;


            // The timer is reset to zero rather than reduced by the delay, so any time past the
            // delay is dropped.
            if (nearTreeSpawnTimer > OnlineSettingsManager.Settings.NearTreeSpawnDelay)
            {

                // One pool per skin: the current skin's enum value is used directly as the array
                // index.
                GameObject cell = nearTreePools[(int)SingletonMonoBehaviour<EnvironmentSkinManager>.Instance.GetCurrentSkin()].Pop(null);
                ShowNextTree(cell, ref previousNearTreeIndex);
                cell.GetComponent<BackgroundTree>().Initialize(nearTreeStartPosition, nearTreeEndPosition, OnlineSettingsManager.Settings.NearTreeMoveDelay, transform);

                nearTreeSpawnTimer = 0.0f;
            }

            if (farTreeSpawnTimer > OnlineSettingsManager.Settings.FarTreeSpawnDelay)
            {

                GameObject cell = farTreePools[(int)SingletonMonoBehaviour<EnvironmentSkinManager>.Instance.GetCurrentSkin()].Pop(null);
                ShowNextTree(cell, ref previousFarTreeIndex);
                cell.GetComponent<BackgroundTree>().Initialize(farTreeStartPosition, farTreeEndPosition, OnlineSettingsManager.Settings.FarTreeMoveDelay, transform);

                farTreeSpawnTimer = 0.0f;
            }
        }
    }

    /// <summary>
    /// Make a pregeneration of background trees. Generation of trees after level start. Needed to avoid gaps between trees
    /// </summary>
    public void PreGenerateTrees()
    {
        // Number of trees that fit on screen at once, truncated. For example, move 10 / spawn 3
        // gives 3 trees. If the spawn delay exceeds the move delay, the count is 0 and no trees
        // are pre-generated.
        int nearTreeSpawnCount = (int)(OnlineSettingsManager.Settings.NearTreeMoveDelay / OnlineSettingsManager.Settings.NearTreeSpawnDelay);
        Vector3 nearTreePositionStep = (nearTreeEndPosition - nearTreeStartPosition) / nearTreeSpawnCount;
        int skin = (int)SingletonMonoBehaviour<EnvironmentSkinManager>.Instance.GetCurrentSkin();

        for (int i = 0; i < nearTreeSpawnCount; i++)
        {
            Vector3 startPosition = nearTreeStartPosition + nearTreePositionStep * i;
            // Fraction of the full x distance still left to travel. It keeps pre-placed trees at
            // the same speed as trees spawned later. For example, i = 1 of 3 gives 2/3, so the
            // tree moves for 2/3 of NearTreeMoveDelay. Start and end x must differ.
            float realMoveTime = Mathf.Abs((startPosition - nearTreeEndPosition).x / (nearTreeStartPosition - nearTreeEndPosition).x);

            GameObject tree = nearTreePools[skin].Pop(null);
            ShowNextTree(tree, ref previousNearTreeIndex);
            tree.GetComponent<BackgroundTree>().Initialize(startPosition, nearTreeEndPosition, OnlineSettingsManager.Settings.NearTreeMoveDelay * realMoveTime, transform);
        }

        int farTreeSpawnCount = (int)(OnlineSettingsManager.Settings.FarTreeMoveDelay / OnlineSettingsManager.Settings.FarTreeSpawnDelay);
        Vector3 farTreePositionStep = (farTreeEndPosition - farTreeStartPosition) / farTreeSpawnCount;

        for (int i = 0; i < farTreeSpawnCount; i++)
        {
            Vector3 startPosition = farTreeStartPosition + farTreePositionStep * i;
            float realMoveTime = Mathf.Abs((startPosition - farTreeEndPosition).x / (farTreeStartPosition - farTreeEndPosition).x);

            GameObject tree = farTreePools[skin].Pop(null);
            ShowNextTree(tree, ref previousFarTreeIndex);
            tree.GetComponent<BackgroundTree>().Initialize(startPosition, farTreeEndPosition, OnlineSettingsManager.Settings.FarTreeMoveDelay * realMoveTime, transform);
        }
    }

    /// <summary>
    /// Event Handler for game paused. Disables all motion on level
    /// </summary>
    /// <param name="isPaused">Pause mode</param>
    private void GameManager_OnGamePause(bool isPaused)
    {
        // Without includeInactive, tweens on inactive children are not found and keep their state.
        TweenPosition[] tweens = GetComponentsInChildren<TweenPosition>();

        foreach (TweenPosition tween in tweens)
        {
            tween.enabled = !isPaused;
        }
    }

    /// <summary>
    /// Enables playing of sky particles on in game background
    /// </summary>
    /// <param name="enabled"></param>
    public void EnableSkyParticles(bool enabled)
    {
        // Depends on the sky prefab's hierarchy. The first child three levels down must hold the
        // cloud ParticleSystem.
        GameObject particleContainer = skyCopy.transform.GetChild(0).GetChild(0).GetChild(0).gameObject; //get cloud container
        ParticleSystem particleSystem = particleContainer.GetComponent<ParticleSystem>();

        if (!enabled)
        {
            particleSystem.Stop();
        }
        else
        {
            particleSystem.Play();
        }
    }

    /// <summary>
    /// Select and set active an element of background trees prefab
    /// </summary>
    /// <param name="treeContainer">Container object of set of trees</param>
    private void ShowNextTree(GameObject treeContainer, ref int previousTreeIndex)
    {
        int treeCount = treeContainer.transform.childCount;
        int currentTreeIndex = 0;
        // Rerolls until the index differs from the last one, so the same variant never appears
        // twice in a row. With one child, it is always 0.
        if (treeCount > 1)
        {
            do
            {
                currentTreeIndex = UnityEngine.Random.Range(0, treeCount);
            }
            while (currentTreeIndex == previousTreeIndex);
        }
        else
        {
            currentTreeIndex = 0;
        }

        previousTreeIndex = currentTreeIndex;

        // Every child is set explicitly, because a pooled container may still have a different
        // variant active from its last use.
        for (int i = 0; i < treeCount; i++)
        {
            treeContainer.transform.GetChild(i).gameObject.SetActive(i == currentTreeIndex);
        }

    }

    /// <summary>
    /// Generate multiple line component on level
    /// </summary>
    /// <param name="score"></param>
    private void GenerateMultipleLine(int score)
    {
        // get time of score multiplier update
        float updateTime = SingletonMonoBehaviour<GameManager>.Instance.ScoreUpdateDelay;

        // get speed of lavel close to character
        float movingSpeed = SingletonMonoBehaviour<LevelManager>.Instance.UpdateDeltaPostition;

        /*
         * get time needed to line start reach character position and divite it on score update time
         * to get time in ticks of score update in wich line will be reached
         */
        float startTickTime = (multipleLineStartPositionX - CHARACTER_X_POSITION) / movingSpeed / updateTime;

        // Truncated, so the look-ahead is rounded down to whole score updates.
        int additionTime = (int)startTickTime;

        // if multiplied score in future updated, generate multiple line on level
        if (SingletonMonoBehaviour<ScoreManager>.Instance.Multiplier(score + additionTime) >
           SingletonMonoBehaviour<ScoreManager>.Instance.Multiplier(score))
        {
            if (!HasMultipleLine && CanDrawLine(MultipleLineType.Multiple))
            {
                GameObject line = multipleLinePool.Pop(null);

                CreateLine(line);

                // get multiplier value
                int multiplier = SingletonMonoBehaviour<ScoreManager>.Instance.Multiplier(score + additionTime);
                MultipleLine lineData = line.GetComponent<MultipleLine>();

                if(lineData != null)
                {
                    lineData.MultipleText = multiplier.ToString();
                    lineData.lineType = MultipleLineType.Multiple;
                }

            }
            // Stays true while the rise is still ahead, so one line is created per rise instead of
            // one per score update.
            HasMultipleLine = true;
        }
        else
        {
            HasMultipleLine = false;
        }
    }

    /// <summary>
    /// Generate high score line component on level
    /// </summary>
    /// <param name="score"></param>
    private void GenerateHighScoreLine(int score)
    {
        // get time of score multiplier update
        float updateTime = SingletonMonoBehaviour<GameManager>.Instance.ScoreUpdateDelay;

        // get speed of lavel close to character
        float movingSpeed = SingletonMonoBehaviour<LevelManager>.Instance.UpdateDeltaPostition;

        /*
         * get time needed to line start reach character position and divite it on score update time
         * to get time in ticks of score update in wich line will be reached
         */
        float startTickTime = (multipleLineStartPositionX - CHARACTER_X_POSITION) / movingSpeed / updateTime;

        int ticksForMove = (int)startTickTime;

        int highScore = SingletonMonoBehaviour<StatisticsManager>.Instance.HighScore;
        // Projected score when the line reaches the character. Example: score 100, 20 ticks, 1
        // point per unit, level multiplier 2 gives 140. The result is truncated to int.
        int currentScore = (int)(score + ticksForMove *
            (OnlineSettingsManager.Settings.PointsPerUnitFlown * SingletonMonoBehaviour<StatisticsManager>.Instance.LevelMultiplier));

        // Exact match only. If the projected score steps past the high score between two updates,
        // no line is drawn for it.
        if (currentScore == highScore)
        {
            if (!HasHighScoreLine && CanDrawLine(MultipleLineType.HighScore))
            {
                GameObject line = multipleLinePool.Pop(null);

                CreateLine(line);

                // get multiplier value
                MultipleLine lineData = line.GetComponent<MultipleLine>();

                if (lineData != null)
                {
                    lineData.DisableImage();

                    lineData.ScoreText = highScore.ToString();
                    lineData.lineType = MultipleLineType.HighScore;
                    lineData.FriendNameText = TOP;
                }

            }
            // Stays true while the projection equals the high score, so the line is not created
            // again on each update.
            HasHighScoreLine = true;
        }
        else
        {
            HasHighScoreLine = false;
        }

    }

    private void GenerateLastScoreLine(int score)
    {
        // get time of score multiplier update
        float updateTime = SingletonMonoBehaviour<GameManager>.Instance.ScoreUpdateDelay;

        // get speed of lavel close to character
        float movingSpeed = SingletonMonoBehaviour<LevelManager>.Instance.UpdateDeltaPostition;

        /*
         * get time needed to line start reach character position and divite it on score update time
         * to get time in ticks of score update in wich line will be reached
         */
        float startTickTime = (multipleLineStartPositionX - CHARACTER_X_POSITION) / movingSpeed / updateTime;

        int ticksForMove = (int)startTickTime;

        int lastScore = SingletonMonoBehaviour<StatisticsManager>.Instance.LastScore;
        int currentScore = (int)(score + ticksForMove *
            (OnlineSettingsManager.Settings.PointsPerUnitFlown * SingletonMonoBehaviour<StatisticsManager>.Instance.LevelMultiplier));

        // Same exact-match rule as for the high score line.
        if (currentScore == lastScore)
        {
            if (!HasLastScoreLine && CanDrawLine(MultipleLineType.LastScore))
            {
                GameObject line = multipleLinePool.Pop(null);

                CreateLine(line);

                // get multiplier value
                MultipleLine lineData = line.GetComponent<MultipleLine>();


                if (lineData != null)
                {
                    lineData.DisableImage();

                    lineData.ScoreText = lastScore.ToString();
                    lineData.lineType = MultipleLineType.LastScore;
                    lineData.FriendNameText = PREVIOUS;
                }

            }
            // Stays true while the projection equals the last score, so only one line is created.
            HasLastScoreLine = true;
        }
        else
        {
            HasLastScoreLine = false;
        }
    }

    /// <summary>
    /// Generate friend line component on level
    /// </summary>
    /// <param name="score"></param>
    private void GenerateFriendLine(int score)
    {
        // get time of score multiplier update
        float updateTime = SingletonMonoBehaviour<GameManager>.Instance.ScoreUpdateDelay;

        // get speed of lavel close to character
        float movingSpeed = SingletonMonoBehaviour<LevelManager>.Instance.UpdateDeltaPostition;

        /*
         * get time needed to line start reach character position and divite it on score update time
         * to get time in ticks of score update in wich line will be reached
         */
        float startTickTime = (multipleLineStartPositionX - CHARACTER_X_POSITION) / movingSpeed / updateTime;

        int ticksForMove = (int)startTickTime;

        // get next friend neer in score
        int currentScore = (int)(score + ticksForMove *
            (OnlineSettingsManager.Settings.PointsPerUnitFlown * SingletonMonoBehaviour<StatisticsManager>.Instance.LevelMultiplier));

        // A null result means no friend is left to show near this score.
        FacebookUser nextFriend = SingletonMonoBehaviour<ScoreManager>.Instance.NextFriends(currentScore);

        if (nextFriend == null)
        {
            // if no friends in score circle or all friends generated already
            return;
        }

        // Friend lines have no Has flag. Repeats are limited only by what NextFriends returns and
        // by CanDrawLine.
        if (CanDrawLine(MultipleLineType.Friends))
        {
            GameObject line = multipleLinePool.Pop(null);

            CreateLine(line);

            // set display score data
            MultipleLine lineData = line.GetComponent<MultipleLine>();

            if (lineData != null)
            {
                // The line is already active and parented by CreateLine. Destroying it in the
                // branches below removes it at the end of the frame.
                if (FB.IsLoggedIn)
                {
                    if (!StatisticsManager.Instance.IsDailyChallengeCompleted)
                    {
                        lineData.ScoreText = nextFriend.score.ToString();
                        lineData.FriendNameText = nextFriend.name;
                        lineData.EnableImage();
                        if (nextFriend.fbldb != null)
                        {
                            // idChar must be a valid index into charPics.
                            lineData.FBImage = nextFriend.fbldb.charPics[nextFriend.idChar];
                            lineData.lineType = MultipleLineType.Friends;
                        }
                        else
                            Destroy(line);
                    }
                    else
                    {
                        // Here the friend's own picture is used instead of a character picture.
                        lineData.ScoreText = nextFriend.score.ToString();
                        lineData.FriendNameText = nextFriend.name;
                        lineData.EnableImage();
                        lineData.FBImage = nextFriend.pic;
                        lineData.lineType = MultipleLineType.Friends;
                    }

                }
                else
                {
                    // When logged out, a friend line only survives if the daily challenge is not
                    // completed and fbldb is set.
                    if (!StatisticsManager.Instance.IsDailyChallengeCompleted)
                    {
                        lineData.ScoreText = nextFriend.score.ToString();
                        lineData.FriendNameText = nextFriend.name;
                        lineData.EnableImage();
                        if (nextFriend.fbldb != null)
                        {
                            lineData.FBImage = nextFriend.fbldb.charPics[nextFriend.idChar];
                            lineData.lineType = MultipleLineType.Friends;
                        }
                        else
                            Destroy(line);
                    }
                    else
                        Destroy(line);
                }
            }
        }
        else
        {
            Debug.Log("Cannot draw friend line");
        }
    }

    /// <summary>
    /// Instantiate new line onlevel and set line properties
    /// </summary>
    /// <param name="line"></param>
    private void CreateLine(GameObject line)
    {
        // Active line object
        line.SetActive(true);

        // set line parent 
        line.transform.parent = transform;

        // set line start position
        line.GetComponent<MultipleLine>().StartPosition = new Vector3(multipleLineStartPositionX, 0.0f, 1.1f);

        // set line end position
        line.GetComponent<MultipleLine>().EndPosition = new Vector3(multipleLineEndPositionX, 0.0f, 1.1f);
    }

    /// <summary>
    /// Detects ability of score line generation
    /// </summary>
    /// <param name="lineType"></param>
    /// <returns></returns>
    private bool CanDrawLine(MultipleLineType lineType)
    {
        // A line near the spawn point with a type value less than or equal to the requested one is
        // replaced. One with a higher value blocks the new line.
        bool canDraw = true;

        MultipleLine[] lines = GetComponentsInChildren<MultipleLine>();

        // get time of score multiplier update
        float updateTime = SingletonMonoBehaviour<GameManager>.Instance.ScoreUpdateDelay;

        // get speed of lavel close to character
        float movingSpeed = SingletonMonoBehaviour<LevelManager>.Instance.UpdateDeltaPostition;

        // Distance the level moves during minScoreBetweenLines score updates. Example: 0.1 × 0.5 ×
        // 20 = 1.0.
        float minMovingDeltaPositions = updateTime * movingSpeed * minScoreBetweenLines;

        // Truncated to int. Anything below 1 becomes 0, so no existing line ever counts as close.
        int tickDeltaArea = (int)minMovingDeltaPositions;

        if (lines != null)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                if (Mathf.Abs(multipleLineStartPositionX - lines[i].transform.position.x) < tickDeltaArea)
                {
                    if (lines[i].lineType <= lineType)
                    {
                        // Destroy takes effect at the end of the frame. Later checks in the same
                        // score update still find this line.
                        Destroy(lines[i].gameObject);
                        canDraw = true;
                    }
                    else
                    {
                        // Returns on the first higher-priority line; remaining lines are not
                        // examined or destroyed.
                        return false;
                    }
                }
            }
        }

        return canDraw;
    }

    /// <summary>
    /// Count possibility of line appearing into tight place between chunks
    /// </summary>
    /// <param name="line"></param>
    private void CountLineYPos(MultipleLine line)
    {
        // get all components on current spawned chunk
        List<ChunkPrefabLink> components = CurrentChunkSpawner.LastSpawnChunk.PrefabLinks;
        // Obstacles are collected here and removed after the loop, because changing the list
        // inside foreach throws.
        List<ChunkPrefabLink> compontsToRemove = new List<ChunkPrefabLink>();

        float lineX = line.transform.position.x;
        // Sentinels meaning that no top or bottom block was found near the line.
        float cellGapTop = 100.0f;
        float cellGapBottom = -100.0f;
        bool isForbidden = false;

        if (components != null)
        {
            foreach (var part in components)
            {
                if (part.ComponentType == LevelComponentType.bottomBlock)
                {
                    float blockX = part.CachedTransform.position.x;
                    // Blocks within 1.5 units of the line on x take part. The nearest edge above
                    // and below wins.
                    if ((blockX + 1.5f > lineX) && (blockX - 1.5 < lineX))
                    {
                        // An offset of 16 is applied from the block position to get the gap's
                        // bottom edge.
                        float y = part.CachedTransform.position.y + 16.0f;
                        if (cellGapBottom < y)
                        {
                            cellGapBottom = y;
                        }
                        isForbidden = true;
                    }
                }
                if (part.ComponentType == LevelComponentType.topBlock)
                {
                    float blockX = part.CachedTransform.position.x;
                    if ((blockX + 1.5f > lineX) && (blockX - 1.5 < lineX))
                    {
                        // An offset of 16 is applied from the block position to get the gap's top
                        // edge.
                        float y = part.CachedTransform.position.y - 16.0f;
                        if (cellGapTop > y)
                        {
                            cellGapTop = y;
                        }
                        isForbidden = true;
                    }
                }
            }


            foreach (var part in components)
            {
                if (part.ComponentType == LevelComponentType.obstacles)
                {
                    float obstacleX = part.CachedTransform.position.x;
                    float obstacleY = part.CachedTransform.position.y;

                    // Obstacles are checked over a wider x range (±3) and only when they lie
                    // strictly inside the gap.
                    if ((obstacleX + 3.0f > lineX) && (obstacleX - 3.0f < lineX))
                    {
                        // test for possibility
                        if ((cellGapTop > obstacleY) && (cellGapBottom < obstacleY))
                        {
                            // Exact float comparison. An obstacle exactly 2 below the top edge
                            // narrows the gap to below it; exactly 2 above the bottom narrows it
                            // to above it. Any other obstacle in the gap is destroyed.
                            if (cellGapTop - obstacleY == 2.0f)
                            {
                                cellGapTop = obstacleY - 2.0f;
                                isForbidden = true;
                            }
                            else
                            if (obstacleY - cellGapBottom == 2.0f)
                            {
                                cellGapBottom = obstacleY + 2.0f;
                                isForbidden = true;
                            }
                            else
                            {
                                compontsToRemove.Add(part);
                                Destroy(part.gameObject);
                            }
                        }
                    }
                }
            }


            foreach (var part in compontsToRemove)
            {
                // Keeps the chunk's link list in step with the destroyed obstacles.
                components.Remove(part);
            }

            if (isForbidden)
            {
                // The line is centred in the gap. If only one side was found, the sentinel takes
                // part: a bottom edge at 4 alone gives (100 + 4) / 2 = 52.
                line.transform.position = new Vector3(line.transform.position.x, (cellGapTop + cellGapBottom) / 2.0f, 1.1f);
            }

        }
    }

    /// <summary>
    /// Get current collision state of line with chunk cell
    /// </summary>
    private void DestroyChunkOnLine()
    {
        MultipleLine[] lines = GetComponentsInChildren<MultipleLine>();

        if (CurrentChunkSpawner != null && CurrentChunkSpawner.LastSpawnChunk != null && lines != null)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                // Only lines within 1 unit of the check x are adjusted. A line is re-checked on
                // every score update while it stays in that band.
                if (Mathf.Abs(multipleLineCheckChunkPositionX - lines[i].transform.position.x) < 1.0f)
                {
                    CountLineYPos(lines[i]);
                }
            }
        }
    }

    #region Events Handlers

    /// <summary>
    /// Event handler for score update
    /// </summary>
    /// <param name="score"></param>
    private void StatisticsManager_OnScoreChanged(int score)
    {
        // No score lines until GamesCount is at least 1.
        if (StatisticsManager.Instance.GamesCount >= 1)
        {
            // Order matters. CanDrawLine lets later line types replace earlier ones by priority,
            // and lines destroyed earlier in this call remain visible until the frame ends.
            GenerateHighScoreLine(score);
            GenerateLastScoreLine(score);
            GenerateFriendLine(score);
            DestroyChunkOnLine();
        }
    }
    #endregion Events Handlers

}
