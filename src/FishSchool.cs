/*
 * Animates a school of fish that swim back and forth along local x inside a box. Awake creates
 * maxFishCount children once; each OnEnable reuses them, activating a random number with random
 * positions and directions, and Update moves only those.
 */
using UnityEngine;

public class FishSchool : MonoBehaviour
{
	private class FishInfo
	{
		public Transform transform;
		public Vector3 velocity;
	}

	public Transform prefab;
	public int minFishCount				= 5;
	public int maxFishCount				= 20;
	public Vector3 bounds				= new Vector3(5, 5, 3);
	public float moveSpeed				= 5;

	private FishInfo[] m_fishInfoList	= null;

	private int m_currentFishCount		= 0;

	public void Awake()
	{
		m_fishInfoList = new FishInfo[maxFishCount];
		for (int i = 0; i < maxFishCount; ++i)
		{
			m_fishInfoList[i] = new FishInfo();
			m_fishInfoList[i].transform = TransformUtils.Instantiate(prefab, transform, true, false);
		}
	}


	public void OnEnable()
	{
		if (m_fishInfoList != null)
		{
			// Integer Random.Range excludes the upper bound, so between minFishCount and
			// maxFishCount - 1 fish are shown; the rest are deactivated below.
			m_currentFishCount = Random.Range(minFishCount, maxFishCount);
			for (int i = 0; i < m_currentFishCount; ++i)
			{
				FishInfo fishInfo = m_fishInfoList[i];
				fishInfo.transform.localPosition = new Vector3(Random.Range(-bounds.x, bounds.x), Random.Range(-bounds.y, bounds.y), Random.Range(0, bounds.z));
				// The sign sets both travel direction and the mirrored x scale, so a fish faces
				// the way it swims.
				float randDir = Random.value > 0.5f ? 1f : -1f;
				fishInfo.velocity.x = moveSpeed * randDir;
				fishInfo.transform.localScale = new Vector3(randDir, 1, 1);
				fishInfo.transform.gameObject.SetActive(true);
			}
			for (int i = m_currentFishCount; i < maxFishCount; ++i)
			{
				m_fishInfoList[i].transform.gameObject.SetActive(false);
			}
		}
	}


	public void Update()
	{
		for(int i = 0; i < m_currentFishCount; ++i)
		{
			FishInfo fishInfo = m_fishInfoList[i];

			Vector3 pos = fishInfo.transform.localPosition;
			pos.x += fishInfo.velocity.x * Time.deltaTime;
			fishInfo.transform.localPosition = pos;

			// A fish turns only while still heading outward, so one that overshoots the edge does
			// not flip again while it moves back inside.
			if (pos.x > bounds.x)
			{
				if (fishInfo.velocity.x > 0)
				{
					fishInfo.velocity.x = -moveSpeed;
					fishInfo.transform.localScale = new Vector3(-1, 1, 1);
				}
			}
			else if (pos.x < -bounds.x)
			{
				if (fishInfo.velocity.x < 0)
				{
					fishInfo.velocity.x = moveSpeed;
					fishInfo.transform.localScale = new Vector3(1, 1, 1);
				}
			}
		}
	}
}
