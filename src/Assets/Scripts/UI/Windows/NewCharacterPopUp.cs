/*
 * Presents a newly obtained character. NewCharacterInfo closes the roulette and free-gift modals,
 * stores the callback and, when no instance exists, instantiates the character's shop item under
 * newCharacterHolder with confetti, sound and repeating fireworks. Update punch-scales the
 * character when the holder is clicked and treats Escape as closing while in the Roulette state.
 * The main button records the character, then closes and runs the callback. Closing picks the next
 * game state, stops effects, destroys the character instance and sets
 * RouletteManager.givingCandies from the shown item's ID.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Random = UnityEngine.Random;

public class NewCharacterPopUp : PanelPopup
{
    [SerializeField] private Button mainButton;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI buttonText;
    [SerializeField] private float nonSelectedCharacterScale;    
    [SerializeField] private RectTransform newCharacterHolder;
    [SerializeField] private ParticleSystem bgParticles;
    [SerializeField] private ParticleSystem confeti;
    [SerializeField] private ParticleSystem fireworks;


    private Camera uiCamera;
    private PanelPopup otherPopUps;
    private System.Action mainCallback;
    private ShopItemCharacter shopItemCharacter;
    /// <summary>
    /// ID of the shown shop item, checked in ClosePopup to set givingCandies.
    /// </summary>
    private int shopItemExeption;
    private Transform characterTransform;

    public override void Initialize(Transform active, Transform inactive)
    {
        base.Initialize(active, inactive);
        mainButton.onClick.AddListener(MainButton_OnClick);

        // The parent canvas's camera is used for the click raycasts in Update.
        uiCamera = GetComponentInParent<Canvas>().worldCamera;
    }

    public void Update()
	{

        if (Input.GetMouseButtonDown(0))
        {
            // Needs a collider on an object named exactly "CharacterHolder" for the punch effect.
            Ray ray = uiCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name == "CharacterHolder"){
                    // After the punch the scale is set back to nonSelectedCharacterScale on all
                    // axes.
                    characterTransform.DOPunchScale(new Vector3(20,20,20), 0.2f, 5, 1)
                    .OnComplete(() => characterTransform.localScale = new Vector3(nonSelectedCharacterScale,nonSelectedCharacterScale, nonSelectedCharacterScale));
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape) && GameManager.Instance.CurrentGameState == GameState.Roulette)
        {
            CloseButton_OnClick();
        }

    }

    /// <summary>
    /// Kell adni egy char id-t amire meghivodjik a meteod
    /// </summary>
    public void NewCharacterInfo(CharacterType characterID, System.Action buttonCallback = null)
    {
        UIManager.Instance.CloseModal<RoulettePanelPopup>();
        UIManager.Instance.CloseModal<FreeGiftPanelPopup>();
        titleText.text = "NEW CHARACTER!";
        // Each call replaces the stored callback, even when no new instance is built.
        mainCallback = buttonCallback;

        // Destroy in ClosePopup makes this reference compare equal to null, so the next call
        // builds a fresh instance.
        if (shopItemCharacter == null)
        {
            shopItemCharacter = (Instantiate(ShopManager.Instance.GetCharacter(characterID)));
            characterTransform = shopItemCharacter.transform;
            shopItemExeption = shopItemCharacter.ID;

            characterTransform.SetParent(newCharacterHolder, false);
            // The scale animates from the prefab's scale to nonSelectedCharacterScale over 0.5 s.
            characterTransform.DOScale(new Vector3(nonSelectedCharacterScale, nonSelectedCharacterScale, nonSelectedCharacterScale),0.5f);
            
            characterTransform.localPosition = new Vector3(0,0,-100);
            characterTransform.localEulerAngles = shopItemCharacter.NeedsSpecialRotation() ? new Vector3(0f, -30f, 35f) : new Vector3(5, 35, 10);
            confeti.Play();
            // The repeat interval is drawn once per call, between 0.4 and 0.75 seconds.
            InvokeRepeating("RandomExplosion",0f,Random.Range(0.4f,0.75f));
            AudioManager.PlayAudioWithKey("high_score");
            
            ParticleSystem[] skinParticlesList = shopItemCharacter.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem item in skinParticlesList)
            {
                item.gameObject.SetActive(false);
            }
            
            
            
            SkinComponent skinComponent = shopItemCharacter.SkinComponent;
            if (skinComponent != null)
            {
                skinComponent.SwitchEffectsGUI(true);
                skinComponent.SkullSwitchEffectsGUI(true);
                skinComponent.PopCornSwitchEffectGUI(true);
            }
        }
    }

    void OnDisable()
    {
        // Stops the fireworks however the object is disabled, not only through ClosePopup.
        CancelInvoke("RandomExplosion");
    }

    private void RandomExplosion()
    {
        // Whole-number x in -3..2 and y in 95..104, placed at z 75.
        float randomX = Random.Range(-3,3);
        float randomY = Random.Range(95,105);

        Vector3 newPosition = new Vector3(randomX, randomY, 75);

        ParticleSystem clone =  (Instantiate(
            fireworks,
            newPosition,
            Quaternion.identity));

        
        clone.Play();

        // The clone is destroyed after 2.5 s, and its sound plays after a random 1 to 2 s delay.
        Scheduler.Instance.CallMethodWithDelay(
            this,
            () => 
            {
                Destroy(clone.gameObject);
            },
            2.5f);

        Scheduler.Instance.CallMethodWithDelay(
            this,
            () => 
            {
                // Each of the two firework sounds has about an even chance.
                AudioManager.PlayAudioWithKey(Random.Range(0f, 1f) > 0.5f ? "new_fireworks_1" : "new_fireworks_2");
            },
            Random.Range(1f, 2f));
    }

    private void CloseButton_OnClick()
    {
        ClosePopup();
    }

    private void MainButton_OnClick()
    {
        // Recorded before ClosePopup, which destroys the instance holding CharacterType.
        StatisticsManager.Instance.LastCharacterID = (int) shopItemCharacter.CharacterType;
        StatisticsManager.Instance.SessionCharactersCount++;
        
        ClosePopup();
        mainCallback?.Invoke();
    }

    private void ClosePopup()
    {
        // With no games played, the Characters state clears the try-character data, applies the
        // new skin and stays in Characters; any other state goes to TapToStart.
        if(StatisticsManager.Instance.GamesCount <= 0)
        {
            if(GameManager.Instance.CurrentGameState == GameState.Characters)
            {
                StatisticsManager.Instance.IsTryCharacterBeingUsed = false;
                StatisticsManager.Instance.IsTryCharacterActive = false;
                StatisticsManager.Instance.TryingMatchesFinished = StatisticsManager.Instance.MatchesForTryCharacter;
                LevelManager.Instance.ChangeActiveSkin(shopItemCharacter.CharacterType);
                GameManager.Instance.CurrentGameState = GameState.Characters;
            }else
            {
                GameManager.Instance.CurrentGameState = GameState.TapToStart;
            }
        }else if(GameManager.Instance.CurrentGameState == GameState.Characters){
                StatisticsManager.Instance.IsTryCharacterBeingUsed = false;
                StatisticsManager.Instance.IsTryCharacterActive = false;
                StatisticsManager.Instance.TryingMatchesFinished = StatisticsManager.Instance.MatchesForTryCharacter;
                LevelManager.Instance.ChangeActiveSkin(shopItemCharacter.CharacterType);
                GameManager.Instance.CurrentGameState = GameState.Characters;
            }else{
                GameManager.Instance.CurrentGameState = GameState.Result;
            }
        

        CancelInvoke("RandomExplosion");
        bgParticles.Stop();
        Destroy(shopItemCharacter.gameObject);
        UIManager.Instance.CloseModal<NewCharacterPopUp>();

        // ID 10 sets givingCandies to false; every other ID sets it to true.
        if(shopItemExeption == 10){
            RouletteManager.Instance.givingCandies = false;
        }else{
            RouletteManager.Instance.givingCandies = true;
        }
        
        Hide();
    }
}
