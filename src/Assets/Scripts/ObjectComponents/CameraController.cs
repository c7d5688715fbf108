/*
 * Places the camera for iPad or other devices and attaches a full-screen effect at a
 * device-specific depth. It shakes the camera whenever a character triggers a block, using offsets
 * from two curves read over the remaining shake time. Game state changes start or reset the intro
 * slide tween, which moves from x 0.85 to the default position.
 */
using UnityEngine;

public class CameraController : MonoBehaviour 
{
    [SerializeField] GameObject fullScreenEffectPrefab;
    [SerializeField] float iPhoneEffectZ;
    [SerializeField] float iPadEffectZ;
    
    [SerializeField] Vector3 iPhonePosition;
	[SerializeField] Vector3 iPadPosition;
    [SerializeField] float shakeDelay;
    
    [SerializeField] float YshakeAmount;
    [SerializeField] AnimationCurve YattenuationCurve;
    
    [SerializeField] float XshakeAmount;
    [SerializeField] AnimationCurve XattenuationCurve;

    [SerializeField] TweenPosition startPositionTweener;

    float shakeTimer;
    Vector3 defaultPosition;
    GameObject fullScreenEffectCopy;
    float trueEffectZ;
    
	void Start () 
	{
        Input.multiTouchEnabled = false;
        
        // Any device model containing "iPad" uses the iPad values; every other device uses the
        // iPhone ones.
        defaultPosition = SystemInfo.deviceModel.Contains("iPad") ? iPadPosition : iPhonePosition;

        trueEffectZ = SystemInfo.deviceModel.Contains("iPad") ? iPadEffectZ : iPhoneEffectZ;
        
        transform.position = defaultPosition;
        fullScreenEffectCopy = Instantiate(fullScreenEffectPrefab);
        fullScreenEffectCopy.transform.parent = transform;
        Vector3 effectPosition = fullScreenEffectCopy.transform.position;
        effectPosition.z = trueEffectZ;
        fullScreenEffectCopy.transform.position = effectPosition;
        
        Vector3 tweenStartPosition = defaultPosition;
        tweenStartPosition.x = 0.85f;
        
        startPositionTweener.beginPosition = tweenStartPosition;
        startPositionTweener.endPosition = defaultPosition;
	}
    
    /// <summary>
    /// Static events are unsubscribed in OnDisable, so a disabled camera gets no callbacks.
    /// </summary>
    void OnEnable()
    {
        Character.OnTriggerBlock += OnTriggerBlock;
        GameManager.OnGameStateChanged += OnGameStateChanged;
    }
    
    void OnDisable()
    {
		Character.OnTriggerBlock -= OnTriggerBlock;
        GameManager.OnGameStateChanged -= OnGameStateChanged;
    }
    
    void Update()
    {
        if(shakeTimer > 0)
        {
            Vector3 newPosition = new Vector3(1, 1, 0);
            
            // shakeTimer/shakeDelay runs from 1 down to 0. With shakeDelay 0.5 and 0.25 left, both
            // curves are read at 0.5. The offset is added to defaultPosition with z unchanged.
            float attenuatedValue = YattenuationCurve.Evaluate(shakeTimer/shakeDelay);
            newPosition.y *= attenuatedValue;
            newPosition.y *= YshakeAmount;

            attenuatedValue = XattenuationCurve.Evaluate(shakeTimer/shakeDelay);
            newPosition.x *= attenuatedValue;
            newPosition.x *= XshakeAmount;
            
            newPosition += defaultPosition;
            transform.position = newPosition;
            
            // Unscaled time keeps the shake running while the game time scale is 0.
            shakeTimer -= Time.unscaledDeltaTime;
            if(shakeTimer <= 0)
            {
                // Snaps back exactly, so no offset is left over.
                transform.position = defaultPosition;
            }
        }
    }
    
    void OnTriggerBlock()
    {
        // A new block restarts the shake at full strength.
        shakeTimer = shakeDelay;
    }
    void OnGameStateChanged(GameState prevState, GameState newState)
    {
        // The slide plays only on a change from TapToStart to Game; entering TapToStart puts it
        // back at its start.
        if(newState == GameState.Game && prevState == GameState.TapToStart)
        {
            startPositionTweener.enabled = true;
        }
        else if(newState == GameState.TapToStart)
        {
            startPositionTweener.SetBeginStateImmediately();
        }
    }
}
