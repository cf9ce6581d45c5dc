using UnityEngine;

public class SplashLoader : MonoBehaviour {

	private int m_updateCount = 0;

	void Update () {
		m_updateCount ++;
		// load it after 1 frame
		// title indicators start fading in first render
		// spikes initialize on second render
		if(m_updateCount > 1){
			Application.LoadLevel("game");
		}
	}
}
