/*
 * Abstract base for scene objectives: subclasses report progress and completion and supply load,
 * save and complete hooks, while this class holds the designer-set requirements, tips and
 * messages. Awake clones the modifiers under the object, OnEnable starts the tip timer, and Update
 * polls until the tip conditions hold. Complete runs the subclass hook, saves, shows completion
 * messages, deactivates the object and then raises OnChallengeComplete. IsNew and IsFinalised are
 * stored through SaveGameManager under the object's name, and only when rewardStars is above zero.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Challenge : MonoBehaviour, IObjective
{
    [System.Serializable]
    public class BaseRequirements
    {
        public int rank;
        public Item[] items;
        public Mission[] missions;
        public int missionStars;
    }

    [System.Serializable]
    public class MultiplayerRequirements
    {
        public float startTime;
        public float activeDuration;
        public bool failOnComplete;
    }

    [System.Serializable]
    public class TipMessages
    {
        public string[] playerCategories;
        public bool isBurning;
        public int ghostCount;
        public PhysicsMaterial2D lastContactMaterial;
        /// <summary>
        /// Seconds after OnEnable before the tip may show; zero or less turns the tip off.
        /// </summary>
        public float displayAfterTime;
        public List<CommentMessage> messages = new List<CommentMessage>();
    }

    public int rewardStars = 1;
    public string description;
    public string iconName;
    public List<Modifier> modifiers = new List<Modifier>();
    public BaseRequirements baseRequirements;
    public MultiplayerRequirements multiplayerRequirements;
    public bool hideRepeatProgress;
    public TipMessages tipMessages;
    public bool mirrorMode;
    public List<CommentMessage> completionMessages = new List<CommentMessage>();

    // Events
    public System.Action<Challenge> OnChallengeComplete; // Called when the challenge is complete
    public System.Action<Challenge> OnChallengeIncrement; // Called when the challenge is incremented

    // Members
    private bool m_isAwaitingTip;
    private float m_tipDisplayTime;

    public ChallengeManager Manager { get; set; }
    public abstract float CompletionRatio { get; }
    public abstract float BestCompletionRatio { get; }
    public abstract bool IsComplete { get; }
    public string IconName { get { return iconName; } }
    public virtual string Description { get { return GUIUtils.GetTermTranslation(description); } }
    public int Score { get { return 0; } }
    public LeaderboardUnits ScoreUnits { get { return LeaderboardUnits.Point; } }
    public int RewardStars { get { return rewardStars; } }
    public Reward Reward { get { return null; } }
    /// <summary>
    /// With rewardStars of zero or less the flags never touch the save: IsNew reads false,
    /// IsFinalised reads true, and assignments are ignored.
    /// </summary>
    public bool IsNew { get { return rewardStars > 0 ? SaveGameManager.GetChallengeIsNew(name) : false; } set { if (rewardStars > 0) { SaveGameManager.SetChallengeIsNew(name, value); } } }
    public bool IsFinalised { get { return rewardStars > 0 ? SaveGameManager.GetChallengeIsFinalised(name) : true; } set { if (rewardStars > 0) { SaveGameManager.SetChallengeIsFinalised(name, value); } } }
    public string UniqueId { get { return name; } }
    /// <summary>
    /// The items and missions arrays are read with no null check, so they must be serialized (empty
    /// arrays pass). The missions check returns in every case, so it must stay last.
    /// </summary>
    public virtual bool HasBasicRequirements
    {
        get
        {
            // Check player rank
            if (Singleton<RankManager>.Instance.CurrentRank < baseRequirements.rank)
                return false;

            // Check items
            if (baseRequirements.items.Length > 0)
            {
                foreach (Item item in baseRequirements.items)
                {
                    if (!ItemManager.Instance.IsItemEquipped(item))
                        return false;
                }
            }

            // Check missions
            if (baseRequirements.missions.Length > 0)
            {
                foreach (Mission mission in baseRequirements.missions)
                {
                    if (Mission.Instance.MissionId == mission.MissionId)
                    {
                        // The star test is strictly greater: with missionStars 2, a mission
                        // holding 2 stars fails and one holding 3 passes. If no listed mission is
                        // the current one, the result is false.
                        if (baseRequirements.missionStars <= 0 || mission.CurrentStars > baseRequirements.missionStars)
                            return true;
                    }
                }
                return false;
            }

            // Satisfied all conditions
            return true;
        }
    }

    public void DeleteSaveGameState()
    {
        // Writes 0 to the value stored under this object's name; the IsNew and IsFinalised flags
        // are left as they are.
        SaveGameManager.SetChallengeValue(name, 0);
    }

    public void Load()
    {
        OnLoad();
    }

    public void Save()
    {
        IsNew = false;
        OnSave();
    }

    /// <summary>
    /// OnComplete runs before Save so OnSave stores the final state. Deactivating calls OnDisable,
    /// where subclasses drop their event handlers, and listeners are told only after that.
    /// </summary>
    public virtual void Complete()
    {
        // Call complete
        OnComplete();

        // Save
        Save();

        // Show completion messages
        completionMessages.ForEach(m => CommentManager.Instance.ShowMessage(m));

        // Deactivate
        if (gameObject.activeInHierarchy)
            gameObject.SetActive(false);

        // Call event
        if (OnChallengeComplete != null)
            OnChallengeComplete(this);
    }

    /// <summary>
    /// Each modifier is instantiated as a child of this challenge, so the copies share its
    /// lifetime.
    /// </summary>
    protected virtual void Awake()
    {
        // Add modifiers
        foreach (Modifier modifier in modifiers)
            TransformUtils.Instantiate(modifier, transform, true, false);
    }

    /// <summary>
    /// The timer restarts on every enable: enabled at Time.time 10 with displayAfterTime 5, the tip
    /// becomes eligible at 15.
    /// </summary>
    protected virtual void OnEnable()
    {
        // Set tip timer
        m_isAwaitingTip = tipMessages.displayAfterTime > 0.0f;
        if (m_isAwaitingTip)
            m_tipDisplayTime = Time.time + tipMessages.displayAfterTime;
    }

    protected virtual void OnDisable()
    {
    }

    protected abstract void OnComplete();
    protected abstract void OnLoad();
    protected abstract void OnSave();

    protected virtual void Update()
    {
        // Check if we can show a tip
        if (m_isAwaitingTip && Time.time >= m_tipDisplayTime && Player.Instance != null)
        {
            // An empty category list, a false isBurning, a ghostCount of zero or less and a null
            // material each turn off that filter. Any filter that fails keeps the tip pending for
            // later frames.
            if (tipMessages.playerCategories.Length <= 0 || ListUtils.Contains(tipMessages.playerCategories, Player.Instance.category))
            {
                if (!tipMessages.isBurning || Player.Instance.Actor.IsBurning)
                {
                    if (tipMessages.ghostCount <= 0 || GhostBehaviour.Instances.Count >= tipMessages.ghostCount)
                    {
                        if (tipMessages.lastContactMaterial == null || tipMessages.lastContactMaterial == Player.Instance.Actor.LastGroundContactMaterial)
                        {
                            // Hack: Don't show this message if the player has already completed it
                            if (BestCompletionRatio <= 0.0f)
                                tipMessages.messages.ForEach(m => CommentManager.Instance.ShowMessage(m));
                            // Cleared even when BestCompletionRatio suppressed the messages, so
                            // the tip is considered at most once per enable.
                            m_isAwaitingTip = false;
                        }
                    }
                }
            }
        }
    }

    protected static bool CheckPlayerCategory(Player player, string requiredPlayerCategory)
    {
        if (string.IsNullOrEmpty(requiredPlayerCategory))
            return true;
        return player.Category == requiredPlayerCategory;
    }

    /// <summary>
    /// An empty array accepts any player. Null or empty entries never match, so an array holding
    /// only empty strings rejects everyone.
    /// </summary>
    protected static bool CheckPlayerCategories(Player player, string[] requiredPlayerCategories)
    {
        if (requiredPlayerCategories.Length == 0)
            return true;
        foreach (string category in requiredPlayerCategories)
        {
            if (!string.IsNullOrEmpty(category) && player.category == category)
                return true;
        }
        return false;
    }

    protected static bool CheckPlayerSubCategory(Player player, string requiredPlayerSubCategory)
    {
        if (string.IsNullOrEmpty(requiredPlayerSubCategory))
            return true;
        return player.SubCategory == requiredPlayerSubCategory;
    }

    protected static bool CheckPlayerCategory(PlayerSkierMountTrigger mountTrigger, string requiredMountCategory)
    {
        if (string.IsNullOrEmpty(requiredMountCategory))
            return true;
        return mountTrigger.mountCategory == requiredMountCategory;
    }

    protected static bool CheckAttachmentCategory(Player player, string requiredAttachmentCategory)
    {
        if (string.IsNullOrEmpty(requiredAttachmentCategory))
            return true;
        return player.HasAttachment(requiredAttachmentCategory);
    }

    public override string ToString()
    {
        return Description;
    }
}
