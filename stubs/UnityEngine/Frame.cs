//-------------------------------------------------------------
//-- Stand-in for Unity's engine (UnityEngine): Unity cannot run
//-- here. Time, screen, input and log. What Unity's player does
//-- is the host's part: it sets the screen and the input, then
//-- calls Time.NextFrame once per frame before the scripts run.
//-------------------------------------------------------------
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Space = 32
	}

	//-------------------------------------------------------------

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }

		//-------------------------------------------------------------
		//-- the host's call: input edges and playing sources move on
		//-------------------------------------------------------------
		public static void NextFrame(float fDeltaTime)
		{
			deltaTime = fDeltaTime;
			frameCount++;

			Input.NextFrame();
			AudioSource.NextFrame(fDeltaTime);
		}
	}

	//-------------------------------------------------------------

	public static class Screen
	{
		/// <summary>
		/// Unity's Screen.width and height are read-only properties giving the window size in
		/// pixels; here they are plain fields that stay 0 until the host sets them.
		/// </summary>
		public static int width;
		public static int height;
	}

	//-------------------------------------------------------------

	public static class Input
	{
		private static bool[]			s_bHeldButtons		= new bool[3];
		private static bool[]			s_bFrameButtons		= new bool[3];
		private static bool[]			s_bLastFrameButtons	= new bool[3];
		private static HashSet<KeyCode>	s_hHeldKeys			= new HashSet<KeyCode>();
		private static HashSet<KeyCode>	s_hFrameKeys		= new HashSet<KeyCode>();
		private static HashSet<KeyCode>	s_hLastFrameKeys	= new HashSet<KeyCode>();

		/// <summary>
		/// Unity fills acceleration and mousePosition from the device and makes them read-only;
		/// here they are fields the host writes, zero until then.
		/// </summary>
		public static Vector3 acceleration;
		public static Vector3 mousePosition;

		//-------------------------------------------------------------
		//-- the host's side: held from the next frame on
		//-------------------------------------------------------------
		public static void SetMouseButton(int nButton, bool bHeld)
		{
			s_bHeldButtons[nButton] = bHeld;
		}

		public static void SetKey(KeyCode eKey, bool bHeld)
		{
			if( bHeld == true )
				s_hHeldKeys.Add(eKey);
			else
				s_hHeldKeys.Remove(eKey);
		}

		internal static void NextFrame()
		{
			s_bLastFrameButtons = s_bFrameButtons;
			s_bFrameButtons = (bool[])s_bHeldButtons.Clone();
			s_hLastFrameKeys = s_hFrameKeys;
			s_hFrameKeys = new HashSet<KeyCode>(s_hHeldKeys);
		}

		//-------------------------------------------------------------
		public static bool GetMouseButton(int nButton)
		{
			return s_bFrameButtons[nButton];
		}

		public static bool GetMouseButtonDown(int nButton)
		{
			return s_bFrameButtons[nButton] && !s_bLastFrameButtons[nButton];
		}

		public static bool GetMouseButtonUp(int nButton)
		{
			return !s_bFrameButtons[nButton] && s_bLastFrameButtons[nButton];
		}

		public static bool GetKeyUp(KeyCode eKey)
		{
			return !s_hFrameKeys.Contains(eKey) && s_hLastFrameKeys.Contains(eKey);
		}
	}

	//-------------------------------------------------------------

	public static class Debug
	{
		public static void Log(object hMessage)
		{
			Console.WriteLine(hMessage);
		}

		public static void LogError(object hMessage)
		{
			Console.Error.WriteLine(hMessage);
		}
	}
}
