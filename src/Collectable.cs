/*
 * Base class for pooled pickups. The player collects one either by entering its trigger or after
 * AttractToPlayer turns off the collider and the pickup homes in. Collect spawns the effect, runs
 * the subclass OnCollect, raises the static event, notifies the owning chain and despawns.
 * OnEnable clears Chain, so a chain must be assigned after each spawn.
 */
using UnityEngine;

public abstract class Collectable : MonoBehaviour
{
    public delegate void OnPlayerCollectDelegate(Player player, Collectable collectable);
    public delegate void OnPlayerCollectChainDelegate(Player player, string category);

    public string category = string.Empty;
    public int count = 1;
    public float radius = 1.0f;
    public float attractSpeed = 20.0f;
    public bool affectedByMagnet = true;
    public string requiredOnlineFlag;
    public GameObject collectEffect;

    public static OnPlayerCollectDelegate OnPlayerCollect;
    public static OnPlayerCollectChainDelegate OnPlayerCollectChain;

    /// <summary>
    /// False only when a required online flag is named and the config reports it off; a null or
    /// empty flag allows spawning.
    /// </summary>
    public virtual bool CanSpawn
    {
        get
        {
            if (!string.IsNullOrEmpty(requiredOnlineFlag) && !OnlineManager.Instance.GetConfigFlag(requiredOnlineFlag))
            {
                return false;
            }

            return true;
        }
    }

    public CollectableChain Chain
    {
        get;
        set;
    }
    
    public bool DisallowCollect
    {
        get;
        set;
    }

    public bool IsAttractedToPlayer
    {
        get;
        private set;
    }

    private Collider2D m_collider;

    public void AttractToPlayer()
    {
        IsAttractedToPlayer = true;

        DisallowCollect = false;
        m_collider.enabled = false;
    }

    public void Collect(Player player)
    {
        if (collectEffect)
        {
            Pool.Spawn(collectEffect, transform.position, transform.rotation);
        }

        OnCollect(player);

        if (OnPlayerCollect != null)
        {
            OnPlayerCollect(player, this);
        }

        // Requires Chain to be set, as CollectableChain.Spawn does.
        Chain.OnPlayerCollect(player, this);

        Pool.Despawn(this);
    }

    private void OnDespawn()
    {
        Chain.OnCollectableDespawn(this);
    }

    private void Awake()
    {
        m_collider = GetComponent<Collider2D>();
    }

    protected virtual void OnEnable()
    {
        Chain = null;
        DisallowCollect = false;
        IsAttractedToPlayer = false;
        m_collider.enabled = true;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (DisallowCollect)
        {
            return;
        }

        Player player = collider.GetComponent<Player>();

        if (player)
        {
            Collect(player);
        }
    }

    /// <summary>
    /// Homing speed is attractSpeed plus the player's velocity away from the pickup, so it keeps
    /// pace with a fleeing player. If the step would reach the player, the pickup is collected
    /// instead of moved. Example: distance 1, attractSpeed 20, player moving away at 10 and delta
    /// time 0.02 give a step of 0.6, so the pickup only moves.
    /// </summary>
    private void LateUpdate()
    {
        if (IsAttractedToPlayer)
        {
            Player player = Player.Instance;

            if (player)
            {
                Vector2 delta = (player.transform.position - transform.position);
                float distance = delta.magnitude;

                if (distance > 0.0f)
                {
                    Vector2 normalDelta = delta * (1.0f / distance);
                    float speed = Mathf.Max(0.0f, Vector2.Dot(normalDelta, player.Actor.Velocity)) + attractSpeed;
                    float movement = Mathf.Min(distance, speed * Time.deltaTime);

                    if (movement >= distance)
                    {
                        Collect(player);
                    }
                    else
                    {
                        transform.position += (Vector3)(normalDelta * movement);
                    }
                }
            }
        }
    }

    protected abstract void OnCollect(Player player);
}
