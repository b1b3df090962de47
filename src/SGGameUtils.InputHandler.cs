/*
 * Tracks pointer input as up to nine touch descriptors, fed each frame from the left and right
 * mouse buttons, along with accelerometer shake and tilt state. Each new press either claims a
 * live special zone and takes that zone's SPECIAL_INPUT bit, or becomes an ordinary touch. The
 * first ordinary touch is primary; later ones wait as active-but-ignored until the primary ends.
 * OnUpdate must run once per frame before the getters are read. Special zones must be refreshed by
 * the caller to stay live.
 */
using UnityEngine;

public partial class SGGameUtils
{
	public class SGInputHandler 
	{
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		private const int MAX_TOUCH_COUNT = 9;
		private const int MAX_SPECIAL_ZONE_COUNT = 64;
		/// <summary>
		/// A zone stays live for 6 frames after its last update call. Updated at frame 100, it
		/// still catches touches at frame 106 but not at 107.
		/// </summary>
		private const int SPECIAL_ZONE_ACTIVE_FRAMECOUNT = 6;
		/// <summary>
		/// IsTouchEventValid scans this many bits, 1&lt;&lt;3 through 1&lt;&lt;10, which are the
		/// SPECIAL_INPUT values below.
		/// </summary>
		private const int UNIQUE_SPECIAL_INPUT_COUNT = 8;

		/// <summary>
		/// Bits 0..2 of nFlags describe touch state and bits 3..10 carry a special-input bit, so
		/// both share nFlags without overlap.
		/// </summary>
		private const int FLAG_ACTIVE = (1<<0);
		private const int FLAG_ACTIVE_BUT_IGNORED = (1<<1);
		private const int FLAG_ENDED_OR_CANCELLED = (1<<2);

		/// <summary>
		/// Stored in nUID to tell the two mouse buttons' descriptors apart; they are compared
		/// against nUID only, never against nFlags.
		/// </summary>
		private const int UID_MOUSE_LEFTBUTTON = (1<<6);
		private const int UID_MOUSE_RIGHTBUTTON = (1<<7);

		public const int SPECIAL_INPUT_0 = (1<<3);
		public const int SPECIAL_INPUT_1 = (1<<4);
		public const int SPECIAL_INPUT_2 = (1<<5);
		public const int SPECIAL_INPUT_3 = (1<<6);
		public const int SPECIAL_INPUT_4 = (1<<7);
		public const int SPECIAL_INPUT_5 = (1<<8);
		public const int SPECIAL_INPUT_6 = (1<<9);
		public const int SPECIAL_INPUT_7 = (1<<10);

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		private int			m_nActiveTouchCount		= 0;
		private int			m_nSpecialZoneCount		= 0;
		/// <summary>
		/// Descriptor index of the primary ordinary touch, or -1; every non-special getter reads
		/// this one.
		/// </summary>
		private int			m_nPrimaryIndex			= -1;

		/// <summary>
		/// Tilt state machine. The previous frame's x must first exceed 0.5 to arm it. An armed
		/// reading below -0.5 sets m_bAccUpsideDown, which clears once x rises above -0.5, and then
		/// the machine must be armed again.
		/// </summary>
		private bool		m_bAccDownRequired			= true;
		private bool		m_bAccUpsideDown			= false;
		private bool		m_bAccShakeDetected 		= false;

		/// <summary>
		/// m_fNoTouchDuration grows while no descriptor is occupied; m_fTimeSinceAnyTouchBegin
		/// grows while any is.
		/// </summary>
		private float		m_fNoTouchDuration			= 0.0f;
		private float		m_fTimeSinceAnyTouchBegin	= 0.0f;
		/// <summary>
		/// Decaying sum of frame-to-frame acceleration changes in x and y, used for shake
		/// detection.
		/// </summary>
		private Vector2 	m_vAccMovement				= Vector2.zero;
		private Vector3		m_vLastFrameAcc				= Vector3.zero;

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		private struct TOUCHDESC
		{
			/// <summary>
			/// -1 marks a free descriptor.
			/// </summary>
			public int		nUID;
			public int		nFlags;
			/// <summary>
			/// Frame number of the last refresh; descriptors not refreshed in the current frame are
			/// reset.
			/// </summary>
			public int		nAliveIndex;
			/// <summary>
			/// Positions are in screen pixels. vLastFramePos lags vCurrentPos by one update for the
			/// per-frame deltas.
			/// </summary>
			public Vector2 	vBeginPos;
			public Vector2 	vCurrentPos;
			public Vector2 	vLastFramePos;

			public void Reset()
			{
				nUID 		= -1;
				nFlags	 	= 0;
				nAliveIndex	= -1;

				vBeginPos 		= Vector2.zero;
				vCurrentPos		= Vector2.zero;
				vLastFramePos	= Vector2.zero;
			}
		};
		private TOUCHDESC[] m_hTouchDescArray = null;

		//-------------------------------------------------------------
		private struct SPECIALZONE 
		{
			/// <summary>
			/// Frame of the zone's last update call; it starts at -1.
			/// </summary>
			public int  nAliveIndex;
			public int	nSpecialFlag; 	
			/// <summary>
			/// A rect zone uses the half sizes and a radial zone uses fRadius, both in pixels
			/// around a pivot stored in pixels.
			/// </summary>
			public bool	bUseRect;
			public float fRadius;
			public float fHalfWidth;
			public float fHalfHeight;
			public Vector2 vCurrentPivot;
		};
		private SPECIALZONE[] m_hSpecialZoneArray = null;

		//-------------------------------------------------------------
		//-- 
		//-- INIT FUNCTIONS & MGMT
		//--
		//-------------------------------------------------------------
		public SGInputHandler() 
		{
			Debug.Log("ACTIVATED: Input Handler");

			m_hTouchDescArray = new TOUCHDESC[ MAX_TOUCH_COUNT ];
			
			for(int i = 0; i < MAX_TOUCH_COUNT; i++)
				m_hTouchDescArray[i].Reset();

			m_hSpecialZoneArray = new SPECIALZONE[ MAX_SPECIAL_ZONE_COUNT ];
			for(int i = 0; i < MAX_SPECIAL_ZONE_COUNT; i++)
			{
				m_hSpecialZoneArray[i].nAliveIndex = -1;
				m_hSpecialZoneArray[i].nSpecialFlag = 0;
				m_hSpecialZoneArray[i].bUseRect = false;
				m_hSpecialZoneArray[i].fRadius = 0.0f;
				m_hSpecialZoneArray[i].fHalfWidth = 0.0f;
				m_hSpecialZoneArray[i].fHalfHeight = 0.0f;
				m_hSpecialZoneArray[i].vCurrentPivot = Vector2.zero;
			}
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void OnUpdate(float fDeltaTime)
		{	
			bool bRefreshPrimary = false;
			// Descriptors that were flagged as ended during the last frame are freed now, so a
			// touch stays readable in the frame it ends.
			for(int i = 0; i < MAX_TOUCH_COUNT; i++)
			{
				if( (m_hTouchDescArray[i].nFlags & FLAG_ENDED_OR_CANCELLED) != 0 )
				{
					if( m_nPrimaryIndex == i )
					{
						bRefreshPrimary = true;
						m_nPrimaryIndex = -1;
					}

					m_hTouchDescArray[i].Reset();
				}
			}
			
			if( bRefreshPrimary == true )
			{
				// The lowest-index waiting ordinary touch becomes primary, so another press takes
				// over control when the primary ends.
				for(int i = 0; i < MAX_TOUCH_COUNT; i++)
				{
					if( (m_hTouchDescArray[i].nFlags & FLAG_ACTIVE_BUT_IGNORED) != 0 )
					{
						m_nPrimaryIndex = i;
						m_hTouchDescArray[i].nFlags |= FLAG_ACTIVE;
						m_hTouchDescArray[i].nFlags &= ~FLAG_ACTIVE_BUT_IGNORED;
						break;
					}
				}
			}
	
			// Runs after promotion, so a newly promoted touch is refreshed this same frame.
			IdentifyTouchEvents();
			
			m_nActiveTouchCount = 0;
			// The count includes special touches and touches that ended this frame.
			for(int i = 0; i < MAX_TOUCH_COUNT; i++)
				if ( m_hTouchDescArray[i].nUID != -1 )
					m_nActiveTouchCount++;

			//--
			if( m_nActiveTouchCount > 0 )
			{
				m_fNoTouchDuration = 0.0f;
				m_fTimeSinceAnyTouchBegin += fDeltaTime;
			}
			else
			{
				m_fNoTouchDuration += fDeltaTime;
				m_fTimeSinceAnyTouchBegin = 0.0f;
			}
			
			//--
			m_vAccMovement.x += (Input.acceleration.x - m_vLastFrameAcc.x);
			m_vAccMovement.y += (Input.acceleration.y - m_vLastFrameAcc.y);
			m_vAccMovement = Vector3.Lerp(m_vAccMovement, Vector2.zero, Mathf.Clamp01(Time.deltaTime*8.0f) );

			// A squared magnitude above 2 means a combined movement above about 1.41.
			m_bAccShakeDetected = (m_vAccMovement.sqrMagnitude > 2.0f);
			
			if( m_bAccDownRequired == true )
			{
				if( m_vLastFrameAcc.x > 0.5f )
					m_bAccDownRequired = false;	
			}
			
			if( m_bAccDownRequired == false )
			{
				if(Input.acceleration.x < -0.5f)
				{
					m_bAccUpsideDown = true;
					m_bAccDownRequired = true;
				}
			}
			
			// Stored before the upside-down exit check below, which reads the live value directly.
			m_vLastFrameAcc = Input.acceleration;
			
			if( m_bAccUpsideDown == true )
			{
				if(Input.acceleration.x > -0.5f)
				{
					m_bAccUpsideDown = false;
					m_bAccDownRequired = true;
				}
			}
		}
		
		//-------------------------------------------------------------
		//-- 
		//-- TOUCH FUNCTIONS
		//--
		//-------------------------------------------------------------
		public int GetTouchCount()
		{
			return m_nActiveTouchCount;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetNoTouchDuration()
		{
			return m_fNoTouchDuration;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetTimeSinceAnyTouchBegin()
		{
			return m_fTimeSinceAnyTouchBegin;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool IsShakeInProgress()
		{
			// Releasing the Space key also reports a shake.
			return m_bAccShakeDetected || Input.GetKeyUp( KeyCode.Space );
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool IsUpsideDownInProgress()
		{
			return m_bAccUpsideDown;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool IsTouchInProgress()
		{
			// Refers only to the primary ordinary touch; special touches do not count.
			return m_nPrimaryIndex != -1;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void GetTouchPosition(ref Vector2 vTouchPos)
		{
			// Leaves vTouchPos unchanged when there is no primary touch.
			if( m_nPrimaryIndex != -1 )
				vTouchPos = m_hTouchDescArray[ m_nPrimaryIndex ].vCurrentPos;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetTouchPositionX()
		{
			if( m_nPrimaryIndex != -1 )
				return m_hTouchDescArray[ m_nPrimaryIndex ].vCurrentPos.x;
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetTouchPositionY()
		{
			if( m_nPrimaryIndex != -1 )
				return m_hTouchDescArray[ m_nPrimaryIndex ].vCurrentPos.y;
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetNormalizedTouchPositionX()
		{
			// Position over screen width; x 480 on a 960-wide screen gives 0.5.
			if( m_nPrimaryIndex != -1 )
				return m_hTouchDescArray[ m_nPrimaryIndex ].vCurrentPos.x / Screen.width;
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetNormalizedTouchPositionY()
		{
			if( m_nPrimaryIndex != -1 )
				return m_hTouchDescArray[ m_nPrimaryIndex ].vCurrentPos.y / Screen.height;
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetTouchPositionDeltaX()
		{
			// Pixels moved since the last update.
			if( m_nPrimaryIndex != -1 )
				return m_hTouchDescArray[ m_nPrimaryIndex ].vCurrentPos.x - m_hTouchDescArray[ m_nPrimaryIndex ].vLastFramePos.x;
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetTouchPositionDeltaY()
		{
			if( m_nPrimaryIndex != -1 )
				return m_hTouchDescArray[ m_nPrimaryIndex ].vCurrentPos.y - m_hTouchDescArray[ m_nPrimaryIndex ].vLastFramePos.y;
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetNormalizedTouchPositionDeltaX()
		{
			// The per-frame delta over screen size, clamped to -1..1.
			if( m_nPrimaryIndex != -1 )
				return Mathf.Clamp( (m_hTouchDescArray[ m_nPrimaryIndex ].vCurrentPos.x - m_hTouchDescArray[ m_nPrimaryIndex ].vLastFramePos.x) / Screen.width,-1.0f,1.0f);
			else
				return 0.0f;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetNormalizedTouchPositionDeltaY()
		{
			if( m_nPrimaryIndex != -1 )
				return Mathf.Clamp( (m_hTouchDescArray[ m_nPrimaryIndex ].vCurrentPos.y - m_hTouchDescArray[ m_nPrimaryIndex ].vLastFramePos.y) / Screen.height,-1.0f,1.0f);
			else
				return 0.0f;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetHorizontalSwipeDeltaNormalized()
		{
			// Distance from where the touch began over screen width; 240 px on 960 gives 0.25.
			if( m_nPrimaryIndex != -1 )
				return Mathf.Clamp( (m_hTouchDescArray[ m_nPrimaryIndex ].vCurrentPos.x - m_hTouchDescArray[ m_nPrimaryIndex ].vBeginPos.x) / Screen.width,-1.0f,1.0f);
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetVerticalSwipeDeltaNormalized()
		{
			if( m_nPrimaryIndex != -1 )
				return Mathf.Clamp( (m_hTouchDescArray[ m_nPrimaryIndex ].vCurrentPos.y - m_hTouchDescArray[ m_nPrimaryIndex ].vBeginPos.y) / Screen.height,-1.0f,1.0f);
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool IsEveryTouchWithinRadius(float fNormX, float fNormY, float fRadius)
		{
			// The pivot is given normalized, but fRadius is in pixels. Checks the primary and
			// waiting ordinary touches, ignores special touches, and returns true when there are
			// none.
			Vector2 vPivot = new Vector2(fNormX*Screen.width, fNormY*Screen.height);

			for(int i = 0; i < MAX_TOUCH_COUNT; i++)
			{
				if( m_nPrimaryIndex == i || 
				   (m_hTouchDescArray[i].nUID != -1 && (m_hTouchDescArray[i].nFlags & FLAG_ACTIVE_BUT_IGNORED) != 0))
				{
					Vector2 vDelta = m_hTouchDescArray[i].vCurrentPos - vPivot;
					if( vDelta.sqrMagnitude > fRadius*fRadius )
						return false;
				}
			}

			return true;
		}

		//-------------------------------------------------------------
		//-- 
		//-- SPECIAL INPUT FUNCTIONS
		//--
		//-------------------------------------------------------------
		private int GetSpecialIndex(int nID)
		{
			// First occupied descriptor carrying any bit of nID, or -1.
			for(int i = 0; i < MAX_TOUCH_COUNT; i++)
			{
				if( m_hTouchDescArray[i].nUID != -1 && (m_hTouchDescArray[i].nFlags & nID) != 0 )
				{
					return i;
				}
			}
			
			return -1;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool IsSpecialTouchInProgress(int nID)
		{
			int nIndex = GetSpecialIndex(nID);
			return (nIndex != -1);
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool IsSpecialTouchWithinSpecialZone(int nID, int nSpecialZoneIndex)
		{
			int nIndex = GetSpecialIndex(nID);
			// Tests the special touch against any zone by index, not only the zone that created
			// it. The rect test includes the edge; the radial test does not.
			if( nIndex != -1 && nSpecialZoneIndex >= 0 && nSpecialZoneIndex < m_nSpecialZoneCount )
			{
				Vector2 vDelta = m_hTouchDescArray[nIndex].vCurrentPos - m_hSpecialZoneArray[nSpecialZoneIndex].vCurrentPivot;
				
				if( m_hSpecialZoneArray[nSpecialZoneIndex].bUseRect == true )
				{
					return (Mathf.Abs(vDelta.x) <= m_hSpecialZoneArray[nSpecialZoneIndex].fHalfWidth &&
			    			Mathf.Abs(vDelta.y) <= m_hSpecialZoneArray[nSpecialZoneIndex].fHalfHeight );
				}
				else
					return vDelta.sqrMagnitude < m_hSpecialZoneArray[nSpecialZoneIndex].fRadius * m_hSpecialZoneArray[nSpecialZoneIndex].fRadius;
			}
			
			return false;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void GetSpecialTouchPosition(int nID, ref Vector2 vTouchPos)
		{
			int nIndex = GetSpecialIndex(nID);
			if( nIndex != -1 )
				vTouchPos = m_hTouchDescArray[ nIndex ].vCurrentPos;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetSpecialTouchPositionX(int nID)
		{
			int nIndex = GetSpecialIndex(nID);
			if( nIndex != -1 )
				return m_hTouchDescArray[ nIndex ].vCurrentPos.x;
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetSpecialTouchPositionY(int nID)
		{
			int nIndex = GetSpecialIndex(nID);
			if( nIndex != -1 )
				return m_hTouchDescArray[ nIndex ].vCurrentPos.y;
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetNormalizedSpecialTouchPositionX(int nID)
		{
			int nIndex = GetSpecialIndex(nID);
			if( nIndex != -1 )
				return m_hTouchDescArray[ nIndex ].vCurrentPos.x / Screen.width;
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetNormalizedSpecialTouchPositionY(int nID)
		{
			int nIndex = GetSpecialIndex(nID);
			if( nIndex != -1 )
				return m_hTouchDescArray[ nIndex ].vCurrentPos.y / Screen.height;
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetSpecialTouchPositionDeltaX(int nID)
		{
			int nIndex = GetSpecialIndex(nID);
			if( nIndex != -1 )
				return m_hTouchDescArray[ nIndex ].vCurrentPos.x - m_hTouchDescArray[ nIndex ].vLastFramePos.x;
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetSpecialTouchPositionDeltaY(int nID)
		{
			int nIndex = GetSpecialIndex(nID);
			if( nIndex != -1 )
				return m_hTouchDescArray[ nIndex ].vCurrentPos.y - m_hTouchDescArray[ nIndex ].vLastFramePos.y;
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetNormalizedSpecialTouchPositionDeltaX(int nID)
		{
			int nIndex = GetSpecialIndex(nID);
			if( nIndex != -1 )
				return Mathf.Clamp( (m_hTouchDescArray[ nIndex ].vCurrentPos.x - m_hTouchDescArray[ nIndex ].vLastFramePos.x) / Screen.width,-1.0f,1.0f);
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public float GetNormalizedSpecialTouchPositionDeltaY(int nID)
		{
			int nIndex = GetSpecialIndex(nID);
			if( nIndex != -1 )
				return Mathf.Clamp( (m_hTouchDescArray[ nIndex ].vCurrentPos.y - m_hTouchDescArray[ nIndex ].vLastFramePos.y) / Screen.height,-1.0f,1.0f);
			else
				return 0.0f;
		}
		
		//-------------------------------------------------------------
		//-- 
		//-- SPECIAL ZONE FUNCTIONS (HANDLE)
		//--
		//-------------------------------------------------------------
		public int GetSpecialZoneHandle(int nSpecialFlag)
		{
			// Allocates the next zone; zones are never freed, and -1 is returned once all 64 are
			// used. The zone catches nothing until an update call gives it a shape, a pivot and a
			// recent frame.
			int index = -1;
			
			if( m_nSpecialZoneCount < MAX_SPECIAL_ZONE_COUNT )
			{
				index = m_nSpecialZoneCount++;
				m_hSpecialZoneArray[ index ].nSpecialFlag = nSpecialFlag;
			}
			
			return index;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void UpdateSpecialZoneRadial(int nIndex, float fNormX, float fNormY, float fRadius)
		{
			// Also refreshes the zone's liveness. The pivot is converted from normalized to
			// pixels, while the radius is used as given, in pixels.
			if( nIndex < 0 || nIndex >= m_nSpecialZoneCount )
				return;
			
			m_hSpecialZoneArray[ nIndex ].nAliveIndex 		= Time.frameCount;
			m_hSpecialZoneArray[ nIndex ].bUseRect 			= false;
			m_hSpecialZoneArray[ nIndex ].fRadius 			= fRadius;
			m_hSpecialZoneArray[ nIndex ].vCurrentPivot.x 	= fNormX*Screen.width;
			m_hSpecialZoneArray[ nIndex ].vCurrentPivot.y 	= fNormY*Screen.height;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void UpdateSpecialZoneRect(int nIndex, float fNormX, float fNormY, float fHalfWidth, float fHalfHeight)
		{
			// As the radial form, with inclusive half-width and half-height in pixels.
			if( nIndex < 0 || nIndex >= m_nSpecialZoneCount )
				return;
			
			m_hSpecialZoneArray[ nIndex ].nAliveIndex 		= Time.frameCount;
			m_hSpecialZoneArray[ nIndex ].bUseRect 			= true;
			m_hSpecialZoneArray[ nIndex ].fHalfWidth 		= fHalfWidth;
			m_hSpecialZoneArray[ nIndex ].fHalfHeight 		= fHalfHeight;
			m_hSpecialZoneArray[ nIndex ].vCurrentPivot.x 	= fNormX*Screen.width;
			m_hSpecialZoneArray[ nIndex ].vCurrentPivot.y 	= fNormY*Screen.height;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		private int CheckIfSpecialInput(ref Vector2 vInput)
		{
			// Returns the flag of the first live zone, in handle order, that contains the point
			// and whose flag no current touch holds, or 0. A zone therefore owns at most one touch
			// at a time.
			for(int i = 0; i < m_nSpecialZoneCount; i++)
			{
				if( m_hSpecialZoneArray[i].nAliveIndex >= Time.frameCount - SPECIAL_ZONE_ACTIVE_FRAMECOUNT )
				{
					if( GetSpecialIndex(m_hSpecialZoneArray[i].nSpecialFlag) == -1 )
					{
						Vector2 vDelta = m_hSpecialZoneArray[i].vCurrentPivot - vInput;
						if( m_hSpecialZoneArray[i].bUseRect == true )
						{
							if( Mathf.Abs(vDelta.x) <= m_hSpecialZoneArray[i].fHalfWidth &&
							    Mathf.Abs(vDelta.y) <= m_hSpecialZoneArray[i].fHalfHeight )
							{
								return m_hSpecialZoneArray[i].nSpecialFlag;
							}
						}
						else
						{
							if( vDelta.sqrMagnitude < m_hSpecialZoneArray[i].fRadius * m_hSpecialZoneArray[i].fRadius )
							{
								return m_hSpecialZoneArray[i].nSpecialFlag;
							}
						}
					}	
				}
			}
			
			return 0;
		}
		
		//-------------------------------------------------------------
		//-- 
		//-- IDENTIFY TOUCH EVENTS 
		//-- 
		//-------------------------------------------------------------
		private bool IsTouchEventValid(int nIndex)
		{
			// For the first special bit found on the touch, returns true only while some live zone
			// carries that bit; otherwise false, which cancels the touch. Ordinary touches always
			// pass.
			for(int i = 0; i < UNIQUE_SPECIAL_INPUT_COUNT; i++)
			{
				int nSpecialFlag = 1 << (3+i);
				if( (m_hTouchDescArray[ nIndex ].nFlags & nSpecialFlag) != 0 )
				{		
					for(int k = 0; k < m_nSpecialZoneCount; k++)
					{
						if( (m_hSpecialZoneArray[k].nSpecialFlag & nSpecialFlag) != 0 )
						{
							if( m_hSpecialZoneArray[k].nAliveIndex >= Time.frameCount - SPECIAL_ZONE_ACTIVE_FRAMECOUNT )
							{
								return true;
							}
						}
					}
					
					return false;
				}
			}
			
			return true;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		private void IdentifyTouchEvents()
		{
			// Left mouse button: refresh the held descriptor, or create one on press.
			int nDescIndex = GetTouchDescIndex( UID_MOUSE_LEFTBUTTON );
			if( nDescIndex != -1 )
			{
				m_hTouchDescArray[ nDescIndex ].nAliveIndex 		= Time.frameCount;
				m_hTouchDescArray[ nDescIndex ].vLastFramePos 		= m_hTouchDescArray[ nDescIndex ].vCurrentPos;
				m_hTouchDescArray[ nDescIndex ].vCurrentPos.x 		= Input.mousePosition.x;
				m_hTouchDescArray[ nDescIndex ].vCurrentPos.y 		= Input.mousePosition.y;
				
				// Release, a button no longer held, or a special touch whose zone is no longer
				// live all mark the descriptor ended; OnUpdate frees it next frame.
				if( Input.GetMouseButtonUp(0) == true || 
				    Input.GetMouseButton(0) == false ||
					IsTouchEventValid( nDescIndex ) == false )
				{
					m_hTouchDescArray[ nDescIndex ].nFlags |= FLAG_ENDED_OR_CANCELLED;
				}
			}
			else
			{
				if( Input.GetMouseButtonDown(0) == true )
				{
					int nAvailableSlot = GetFirstAvailable();
					if( nAvailableSlot != -1 )
					{
						m_hTouchDescArray[ nAvailableSlot ].nUID				= UID_MOUSE_LEFTBUTTON;
						m_hTouchDescArray[ nAvailableSlot ].nAliveIndex 		= Time.frameCount;
						m_hTouchDescArray[ nAvailableSlot ].vBeginPos.x 		= Input.mousePosition.x;
						m_hTouchDescArray[ nAvailableSlot ].vBeginPos.y 		= Input.mousePosition.y;

						// Last and current start at the begin position, so the first per-frame
						// delta is zero.
						m_hTouchDescArray[ nAvailableSlot ].vLastFramePos 		= m_hTouchDescArray[ nAvailableSlot ].vCurrentPos 
																				= m_hTouchDescArray[ nAvailableSlot ].vBeginPos;

						int nInputFlag = CheckIfSpecialInput( ref m_hTouchDescArray[ nAvailableSlot ].vBeginPos );
						// Only an exact single SPECIAL_INPUT value claims the zone. A zone whose
						// flag combines bits falls to default and is handled as an ordinary touch.
						switch( nInputFlag )
						{
						case SPECIAL_INPUT_0:
						case SPECIAL_INPUT_1:
						case SPECIAL_INPUT_2:
						case SPECIAL_INPUT_3:
						case SPECIAL_INPUT_4:
						case SPECIAL_INPUT_5:
						case SPECIAL_INPUT_6:
						case SPECIAL_INPUT_7:
							m_hTouchDescArray[ nAvailableSlot ].nFlags |= FLAG_ACTIVE;
							m_hTouchDescArray[ nAvailableSlot ].nFlags |= nInputFlag;
							break;
						default:
							// The first ordinary touch becomes primary; later ones wait for
							// promotion.
							if( m_nPrimaryIndex == -1 )
							{
								m_nPrimaryIndex = nAvailableSlot;
								m_hTouchDescArray[ nAvailableSlot ].nFlags |= FLAG_ACTIVE;
							}
							else
								m_hTouchDescArray[ nAvailableSlot ].nFlags |= FLAG_ACTIVE_BUT_IGNORED;
							break;
						}
					}
				}
			}
			
			//--
			nDescIndex = GetTouchDescIndex( UID_MOUSE_RIGHTBUTTON );
			// The right mouse button follows the same rules, using button 1.
			if( nDescIndex != -1 )
			{
				m_hTouchDescArray[ nDescIndex ].nAliveIndex 		= Time.frameCount;
				m_hTouchDescArray[ nDescIndex ].vLastFramePos 		= m_hTouchDescArray[ nDescIndex ].vCurrentPos;
				m_hTouchDescArray[ nDescIndex ].vCurrentPos.x 		= Input.mousePosition.x;
				m_hTouchDescArray[ nDescIndex ].vCurrentPos.y 		= Input.mousePosition.y;

				if( Input.GetMouseButtonUp(1) == true || 
				    Input.GetMouseButton(1) == false ||
					IsTouchEventValid( nDescIndex ) == false )
				{
					m_hTouchDescArray[ nDescIndex ].nFlags |= FLAG_ENDED_OR_CANCELLED;
				}
			}
			else
			{
				if( Input.GetMouseButtonDown(1) == true )
				{
					int nAvailableSlot = GetFirstAvailable();
					if( nAvailableSlot != -1 )
					{
						m_hTouchDescArray[ nAvailableSlot ].nUID			= UID_MOUSE_RIGHTBUTTON;
						m_hTouchDescArray[ nAvailableSlot ].nAliveIndex 	= Time.frameCount;
						m_hTouchDescArray[ nAvailableSlot ].vBeginPos.x 	= Input.mousePosition.x;
						m_hTouchDescArray[ nAvailableSlot ].vBeginPos.y 	= Input.mousePosition.y;

						m_hTouchDescArray[ nAvailableSlot ].vLastFramePos 	= m_hTouchDescArray[ nAvailableSlot ].vCurrentPos 
																			= m_hTouchDescArray[ nAvailableSlot ].vBeginPos;

						int nInputFlag = CheckIfSpecialInput( ref m_hTouchDescArray[ nAvailableSlot ].vBeginPos );
						switch( nInputFlag )
						{
						case SPECIAL_INPUT_0:
						case SPECIAL_INPUT_1:
						case SPECIAL_INPUT_2:
						case SPECIAL_INPUT_3:
						case SPECIAL_INPUT_4:
						case SPECIAL_INPUT_5:
						case SPECIAL_INPUT_6:
						case SPECIAL_INPUT_7:
							m_hTouchDescArray[ nAvailableSlot ].nFlags |= FLAG_ACTIVE;
							m_hTouchDescArray[ nAvailableSlot ].nFlags |= nInputFlag;
							break;
						default:
							if( m_nPrimaryIndex == -1 )
							{
								m_nPrimaryIndex = nAvailableSlot;
								m_hTouchDescArray[ nAvailableSlot ].nFlags |= FLAG_ACTIVE;
							}
							else
								m_hTouchDescArray[ nAvailableSlot ].nFlags |= FLAG_ACTIVE_BUT_IGNORED;
							break;
						}
					}
				}
			} // DONE MOUSE
			
			//--
			for(int i = 0; i < MAX_TOUCH_COUNT; i++)
			{
				// Any occupied descriptor not refreshed this frame is freed.
				if( m_hTouchDescArray[ i ].nUID != -1 &&
					m_hTouchDescArray[ i ].nAliveIndex != Time.frameCount)
				{
					m_hTouchDescArray[ i ].Reset();
				}
			}
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		private int GetFirstAvailable()
		{
			// Lowest free descriptor, or -1 when all nine are used.
			for(int i = 0; i < MAX_TOUCH_COUNT; i++)
				if ( m_hTouchDescArray[i].nUID == -1 )
					return i;
			return -1;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		private int GetTouchDescIndex(int nUID)
		{
			// Finds the descriptor held by a given mouse button, or -1.
			for(int i = 0; i < MAX_TOUCH_COUNT; i++)
				if ( m_hTouchDescArray[i].nUID == nUID )
					return i;
			return -1;
		}
		
		//-------------------------------------------------------------
	}
} // EOF CLASS SGGameUtils
