using UnityEngine;

//-------------------------------------------------------------
//-- The host's part for each test: the game's scene objects
//-- maincamera/audio, a GameObject with the SGGameUtils
//-- component after ScriptInit, and the frame loop.
//-------------------------------------------------------------
public class SGTestScene : System.IDisposable
{
	protected readonly GameObject	m_hCamera;
	protected readonly SGGameUtils	m_hUtils;

	public SGTestScene()
	{
		// All normalized values in the tests divide by these sizes.
		Screen.width = 800;
		Screen.height = 600;

		m_hCamera = new GameObject("maincamera");
		// GetAudioSource looks sources up by the path maincamera/audio.
		new GameObject("audio").transform.parent = m_hCamera.transform;

		m_hUtils = (SGGameUtils)new GameObject("utils").AddComponent(typeof(SGGameUtils));
		m_hUtils.ScriptInit();
	}

	//-------------------------------------------------------------
	//-- one frame: the engine, the input, the game's logic, the rest
	//-------------------------------------------------------------
	protected void RunFrame(float fDeltaTime, System.Action hGameLogic = null)
	{
		Time.NextFrame(fDeltaTime);
		m_hUtils.OnEarlyUpdate(fDeltaTime);

		// Zone updates must land here, after input is read and before the update uses it.
		if( hGameLogic != null )
			hGameLogic();

		m_hUtils.OnUpdate(fDeltaTime);
	}

	//-------------------------------------------------------------
	protected AudioSource GetAudioSource(string sName)
	{
		return (AudioSource)GameObject.Find("maincamera/audio/" + sName).GetComponent(typeof(AudioSource));
	}

	//-------------------------------------------------------------
	public void Dispose()
	{
		// Input is static and shared, so buttons and motion are reset for the next test.
		Input.SetMouseButton(0, false);
		Input.SetMouseButton(1, false);
		Input.acceleration = Vector3.zero;
		Time.NextFrame(0.0f);

		Object.Destroy(m_hCamera);
		Object.Destroy(m_hUtils.gameObject);
	}
}
