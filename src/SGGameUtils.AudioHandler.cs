/*
 * Pools audio playback for the game. Clips are registered once under integer IDs and can be
 * grouped into up to four volume categories. They play either on 32 managed AudioSources that
 * PlayAudio picks automatically, or on up to 64 user slots that the caller holds by index.
 * AddAudio resolves the category ID to an index at registration time, so categories must be added
 * first. Each ID-based call goes from the hashtable to a resource entry, then to the last managed
 * slot that resource played on. OnUpdate must run every frame to advance times, end finished
 * sounds and restart stalled looping sources.
 */
using UnityEngine;
using System.Collections;

public partial class SGGameUtils
{
	/// <summary>
	/// All state lives in fixed-size arrays allocated by the constructor. The category, resource
	/// and user-slot counters only grow, so those entries are never freed; slots are only reset and
	/// reused.
	/// </summary>
	public class SGAudioHandler
	{
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		private const int MAX_AUDIO_CATEGORIES 				= 4;
		private const int MAX_AUDIO_RESOURCES 				= 96;
		/// <summary>
		/// The constructor creates one GameObject for every user and managed slot up front, 96 with
		/// these sizes, so raising either count adds scene objects at startup.
		/// </summary>
		private const int MAX_USER_AUDIO_INSTANCES 			= 64;
		private const int MAX_MANAGED_AUDIO_INSTANCES 		= 32;

		/// <summary>
		/// Bits for AUDIOINSTANCE.nFilterFlags that record which filter components a user slot
		/// already has, so each is added at most once and the filter setters can check the
		/// component exists.
		/// </summary>
		private const int AUDIOFILTER_LOWPASS				= (1<<0);
		private const int AUDIOFILTER_ECHO					= (1<<1);

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		//AUDIO LOOKUP
		private System.Collections.Hashtable 	m_hLookupTable 				= null;
		/// <summary>
		/// m_hLookupTable above maps a caller's audio ID to its slot in m_hAudioResources. When
		/// this flag is true the ID guards skip ContainsKey and read the table directly; the
		/// constructor sets it to false.
		/// </summary>
		private readonly bool 					m_bFastLookupTables 		= false;

		//COUNTERS
		private int 					m_nAudioResourceCount 		= 0;
		/// <summary>
		/// Number of categories added so far; entries at or beyond it keep nID -1 and are never
		/// searched.
		/// </summary>
		private int						m_nAudioCategoryCount		= 0;
		/// <summary>
		/// Number of user slots handed out by CreateEmptyUserAudioInstance; only indices below it
		/// pass validation, and loops over user slots stop here.
		/// </summary>
		private int 					m_nUserAudioInstanceCount 	= 0;

		//LISTS
		private struct AUDIOCATEGORY
		{
			public int 					nID;
			/// <summary>
			/// Set by PauseAudioCategory and cleared by ResumePauseAudioCategory, so a repeated
			/// pause or resume does nothing.
			/// </summary>
			public bool					bPaused;
			/// <summary>
			/// Multiplier applied on top of each instance's own volume, kept in 0..1 by
			/// SetAudioCategoryVolume.
			/// </summary>
			public float 				fVolume;
		};
		private AUDIOCATEGORY[] m_hAudioCategories = null;

		private struct AUDIORESOURCE
		{
			public int    				nID;
			/// <summary>
			/// Index into m_hAudioCategories, not the caller's category ID. It is resolved once in
			/// AddAudio, and -1 means no category scaling.
			/// </summary>
			public int					nCategoryIndex;
			/// <summary>
			/// Managed slot this resource last started on, or -1. ResetManagedAudioInstance clears
			/// it only if it still names the slot being reset.
			/// </summary>
			public int					nManagedInstanceIndex;

			/// <summary>
			/// Null until loaded. A manual-load entry stays registered with a null clip until
			/// LoadAudio, and UnloadAudio sets it back to null.
			/// </summary>
			public AudioClip 			hAudioClip;
			/// <summary>
			/// Kept so LoadAudio can load the clip later, including after UnloadAudio.
			/// </summary>
			public string				sResourceLoadPath;
		};
		private AUDIORESOURCE[] m_hAudioResources = null;

		private struct AUDIOINSTANCE
		{
			public bool  				bActive;
			public bool					bPaused;
			/// <summary>
			/// -1 when the slot is free or unbound; a user slot with -1 fails
			/// ValidUserAudioInstance.
			/// </summary>
			public int 					nResourceIndex;
			/// <summary>
			/// Requested volume before the category multiplier, stored so SetAudioCategoryVolume
			/// can reapply it.
			/// </summary>
			public float 				fVolume;
			/// <summary>
			/// Times in seconds. Managed slots advance fCurrentTime by frame delta, while user
			/// slots derive it from the source's sample position.
			/// </summary>
			public float 				fTotalTime;
			public float 				fCurrentTime;

			public GameObject			hGameObject;
			public AudioSource			hAudioSource;

			/// <summary>
			/// Sample position captured when a category pause stops the source; restored after Play
			/// when the category resumes.
			/// </summary>
			public int					nResumeTimeInPCM;
			/// <summary>
			/// Sample position seen on the previous update. It is -1 after a play or reset, so the
			/// next update always counts as movement.
			/// </summary>
			public int					nLastFrameTimeInPCM;
			/// <summary>
			/// Seconds a looping source's sample position has stood still; above 0.5 the update
			/// restarts it.
			/// </summary>
			public float				fTimeSinceKeepAliveDetect;

			public int					nFilterFlags;
			public AudioEchoFilter		hEchoFilter;
			public AudioLowPassFilter	hLowPassFilter;
		};
		private AUDIOINSTANCE[] m_hUserAudioInstances;
		private AUDIOINSTANCE[] m_hManagedAudioInstances;

		//-------------------------------------------------------------
		//-- 
		//-- INIT FUNCTIONS & MGMT
		//--
		//-------------------------------------------------------------
		public SGAudioHandler()
		{
			Debug.Log("ACTIVATED: Audio Handler");

			//-----------------------------

			GameObject hRoot = GameObject.Find("maincamera/audio");
			// Requires a scene object at maincamera/audio and a prefab with an AudioSource at
			// prefabs/pfAudio. Every pooled source is a clone of that prefab parented under that
			// object.
			GameObject hTemplate = (GameObject)Resources.Load("prefabs/pfAudio",typeof(GameObject));

			// Init lookup-hashtable 
			m_hLookupTable 					= new System.Collections.Hashtable();
			// The field is readonly, so this constructor is the only place it can be set.
			m_bFastLookupTables 			= false;

			// Init category-list
			m_hAudioCategories				= new AUDIOCATEGORY[MAX_AUDIO_CATEGORIES];
			for (int i = 0; i < MAX_AUDIO_CATEGORIES; i++)
			{
				// -1 marks an unused category slot; AddAudioCategory fills slots in order.
				m_hAudioCategories[i].nID				= -1;
				m_hAudioCategories[i].fVolume 			= 1.0f;
				m_hAudioCategories[i].bPaused 			= false;
			}

			// Init resource-list
			m_hAudioResources 				= new AUDIORESOURCE[MAX_AUDIO_RESOURCES];
			for (int i = 0; i < MAX_AUDIO_RESOURCES; i++)
			{
				// Resource slots start unregistered and without a clip; AddAudio fills them in
				// order.
				m_hAudioResources[i].nID 				= -1;
				m_hAudioResources[i].nCategoryIndex 	= -1;
				m_hAudioResources[i].nManagedInstanceIndex = -1;
				m_hAudioResources[i].hAudioClip 		= null;
				m_hAudioResources[i].sResourceLoadPath 	= string.Empty;
			}

			// Init user audio-instance-list
			m_hUserAudioInstances 			= new AUDIOINSTANCE[ MAX_USER_AUDIO_INSTANCES ];
			for( int i = 0; i < MAX_USER_AUDIO_INSTANCES; i++)
			{
				m_hUserAudioInstances[ i ].bActive 						= false;
				m_hUserAudioInstances[ i ].bPaused 						= false;
				m_hUserAudioInstances[ i ].nResourceIndex 				= -1;
				m_hUserAudioInstances[ i ].fVolume 						= 1.0f;
				m_hUserAudioInstances[ i ].fTotalTime 					= -1.0f;
				m_hUserAudioInstances[ i ].fCurrentTime 				= -1.0f;
				
				// Each user slot gets its own cloned GameObject, named user0 upward, so filter
				// components added later attach to that slot only.
				m_hUserAudioInstances[ i ].hGameObject					= (GameObject)Instantiate( hTemplate, Vector3.zero, Quaternion.identity );
				m_hUserAudioInstances[ i ].hGameObject.transform.parent	= hRoot.transform;
				m_hUserAudioInstances[ i ].hGameObject.name 			= "user" + i;
								
				m_hUserAudioInstances[ i ].hAudioSource					= (AudioSource)m_hUserAudioInstances[ i ].hGameObject.GetComponent(typeof(AudioSource));
				m_hUserAudioInstances[ i ].hAudioSource.loop			= false;
				
				// Chained assignment sets both sample-position markers to -1.
				m_hUserAudioInstances[ i ].nResumeTimeInPCM 			= 
				m_hUserAudioInstances[ i ].nLastFrameTimeInPCM 			= -1;
				m_hUserAudioInstances[ i ].fTimeSinceKeepAliveDetect 	= -1.0f;
				
				m_hUserAudioInstances[ i ].nFilterFlags					= 0;
				m_hUserAudioInstances[ i ].hEchoFilter 					= null;
				m_hUserAudioInstances[ i ].hLowPassFilter 				= null;
			}
			
			// init managed audio-instance-list
			m_hManagedAudioInstances 			= new AUDIOINSTANCE[ MAX_MANAGED_AUDIO_INSTANCES ];
			for( int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
			{
				m_hManagedAudioInstances[ i ].bActive 						= false;
				m_hManagedAudioInstances[ i ].bPaused 						= false;
				m_hManagedAudioInstances[ i ].nResourceIndex 				= -1;
				m_hManagedAudioInstances[ i ].fVolume 						= 1.0f;
				m_hManagedAudioInstances[ i ].fTotalTime					= -1.0f;
				m_hManagedAudioInstances[ i ].fCurrentTime					= -1.0f;
				
				// Managed slots get their own clones, named managed0 upward, separate from the
				// user slots.
				m_hManagedAudioInstances[ i ].hGameObject					= (GameObject)Instantiate( hTemplate, Vector3.zero, Quaternion.identity );
				m_hManagedAudioInstances[ i ].hGameObject.transform.parent	= hRoot.transform;
				m_hManagedAudioInstances[ i ].hGameObject.name				= "managed" + i;
				
				m_hManagedAudioInstances[ i ].hAudioSource					= (AudioSource)m_hManagedAudioInstances[ i ].hGameObject.GetComponent(typeof(AudioSource));
				m_hManagedAudioInstances[ i ].hAudioSource.loop				= false;
				
				m_hManagedAudioInstances[ i ].nResumeTimeInPCM 				= 
				m_hManagedAudioInstances[ i ].nLastFrameTimeInPCM 			= -1;
				m_hManagedAudioInstances[ i ].fTimeSinceKeepAliveDetect 	= -1.0f;
				
				m_hManagedAudioInstances[ i ].nFilterFlags					= 0;
				m_hManagedAudioInstances[ i ].hEchoFilter 					= null;
				m_hManagedAudioInstances[ i ].hLowPassFilter 				= null;
			}

			//-----------------------------
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool AddAudioCategory(int nID)
		{
			// Appends a category under caller ID nID. It fails and logs when four already exist or
			// the ID is taken, and categories cannot be removed.
			bool bResult = false;
			
			if( m_nAudioCategoryCount < MAX_AUDIO_CATEGORIES )
			{
				bool bSlotOccupied = false;
				// Only filled slots are searched for a duplicate ID.
				for(int i = 0; i < m_nAudioCategoryCount; i++)
				{
					if( m_hAudioCategories[i].nID == nID )
					{
						bSlotOccupied = true;
						break;
					}
				}
				
				if( bSlotOccupied == false )
				{
					bResult = true;
					m_hAudioCategories[m_nAudioCategoryCount].nID = nID;
					m_nAudioCategoryCount++;
				}
				else
					Debug.LogError("AudioHandler failed to add category due to duplicate IDs!");
			}
			else
				Debug.LogError("AudioHandler failed to add category! Max categories reached.");

			return bResult;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		private int GetAudioCategoryIndex(int nID)
		{
			// Linear search of the added categories. Returns the array index for a caller ID, or
			// -1, which callers treat as no category.
			int nResult = -1;
			
			for(int i = 0; i < m_nAudioCategoryCount; i++)
			{
				if( m_hAudioCategories[i].nID == nID )
				{
					nResult = i;
					break;
				}
			}
			
			return nResult;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool AddAudio(int nID, string sResourceName)
		{
			// Short forms pass category -1, meaning no category scaling, and load the clip
			// immediately unless told otherwise.
			return AddAudio( nID, -1, sResourceName, false );
		}
		public bool AddAudio(int nID, int nCategoryID, string sResourceName)
		{
			return AddAudio( nID, nCategoryID, sResourceName, false );
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool AddAudio(int nID, string sResourceName, bool bManualLoad)
		{
			return AddAudio( nID, -1, sResourceName, bManualLoad );
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool AddAudio(int nID, int nCategoryID, string sResourceName, bool bManualLoad)
		{
			// Registers a clip under nID at the next free resource slot. With bManualLoad the
			// entry is registered without loading, until LoadAudio runs; otherwise a failed load
			// aborts registration.
			bool bResult = false;

			if( m_nAudioResourceCount < MAX_AUDIO_RESOURCES )
			{
				if( m_hLookupTable.ContainsKey(nID) == false )
				{
					int nIndex = m_nAudioResourceCount;
					// The path is written before success is known. On failure the count is not
					// advanced, so the next AddAudio overwrites this slot.
					m_hAudioResources[ nIndex ].sResourceLoadPath = "sound/" + sResourceName;

					if( bManualLoad == false )
					{
						m_hAudioResources[ nIndex ].hAudioClip = (AudioClip)Resources.Load( m_hAudioResources[ nIndex ].sResourceLoadPath,typeof(AudioClip));
					}
					
					// Manual entries are accepted even though no clip exists yet.
					if( bManualLoad == true || m_hAudioResources[ nIndex ].hAudioClip != null)
					{
						bResult = true; 

						m_hAudioResources[ nIndex ].nID 			= nID;
						// An unknown or not-yet-added category ID gives -1 here and is never
						// resolved again, so add categories before the audio that uses them.
						m_hAudioResources[ nIndex ].nCategoryIndex 	= GetAudioCategoryIndex( nCategoryID );
						// The table stores the boxed slot index; every ID-based call unboxes it
						// with an int cast.
						m_hLookupTable.Add( nID, nIndex );
						
						m_nAudioResourceCount ++;
					}
					else
						Debug.LogError("AudioHandler failed to load: resources/sound/" + sResourceName);
				}
				else
					Debug.LogError("AudioHandler failed to add: resources/sound/" + sResourceName + " due to duplicate IDs");
			}
			else
				Debug.LogError("AudioHandler failed to add: resources/sound/" + sResourceName + " | max resources reached");

			return bResult;
		}

		//-------------------------------------------------------------
		//-- 
		//-- MANAGED AUDIO FUNCTIONS
		//--
		//-------------------------------------------------------------
		public bool PlayAudio(int nID, bool bLoop)
		{
			// Starts the clip for nID on a managed source and returns whether a slot was found.
			// Unregistered IDs and unloaded clips return false.
			if( m_bFastLookupTables == true || 
				m_hLookupTable.ContainsKey( nID ) == true)
			{
				int nResourceIndex = (int)m_hLookupTable[ nID ];

				if( m_hAudioResources[ nResourceIndex ].hAudioClip != null )
				{
					// Slot choice runs in this order. First the resource's own previous slot, if
					// that play is within its last 0.25 s or past it. Then any inactive slot. Then
					// a busy slot playing a short clip that is nearly done.
					int nManagedInstanceIndex = -1;
					bool bRestartSound = true;

					// Let's look for an already existing instance		
					if( m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex != -1 &&
					    m_hManagedAudioInstances[ m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex ].fCurrentTime > 
					    m_hManagedAudioInstances[ m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex ].fTotalTime - 0.25f )
					{
						// Reusing the previous slot keeps a sound retriggered near its end from
						// stacking. A retrigger earlier in the clip falls to the else branch and
						// plays on a second slot.
						nManagedInstanceIndex = m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex;
						// A paused previous slot is resumed where it stands instead of being
						// stopped and rewound.
						bRestartSound = (m_hManagedAudioInstances[ m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex ].bPaused==true)?false:true;
					}
						// If not, grab an unused one
					else
					{				
						// First inactive slot in index order.
						for(int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
						{
							if( m_hManagedAudioInstances[ i ].bActive == false )
							{
								nManagedInstanceIndex = i;
								break;
							}
						}
						
						// If all instances are used, grab a sound that is roughly done
						if( nManagedInstanceIndex == -1 )
						{
							// Only clips shorter than 0.5 s that are in their last 0.25 s can be
							// taken. For example, a 0.3 s clip at 0.1 s qualifies since 0.1 >
							// 0.05. If none qualifies, the call fails.
							for(int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
							{
								if( m_hManagedAudioInstances[ i ].bActive == true && 
								    m_hManagedAudioInstances[ i ].fCurrentTime > m_hManagedAudioInstances[ i ].fTotalTime - 0.25f &&
								    m_hManagedAudioInstances[ i ].fTotalTime < 0.5f )
								{
									nManagedInstanceIndex = i;
									// Resetting first clears the back-reference of whichever
									// resource last used this slot.
									ResetManagedAudioInstance( i );
									break;
								}
							}
						}
					}
					
					if( nManagedInstanceIndex != -1 )
					{
						// nResourceIndex must be set before SetManagedAudioVolume below, which
						// reaches the category through it.
						m_hManagedAudioInstances[ nManagedInstanceIndex ].nResourceIndex 					= nResourceIndex;
						m_hManagedAudioInstances[ nManagedInstanceIndex ].hAudioSource.clip 				= m_hAudioResources[ nResourceIndex ].hAudioClip;
						
						// A fresh play stops the source and rewinds it to sample 0 before Play.
						if( bRestartSound == true )
						{
							m_hManagedAudioInstances[ nManagedInstanceIndex ].hAudioSource.Stop();
							m_hManagedAudioInstances[ nManagedInstanceIndex ].hAudioSource.timeSamples = 0;
						}

						m_hManagedAudioInstances[ nManagedInstanceIndex ].bActive 							= true;
						m_hManagedAudioInstances[ nManagedInstanceIndex ].bPaused 							= false;

						// Clearing the markers makes the first update after this play count as
						// movement, so keep-alive starts fresh.
						m_hManagedAudioInstances[ nManagedInstanceIndex ].nResumeTimeInPCM 					= 
						m_hManagedAudioInstances[ nManagedInstanceIndex ].nLastFrameTimeInPCM 				= -1;
						m_hManagedAudioInstances[ nManagedInstanceIndex ].fTimeSinceKeepAliveDetect 		= -1.0f;
						
						m_hManagedAudioInstances[ nManagedInstanceIndex ].hAudioSource.loop					= bLoop;
						// fTotalTime comes from the clip length. fCurrentTime is then advanced by
						// OnUpdate, which ends non-looping plays once it passes this length.
						m_hManagedAudioInstances[ nManagedInstanceIndex ].fTotalTime						= m_hAudioResources[ nResourceIndex ].hAudioClip.length;
						m_hManagedAudioInstances[ nManagedInstanceIndex ].fCurrentTime						= 0.0f;

						m_hManagedAudioInstances[ nManagedInstanceIndex ].hAudioSource.Play();
						// Pan and pitch are reset on every play, so settings from an earlier sound
						// on this slot do not carry over.
						m_hManagedAudioInstances[ nManagedInstanceIndex ].hAudioSource.pan					= 0;
						m_hManagedAudioInstances[ nManagedInstanceIndex ].hAudioSource.pitch				= 1.0f;

						// Volume returns to 1, scaled by the resource's category.
						SetManagedAudioVolume( nManagedInstanceIndex, 1.0f ); 

						// From now on, ID-based calls reach only this slot; earlier overlapping
						// plays of the same ID are no longer reachable by ID.
						m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex = nManagedInstanceIndex;
					}

					return ( nManagedInstanceIndex != -1 );
				}
			}
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool IsAudioPlaying(int nID)
		{
			// Looks only at the resource's last managed slot. Returns true when that slot is not
			// paused and is either looping or still before its clip length.
			if( m_bFastLookupTables == true || 
				m_hLookupTable.ContainsKey( nID ) == true)
			{
				int nResourceIndex = (int)m_hLookupTable[ nID ];

				if( m_hAudioResources[ nResourceIndex ].hAudioClip != null )
				{
					if( m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex != -1 )
					{
						int nManagedInstanceIndex = m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex;

						return  
						(
							m_hManagedAudioInstances[ nManagedInstanceIndex ].bPaused == false && 
							(m_hManagedAudioInstances[nManagedInstanceIndex].fCurrentTime < m_hManagedAudioInstances[nManagedInstanceIndex].fTotalTime
							|| m_hManagedAudioInstances[nManagedInstanceIndex].hAudioSource.loop == true)
						);	
					}
				}
			}
			
			return false;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetAudioVolume(int nID, float fValue)
		{
			// Changes the volume of the last managed slot for this ID. Returns false when the
			// sound has no slot.
			if( m_bFastLookupTables == true || 
				m_hLookupTable.ContainsKey( nID ) == true)
			{
				int nResourceIndex = (int)m_hLookupTable[ nID ];
				
				if( m_hAudioResources[ nResourceIndex ].hAudioClip != null )
				{
					if( m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex != -1 )
					{
						SetManagedAudioVolume( m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex, fValue );
						return true;
					}
				}
			}
			
			return false;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		private void SetManagedAudioVolume(int nListIndex, float fValue)
		{
			// The stored fVolume is the clamped request, and the source gets it multiplied by the
			// category volume. For example, 0.8 in a category at 0.5 plays at 0.4, and a request
			// of 1.5 is stored as 1.
			int nCategoryIndex = m_hAudioResources[ m_hManagedAudioInstances[ nListIndex ].nResourceIndex ].nCategoryIndex;
			if( nCategoryIndex != -1 )
			{
				m_hManagedAudioInstances[ nListIndex ].fVolume = Mathf.Clamp01( fValue );
				m_hManagedAudioInstances[ nListIndex ].hAudioSource.volume = 
					m_hManagedAudioInstances[ nListIndex ].fVolume * m_hAudioCategories[ nCategoryIndex ].fVolume;
			}
			else
				m_hManagedAudioInstances[ nListIndex ].hAudioSource.volume = m_hManagedAudioInstances[ nListIndex ].fVolume = Mathf.Clamp01( fValue );
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetAudioPitch(int nID, float fValue)
		{
			// Pitch is passed through unclamped and reset to 1 by the next PlayAudio on that slot.
			if( m_bFastLookupTables == true || 
				m_hLookupTable.ContainsKey( nID ) == true)
			{
				int nResourceIndex = (int)m_hLookupTable[ nID ];
				
				if( m_hAudioResources[ nResourceIndex ].hAudioClip != null )
				{
					if( m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex != -1 )
					{
						int nManagedInstanceIndex = m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex;

						m_hManagedAudioInstances[ nManagedInstanceIndex ].hAudioSource.pitch = fValue;
						return true;
					}
				}
			}
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetAudioPanning(int nID, float fValue)
		{
			// Panning is clamped to -1..1 and acts only on the last managed slot of this ID.
			if( m_bFastLookupTables == true || 
				m_hLookupTable.ContainsKey( nID ) == true)
			{
				int nResourceIndex = (int)m_hLookupTable[ nID ];
				
				if( m_hAudioResources[ nResourceIndex ].hAudioClip != null )
				{
					if( m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex != -1 )
					{
						int nManagedInstanceIndex = m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex;

						m_hManagedAudioInstances[ nManagedInstanceIndex ].hAudioSource.pan = Mathf.Clamp( fValue, -1.0f, 1.0f );
						return true;
					}
				}
			}
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool PauseAudio(int nID)
		{
			// Marks the slot paused, so OnUpdate stops advancing its time and StopAudio and
			// StopAll skip it unless told to override.
			if( m_bFastLookupTables == true || 
				m_hLookupTable.ContainsKey( nID ) == true)
			{
				int nResourceIndex = (int)m_hLookupTable[ nID ];
				
				if( m_hAudioResources[ nResourceIndex ].hAudioClip != null )
				{
					if( m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex != -1 )
					{
						int nManagedInstanceIndex = m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex;

						m_hManagedAudioInstances[ nManagedInstanceIndex ].bPaused = true;
						m_hManagedAudioInstances[ nManagedInstanceIndex ].hAudioSource.Pause();
						
						return true;
					}
				}
			}
			
			return false;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool StopAudio(int nID, bool bOverridePause)
		{
			// A paused slot is left alone unless bOverridePause is set. Stopping resets the slot,
			// which returns it to the pool.
			if( m_bFastLookupTables == true || 
				m_hLookupTable.ContainsKey( nID ) == true)
			{
				int nResourceIndex = (int)m_hLookupTable[ nID ];

				if( m_hAudioResources[ nResourceIndex ].hAudioClip != null )
				{
					if( m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex != -1 )
					{
						int nManagedInstanceIndex = m_hAudioResources[ nResourceIndex ].nManagedInstanceIndex;

						if( m_hManagedAudioInstances[ nManagedInstanceIndex ].bPaused == false ||
							(m_hManagedAudioInstances[ nManagedInstanceIndex ].bPaused == true && bOverridePause == true) )
						{
							ResetManagedAudioInstance( nManagedInstanceIndex );
							return true;
						}
					}
				}
			}
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		private void ResetManagedAudioInstance(int nIndex)
		{
			// Clears the resource's back-reference only when it still names this slot. The
			// resource may already have moved to a newer slot, and clearing it then would cut
			// ID-based calls off from that newer play.
			if( m_hManagedAudioInstances[ nIndex ].nResourceIndex != -1 &&
				m_hAudioResources[ m_hManagedAudioInstances[ nIndex ].nResourceIndex ].nManagedInstanceIndex == nIndex )
				m_hAudioResources[ m_hManagedAudioInstances[ nIndex ].nResourceIndex ].nManagedInstanceIndex = -1;
			
			// Stop and rewind only when a clip is attached.
			if( m_hManagedAudioInstances[ nIndex ].hAudioSource.clip != null )
			{
				m_hManagedAudioInstances[ nIndex ].hAudioSource.Stop();
				m_hManagedAudioInstances[ nIndex ].hAudioSource.timeSamples = 0;
			}
			
			// Returns the slot to the same state the constructor gives it.
			m_hManagedAudioInstances[ nIndex ].bActive 						= false;
			m_hManagedAudioInstances[ nIndex ].bPaused 						= false;
			m_hManagedAudioInstances[ nIndex ].fTotalTime 					= -1.0f;
			m_hManagedAudioInstances[ nIndex ].fCurrentTime 				= -1.0f;
			m_hManagedAudioInstances[ nIndex ].nResourceIndex 				= -1;
			m_hManagedAudioInstances[ nIndex ].hAudioSource.clip 			= null;
			m_hManagedAudioInstances[ nIndex ].hAudioSource.loop			= false;

			m_hManagedAudioInstances[ nIndex ].nResumeTimeInPCM 			= 
			m_hManagedAudioInstances[ nIndex ].nLastFrameTimeInPCM 			= -1;
			m_hManagedAudioInstances[ nIndex ].fTimeSinceKeepAliveDetect 	= -1.0f;
		}

		//-------------------------------------------------------------
		//-- 
		//-- USER AUDIO FUNCTIONS
		//--
		//-------------------------------------------------------------
		public int CreateEmptyUserAudioInstance()
		{
			// Hands out the next user slot index, starting at 0. Slots are never returned, so
			// after 64 calls this logs and returns -1.
			if( m_nUserAudioInstanceCount < MAX_USER_AUDIO_INSTANCES )
				return m_nUserAudioInstanceCount++;
			
			Debug.LogError("CreateEmptyUserAudioInstance() failed! Max instances used.");
			return -1;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetUserAudioInstanceResource(int nListIndex, int nID)
		{
			// Binds a handed-out user slot to a registered ID, clearing any previous playback
			// first.
			if( nListIndex >= 0 && nListIndex < m_nUserAudioInstanceCount )
			{
				if( m_bFastLookupTables == true || 
					m_hLookupTable.ContainsKey( nID ) == true)
				{
					int nResourceIndex = (int)m_hLookupTable[ nID ];

					// Reset clears nResourceIndex, so it must run before the assignment below.
					ResetUserAudioInstance( nListIndex );

					// The binding is kept even when the clip is not loaded yet. The call then
					// returns false, but LoadAudio later attaches the clip to every user slot
					// bound to this resource.
					m_hUserAudioInstances[ nListIndex ].nResourceIndex = nResourceIndex;
					
					if( m_hAudioResources[ nResourceIndex ].hAudioClip != null )
					{
						m_hUserAudioInstances[ nListIndex ].hAudioSource.clip 	= m_hAudioResources[ nResourceIndex ].hAudioClip;
						m_hUserAudioInstances[ nListIndex ].fTotalTime 			= m_hAudioResources[ nResourceIndex ].hAudioClip.length;
						return true;
					}
				}
			}
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool AddLowPassFilterToUserAudioInstance(int nListIndex)
		{
			// Adds an AudioLowPassFilter component to the slot's GameObject once; later calls
			// return false. ResetUserAudioInstance does not clear the flags, so the filter stays
			// when the slot is rebound.
			if( ValidUserAudioInstance( nListIndex ) && (m_hUserAudioInstances[ nListIndex ].nFilterFlags & AUDIOFILTER_LOWPASS)==0)
			{
				m_hUserAudioInstances[ nListIndex ].nFilterFlags |= AUDIOFILTER_LOWPASS;
				m_hUserAudioInstances[ nListIndex ].hLowPassFilter = (AudioLowPassFilter)m_hUserAudioInstances[ nListIndex ].hGameObject.AddComponent(typeof(AudioLowPassFilter));
				return true;
			}
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool AddEchoFilterToUserAudioInstance(int nListIndex)
		{
			// Same as the low-pass case, for an AudioEchoFilter.
			if( ValidUserAudioInstance( nListIndex ) && (m_hUserAudioInstances[ nListIndex ].nFilterFlags & AUDIOFILTER_ECHO)==0)
			{
				m_hUserAudioInstances[ nListIndex ].nFilterFlags |= AUDIOFILTER_ECHO;
				m_hUserAudioInstances[ nListIndex ].hEchoFilter = (AudioEchoFilter)m_hUserAudioInstances[ nListIndex ].hGameObject.AddComponent(typeof(AudioEchoFilter));
				return true;
			}
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool PlayUserAudioInstance(int nListIndex, bool bLoop)
		{
			// Requires a bound slot with its clip attached.
			if( ValidUserAudioInstance( nListIndex ) && m_hUserAudioInstances[ nListIndex ].hAudioSource.clip != null )
			{
				// A paused slot resumes from where its source paused; any other slot is stopped
				// and rewound to sample 0.
				bool bRestartSound = !m_hUserAudioInstances[ nListIndex ].bPaused;

				m_hUserAudioInstances[ nListIndex ].bActive 					= true;
				m_hUserAudioInstances[ nListIndex ].bPaused 					= false;
				
				// With the marker at -1, the first update sees movement, so it neither ends the
				// sound nor counts a stall.
				m_hUserAudioInstances[ nListIndex ].nLastFrameTimeInPCM 		= -1;
				m_hUserAudioInstances[ nListIndex ].fTimeSinceKeepAliveDetect 	= -1.0f;

				if( bRestartSound == true )
				{
					m_hUserAudioInstances[ nListIndex ].hAudioSource.Stop();
					m_hUserAudioInstances[ nListIndex ].hAudioSource.timeSamples = 0;
				}
				
				m_hUserAudioInstances[ nListIndex ].hAudioSource.loop	= bLoop;
				m_hUserAudioInstances[ nListIndex ].hAudioSource.Play();
				// Set to 0 here, then recomputed from the sample position on the next OnUpdate.
				m_hUserAudioInstances[ nListIndex ].fCurrentTime		= 0.0f;
				// Pan and pitch are reset on every play, as for managed slots.
				m_hUserAudioInstances[ nListIndex ].hAudioSource.pan	= 0;
				m_hUserAudioInstances[ nListIndex ].hAudioSource.pitch	= 1.0f;

				// Volume returns to 1, scaled by the category.
				SetUserAudioInstanceVolume( nListIndex, 1.0f ); 

				return true;
			}
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool IsUserAudioInstancePlaying(int nListIndex)
		{
			// Reflects only the bActive and bPaused flags, which OnUpdate clears when playback
			// ends; the source itself is not queried.
			if( ValidUserAudioInstance( nListIndex ) && m_hUserAudioInstances[ nListIndex ].hAudioSource.clip != null )
			{
				if( m_hUserAudioInstances[ nListIndex ].bPaused == false && 
				    m_hUserAudioInstances[ nListIndex ].bActive == true)
				{
					return true;
				}
			}
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool IsUserAudioInstancePaused(int nListIndex)
		{
			// True only for a slot that was started and then paused.
			if( ValidUserAudioInstance( nListIndex ) )
				return m_hUserAudioInstances[ nListIndex ].bActive == true && m_hUserAudioInstances[ nListIndex ].bPaused == true;
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public int GetUserAudioInstanceCurrentTimeInPCM(int nListIndex)
		{
			// Returns -1 for an invalid or unbound slot.
			if( ValidUserAudioInstance( nListIndex ) )
				return m_hUserAudioInstances[ nListIndex ].hAudioSource.timeSamples;

			return -1;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetUserAudioInstanceLength(int nListIndex)
		{
			// Clip length in seconds, or -1 when no clip is attached.
			if( ValidUserAudioInstance( nListIndex ) && m_hUserAudioInstances[ nListIndex ].hAudioSource.clip != null )
				return m_hUserAudioInstances[ nListIndex ].hAudioSource.clip.length;
			
			return -1.0f;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public int GetUserAudioInstanceLengthInPCM(int nListIndex)
		{
			// Clip length in samples, or -1 when no clip is attached.
			if( ValidUserAudioInstance( nListIndex ) && m_hUserAudioInstances[ nListIndex ].hAudioSource.clip != null )
				return m_hUserAudioInstances[ nListIndex ].hAudioSource.clip.samples;
			
			return -1;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetUserAudioInstanceVolume(int nListIndex)
		{
			// Returns the source volume after category scaling, not the stored fVolume.
			if( ValidUserAudioInstance( nListIndex ) )
				return m_hUserAudioInstances[ nListIndex ].hAudioSource.volume;
			
			return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetUserAudioInstancePitch(int nListIndex)
		{
			if( ValidUserAudioInstance( nListIndex ) )
				return m_hUserAudioInstances[ nListIndex ].hAudioSource.pitch;
			
			return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetUserAudioInstanceCurrentTimeInPCM(int nListIndex, int nValue)
		{
			// Seeks only while the slot is playing.
			if( ValidUserAudioInstance( nListIndex ) && IsUserAudioInstancePlaying(nListIndex) )
			{
				m_hUserAudioInstances[ nListIndex ].hAudioSource.timeSamples = nValue;
				
				// The sample index is divided by 22050, the same conversion OnUpdate uses; for
				// example, 44100 gives 2.0.
				m_hUserAudioInstances[ nListIndex ].fCurrentTime = nValue / 22050.0f;
				// Recording the new position as last frame keeps a backward seek from looking like
				// the end of playback. Seeking from 50000 to 1000 would otherwise make the next
				// update see 50000 > 1000 and stop the sound.
				m_hUserAudioInstances[ nListIndex ].nLastFrameTimeInPCM = nValue;
				
				return true;
			}
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetUserAudioInstanceVolume(int nListIndex, float fValue)
		{
			if( ValidUserAudioInstance( nListIndex ) )
			{
				// Same rule as SetManagedAudioVolume: the stored value is the clamped request, and
				// the source gets it times the category volume.
				int nCategoryIndex = m_hAudioResources[ m_hUserAudioInstances[ nListIndex ].nResourceIndex ].nCategoryIndex;
				if( nCategoryIndex != -1 )
				{
					m_hUserAudioInstances[ nListIndex ].fVolume = Mathf.Clamp01( fValue );
					m_hUserAudioInstances[ nListIndex ].hAudioSource.volume = 
						m_hUserAudioInstances[ nListIndex ].fVolume * 
							m_hAudioCategories[ nCategoryIndex ].fVolume;
				}
				else					
					m_hUserAudioInstances[ nListIndex ].hAudioSource.volume = m_hUserAudioInstances[ nListIndex ].fVolume = Mathf.Clamp01( fValue );

				return true;
			}

			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetUserAudioInstancePitch(int nListIndex, float fValue)
		{
			if( ValidUserAudioInstance( nListIndex ) )
			{
				// Pitch is unclamped and reset to 1 by the next PlayUserAudioInstance.
				m_hUserAudioInstances[ nListIndex ].hAudioSource.pitch = fValue;
				return true;
			}

			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetUserAudioInstancePanning(int nListIndex, float fValue)
		{
			if( ValidUserAudioInstance( nListIndex ) )
			{
				// Panning is clamped to -1..1.
				m_hUserAudioInstances[ nListIndex ].hAudioSource.pan = Mathf.Clamp( fValue, -1.0f, 1.0f );
				return true;
			}

			return false;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetUserAudioInstanceLowPassCutoffFrequency(int nListIndex, float fCutoffFrequency)
		{
			// Fails until AddLowPassFilterToUserAudioInstance has added the filter.
			if( ValidUserAudioInstance( nListIndex ) && (m_hUserAudioInstances[ nListIndex ].nFilterFlags & AUDIOFILTER_LOWPASS)!=0)
			{
				m_hUserAudioInstances[ nListIndex ].hLowPassFilter.cutoffFrequency = fCutoffFrequency;
				return true;
			}
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetUserAudioInstanceLowPassResonance(int nListIndex, float fResonance)
		{
			if( ValidUserAudioInstance( nListIndex ) && (m_hUserAudioInstances[ nListIndex ].nFilterFlags & AUDIOFILTER_LOWPASS)!=0)
			{
				m_hUserAudioInstances[ nListIndex ].hLowPassFilter.lowpassResonaceQ = fResonance;
				return true;
			}
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetUserAudioInstanceEchoParams(int nListIndex, float fDelay, float fDecayRatio, float fDryMix, float fWetMix)
		{
			// All four echo values are passed straight to the filter, unchecked; this fails until
			// the echo filter has been added.
			if( ValidUserAudioInstance( nListIndex ) && (m_hUserAudioInstances[ nListIndex ].nFilterFlags & AUDIOFILTER_ECHO) != 0 )
			{
				m_hUserAudioInstances[ nListIndex ].hEchoFilter.delay = fDelay;
				m_hUserAudioInstances[ nListIndex ].hEchoFilter.decayRatio = fDecayRatio;
				m_hUserAudioInstances[ nListIndex ].hEchoFilter.dryMix = fDryMix;
				m_hUserAudioInstances[ nListIndex ].hEchoFilter.wetMix = fWetMix;
				return true;
			}

			return false;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetUserAudioInstanceEchoWetMix(int nListIndex, float fWetMix)
		{
			if( ValidUserAudioInstance( nListIndex ) && (m_hUserAudioInstances[ nListIndex ].nFilterFlags & AUDIOFILTER_ECHO) != 0 )
			{
				m_hUserAudioInstances[ nListIndex ].hEchoFilter.wetMix = fWetMix;
				return true;
			}
			
			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool PauseUserAudioInstance(int nListIndex)
		{
			// Returns true for any valid slot, even when nothing was playing and nothing changed.
			if( ValidUserAudioInstance( nListIndex ) )
			{
				if( IsUserAudioInstancePlaying( nListIndex ) )
				{
					m_hUserAudioInstances[ nListIndex ].bPaused = true;
					// The position is kept in nResumeTimeInPCM, which the category resume
					// restores.
					m_hUserAudioInstances[ nListIndex ].nResumeTimeInPCM = m_hUserAudioInstances[ nListIndex ].hAudioSource.timeSamples;
					m_hUserAudioInstances[ nListIndex ].hAudioSource.Pause();
				}
				
				return true;
			}

			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool StopUserAudioInstance(int nListIndex, bool bOverridePause)
		{
			// Needs an attached clip, and a paused slot is stopped only with bOverridePause.
			// Unlike ResetUserAudioInstance, it keeps the binding and the clip, so the slot can be
			// played again directly.
			if( ValidUserAudioInstance( nListIndex )  && m_hUserAudioInstances[ nListIndex ].hAudioSource.clip != null )
			{
				if(m_hUserAudioInstances[ nListIndex ].bPaused == false ||
					(m_hUserAudioInstances[ nListIndex ].bPaused == true && bOverridePause == true) )
				{
					m_hUserAudioInstances[ nListIndex ].bActive					= false;
					m_hUserAudioInstances[ nListIndex ].bPaused 				= false;
					m_hUserAudioInstances[ nListIndex ].fCurrentTime 			= -1.0f;
					m_hUserAudioInstances[ nListIndex ].hAudioSource.loop		= false;
					m_hUserAudioInstances[ nListIndex ].hAudioSource.Stop();
					m_hUserAudioInstances[ nListIndex ].hAudioSource.timeSamples = 0;
					
					m_hUserAudioInstances[ nListIndex ].nResumeTimeInPCM 				= 
					m_hUserAudioInstances[ nListIndex ].nLastFrameTimeInPCM 			= -1;
					m_hUserAudioInstances[ nListIndex ].fTimeSinceKeepAliveDetect 		= -1.0f;

					return true;
				}
			}

			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool ResetUserAudioInstance(int nListIndex)
		{
			// Removes the resource binding and the clip. The slot then fails
			// ValidUserAudioInstance until SetUserAudioInstanceResource binds it again.
			if( ValidUserAudioInstance( nListIndex ) )
			{
				if( m_hUserAudioInstances[ nListIndex ].hAudioSource.clip != null )
				{
					m_hUserAudioInstances[ nListIndex ].hAudioSource.Stop();
					m_hUserAudioInstances[ nListIndex ].hAudioSource.timeSamples = 0;
				}
				
				m_hUserAudioInstances[ nListIndex ].bActive 				= false;
				m_hUserAudioInstances[ nListIndex ].bPaused 				= false;
				m_hUserAudioInstances[ nListIndex ].fTotalTime 				= -1.0f;
				m_hUserAudioInstances[ nListIndex ].fCurrentTime 			= -1.0f;
				m_hUserAudioInstances[ nListIndex ].nResourceIndex 			= -1;
				m_hUserAudioInstances[ nListIndex ].hAudioSource.clip 		= null;
				m_hUserAudioInstances[ nListIndex ].hAudioSource.loop		= false;
				
				m_hUserAudioInstances[ nListIndex ].nResumeTimeInPCM 				= 
				m_hUserAudioInstances[ nListIndex ].nLastFrameTimeInPCM 			= -1;
				m_hUserAudioInstances[ nListIndex ].fTimeSinceKeepAliveDetect 		= -1.0f;

				return true;
			}

			return false;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		private bool ValidUserAudioInstance(int nListIndex)
		{
			// A slot counts only if it has been handed out and is bound to a resource; a bound
			// slot may still lack a clip.
			return nListIndex >= 0 && nListIndex < m_nUserAudioInstanceCount && 
					m_hUserAudioInstances[ nListIndex ].nResourceIndex != -1;
		}

		//-------------------------------------------------------------
		//-- 
		//-- UTILITY FUNCTIONS
		//-- 
		//-------------------------------------------------------------
		public void LoadAudio(int nID)
		{
			// Loads a registered clip that is not in memory, such as one added with bManualLoad or
			// unloaded earlier. An already loaded clip is left as it is.
			if( m_bFastLookupTables == true || 
				m_hLookupTable.ContainsKey( nID ) == true)
			{
				int nResourceIndex = (int)m_hLookupTable[ nID ];
				
				if( m_hAudioResources[ nResourceIndex ].hAudioClip == null )
				{
					m_hAudioResources[ nResourceIndex ].hAudioClip = 
						(AudioClip)Resources.Load( m_hAudioResources[ nResourceIndex ].sResourceLoadPath,typeof(AudioClip));
					
					if( m_hAudioResources[ nResourceIndex ].hAudioClip != null )
					{
						// Pleasantly override managed ones
						for( int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
						{
							// Releases any active managed slot still pointing at this resource
							// without a clip attached.
							if( m_hManagedAudioInstances[ i ].bActive && 
							    m_hManagedAudioInstances[ i ].nResourceIndex == nResourceIndex && 
							    m_hManagedAudioInstances[ i ].hAudioSource.clip == null )
							{
								ResetManagedAudioInstance(i);
							}
						}
						
						// Pleasantly override user-ones
						for(int i = 0; i < m_nUserAudioInstanceCount; i++)
						{
							// Each user slot bound to the resource gets the clip, stopped at
							// sample 0 and with its length set, ready for PlayUserAudioInstance.
							if( m_hUserAudioInstances[ i ].nResourceIndex == nResourceIndex )
							{
								m_hUserAudioInstances[ i ].hAudioSource.clip		= m_hAudioResources[ nResourceIndex ].hAudioClip;
								m_hUserAudioInstances[ i ].hAudioSource.Stop();
								m_hUserAudioInstances[ i ].hAudioSource.timeSamples = 0;
								m_hUserAudioInstances[ i ].fTotalTime 				= m_hAudioResources[ nResourceIndex ].hAudioClip.length;
							}
						}
					}
					else
						Debug.LogError("AudioHandler failed to MANUALLY load: resources/" + m_hAudioResources[ nResourceIndex ].sResourceLoadPath );
				}
			}
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void UnloadAudio(int nID)
		{
			// Releases every managed slot playing the clip and stops all bound user slots,
			// overriding pause, before unloading. The ID stays registered, so LoadAudio can bring
			// the clip back.
			if( m_bFastLookupTables == true || 
				m_hLookupTable.ContainsKey( nID ) == true)
			{
				int nResourceIndex = (int)m_hLookupTable[ nID ];
				if( m_hAudioResources[ nResourceIndex ].hAudioClip != null )
				{
					for( int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
					{
						if( m_hManagedAudioInstances[ i ].bActive && 
						   m_hManagedAudioInstances[ i ].nResourceIndex == nResourceIndex )
						{
							ResetManagedAudioInstance(i);
						}
					}
					
					for(int i = 0; i < m_nUserAudioInstanceCount; i++)
					{
						if( m_hUserAudioInstances[ i ].nResourceIndex == nResourceIndex )
						{
							StopUserAudioInstance(i, true);
							// Only the clip is detached; nResourceIndex stays, so LoadAudio can
							// reattach it.
							m_hUserAudioInstances[ i ].hAudioSource.clip = null;
						}
					}

					// The asset is unloaded only after every source has let go of it.
					Resources.UnloadAsset( m_hAudioResources[ nResourceIndex ].hAudioClip );
					m_hAudioResources[ nResourceIndex ].hAudioClip = null;
				}
			}
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void SetAudioCategoryVolume(int nCategoryID, float fValue)
		{
			// Stores the clamped category volume, then reapplies each affected instance's own
			// fVolume, so instances keep their relative levels.
			int nCategoryIndex = GetAudioCategoryIndex( nCategoryID );
			if( nCategoryIndex != -1 )
			{
				m_hAudioCategories[ nCategoryIndex ].fVolume = Mathf.Clamp01( fValue );
				
				for( int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
				{
					if( m_hManagedAudioInstances[ i ].bActive && 
						m_hManagedAudioInstances[ i ].nResourceIndex != -1 && 
						m_hAudioResources[ m_hManagedAudioInstances[ i ].nResourceIndex ].nCategoryIndex == nCategoryIndex )
					{
						SetManagedAudioVolume( i, m_hManagedAudioInstances[ i ].fVolume );
					}
				}
				
				for(int i = 0; i < m_nUserAudioInstanceCount; i++)
				{
					if(m_hUserAudioInstances[ i ].nResourceIndex != -1 && 
						m_hAudioResources[ m_hUserAudioInstances[ i ].nResourceIndex ].nCategoryIndex == nCategoryIndex )
					{
						// User slots are refreshed whether playing or not, so a stopped slot later
						// plays at the new level.
						SetUserAudioInstanceVolume( i, m_hUserAudioInstances[ i ].fVolume );
					}
				}
			}
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetAudioCategoryVolume(int nCategoryID)
		{
			// Returns 0 for an unknown category ID.
			int nCategoryIndex = GetAudioCategoryIndex( nCategoryID );
			if( nCategoryIndex != -1 )
				return m_hAudioCategories[ nCategoryIndex ].fVolume;
			
			return 0.0f;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void StopAll(bool bOverridePause)
		{
			// Stops active managed slots; paused ones only when bOverridePause is set.
			for( int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
			{
				if( m_hManagedAudioInstances[ i ].bActive )
				{
					if(m_hManagedAudioInstances[ i ].bPaused == false ||
						(m_hManagedAudioInstances[ i ].bPaused == true && bOverridePause == true) )
					{
						ResetManagedAudioInstance(i);
					}
				}
			}
			
			// Covers all 64 user slots; slots not yet handed out fail validation and are skipped.
			for(int i = 0; i < MAX_USER_AUDIO_INSTANCES; i++)
			{
				StopUserAudioInstance(i, bOverridePause);
			}
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void PauseAudioCategory( int nCategoryID )
		{
			// Pauses the category only once; a second call while it is paused does nothing.
			int nCategoryIndex = GetAudioCategoryIndex( nCategoryID );
			if( nCategoryIndex != -1 && m_hAudioCategories[ nCategoryIndex ].bPaused == false )
			{
				m_hAudioCategories[ nCategoryIndex ].bPaused = true;
				
				for( int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
				{
					if( m_hManagedAudioInstances[ i ].bActive && 
						m_hManagedAudioInstances[ i ].nResourceIndex != -1 && 
						m_hAudioResources[ m_hManagedAudioInstances[ i ].nResourceIndex ].nCategoryIndex == nCategoryIndex )
					{
						m_hManagedAudioInstances[ i ].bPaused = true;

						// Each paused source's sample position is saved for the resume.
						m_hManagedAudioInstances[ i ].nResumeTimeInPCM = m_hManagedAudioInstances[ i ].hAudioSource.timeSamples; 
						m_hManagedAudioInstances[ i ].hAudioSource.Pause();
					}
				}
				
				for(int i = 0; i < m_nUserAudioInstanceCount; i++)
				{
					// Only user slots currently playing are paused, so slots paused on their own
					// are not marked again.
					if( IsUserAudioInstancePlaying(i) == true && 
					    m_hAudioResources[ m_hUserAudioInstances[ i ].nResourceIndex ].nCategoryIndex == nCategoryIndex )
					{
						m_hUserAudioInstances[ i ].bPaused = true;

						m_hUserAudioInstances[ i ].nResumeTimeInPCM = m_hUserAudioInstances[ i ].hAudioSource.timeSamples;
						m_hUserAudioInstances[ i ].hAudioSource.Pause();
					}
				}
			}
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void ResumePauseAudioCategory( int nCategoryID )
		{
			int nCategoryIndex = GetAudioCategoryIndex( nCategoryID );
			// Only slots still paused are resumed. Play runs before the saved sample position is
			// restored, and the markers are cleared so keep-alive starts fresh.
			if( nCategoryIndex != -1 && m_hAudioCategories[ nCategoryIndex ].bPaused == true )
			{
				m_hAudioCategories[ nCategoryIndex ].bPaused = false;
				
				for( int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
				{
					if( m_hManagedAudioInstances[ i ].bActive && 
						m_hManagedAudioInstances[ i ].bPaused && 
						m_hManagedAudioInstances[ i ].nResourceIndex != -1 && 
						m_hAudioResources[ m_hManagedAudioInstances[ i ].nResourceIndex ].nCategoryIndex == nCategoryIndex )
					{
						m_hManagedAudioInstances[ i ].bPaused = false;

						m_hManagedAudioInstances[ i ].hAudioSource.Play();
						m_hManagedAudioInstances[ i ].hAudioSource.timeSamples = m_hManagedAudioInstances[ i ].nResumeTimeInPCM; 

						m_hManagedAudioInstances[ i ].nLastFrameTimeInPCM = -1;
						m_hManagedAudioInstances[ i ].fTimeSinceKeepAliveDetect = -1;
					}
				}
				
				for(int i = 0; i < m_nUserAudioInstanceCount; i++)
				{
					// A user slot stopped while its category was paused is no longer paused, so it
					// stays stopped.
					if( IsUserAudioInstancePaused(i) == true && 
					    m_hAudioResources[ m_hUserAudioInstances[ i ].nResourceIndex ].nCategoryIndex == nCategoryIndex )
					{
						m_hUserAudioInstances[ i ].bPaused = false;

						m_hUserAudioInstances[ i ].hAudioSource.Play();
						m_hUserAudioInstances[ i ].hAudioSource.timeSamples = m_hUserAudioInstances[ i ].nResumeTimeInPCM; 

						m_hUserAudioInstances[ i ].nLastFrameTimeInPCM = -1;
						m_hUserAudioInstances[ i ].fTimeSinceKeepAliveDetect = -1;
					}
				}
			}
		}
		
		//-------------------------------------------------------------
		//-- 
		//-- UPDATE & KEEP-ALIVE - FUNCTIONS
		//-- 
		//-------------------------------------------------------------
		public void OnUpdate(float fDeltaTime)
		{
			// Managed slots track time from frame delta alone; paused slots do not advance.
			for( int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
			{
				if( m_hManagedAudioInstances[ i ].bActive && m_hManagedAudioInstances[ i ].bPaused == false)
				{
					m_hManagedAudioInstances[ i ].fCurrentTime += fDeltaTime;
					
					// NON-LOOPING
					if( m_hManagedAudioInstances[ i ].hAudioSource.loop == false )
					{
						// A non-looping play ends once the accumulated time passes the clip
						// length. For example, a 1.2 s clip at 60 fps is released on the 73rd
						// update.
						if( m_hManagedAudioInstances[ i ].fCurrentTime > m_hManagedAudioInstances[ i ].fTotalTime )
						{
							m_hManagedAudioInstances[ i ].hAudioSource.Stop();
							m_hManagedAudioInstances[ i ].hAudioSource.timeSamples = 0;
							ResetManagedAudioInstance(i);
						}
					}
					// LOOPING
					else
					{
						// When a looping source's sample position has not changed since the last
						// update, stall time accumulates. After more than 0.5 s, Play is called
						// again at the stalled position.
						if( m_hManagedAudioInstances[ i ].nLastFrameTimeInPCM == m_hManagedAudioInstances[ i ].hAudioSource.timeSamples )
						{
							m_hManagedAudioInstances[ i ].fTimeSinceKeepAliveDetect += fDeltaTime;
							
							// keep-alive
							if( m_hManagedAudioInstances[ i ].fTimeSinceKeepAliveDetect > 0.5f )
							{
								m_hManagedAudioInstances[ i ].hAudioSource.Play();
								m_hManagedAudioInstances[ i ].hAudioSource.timeSamples = m_hManagedAudioInstances[ i ].nLastFrameTimeInPCM;
								m_hManagedAudioInstances[ i ].fTimeSinceKeepAliveDetect = 0.0f;
							}
						}
						else
						{
							// Any movement resets the stall timer.
							m_hManagedAudioInstances[ i ].fTimeSinceKeepAliveDetect = 0.0f;
						}
					}
					
					// The position is recorded on every update, for both branches.
					m_hManagedAudioInstances[ i ].nLastFrameTimeInPCM = m_hManagedAudioInstances[ i ].hAudioSource.timeSamples;
				}
			}
			
			for(int i = 0; i < m_nUserAudioInstanceCount; i++)
			{
				if( m_hUserAudioInstances[ i ].bActive && m_hUserAudioInstances[ i ].bPaused == false)
				{
					// The sample position over 22050 gives seconds; 11025 samples gives 0.5.
					m_hUserAudioInstances[ i ].fCurrentTime = m_hUserAudioInstances[ i ].hAudioSource.timeSamples / 22050.0f;
					
					// NON-LOOPING
					if( m_hUserAudioInstances[ i ].hAudioSource.loop == false )
					{
						// A non-looping user slot counts as finished when its sample position is
						// lower than on the last update. The -1 set on play keeps the first update
						// from matching.
						if( m_hUserAudioInstances[ i ].nLastFrameTimeInPCM > m_hUserAudioInstances[ i ].hAudioSource.timeSamples )
						{
							StopUserAudioInstance(i, true);
						}
					}
					// LOOPING
					else
					{
						// Same stall detection and restart as for managed slots.
						if( m_hUserAudioInstances[ i ].nLastFrameTimeInPCM == m_hUserAudioInstances[ i ].hAudioSource.timeSamples )
						{
							m_hUserAudioInstances[ i ].fTimeSinceKeepAliveDetect += fDeltaTime;
							
							// keep-alive
							if( m_hUserAudioInstances[ i ].fTimeSinceKeepAliveDetect > 0.5f )
							{
								m_hUserAudioInstances[ i ].hAudioSource.Play();
								m_hUserAudioInstances[ i ].hAudioSource.timeSamples = m_hUserAudioInstances[ i ].nLastFrameTimeInPCM;
								m_hUserAudioInstances[ i ].fTimeSinceKeepAliveDetect = 0.0f;
							}
						}
						else
						{
							m_hUserAudioInstances[ i ].fTimeSinceKeepAliveDetect = 0.0f;
						}
					}
					
					m_hUserAudioInstances[ i ].nLastFrameTimeInPCM = m_hUserAudioInstances[ i ].hAudioSource.timeSamples;
				}
			}
		}
	}
} // EOF CLASS SGGameUtils
