/*
 * Base class for a group of pooled collectables spawned as one chain. Subclasses place them in
 * SpawnChain through Spawn, which registers each collectable and makes this chain its owner;
 * collect and despawn notifications then remove entries. When the last one is collected and none
 * was lost to despawning, the chain applies its separation multiplier. For an ignition level above
 * Red, it also ignites the player, spawns the chain effect and raises ChainCollected.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CollectableChain : MonoBehaviour
{
    public delegate void ChainCollectedDelegate(Player player, string collectableCategory, string chainCategory);

    [System.Serializable]
    public class ChainSettings
    {
        public GameObject chainEffect;
        public FlamePowerup.Level chainIgnitionLevel = FlamePowerup.Level.Yellow;
    }

    [System.Serializable]
    public class SpawnSettings
    {
        public int maxCount;
        public float minSeparation;
        public float maxSeparation;
        public float maxInitialHeightAboveGround;
        public float minHeightAboveGround;
        public float minDistanceToCeiling;
        public float minDistanceAfterLaunch;
        public float maxDistanceAfterLaunch;
        public float minClearDistanceAfterSpawn;
        public bool matchSpawnDirection;
        public float collectSeparationMultiplier = 1.0f;
    }
    
    public Collectable collectablePrefab;
    public string chainCategory;
    public float height;
    public float radius;
    public ChainSettings chainSettings;
    public SpawnSettings spawnSettings;

    public static ChainCollectedDelegate ChainCollected;

    public Vector3 LastSpawnedPosition
    {
        get
        {
            return m_lastSpawnedPosition;
        }
    }

    public bool HasCollectables
    {
        get
        {
            return m_collectables.Count > 0;
        }
    }

    public abstract int NodeCount
    {
        get;
    }

    public abstract int ChainCount
    {
        get;
    }

    protected List<Collectable> m_collectables;
    protected bool m_hasDespawnedAnyCollectables;

    private Vector3 m_lastSpawnedPosition;
    private bool m_isDespawningAll;

    /// <summary>
    /// First collects any collectables already homing on the player, then despawns the rest.
    /// m_isDespawningAll makes despawn notifications during the loop leave the list alone. The
    /// chain is marked as having lost collectables, so no later collect can complete it.
    /// </summary>
    public void DespawnAll()
    {
        m_isDespawningAll = true;

        {
            int index = 0;

            // The index advances only when nothing is collected, because Collect removes the entry
            // through OnPlayerCollect.
            while (index < m_collectables.Count)
            {
                Collectable collectable = m_collectables[index];

                if (collectable.IsAttractedToPlayer && Player.Instance)
                {
                    collectable.Collect(Player.Instance);
                }
                else
                {
                    index++;
                }
            }
        }

        foreach (Collectable collectable in m_collectables)
        {
            Pool.Despawn(collectable.gameObject);
        }

        m_collectables.Clear();
        m_hasDespawnedAnyCollectables = true;
    }

    /// <summary>
    /// The chain counts as complete only when this removal empties the list and no member was
    /// despawned uncollected.
    /// </summary>
    public void OnPlayerCollect(Player player, Collectable collectable)
    {
        m_collectables.Remove(collectable);

        if (m_hasDespawnedAnyCollectables || m_collectables.Count > 0)
        {
            return;
        }

        if (spawnSettings.collectSeparationMultiplier > 1.0f)
        {
            Singleton<CollectableManager>.Instance.MultiplySeparation(this, spawnSettings.collectSeparationMultiplier);
        }
        
        // Only ignition levels ordered above Red trigger ignition, the effect and the event.
        if (chainSettings.chainIgnitionLevel > FlamePowerup.Level.Red)
        {
            player.Ignite(chainSettings.chainIgnitionLevel);

            if (chainSettings.chainEffect)
            {
                Pool.Spawn(chainSettings.chainEffect, collectable.transform.position, collectable.transform.rotation);
            }

            if (ChainCollected != null)
            {
                ChainCollected(player, collectable.category, chainCategory);
            }
        }
    }

    /// <summary>
    /// Ignored during DespawnAll and for collectables already removed, so collected ones never flag
    /// the chain as broken.
    /// </summary>
    public void OnCollectableDespawn(Collectable collectable)
    {
        if (!m_isDespawningAll && m_collectables.Contains(collectable))
        {
            m_hasDespawnedAnyCollectables = true;

            m_collectables.Remove(collectable);
        }
    }

    public abstract void SpawnChain(CollectableManager.PositionNode[] positionNodes);

    /// <summary>
    /// Parents the pooled collectable under this chain and records the latest spawn position.
    /// </summary>
    protected Collectable Spawn(Vector3 position, Quaternion rotation)
    {
        Collectable collectable = Pool.Spawn(collectablePrefab, position, rotation);
        collectable.transform.parent = this.transform;
        collectable.Chain = this;
        m_lastSpawnedPosition = position;
        m_collectables.Add(collectable);
        return collectable;
    }

    protected virtual void Awake()
    {
        // The list capacity comes from ChainCount, which subclasses supply.
        m_collectables = new List<Collectable>(ChainCount);        
    }

    /// <summary>
    /// Pooled chains reset their completion flags on every enable.
    /// </summary>
    protected virtual void OnEnable()
    {
        m_hasDespawnedAnyCollectables = false;
        m_isDespawningAll = false;
    }
}
