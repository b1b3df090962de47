/*
 * Owns one input, one audio and one game-object handler, forwards per-frame updates to them, and
 * provides small math, time and string helpers. ScriptInit must run before any update call,
 * because the handler properties stay null until then and the audio handler's constructor needs
 * its scene objects to exist. The caller supplies the delta time: OnEarlyUpdate feeds input, and
 * OnUpdate feeds audio and game objects.
 */
using UnityEngine;

public partial class SGGameUtils : MonoBehaviour
{
	//-------------------------------------------------------------
	//--
	//-------------------------------------------------------------
	public SGInputHandler InputHandler { get; private set; }
	public SGAudioHandler AudioHandler { get; private set; }
	public SGGameObjectHandler GameObjectHandler { get; private set; }

	//-------------------------------------------------------------
	//-- 
	//-- INIT FUNCTIONS & MGMT
	//--
	//-------------------------------------------------------------
	public void ScriptInit() 
	{
		// The handlers do not depend on one another; each constructor needs only its own
		// resources.
		InputHandler = new SGInputHandler();
		AudioHandler = new SGAudioHandler();
		GameObjectHandler = new SGGameObjectHandler();
	}

	//-------------------------------------------------------------
	//--
	//-------------------------------------------------------------
	public void OnEarlyUpdate(float fDeltaTime)
	{
		InputHandler.OnUpdate(fDeltaTime);
	}

	//-------------------------------------------------------------
	//--
	//-------------------------------------------------------------
	public void OnUpdate(float fDeltaTime)
	{
		AudioHandler.OnUpdate(fDeltaTime);
		GameObjectHandler.OnUpdate(fDeltaTime);
	}

	//-------------------------------------------------------------
	//-- 
	//-- MATH PROCESSING
	//--
	//-------------------------------------------------------------
	public float GetSmoothInterpolator(float fValue)
	{
		float fResult;

		// Input is clamped to 0..1 and mapped along a sine curve: 0 gives about 0, 0.5 gives
		// sin(0) = 0 and so 0.5, and 1 gives about 1.
		fResult = Mathf.Clamp01(fValue);
		fResult = Mathf.Sin(-1.57f + 3.14f * fResult);

		fResult = (fResult + 1.0f) * 0.5f;

		return fResult;
	}

	//-------------------------------------------------------------
	//--
	//-------------------------------------------------------------
	public float GetWrappedValue(float fValue, float fThreshold)
	{
		float fResult = fValue;

		// Removes whole multiples of the threshold and keeps the sign. With threshold 2, 7.5
		// becomes 1.5, -7.5 becomes -1.5, and values within ±2 are unchanged.
		if( fResult > fThreshold )
			fResult -= (int)Mathf.Abs( fResult / fThreshold ) * fThreshold;
		else if( fResult < -fThreshold)
			fResult += (int)Mathf.Abs( fResult / fThreshold ) * fThreshold;

		return fResult;
	}

	//-------------------------------------------------------------
	//--
	//-------------------------------------------------------------
	public float GetUVWrappedValue(float fValue)
	{
		float fResult = fValue;

		// Values above 1 drop their integer part and negatives move into 0..1: 2.3 gives 0.3, and
		// -0.3 and -1.3 both give 0.7; exactly 1 stays 1.
		if( fResult > 1.0f )
			fResult -= (int)Mathf.Abs( fResult );
		else if( fResult < 0.0f)
			fResult += (int)Mathf.Abs( fResult ) + 1.0f;

		return fResult;
		
	}

	//-------------------------------------------------------------
	//--
	//-------------------------------------------------------------
	public void GetRotatedVector2D(float fX, float fY, float fAngle, ref Vector2 vResult)
	{
		// Rotates counter-clockwise by fAngle degrees; (1,0) at 90 gives about (0,1).
		float fA = Mathf.Deg2Rad * fAngle;

		vResult.x = fX * Mathf.Cos(fA) - fY * Mathf.Sin(fA);
		vResult.y = fX * Mathf.Sin(fA) + fY * Mathf.Cos(fA);
	}

	//-------------------------------------------------------------
	//-- 
	//-- GAME TIMER THINGS
	//--
	//-------------------------------------------------------------
	public void GetTimeFormattedStringFromValue(int nValue, ref string sOut)
	{
		int nMinutes;
		int nSeconds;
		int nHighlights;

		// nValue is split by 6000 and 100: 12345 gives 2, 3 and 45, written as 02.03.45.
		nMinutes = nValue / 6000;
		nSeconds = (nValue - (nMinutes * 6000)) / 100;
		nHighlights = (nValue - (nMinutes * 6000)) - (nSeconds * 100);

		sOut = nMinutes.ToString("d02") + "." + nSeconds.ToString("d02") + "." + nHighlights.ToString("d02");
	}

	//-------------------------------------------------------------
	//--
	//-------------------------------------------------------------
	public void GetDaysHoursMinutesSecondsFromValue(int nValue, 
													ref int nDays, 
													ref int nHours,
													ref int nMinutes, ref int nSeconds)
	{
		// Splits seconds into days, hours, minutes and seconds; 90061 gives 1, 1, 1, 1.
		nDays = nValue / 86400;
		nHours = (nValue - (nDays*86400)) / 3600;
		nMinutes = (nValue - (nDays*86400) - (nHours*3600)) / 60;
		nSeconds = (nValue - (nDays*86400) - (nHours*3600) - (nMinutes*60));
	}

	//-------------------------------------------------------------
	//--
	//-------------------------------------------------------------
	public void ReplaceCharacterInStringWithValue(string sIn, ref string sOut, 
												  char c, int nValue)
	{
		// Replaces only the first occurrence of c with the number: Level # with '#' and 3 gives
		// Level 3. Without c, sOut is a copy of sIn.
		sOut = string.Empty;
		int i = -1;
		
		for(int j = 0; j < sIn.Length; j++)
		{
			if( sIn[j] == c )
			{
				i = j;
				break;
			}
			else
				sOut += sIn[j];
		}
		
		if( i != -1 )
		{
			sOut += nValue.ToString();
			
			for(int j = i+1; j < sIn.Length; j++)
				sOut += sIn[j];
		}
	}

	//-------------------------------------------------------------

} // EOF CLASS SGGameUtils
