/*
 * Checks the SGGameUtils math, time-formatting and text helpers by calling each with fixed inputs
 * and comparing the result with a worked expected value. No scene, screen size or frame loop is
 * set up, since these helpers take all they need from their arguments.
 */
using UnityEngine;
using Xunit;

//-- the stand-in is static: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MathTimeTextTests
{
	/// <summary>
	/// xUnit builds a new instance per test, so each test gets its own component; ScriptInit is not
	/// called here.
	/// </summary>
	private readonly SGGameUtils m_hUtils = (SGGameUtils)new GameObject("utils").AddComponent(typeof(SGGameUtils));

	//-------------------------------------------------------------
	//-- JOB 2: MATH
	//-------------------------------------------------------------
	[Fact]
	public void Job2_SmoothInterpolatorEasesAndClamps()
	{
		// Inputs below 0 and above 1 are expected clamped; 0.25 coming out under 0.25 shows a slow
		// start.
		Assert.Equal(0.0f, m_hUtils.GetSmoothInterpolator(-1.0f), 3);
		Assert.Equal(0.5f, m_hUtils.GetSmoothInterpolator(0.5f), 3);
		Assert.Equal(1.0f, m_hUtils.GetSmoothInterpolator(2.0f), 3);
		Assert.True(m_hUtils.GetSmoothInterpolator(0.25f) < 0.25f);
	}

	[Fact]
	public void Job2_WrappedValuesStayWithinTheirRange()
	{
		Assert.Equal(10.0f, m_hUtils.GetWrappedValue(370.0f, 360.0f), 3);
		// -730 + 720 = -10: the result keeps the input's sign rather than moving into 0..360.
		Assert.Equal(-10.0f, m_hUtils.GetWrappedValue(-730.0f, 360.0f), 3);
		Assert.Equal(90.0f, m_hUtils.GetWrappedValue(90.0f, 360.0f), 3);

		Assert.Equal(0.25f, m_hUtils.GetUVWrappedValue(2.25f), 3);
		// UV wrapping lands in 0..1 even for negatives: -1.25 + 2 = 0.75.
		Assert.Equal(0.75f, m_hUtils.GetUVWrappedValue(-1.25f), 3);
		Assert.Equal(0.5f, m_hUtils.GetUVWrappedValue(0.5f), 3);
	}

	[Fact]
	public void Job2_RotatedVectorTurnsByDegrees()
	{
		Vector2 vResult = Vector2.zero;
		// Degrees, counter-clockwise: (1,0) turned 90 gives (0,1).
		m_hUtils.GetRotatedVector2D(1.0f, 0.0f, 90.0f, ref vResult);

		Assert.Equal(0.0f, vResult.x, 4);
		Assert.Equal(1.0f, vResult.y, 4);
	}

	//-------------------------------------------------------------
	//-- JOB 3: TIME
	//-------------------------------------------------------------
	[Fact]
	public void Job3_HundredthsFormatAsMinutesSecondsHundredths()
	{
		string sOut = string.Empty;
		// 12345 hundredths is 123 s and 45 hundredths, which is 2 min 3 s 45.
		m_hUtils.GetTimeFormattedStringFromValue(12345, ref sOut);

		Assert.Equal("02.03.45", sOut);
	}

	[Fact]
	public void Job3_SecondsSplitIntoDaysHoursMinutesSeconds()
	{
		int nDays = 0, nHours = 0, nMinutes = 0, nSeconds = 0;
		// 172800 + 10800 + 240 + 5 = 183845 seconds.
		m_hUtils.GetDaysHoursMinutesSecondsFromValue(2 * 86400 + 3 * 3600 + 4 * 60 + 5, ref nDays, ref nHours, ref nMinutes, ref nSeconds);

		Assert.Equal(new[] { 2, 3, 4, 5 }, new[] { nDays, nHours, nMinutes, nSeconds });
	}

	//-------------------------------------------------------------
	//-- JOB 4: TEXT
	//-------------------------------------------------------------
	[Fact]
	public void Job4_FirstOccurrenceOnlyBecomesTheNumber()
	{
		string sOut = null;
		// sOut starts null and is expected to be filled; only the first '#' is replaced.
		m_hUtils.ReplaceCharacterInStringWithValue("x#y#", ref sOut, '#', 42);
		Assert.Equal("x42y#", sOut);

		// With no '#' in the input, the output is the input unchanged.
		m_hUtils.ReplaceCharacterInStringWithValue("none", ref sOut, '#', 42);
		Assert.Equal("none", sOut);
	}
}
