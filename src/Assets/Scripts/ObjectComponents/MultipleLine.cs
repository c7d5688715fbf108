using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A score line on the game level (best score, last score, a friend's score or a score multiplier).
/// It moves with the level from its start position to its end position, then goes back to its pool.
/// </summary>
public class MultipleLine : MonoBehaviour
{
    #region Serialized Fields

    /// <summary>
    /// Label with the multiplier of a multiplier line
    /// </summary>
    [SerializeField]
    private TextMeshPro multipleLabel;

    /// <summary>
    /// Label with the score of the line
    /// </summary>
    [SerializeField]
    private TextMeshPro scoreLabel;

    /// <summary>
    /// Label with the name on the line (a friend's name, BEST or LAST TIME)
    /// </summary>
    [SerializeField]
    private TextMeshPro friendNameLabel;

    /// <summary>
    /// Root object of the friend's picture
    /// </summary>
    [SerializeField]
    private GameObject imageRoot;

    /// <summary>
    /// Friend's picture
    /// </summary>
    [SerializeField]
    private Image friendImage;

    #endregion Serialized Fields

    /// <summary>
    /// Kind of the line
    /// </summary>
    public MultipleLineType lineType;

    #region Properties

    public string MultipleText
    {
        set { multipleLabel.text = value; }
    }

    public string ScoreText
    {
        set { scoreLabel.text = value; }
    }

    public string FriendNameText
    {
        set { friendNameLabel.text = value; }
    }

    public Sprite FBImage
    {
        set { friendImage.sprite = value; }
    }

    /// <summary>
    /// Position where the line appears; setting it places the line there.
    /// </summary>
    public Vector3 StartPosition
    {
        set { transform.position = value; }
    }

    /// <summary>
    /// Position where the line leaves the level.
    /// </summary>
    public Vector3 EndPosition { get; set; }

    #endregion Properties

    #region Unity Methods

    private void OnEnable()
    {
        multipleLabel.text = string.Empty;
        scoreLabel.text = string.Empty;
        friendNameLabel.text = string.Empty;
        GameManager.OnUpdate += UpdatePosition;
    }

    private void OnDisable()
    {
        GameManager.OnUpdate -= UpdatePosition;
    }

    #endregion Unity Methods

    #region Public Methods

    public void EnableImage()
    {
        imageRoot.SetActive(true);
    }

    public void DisableImage()
    {
        imageRoot.SetActive(false);
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Moves the line with the level and returns it to its pool once it passed its end position.
    /// </summary>
    private void UpdatePosition()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.IsGamePaused)
        {
            return;
        }

        transform.position += Vector3.left * SingletonMonoBehaviour<LevelManager>.Instance.UpdateDeltaPostition * Time.deltaTime;

        if (transform.position.x <= EndPosition.x)
        {
            GameManager.OnUpdate -= UpdatePosition;
            ObjectPoolHelper.ReturnToPool(gameObject);
        }
    }

    #endregion Private Methods
}
