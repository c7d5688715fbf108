/*
 * Cycles the running game through the environment skins on a timer, changing light, background and
 * level blocks in stages. While the game runs and no transition is active, Update counts up to the
 * static period from the online settings; StartTransition then switches currentSkin to the next
 * skin and pauses level auto-generation. A transition has two timed phases. During the
 * hiding-trees period, SetBlockTransitions steps the block type and auto-generation resumes at the
 * end. During the transition period, MergeEnvironments blends background and light until
 * EndTransition settles them. ResetSkinChange returns to lateCurrentSkin, the skin whose block
 * phase last finished.
 */
using System.Collections.Generic;

using UnityEngine;

public class EnvironmentSkinManager : SingletonMonoBehaviour<EnvironmentSkinManager>
{
    // This is the list of skins currently in use (all of them)
    #region Skin Stuff
    [SerializeField]
    private List<EnvironmentSkin> skins;
    #endregion

    #region Skin Managment Stuff
    [SerializeField]
    private Transform InGameLightTransform;
    [SerializeField]
    private Material BackgroundMaterial;
    /// <summary>
    /// Switched to the target skin as soon as a transition starts, so it names the new skin during
    /// both phases.
    /// </summary>
    public EnvironmentSkin currentSkin;
    /// <summary>
    /// Updated only when a transition's block phase finishes; ResetSkinChange falls back to it,
    /// discarding a transition still in that phase.
    /// </summary>
    private EnvironmentSkin lateCurrentSkin;
    /// <summary>
    /// The skin being blended from; it supplies the background's main texture and the starting
    /// light direction, and EndTransition sets it to the target.
    /// </summary>
    private EnvironmentSkin currentSkinForTransition;
    private EnvironmentSkin nextSkinForTransition;
    /// <summary>
    /// Elapsed seconds of the current phase, reset to 0 when each phase begins.
    /// </summary>
    private float currentEnvironmentTransitionTime;
    /// <summary>
    /// Seconds since the last transition started or a reset; it is counted only while no transition
    /// runs.
    /// </summary>
    private float currentTimer;
    private bool isTransitioning;
    /// <summary>
    /// True during the first phase, while blocks change before the light and background blend.
    /// </summary>
    private bool isWaitingLastHidingTree;
    /// <summary>
    /// Block type that GetBlockType hands out; it holds the enum default until the first block
    /// phase sets it.
    /// </summary>
    private BlockType currentBlockType;
    #endregion

    #region PUBLIC EnvironmentAnimation Stuff
    /// <summary>
    /// Fractions of the block phase at which SetBlockTransitions moves one, two or three block
    /// types past the base; all three steps are reachable only while third &gt; second &gt; first.
    /// </summary>
    [SerializeField]
    private float thirdTransitionPercent = 0.75f;
    [SerializeField]
    private float secondTransitionPercent = 0.5f;
    [SerializeField]
    private float firstTransitionPercent = 0.25f;
    #endregion

    #region life cycle
    /// <summary>
    /// skins must be non-empty and ordered so that skins[(int)skin] is the entry for that Skin
    /// value; the first entry is the starting skin.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Any inspector value is replaced by GameManager's in-game directional light.
        InGameLightTransform = SingletonMonoBehaviour<GameManager>.Instance.DirectionalLight_INGAME.transform;
        currentSkin = skins[0];
        currentSkinForTransition = currentSkin;
        lateCurrentSkin = currentSkin;
        ResetBackgroundSkin();
        SingletonMonoBehaviour<LevelManager>.Instance.Level.EnableSkyParticles(currentSkin.AreLeafParticlesEnabled);
    }

    private void Update()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.IsGameRunning)
        {
            if (!isTransitioning)
            {
                currentTimer += Time.deltaTime;
                if (currentTimer >= OnlineSettingsManager.Settings.EnvironmentStaticPeriod)
                {
                    StartTransition(GetNextSkin(currentSkin.Skin));
                }
            }
            else
            {
                if (isWaitingLastHidingTree)
                {
                    currentEnvironmentTransitionTime += Time.deltaTime;
                    //this part sets the next blocks as the transition occures
                    float percent = currentEnvironmentTransitionTime / OnlineSettingsManager.Settings.EnvironmentWaitForHidingTreesPeriod;
                    // Example: with a 4 second hiding period, 1.2 seconds in gives 0.3, past the
                    // 0.25 first threshold, so the block type moves one step.
                    SetBlockTransitions(percent);
                    if (percent >= 1)
                    {
                        isWaitingLastHidingTree = false;
                        currentEnvironmentTransitionTime = 0;
                        lateCurrentSkin = currentSkin;
                        // Auto-generation was paused in StartTransition; it resumes here, and the
                        // block type then settles on the new skin's own type.
                        SingletonMonoBehaviour<LevelManager>.Instance.Level.EnableAutoGeneration(true);
                        currentBlockType = SkinToBlock(currentSkin.Skin);
                    }
                }
                else
                {
                    currentEnvironmentTransitionTime += Time.deltaTime;
                    float percent = currentEnvironmentTransitionTime / OnlineSettingsManager.Settings.EnvironmentTransitionPeriod;
                    if (percent >= 1)
                    {
                        percent = 1;
                        EndTransition();
                    }
                    else
                    {
                        MergeEnvironments(percent);
                    }
                }
            }
        }
    }
    #endregion

    #region Skin Conversion

    /// <summary>
    /// Maps each skin to the block type of the same name; a Skin value not listed returns
    /// ForestDay.
    /// </summary>
    public BlockType SkinToBlock(Skin s)
    {

        switch (s)
        {
            case Skin.ForestDay:
                return BlockType.ForestDay;
            case Skin.ForestSunset:
                return BlockType.ForestSunset;
            case Skin.ForestNight:
                return BlockType.ForestNight;
            case Skin.Cave:
                return BlockType.Cave;

            case Skin.DesertNight:
                return BlockType.DesertNight;
            case Skin.DesertSunset:
                return BlockType.DesertSunset;
            case Skin.DesertDay:
                return BlockType.DesertDay;

            case Skin.BazarDay:
                return BlockType.BazarDay;
            case Skin.BazarSunset:
                return BlockType.BazarSunset;
            case Skin.BazarNight:
                return BlockType.BazarNight;

            case Skin.NewYorkNight:
                return BlockType.NewYorkNight;
            case Skin.NewYorkSunset:
                return BlockType.NewYorkSunset;
            case Skin.NewYorkDay:
                return BlockType.NewYorkDay;
        }

        return BlockType.ForestDay;
    }

    #endregion

    #region Public Methods

    public void ResetSkinChange()
    {
        currentTimer = 0;
        currentEnvironmentTransitionTime = 0;
        isTransitioning = false;
        currentSkin = lateCurrentSkin;
        currentSkinForTransition = lateCurrentSkin;
        ResetBackgroundSkin();
        SingletonMonoBehaviour<LevelManager>.Instance.Level.EnableAutoGeneration(true);
        SingletonMonoBehaviour<LevelManager>.Instance.Level.EnableSkyParticles(currentSkin.AreLeafParticlesEnabled);
    }

    public Skin GetCurrentSkin()
    {
        return currentSkin.Skin;
    }

    public BlockType GetBlockType()
    {
        return currentBlockType;
    }

    public EnvironmentSkin GetCurrentEnvironmentSkin()
    {
        return currentSkin;
    }

    public EnvironmentSkin GetEnvironmentSkin(Skin skin)
    {
        return skins[(int)skin];
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Advances one step in Skin and wraps after 13 values, so index 12 is followed by 0;
    /// GetEnvironmentSkin uses the result to index skins.
    /// </summary>
    private Skin GetNextSkin(Skin currentSkin)
    {
        int currentSkinIndex = (int)currentSkin;
        int nextSkinIndex = (currentSkinIndex + 1) % 13;
        return (Skin)nextSkinIndex;
    }

    /// <summary>
    /// Steps one value through BlockType indices 0 to 27, wrapping 27 to 0.
    /// </summary>
    private BlockType NextBlockType(BlockType currentBlockType)
    {
        int curBlockType = (int)currentBlockType;
        int nextBlockType = (curBlockType + 1) % 28;
        return (BlockType)nextBlockType;
    }

    /// <summary>
    /// currentSkin becomes the target at once while currentSkinForTransition keeps the old skin, so
    /// ResetBackgroundSkin shows the old background at blend 0 and _Texture2 receives the new one
    /// for the later blend.
    /// </summary>
    private void StartTransition(Skin targetSkin)
    {
        currentTimer = 0;
        isWaitingLastHidingTree = true;
        isTransitioning = true;
        currentEnvironmentTransitionTime = 0;
        nextSkinForTransition = GetEnvironmentSkin(targetSkin);
        currentSkin = nextSkinForTransition;
        ResetBackgroundSkin();
        BackgroundMaterial.SetTexture("_Texture2", nextSkinForTransition.BackgroundTexture);
        SingletonMonoBehaviour<LevelManager>.Instance.Level.EnableAutoGeneration(false);
        // Sky particles are turned off at the start when the target has none; when the target has
        // them, EndTransition turns them on instead.
        if (!nextSkinForTransition.AreLeafParticlesEnabled)
        {
            SingletonMonoBehaviour<LevelManager>.Instance.Level.EnableSkyParticles(currentSkin.AreLeafParticlesEnabled);
        }
    }

    private void EndTransition()
    {
        currentEnvironmentTransitionTime = 0;
        isTransitioning = false;
        currentSkinForTransition = nextSkinForTransition;
        if (nextSkinForTransition.AreLeafParticlesEnabled)
        {
            SingletonMonoBehaviour<LevelManager>.Instance.Level.EnableSkyParticles(currentSkin.AreLeafParticlesEnabled);
        }
        ResetBackgroundSkin();
    }

    /// <summary>
    /// Puts currentSkinForTransition's texture in _MainTex and sets _Blend to 0.
    /// </summary>
    private void ResetBackgroundSkin()
    {
        BackgroundMaterial.SetTexture("_MainTex", currentSkinForTransition.BackgroundTexture);
        BackgroundMaterial.SetFloat("_Blend", 0);
    }

    private void MergeEnvironments(float percent)
    {
        // percent runs from 0 to just below 1 here; the light rotates between the two skins'
        // directions and _Blend takes the same fraction.
        InGameLightTransform.localRotation = Quaternion.Lerp(currentSkinForTransition.LightDirection, nextSkinForTransition.LightDirection, percent);
        BackgroundMaterial.SetFloat("_Blend", percent);
    }

    /// <summary>
    /// The block type steps only when leaving ForestNight, Cave, DesertDay, BazarNight or
    /// NewYorkDay; from any other skin it is left unchanged until the phase ends. Example: 0.6 is
    /// above 0.5 but not 0.75, so the type is two steps past the old skin's block type.
    /// </summary>
    private void SetBlockTransitions(float percent)
    {
        if (currentSkinForTransition.Skin == Skin.ForestNight ||
            currentSkinForTransition.Skin == Skin.Cave ||
            currentSkinForTransition.Skin == Skin.DesertDay ||
            currentSkinForTransition.Skin == Skin.BazarNight ||
            currentSkinForTransition.Skin == Skin.NewYorkDay)
        {
            BlockType next = SkinToBlock(currentSkinForTransition.Skin);
            if (percent > thirdTransitionPercent)
            {
                currentBlockType = NextBlockType((NextBlockType(NextBlockType(next))));
            }
            else if (percent > secondTransitionPercent)
            {
                currentBlockType = NextBlockType((NextBlockType(next)));
            }
            else if (percent > firstTransitionPercent)
            {
                currentBlockType = NextBlockType(next);
            }
        }
    }
    #endregion
}
