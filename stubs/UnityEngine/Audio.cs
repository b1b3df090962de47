//-------------------------------------------------------------
//-- Stand-in for Unity's engine (UnityEngine): Unity cannot run
//-- here. Audio: nothing is heard; a playing source's position
//-- moves on with each frame, and filters keep their settings.
//-------------------------------------------------------------
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal int frequency;
		public int samples { get; internal set; }

		public float length
		{
			get { return (float)samples / frequency; }
		}
	}

	//-------------------------------------------------------------

	public class AudioSource : Component
	{
		private bool m_bPlaying = false;

		public AudioClip clip;
		public bool loop;
		public float volume = 1.0f;
		public float pitch = 1.0f;
		public float pan;
		public int timeSamples;

		//-------------------------------------------------------------
		public void Play()
		{
			m_bPlaying = true;
		}

		public void Pause()
		{
			m_bPlaying = false;
		}

		public void Stop()
		{
			m_bPlaying = false;
			timeSamples = 0;
		}

		//-------------------------------------------------------------
		//-- a source stops at its clip's end and goes back to 0; a
		//-- looping one wraps
		//-------------------------------------------------------------
		internal static void NextFrame(float fDeltaTime)
		{
			foreach(GameObject hObject in GameObject.s_hScene)
			{
				foreach(Component hComponent in hObject.m_hComponents)
				{
					AudioSource hSource = hComponent as AudioSource;
					if( hSource != null && hSource.m_bPlaying == true && hSource.clip != null )
					{
						hSource.timeSamples += (int)(fDeltaTime * hSource.clip.frequency);

						if( hSource.timeSamples >= hSource.clip.samples )
						{
							if( hSource.loop == true )
								hSource.timeSamples %= hSource.clip.samples;
							else
								hSource.Stop();
						}
					}
				}
			}
		}
	}

	//-------------------------------------------------------------

	public class AudioLowPassFilter : Component
	{
		public float cutoffFrequency;
		public float lowpassResonaceQ;
	}

	//-------------------------------------------------------------

	public class AudioEchoFilter : Component
	{
		public float delay;
		public float decayRatio;
		public float dryMix;
		public float wetMix;
	}
}
