/*
 * Drives a character-selection screen: on setup it instantiates a copy of each character offered
 * by ShopManager, lays the copies out along a horizontal scroll view and wires the Back and Select
 * buttons. Each time the panel opens, Init rebuilds the copies if the available count changed,
 * restores the last used character as the selected index and subscribes to scroll and product
 * events, which Finish removes again. Changing SelectedIndex tweens the old and new items and
 * refreshes the labels. For an owned character it also places a second copy under a tagged
 * photo-call object, which a render-texture camera captures when sharing, as a PNG handed to an
 * Android plugin.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System.Linq;

public class CharacterPanel : PanelBase
{
    [SerializeField] private Button Back;
    [SerializeField] private Button Select;
    [SerializeField] private TextMeshProUGUI CharacterName;
    [SerializeField] private TextMeshProUGUI TokenLabel;
    [SerializeField] private TextMeshProUGUI LockedDescription;

    [SerializeField] private ScrollView scrollView;
    [SerializeField] private GameObject lockedView;
    [SerializeField] private GameObject unlockedView;
    [SerializeField] private GameObject faceBook;
    [SerializeField] private Image characterImage;
    [SerializeField] private Button shareButton;

    /// <summary>
    /// Shown by ShareOnClick while a capture is pending; hidden during Initialize and again at the
    /// end of WaitForPicture.
    /// </summary>
    [SerializeField] private GameObject loadingPlane;

    /// <summary>
    /// Class and method names passed to AndroidPlugin.CallStatic in WaitForPicture.
    /// </summary>
    public static string SHARING_MANAGER = "com.veltano.android.SharingManager";
    public static string SHARING_IMAGE = "ShareImage";

    /// <summary>
    /// Scene copies of ShopManager.AvailableCharacters in the same order; entry i sits at x =
    /// cellInterval * i in the scroll content, so a scroll index maps directly to an entry here.
    /// </summary>
    private List<ShopItemCharacter> shopItems = new List<ShopItemCharacter>();
    private Camera renderTotextureCamera;
    private GameObject photoCall;
    private Transform parentTransform;
    /// <summary>
    /// Number of copies built, compared with ShopManager's list in Init to decide whether to
    /// rebuild; DestroyInstances resets it to 0.
    /// </summary>
    private int charactersAvailable = 0;

    /// <summary>
    /// The single photo-call copy of the selected owned character; CharacterInstance destroys the
    /// previous one before making another.
    /// </summary>
    private ShopItemCharacter clone;

    private bool globalActive = false;
    private bool finishedPresenting = false;
    /// <summary>
    /// Index that was last enlarged, so the setter can shrink it back when a different index is
    /// chosen.
    /// </summary>
    private int lastIndex = 0;
    /// <summary>
    /// Horizontal spacing between items, also given to scrollView.CellsOffset; for example, item 3
    /// sits at local x = 900.
    /// </summary>
    private float cellInterval = 300;
    private float selectedCharacterScale = 145;
    private float nonSelectedCharacterScale = 80;

    /// <summary>
    /// Assigning a different value plays a scroll sound, shrinks the item at lastIndex, enlarges
    /// the new one and refreshes the labels. Assigning the current value does nothing, so repeated
    /// reports of the same index from the scroll view don't replay the sound or the tweens.
    /// </summary>
    private int SelectedIndex
    {
        get => selectedIndex;
        set
        {
            if (selectedIndex != value)
            {
                selectedIndex = value;
                AudioManager.PlayAudioWithKey("shop_scroll");
                ScaleShopItemSkinWithType(lastIndex, false);
                ScaleShopItemSkinWithType(value, true);
                lastIndex = value;
                UpdateLabels(value);
            }
        }
    }

    public GameObject FacebookObject { get => faceBook; }
    public GameObject UnlockedView { get => unlockedView; }
    public ShopItemCharacter CopChar { get => shopItems[10]; }

    /// <summary>
    /// Copies a RenderTexture into a new CPU-side Texture2D. ReadPixels reads from whichever
    /// RenderTexture is active, so rt is made active for the read and the previous one is restored
    /// afterwards. PictureTaker destroys the returned texture after encoding it.
    /// </summary>
    Texture2D GetRTPixels(RenderTexture rt)
    {
        // Remember currently active render texture
        RenderTexture currentActiveRT = RenderTexture.active;

        // Set the supplied RenderTexture as the active one
        RenderTexture.active = rt;

        // Create a new Texture2D and read the RenderTexture image into it
        Texture2D tex = new Texture2D(rt.width, rt.height);
        tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);

        // Restore previously active render texture
        RenderTexture.active = currentActiveRT;
        return tex;
    }
    private int selectedIndex = 0;

    /// <summary>
    /// Builds the PNG path under persistentDataPath from the width and height, so captures of the
    /// same size overwrite one file; for example, 512 by 512 gives screen_512x512_ScreenShot.png.
    /// </summary>
    public static string ScreenShotName(int widht, int height, ShopItemCharacter character)
    {
        string localCharacter = character.LocalizedName;
        return string.Format("{0}/screen_{1}x{2}_ScreenShot.png",
                             Application.persistentDataPath,
                             widht, height);
    }

    /// <summary>
    /// One-time setup: builds the character items, then looks up the tagged PhotoCall and
    /// RenderCamera objects. The camera stays disabled until Init, so it renders only while this
    /// panel is open.
    /// </summary>
    public override void Initialize(Transform active, Transform inactive)
    {
        base.Initialize(active, inactive);
        loadingPlane.SetActive(false);
        Back.onClick.AddListener(Back_OnClick);
        Select.onClick.AddListener(Select_OnClick);

        InitializeCharacters();

        photoCall = GameObject.FindGameObjectWithTag("PhotoCall");
        // This first child becomes the parent of the clone made in CharacterInstance.
        parentTransform = photoCall.transform.GetChild(0).transform;
        renderTotextureCamera = GameObject.FindGameObjectWithTag("RenderCamera").GetComponent<Camera>();
        renderTotextureCamera.enabled = false;

        Debug.Log("Initializing");
        OnShowEnd += OnShowEndActivator;
        OnHideEnd += OnHideEndActivator;
    }

    public override void Init()
    {
        base.Init();

        renderTotextureCamera.enabled = true;

        // Rebuilds all items when the number of characters in ShopManager's list differs from the
        // number built, for example 12 built but 13 now available.
        if (charactersAvailable != ShopManager.Instance.AvailableCharacters.Count)
        {
            DestroyInstances();
            InitializeCharacters();
        }

        // Subscribed here and removed in Finish, so each show and hide pair adds and removes one
        // handler.
        ShopManager.OnAllProductsReceived += ShopManager_OnAllProductsReceived;
        scrollView.OnIndexChange += OnIndexChange;

        // Picks the item whose CharacterType matches the last used character ID; activeIndex stays
        // at 0 when none matches.
        var activeIndex = 0;
        for (var i = 0; i < shopItems.Count; i++)
        {
            if ((int)shopItems[i].CharacterType == StatisticsManager.Instance.LastCharacterID)
            {
                activeIndex = i;
                SelectedIndex = activeIndex;
            }
        }

        // Called explicitly because the SelectedIndex setter skips its work when the index hasn't
        // changed.
        UpdateLabels(activeIndex);

        // Re-applies scale and rotation to every item so only activeIndex is enlarged, and
        // refreshes every skin from its current availability.
        for (var i = 0; i < shopItems.Count; i++)
        {
            ScaleShopItemSkinWithType(i, i == activeIndex);
            UpdateSkin(shopItems[i]);
        }

        scrollView.SetActiveIndex(SelectedIndex);
    }

    public override void Finish()
    {
        base.Finish();
        ShopManager.OnAllProductsReceived -= ShopManager_OnAllProductsReceived;
        scrollView.OnIndexChange -= OnIndexChange;
    }

    /// <summary>
    /// The Android back key is forwarded to GameManager only while the game state is Characters.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && GameManager.Instance.CurrentGameState == GameState.Characters)
        {
            GameManager.Instance.AndroidbackButton(GameState.Characters);
        }
    }

    private void OnShowEndActivator()
    {
        // Clears and re-adds the Select handler once the show finishes, so Select_OnClick is
        // registered exactly once even though Initialize also added it.
        Select.onClick.RemoveAllListeners();
        Select.onClick.AddListener(Select_OnClick);
        Debug.Log("Finished");
    }

    private void OnHideEndActivator()
    {
        Debug.Log("Finished hide");
    }

    private void Back_OnClick()
    {
        SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.TapToStart;
        renderTotextureCamera.enabled = false;
    }

    /// <summary>
    /// Commits the highlighted character: disables the render camera, ends any trial-character
    /// state by marking its matches as finished, switches the level's skin to the chosen type and
    /// returns to TapToStart.
    /// </summary>
    private void Select_OnClick()
    {
        renderTotextureCamera.enabled = false;
        StatisticsManager.Instance.IsTryCharacterBeingUsed = false;
        StatisticsManager.Instance.IsTryCharacterActive = false;
        StatisticsManager.Instance.TryingMatchesFinished = StatisticsManager.Instance.MatchesForTryCharacter;
        SingletonMonoBehaviour<LevelManager>.Instance.ChangeActiveSkin(shopItems[SelectedIndex].CharacterType);
        SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.TapToStart;
        StatisticsManager.Instance.SessionCharactersCount++;
        Debug.Log("Select on click");
    }

    /// <summary>
    /// Destroys the item GameObjects and clears the list and count, so InitializeCharacters can
    /// rebuild starting at index 0.
    /// </summary>
    private void DestroyInstances()
    {
        for (var i = 0; i < shopItems.Count; i++)
        {
            Destroy(shopItems[i].gameObject);
        }
        shopItems.Clear();
        charactersAvailable = 0;
    }

    /// <summary>
    /// Appends one instantiated copy per available character and positions it by index along the
    /// scroll content; at the end the scroll view is given the cell spacing and the cell count.
    /// </summary>
    private void InitializeCharacters()
    {
        for (var i = 0; i < ShopManager.Instance.AvailableCharacters.Count; i++)
        {
            charactersAvailable++;

            var character =
                Instantiate(ShopManager.Instance.AvailableCharacters[i]);

            var t = character.transform;
            t.parent = scrollView.content;
            t.localPosition = new Vector3(cellInterval * i, 0, 0);
            shopItems.Add(character);

            character.IsDataReceived = ShopManager.Instance.AvailableCharacters[i].IsDataReceived;

            var skin = character.SkinComponent;
            if (character.CharacterType == CharacterType.Bee)
            {
                skin.transform.localRotation = Quaternion.Euler(0, 0, -35f);
            }
            var effect = character.GetComponentsInChildren<ParticleSystem>();
            for (var j = 0; j < effect.Length; j++)
            {
                effect[j].gameObject.SetActive(false);
            }

            UpdateSkin(character);

            // Hack for rag doll and simulatedDoll inshop idle sync
            var animators = character.GetComponentsInChildren<Animator>();
            // Expects at least two Animators per character. The first is disabled; the second runs
            // at a random integer speed from 0 to 9 for 0.1 s and then returns to 1, so the idle
            // loops start at different phases.
            animators[0].enabled = false;
            animators[1].speed = Random.Range(0, 10);
            SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, () => animators[1].speed = 1f, 0.1f);
        }

        scrollView.CellsOffset = cellInterval;
        scrollView.Cells = shopItems.Count;
    }

    private void ShopManager_OnAllProductsReceived()
    {
        // When store data arrives, the labels for the current item are redrawn and every item is
        // flagged as having its data.
        UpdateLabels(SelectedIndex);

        foreach (var item in shopItems)
        {
            item.IsDataReceived = true;
        }
    }

    /// <summary>
    /// Tweens one item over 0.2 s to the selected or unselected scale and rotation; items that need
    /// special rotation use a different pair of angles. The selected item is moved to local z =
    /// -200, while unselected items go back to z = 0.
    /// </summary>
    private void ScaleShopItemSkinWithType(int index, bool selected)
    {
        var item = shopItems[index];
        var scale = Vector3.one * nonSelectedCharacterScale;
        if (selected)
            scale = Vector3.one * selectedCharacterScale;

        TweenScale.SetScale(item.gameObject, scale, 0.2f);

        if (item.NeedsSpecialRotation())
        {
            if (selected)
            {
                TweenRotation.SetRatation(item.gameObject, new Vector3(0, -30, 35), 0.2f);
            }
            else
            {
                TweenRotation.SetRatation(item.gameObject, new Vector3(0, 360, 0), 0.2f);
            }
        }
        else
        {
            if (selected)
            {
                TweenRotation.SetRatation(item.gameObject, new Vector3(5f, 35, 10), 0.2f);
            }
            else
            {
                TweenRotation.SetRatation(item.gameObject, Vector3.zero, 0.2f);
            }
        }

        float depth = selected ? -200f : 0f;
        item.gameObject.transform.localPosition = new Vector3(item.gameObject.transform.localPosition.x, item.gameObject.transform.localPosition.y, depth);

    }

    /// <summary>
    /// Default characters count as bought. For a locked non-Cop item the labels show token
    /// progress: with 3 tokens and a cost of 10 they read 3/10 and 7 MORE TOKENS TO UNLOCK. Owned
    /// items show the unlocked view, and the share button unless COPPA behaviour is on. The Cop
    /// shows the Facebook object instead of the locked view. Finally the photo-call clone is
    /// rebuilt for this item.
    /// </summary>
    private void UpdateLabels(int index)
    {
        var item = shopItems[index];
        var bought = item.Bought;
        bought |= item.DefaultCharacter;
        globalActive = bought;

        CharacterName.text = item.LocalizedName.ToUpper();

        if (item.CharacterType != CharacterType.Cop)
        {
            if (!bought)
            {
                var cost = OnlineSettingsManager.Settings.GetCharacterCost(item.CharacterType);
                characterImage.sprite = item.TokenImage;
                TokenLabel.text = item.CharacterTokens + "/" + cost;
                LockedDescription.text = string.Format("{0} MORE TOKENS TO UNLOCK", cost - item.CharacterTokens);
            }

            unlockedView.SetActive(bought);
            lockedView.SetActive(!bought);
            if (bought)
            {
                shareButton.gameObject.SetActive(!COPPAManager.Instance.IsCoppaBehaviour);
            }
            faceBook.SetActive(false);
        }
        else
        {
            faceBook.SetActive(!bought);
            unlockedView.SetActive(bought);
            lockedView.SetActive(false);
        }
        CharacterInstance(shopItems[index], bought);
    }

    /// <summary>
    /// Uses Availible rather than Bought to switch the skin materials and GUI effects; an
    /// unavailable skin also gets the in-shop spin animation. Items with no SkinComponent are left
    /// unchanged.
    /// </summary>
    public void UpdateSkin(ShopItemCharacter item)
    {
        var skin = item.SkinComponent;
        var bought = item.Availible;

        if (skin != null)
        {
            skin.SwitchSkinMaterials(bought);

            if (!bought)
            {
                skin.SetInShopSpinAnimation();
                skin.SwitchEffectsGUI(false);
                skin.SkullSwitchEffectsGUI(false);
                skin.PopCornSwitchEffectGUI(false);
            }
            else
            {
                skin.SwitchEffectsGUI(true);
                skin.SkullSwitchEffectsGUI(true);
                skin.PopCornSwitchEffectGUI(true);
            }
        }
    }

    private void OnIndexChange(int index)
    {
        SelectedIndex = index;
    }

    /// <summary>
    /// Always removes the previous clone, but creates a new one only when active is true, so a
    /// locked character leaves no clone in the photo-call.
    /// </summary>
    public void CharacterInstance(ShopItemCharacter item, bool active)
    {
        if (clone != null)
        {
            Destroy(clone.gameObject);
        }

        UpdateSkin(item);

        if (active)
        {
            clone = Instantiate(item);

            clone.transform.SetParent(parentTransform);
            clone.transform.localPosition = new Vector3(150f, 0f, -150f);
            clone.transform.DOScale(new Vector3(250f, 250f, 250f), 0.5f);
            clone.transform.eulerAngles = new Vector3(0f, 32, 0f);

            // The caption is the localized share text, then the character name, then "!", written
            // to the PhotoCall object's third child.
            string msb = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("share.photocall.render") + " " + item.LocalizedName + "!";
            var textMesh = GameObject.FindWithTag("PhotoCall").transform.GetChild(2).GetComponent<TextMeshProUGUI>();
            textMesh.text = msb;
        }
    }

    /// <summary>
    /// Reads the render camera's target texture into a Texture2D, encodes it as PNG, writes it to
    /// the path from ScreenShotName, then starts WaitForPicture with the same bytes.
    /// </summary>
    public void PictureTaker(ShopItemCharacter item)
    {
        int width = renderTotextureCamera.targetTexture.width;
        int height = renderTotextureCamera.targetTexture.height;

        Texture2D screenShot = new Texture2D(width, height, TextureFormat.ARGB32, false);
        Destroy(screenShot);
        screenShot = GetRTPixels(renderTotextureCamera.targetTexture);
        RenderTexture.active = renderTotextureCamera.targetTexture;

        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
        string fileName = ScreenShotName(width, height, item);
        File.WriteAllBytes(fileName, bytes);
        Debug.Log(string.Format("Took screenshot to: {0}", fileName));
        StartCoroutine(WaitForPicture(bytes, fileName));
    }

    public void ShareOnClick()
    {
        if (clone != null)
        {
            // The loading plane stays up until WaitForPicture has made the share call.
            loadingPlane.SetActive(true);
            PictureTaker(clone);
        }
    }

    IEnumerator WaitForPicture(byte[] bytes, string fileName)
    {
        // Waits 2 seconds, then passes a blank text and the PNG bytes to the Android sharing call
        // before hiding the loading plane.
        yield return new WaitForSeconds(2);

        string shareTextAndroid = " ";
        AndroidPlugin.Instance.CallStatic(SHARING_MANAGER, SHARING_IMAGE, new object[] { shareTextAndroid, bytes });
        loadingPlane.SetActive(false);
    }

    public void OpenFaceBookPopUpOnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenModal<FacebookPopUp>();
    }

    /// <summary>
    /// Hides this panel and opens StartPanel 0.3 s later through the Scheduler.
    /// </summary>
    public void ClosePanel()
    {
        Hide();
        SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, () =>
        {
            SingletonMonoBehaviour<UIManager>.Instance.OpenMenu<StartPanel>();
        }, 0.3f);

    }
}
