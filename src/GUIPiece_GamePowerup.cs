using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Power-up slot on the game HUD: a pickup flies into the slot, a roulette cycles through shuffled
/// power-ups, then the last one shown becomes the pick the player can use.
/// </summary>
public class GUIPiece_GamePowerup : GUIPiece
{
#region Enums
    /// <summary>
    /// Flow is Empty -&gt; Tweening -&gt; Cycling -&gt; Selected -&gt; Used; Reset returns to
    /// Empty.
    /// </summary>
    private enum PowerupState
    {
        Empty,
        Tweening,
        Cycling,
        Selected,
        Used,
    }
#endregion

#region Inspector
    public int cycleCountMin = 15;
    public int cycleCountMax = 20;
    public float cycleStepDuration = 0.1f;
    public float tweenDuration = 0.7f;
    public float showTargetIndicatorDuration = 0.25f;
    public GUITransition transition;
    public Transform pivot;
    public UISprite powerupIcon;
    public UISprite targetIndicator;
    public GUITransition gamepadButtonTransition;
    public UISprite gamepadButtonSprite;
    public string   spriteNameAppleTV;
    public string   spriteNameAndroidTV;
    public GUIButton powerupButton;
    public UISprite uiAnimSprite;
    public GameObject uiPickupEffect;
    public GameObject uiLandedEffect;
    public AudioSourceSettings audioSourceSettings;
    public Sound rouletteActiveSound;
    public Sound rouletteEndSound;
#endregion

#region Members
    private List<Powerup> m_randomPowerupJukebox = new List<Powerup>();
    private AudioSource m_audio;
    private SimpleStateMachine<PowerupState> m_powerupState = new SimpleStateMachine<PowerupState>();
    private Powerup m_currentPowerup;
    private float m_cycleTimer;
    private float m_cycleStepTimer;
#endregion

#region API
    /// <summary>
    /// A null object still runs the roulette, skipping the fly-in, because it enters Tweening and
    /// lands at once.
    /// </summary>
    public void OnPickUpPowerup(GameObject powerupObject)
    {
        if (powerupObject)
        {
            // Already got one??
            if (m_currentPowerup)
            {
                // Shouldn't ever get here, but just in case
                return;
            }
            // Starts the sprite at the pickup's world position converted into this piece's local
            // space, so it appears to leave the pickup.
            uiAnimSprite.transform.localPosition = GUIUtils.WorldToLocalPosition(powerupObject ? powerupObject.transform.position : Vector3.zero, this.transform);
            uiAnimSprite.gameObject.SetActive(true);
            // Kills any earlier fly-in so two position tweens never fight over the sprite.
            Go.killAllTweensWithTarget(uiAnimSprite.transform);
            Go.to(uiAnimSprite.transform, tweenDuration, new GoTweenConfig().
                setEaseType(GoEaseType.QuadIn).
                position(pivot.position).
                onComplete(OnAnimSpriteLanded));
            // Grows from 0.2 to full size over the first half of the flight, e.g. 0.35 s of a 0.7
            // s tween.
            uiAnimSprite.transform.localScale = new Vector3(0.2f, 0.2f, 1f);
            Go.to(uiAnimSprite.transform, tweenDuration / 2, new GoTweenConfig().
                setEaseType(GoEaseType.Linear).
                scale(Vector3.one));
            if (uiPickupEffect)
            {
                GUIUtils.Instantiate(uiPickupEffect, uiAnimSprite, true, true);
            }
            // Set after the tweens start, so entering Tweening clears the icon and shows the slot
            // while the sprite is still flying.
            m_powerupState.SetState(PowerupState.Tweening);
        }
        else
        {
            // No powerup for whatever reason, cancel tween
            m_powerupState.SetState(PowerupState.Tweening);
            // Lands straight away so the state moves on to Cycling without waiting for the
            // timeout.
            OnAnimSpriteLanded(null);
        }
    }

    /// <summary>
    /// Only acts in Selected, so clicks during the fly-in or roulette, or after use, are ignored.
    /// </summary>
    public void UsePowerup()
    {
        if (m_powerupState.State == PowerupState.Selected)
        {
            ClientBlackboard blackboard = Singleton<NetClient>.Instance.ClientBlackboard;
            if (blackboard.ScreenState == BlackboardScreenState.Game)
            {
                // The slot is still hidden and marked Used when the player is missing or dead, so
                // the pick is dropped rather than kept.
                if (Player.Instance && !blackboard.IsPlayerDead(0))
                {
                    Singleton<PowerupManager>.Instance.ClientUsePowerup(m_currentPowerup);
                }
                transition.Hide();
                gamepadButtonTransition.Hide();
                m_powerupState.SetState(PowerupState.Used);
            }
        }
    }

    /// <summary>
    /// Also run from Awake before the audio source exists, so it must not touch m_audio.
    /// </summary>
    public void Reset()
    {
        transition.SnapHide();
        gamepadButtonTransition.SnapHide();
        m_currentPowerup = null;
        m_powerupState.SetState(PowerupState.Empty);
        m_cycleTimer = 0;
        m_cycleStepTimer = 0;
        Go.killAllTweensWithTarget(uiAnimSprite.transform);
        uiAnimSprite.gameObject.SetActive(false);
    }
#endregion

#region Internal
    /// <summary>
    /// Reached from the tween's onComplete or from the Tweening timeout; the state check keeps a
    /// late landing from restarting Cycling.
    /// </summary>
    private void OnAnimSpriteLanded(AbstractGoTween tween)
    {
        if (uiLandedEffect)
        {
            GUIUtils.Instantiate(uiLandedEffect, powerupIcon, true, true);
        }
        uiAnimSprite.gameObject.SetActive(false);
        if (m_powerupState.State == PowerupState.Tweening)
        {
            m_powerupState.SetState(PowerupState.Cycling);
        }
    }

    private void OnClientBlackboardUpdated(ClientBlackboard clientBlackboard)
    {
        Powerup newPowerup = clientBlackboard.GetPowerup();
        UpdateCurrentPowerup(newPowerup);
    }

    private void ClearTargetIndicator()
    {
        Go.killAllTweensWithTarget(targetIndicator);
        Go.killAllTweensWithTarget(targetIndicator.transform);
        targetIndicator.gameObject.SetActive(false);
    }

    private void UpdateCurrentPowerup(Powerup newPowerup)
    {

    }

    /// <summary>
    /// Null clears the icon sprite name; the target indicator is always hidden here.
    /// </summary>
    private void SetPowerup(Powerup powerup)
    {
        powerupIcon.spriteName = powerup ? powerup.iconName : string.Empty;
        m_currentPowerup = powerup;
        targetIndicator.gameObject.SetActive(false);
    }
#endregion

#region GUIPiece
    private void OnPowerupClick(GUIButton button)
    {
        UsePowerup();
    }
    
    /// <summary>
    /// Rebuilds the visible state from the current state machine, since the piece can be shown
    /// again partway through a roulette.
    /// </summary>
    protected override void OnShowing()
    {
        base.OnShowing();
        powerupButton.Clicked += OnPowerupClick;

        NetClient.Instance.BlackboardUpdated += OnClientBlackboardUpdated;
        UpdateCurrentPowerup(NetClient.Instance.ClientBlackboard.GetPowerup());
        if (m_powerupState.State != PowerupState.Empty && m_powerupState.State != PowerupState.Used)
        {
            transition.Show();
        }
        else
        {
            transition.Hide();
        }

        // Snaps the gamepad prompt in when returning to a held pick instead of animating it again.
        if (m_powerupState.State == PowerupState.Selected)
        {
            this.ShowGamepadTransition(true);
        }
        else
        {
            gamepadButtonTransition.Hide();
        }
    }

    protected override void OnHiding()
    {
        base.OnHiding();
        // Stops the looping roulette sound, which would otherwise keep playing while hidden.
        m_audio.Stop();
        Go.killAllTweensWithTarget(uiAnimSprite.transform);
        uiAnimSprite.gameObject.SetActive(false);
        powerupButton.Clicked -= OnPowerupClick;
        NetClient.Instance.BlackboardUpdated -= OnClientBlackboardUpdated;
    }
    /// <summary>
    /// Only Android TV swaps the button sprite; other platforms keep the prefab's sprite.
    /// </summary>
    private void InitGamepadIcon()
    {
        if (PlatformUtils.IsAndroidTV())
        {
            gamepadButtonSprite.spriteName = spriteNameAndroidTV;
        }
    }

    /// <summary>
    /// The gamepad prompt is only ever shown on Android TV.
    /// </summary>
    private void ShowGamepadTransition(bool snap)
    {
        if (PlatformUtils.IsAndroidTV())
        {
            if (snap)
            {
                gamepadButtonTransition.SnapShow();
            }
            else
            {
                gamepadButtonTransition.Show();
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Reset();
        m_audio = audioSourceSettings.CreateSource(this.gameObject);
        this.InitGamepadIcon();
        m_powerupState.StateEntered += OnStateEntered;
        m_powerupState.StateUpdated += OnStateUpdated;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        m_powerupState.UpdateState();
    }

    private void OnStateUpdated(PowerupState state, float stateRealTime, float stateGameTime)
    {
        switch (state)
        {
        case PowerupState.Tweening:
        {
            // Fallback in case the fly-in tween's onComplete never fires, e.g. after the tween is
            // killed.
            if (stateRealTime > tweenDuration)
            {
                m_powerupState.SetState(PowerupState.Cycling);
            }
            break;
        }
        case PowerupState.Cycling:
        {
            // Total roulette time, counted down and clamped at zero.
            m_cycleTimer = Mathf.Max(0, m_cycleTimer - Time.deltaTime);
            if (m_cycleTimer > 0 && m_randomPowerupJukebox.Count > 0)
            {
                m_cycleStepTimer = m_cycleStepTimer - Time.deltaTime;
                if (m_cycleStepTimer <= 0)
                {
                    // Step to new item
                    m_cycleStepTimer += cycleStepDuration;
                    SetPowerup(m_randomPowerupJukebox[0]);
                    // Rotates the shuffled list so the roulette loops through every power-up in
                    // one fixed order.
                    m_randomPowerupJukebox.Add(m_randomPowerupJukebox[0]);
                    m_randomPowerupJukebox.RemoveAt(0);
                }
            }
            else
            {
                // Finished
                m_powerupState.SetState(m_currentPowerup ? PowerupState.Selected : PowerupState.Empty);
            }
            break;
        }
        }
    }

    private void OnStateEntered(PowerupState newState)
    {
        switch (newState)
        {
        case PowerupState.Empty:
        {
            SetPowerup(null);
            ClearTargetIndicator();
            break;
        }
        case PowerupState.Tweening:
        {
            transition.Show();
            powerupButton.IsSelected = true;
            powerupButton.toggleMode = GUIButton.ToggleMode.StickyToggle;
            SetPowerup(null);
            ClearTargetIndicator();
            m_audio.Stop();
            break;
        }
        case PowerupState.Cycling:
        {
            powerupButton.IsSelected = true;
            powerupButton.toggleMode = GUIButton.ToggleMode.StickyToggle;
            // The int Random.Range excludes its max, so the defaults give 15 to 19 steps; at 0.1 s
            // that is 1.5 to 1.9 s of cycling.
            int numCycles = Random.Range(cycleCountMin, cycleCountMax);
            m_cycleTimer = numCycles * cycleStepDuration;
            // Zero makes the first step show a power-up on the very first Cycling update.
            m_cycleStepTimer = 0;
            // Copied so rotating the list never changes the manager's own list.
            m_randomPowerupJukebox = new List<Powerup>(Singleton<PowerupManager>.Instance.PowerupList);
            ListUtils.Shuffle(m_randomPowerupJukebox);
            m_audio.Stop();
            if (rouletteActiveSound)
            {
                m_audio.clip = rouletteActiveSound.clip;
                m_audio.loop = true;
                m_audio.Play();
            }
            break;
        }
        case PowerupState.Selected:
        {
            // Tells the manager about the pick only when the roulette lands, not at pickup time.
            Singleton<PowerupManager>.Instance.ClientPickUpPowerup(m_currentPowerup);
            powerupButton.IsSelected = false;
            powerupButton.toggleMode = GUIButton.ToggleMode.None;
            this.ShowGamepadTransition(false);
            if (m_currentPowerup && m_currentPowerup.target == PowerupTarget.SingleOther)
            {
                // Show target indicator
                targetIndicator.gameObject.SetActive(true);
                Go.killAllTweensWithTarget(targetIndicator);
                Go.killAllTweensWithTarget(targetIndicator.transform);
                // Pops in from almost nothing; alpha reaches full at half the scale tween's
                // length.
                targetIndicator.transform.localScale = Vector3.one * 0.01f;
                targetIndicator.alpha = 0f;
                Go.to(targetIndicator, showTargetIndicatorDuration / 2, new GoTweenConfig().
                    floatProp("alpha", 1f).
                    setEaseType(GoEaseType.Linear));
                Go.to(targetIndicator.transform, showTargetIndicatorDuration, new GoTweenConfig().
                    scale(1f).
                    setEaseType(GoEaseType.BackInOut));
            }
            else
            {
                ClearTargetIndicator();
            }
            m_audio.Stop();
            if (rouletteEndSound)
            {
                m_audio.clip = rouletteEndSound.clip;
                m_audio.loop = false;
                m_audio.Play();
            }
            break;
        }
        case PowerupState.Used:
        {
            SetPowerup(null);
            ClearTargetIndicator();
            m_audio.Stop();
            break;
        }
        }
    }
#endregion
}
