/*
 * On each enable, sets a uniform scale equal to the start value and replays one tween, built once
 * in Awake, that eases out to the end scale. Disabling pauses the tween.
 */
using UnityEngine;

public class ScaleTween : MonoBehaviour
{
    public float fromScale = 0f;
    public float toScale = 1f;
	public float duration = 0.5f;

	private AbstractGoTween m_tween = null;

    private void Awake()
    {
        m_tween = new GoTween( transform, duration, new GoTweenConfig().setEaseType( GoEaseType.QuadOut ).scale( toScale ) );
    }
    
    private void OnEnable()
	{
        transform.localScale = Vector3.one * fromScale;

        m_tween.restart( true );
	}

	private void OnDisable()
	{
		m_tween.pause();
	}
}
