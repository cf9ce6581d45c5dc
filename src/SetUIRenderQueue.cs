using UnityEngine;

/// <summary>
/// Keeps child renderers drawn just in front of or behind an NGUI widget's draw call. The draw call
/// queue can change from frame to frame.
/// </summary>
public class SetUIRenderQueue : MonoBehaviour
{
	public enum RenderType
	{
		FRONT,
		BACK
	}

	public int offset = 1;

	public UIWidget m_target;

	public SetUIRenderQueue.RenderType m_type;

	private Renderer[] m_renderers;

	private int m_lastQueue;

	private bool m_hasWarnedMissingTarget;

	private void Start()
	{
		// Inactive children are included, so they get the right queue once they are shown.
		this.m_renderers = base.GetComponentsInChildren<Renderer>(true);
	}

	private void LateUpdate()
	{
		if (this.m_target == null || this.m_target.drawCall == null)
		{
			if (!this.m_hasWarnedMissingTarget)
			{
				this.m_hasWarnedMissingTarget = true;
			}
			return;
		}
		int queue = this.m_target.drawCall.renderQueue;
		// FRONT adds offset and BACK subtracts it. For example, draw call queue 3000 with offset 1
		// gives 3001 or 2999.
		queue += ((this.m_type != SetUIRenderQueue.RenderType.FRONT) ? (-this.offset) : this.offset);
		// m_lastQueue starts at 0, so the first frame with any other value writes to every
		// renderer.
		if (this.m_lastQueue != queue)
		{
			this.m_lastQueue = queue;
			Renderer[] renderers = this.m_renderers;
			for (int i = 0; i < renderers.Length; i++)
			{
				Renderer renderer = renderers[i];
				renderer.material.renderQueue = this.m_lastQueue;
			}
		}
	}
}
