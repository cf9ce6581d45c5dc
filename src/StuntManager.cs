using System.Collections.Generic;
using UnityEngine;

public class StuntManager : Singleton<StuntManager>
{
    public delegate void OnComboBrokenDelegate();

    public delegate void OnPointsAddedDelegate(int points, int combo, string description, bool ignited);

    public int minCombo = 2;

    public int uncappedMaxCombo = 12;
    public int hardComboMultiplier = 4;


    public Stunt[] stunts;

    public OnComboBrokenDelegate ComboBroken;
    public OnPointsAddedDelegate PointsAdded;

    private const string MaxComboKey = "max_combo";

    private List<Stunt> m_stuntInstances;

    private int m_combo;
    private int m_comboMultiplier;

    private int m_temporaryMaxCombo;

    /// <summary>
    /// Gets the minimum combo required to trigger a stunt.
    /// </summary>
    public int MinCombo
    {
        get { return minCombo; }
    }

    /// <summary>
    /// Gets the maximum combo available depending on the current max combo and temporary max combo.
    /// </summary>
    public int MaxCombo
    {
        // A temporary max wins outright and is not multiplied. Otherwise the saved max is capped
        // at uncappedMaxCombo and then scaled, so a saved 20 on Hard gives min(12, 20) * 4 = 48.
        get { return m_temporaryMaxCombo != 0 ? m_temporaryMaxCombo : Mathf.Min(uncappedMaxCombo, SaveGameManager.GetProperty(MaxComboKey)) * m_comboMultiplier; }
    }

    public float ComboFillRatio
    {
        // This is 0 at MinCombo and 1 at the full scaled cap. On Easy, combo 7 gives (7 - 2) /
        // (12 - 2) = 0.5.
        get { return (float)(m_combo - MinCombo) / (float)(uncappedMaxCombo * m_comboMultiplier - MinCombo); }
    }

    public float MaxComboFillRatio
    {
        get { return (float)(MaxCombo - MinCombo) / (float)(uncappedMaxCombo * m_comboMultiplier - MinCombo); }
    }

    public int Combo
    {
        get { return m_combo; }
    }

    /// <summary>
    /// The saved max only ever rises.
    /// </summary>
    public void IncreaseMaxCombo(int newMaxCombo)
    {
        if (newMaxCombo > SaveGameManager.GetProperty(MaxComboKey))
        {
            SaveGameManager.SetProperty(MaxComboKey, newMaxCombo);
        }
    }

    public void AddScore(int points, string description, int comboIncrease = 1, bool ignited = false)
    {
        // ignore inputs when Mission instance is not there (loading, initial main menu)
        if (!Mission.Instance)
        {
            return;
        }

        // Because of the clamp, the first increase jumps straight to MinCombo. A combo already at
        // or above MaxCombo is left as it is and never reduced.
        if (comboIncrease > 0 && m_combo < MaxCombo)
        {
            m_combo = Mathf.Clamp(m_combo + comboIncrease, MinCombo, MaxCombo);
        }

        // Listeners are told even when no combo was gained, and they receive the combo after the
        // increase.
        if (PointsAdded != null)
        {
            PointsAdded(points, Combo, description, ignited);
        }
    }

    public void BreakCombo()
    {
        if (m_combo > 0)
        {
            m_combo = 0;
            if (ComboBroken != null)
            {
                ComboBroken();
            }
        }
    }

    public void SetTemporaryMaxCombo(int maxCombo)
    {
        m_temporaryMaxCombo = maxCombo;
    }

    public void ClearTemporaryMaxCombo()
    {
        m_temporaryMaxCombo = 0;
    }

    public void Reset()
    {
        m_combo = 0;

        // The multiplier is re-read from the current difficulty on every reset, as well as on
        // DifficultyChanged.
        UpdateComboMultiplier(RankManager.Instance.CurrentDifficulty);

        foreach (Stunt stunt in m_stuntInstances)
        {
            stunt.OnReset();
        }
    }

    private void UpdateComboMultiplier(Difficulty difficulty)
    {
        switch (difficulty)
        {
            case Difficulty.Easy:
                m_comboMultiplier = 1;
                break;
            case Difficulty.Hard:
                m_comboMultiplier = hardComboMultiplier;
                break;
            default:
                m_comboMultiplier = 1;
                break;
        }
    }


    #region Callback handlers

    /// <summary>
    /// Changing only one of Category or ModelCategory keeps the combo.
    /// </summary>
    private void OnTakeDamage(Player previousPlayer, Player player)
    {
        // always take away combo for reindeer reverting to frame or snowman, permanently changing category
        if (player.AlwaysBreakCombo ||
            (previousPlayer.Category != player.Category && previousPlayer.ModelCategory != player.ModelCategory))
        {
            BreakCombo();
        }
    }

    private void OnLocationLoaded()
    {
    }

    private void OnLocationUnloaded()
    {
        Instance.Reset();
    }

    #endregion

    #region MonoBehaviour Callbacks

    protected override void Awake()
    {
        base.Awake();

        Location.Loaded += OnLocationLoaded;
        Location.Unloaded += OnLocationUnloaded;

        m_stuntInstances = new List<Stunt>(stunts.Length);
        foreach (Stunt stuntPrefab in stunts)
        {
            Stunt stunt = Instantiate(stuntPrefab);
            stunt.transform.parent = transform;
            stunt.Manager = this;
            m_stuntInstances.Add(stunt);
        }

        RankManager.DifficultyChanged += UpdateComboMultiplier;

        // Seeds the saved max, so a fresh save gives a MaxCombo of at least MinCombo times the
        // multiplier rather than zero.
        IncreaseMaxCombo(MinCombo);
    }

    private void Start()
    {
        Reset();
    }

    private void OnEnable()
    {
        Player.DamageTaken += OnTakeDamage;

        // only set this when the script is enable as Reset needs to be called after Awake is executed for other components.
        // Reset may not be needed on initial enable
        m_combo = 0;
    }

    private void OnDisable()
    {
        Player.DamageTaken -= OnTakeDamage;
    }

    #endregion
}
