/*
 * Drives the SGGameUtils input handler through the SGTestScene frame loop and checks what it
 * reports. Each test sets the mouse position, mouse buttons, a key or the acceleration, then calls
 * RunFrame, which runs OnEarlyUpdate, an optional game-logic callback and then OnUpdate. A change
 * made between frames is only asserted on after a later RunFrame. Special zones are re-declared
 * inside that callback on every frame that needs them. Pixel values map to normalized ones by
 * dividing by 800 for x and 600 for y.
 */
using UnityEngine;
using Xunit;

//-------------------------------------------------------------
//-- jobs 5 to 8 on an 800 x 600 screen; the mouse is the touch
//-------------------------------------------------------------
public class InputTests : SGTestScene
{
	/// <summary>
	/// Copied from the handler so the long qualified name is not repeated in every call.
	/// </summary>
	private const int SPECIAL_INPUT_0 = SGGameUtils.SGInputHandler.SPECIAL_INPUT_0;

	/// <summary>
	/// The handler owned by the scene's SGGameUtils component, which the scene constructor has
	/// already initialised with ScriptInit.
	/// </summary>
	private SGGameUtils.SGInputHandler Touch
	{
		get { return m_hUtils.InputHandler; }
	}

	/// <summary>
	/// Depth is always zero; only x and y are used as screen pixels.
	/// </summary>
	private void MoveMouse(float fX, float fY)
	{
		Input.mousePosition = new Vector3(fX, fY, 0.0f);
	}

	//-------------------------------------------------------------
	//-- JOB 5: PRIMARY TOUCH
	//-------------------------------------------------------------
	[Fact]
	public void Job5_PrimaryTouchGivesPositionsDeltasAndSwipe()
	{
		// The first frame has no button down, so the test expects exactly one 0.1 s frame of
		// no-touch time.
		MoveMouse(200.0f, 150.0f);
		RunFrame(0.1f);
		Assert.False(Touch.IsTouchInProgress());
		Assert.Equal(0.1f, Touch.GetNoTouchDuration(), 4);

		// The press frame starts the touch at 200,150; the following move gives 400,300 of travel.
		Input.SetMouseButton(0, true);
		RunFrame(0.1f);
		MoveMouse(600.0f, 450.0f);
		RunFrame(0.1f);

		Vector2 vTouch = Vector2.zero;
		Touch.GetTouchPosition(ref vTouch);
		Assert.True(Touch.IsTouchInProgress());
		Assert.Equal(1, Touch.GetTouchCount());
		Assert.Equal(new[] { 600.0f, 450.0f }, new[] { vTouch.x, vTouch.y });
		Assert.Equal(new[] { 600.0f, 450.0f }, new[] { Touch.GetTouchPositionX(), Touch.GetTouchPositionY() });
		// 600/800 = 0.75 and 450/600 = 0.75.
		Assert.Equal(new[] { 0.75f, 0.75f }, new[] { Touch.GetNormalizedTouchPositionX(), Touch.GetNormalizedTouchPositionY() });
		Assert.Equal(new[] { 400.0f, 300.0f }, new[] { Touch.GetTouchPositionDeltaX(), Touch.GetTouchPositionDeltaY() });
		// Delta 400/800 = 0.5 and 300/600 = 0.5; the swipe values match here.
		Assert.Equal(new[] { 0.5f, 0.5f }, new[] { Touch.GetNormalizedTouchPositionDeltaX(), Touch.GetNormalizedTouchPositionDeltaY() });
		Assert.Equal(new[] { 0.5f, 0.5f }, new[] { Touch.GetHorizontalSwipeDeltaNormalized(), Touch.GetVerticalSwipeDeltaNormalized() });
		Assert.Equal(0.0f, Touch.GetNoTouchDuration());
		// Two 0.1 s frames have run since the button went down.
		Assert.Equal(0.2f, Touch.GetTimeSinceAnyTouchBegin(), 4);

		Input.SetMouseButton(0, false);
		// Two frames run after release before the touch is expected to be over and its position
		// and begin time read as zero.
		RunFrame(0.1f);
		RunFrame(0.1f);
		Assert.False(Touch.IsTouchInProgress());
		Assert.Equal(0.0f, Touch.GetTouchPositionX());
		Assert.Equal(0.0f, Touch.GetTimeSinceAnyTouchBegin());
	}

	[Fact]
	public void Job5_NormalizedDeltasAndSwipesClampToOne()
	{
		MoveMouse(700.0f, 500.0f);
		// Button 1 starts a touch just as button 0 does.
		Input.SetMouseButton(1, true);
		RunFrame(0.1f);
		// Travel is -2200,-1500, which is -2.75 and -2.5 of the screen, so the test expects both
		// values clamped to -1.
		MoveMouse(-1500.0f, -1000.0f);
		RunFrame(0.1f);

		Assert.Equal(new[] { -1.0f, -1.0f }, new[] { Touch.GetNormalizedTouchPositionDeltaX(), Touch.GetNormalizedTouchPositionDeltaY() });
		Assert.Equal(new[] { -1.0f, -1.0f }, new[] { Touch.GetHorizontalSwipeDeltaNormalized(), Touch.GetVerticalSwipeDeltaNormalized() });
	}

	[Fact]
	public void Job5_SecondTouchIsIgnoredUntilThePrimaryEndsThenBecomesPrimary()
	{
		MoveMouse(100.0f, 100.0f);
		Input.SetMouseButton(0, true);
		RunFrame(0.1f);
		MoveMouse(300.0f, 100.0f);
		// Both buttons share the one mouse position, so the primary touch is now at 300,100.
		Input.SetMouseButton(1, true);
		RunFrame(0.1f);
		Assert.Equal(2, Touch.GetTouchCount());
		// (300 - 100) / 800 = 0.25, measured from the primary touch's start.
		Assert.Equal(0.25f, Touch.GetHorizontalSwipeDeltaNormalized());

		Input.SetMouseButton(0, false);
		RunFrame(0.1f);
		// After the primary ends, the remaining touch is expected to be primary with its own start
		// at 300, so its swipe is zero.
		RunFrame(0.1f);
		Assert.True(Touch.IsTouchInProgress());
		Assert.Equal(1, Touch.GetTouchCount());
		Assert.Equal(0.0f, Touch.GetHorizontalSwipeDeltaNormalized());
	}

	//-------------------------------------------------------------
	//-- JOB 6: SPECIAL ZONES
	//-------------------------------------------------------------
	[Fact]
	public void Job6_TouchInALiveZoneIsItsSpecialInputUntilTheZoneIsStale()
	{
		int nZone = Touch.GetSpecialZoneHandle(SPECIAL_INPUT_0);
		// Centre 0.25,0.5 is pixel 200,300; the radius is 50 pixels.
		System.Action hKeepZone = () => Touch.UpdateSpecialZoneRadial(nZone, 0.25f, 0.5f, 50.0f);
		RunFrame(0.1f, hKeepZone);

		// 10 pixels from the centre; 230,320 after the move is about 36 away, still inside.
		MoveMouse(210.0f, 300.0f);
		Input.SetMouseButton(0, true);
		RunFrame(0.1f, hKeepZone);
		MoveMouse(230.0f, 320.0f);
		RunFrame(0.1f, hKeepZone);

		Vector2 vTouch = Vector2.zero;
		Touch.GetSpecialTouchPosition(SPECIAL_INPUT_0, ref vTouch);
		// A touch claimed by a zone is not reported as the ordinary touch.
		Assert.False(Touch.IsTouchInProgress());
		Assert.True(Touch.IsSpecialTouchInProgress(SPECIAL_INPUT_0));
		Assert.True(Touch.IsSpecialTouchWithinSpecialZone(SPECIAL_INPUT_0, nZone));
		Assert.Equal(new[] { 230.0f, 320.0f }, new[] { vTouch.x, vTouch.y });
		Assert.Equal(new[] { 230.0f, 320.0f }, new[] { Touch.GetSpecialTouchPositionX(SPECIAL_INPUT_0), Touch.GetSpecialTouchPositionY(SPECIAL_INPUT_0) });
		Assert.Equal(230.0f / 800.0f, Touch.GetNormalizedSpecialTouchPositionX(SPECIAL_INPUT_0));
		Assert.Equal(320.0f / 600.0f, Touch.GetNormalizedSpecialTouchPositionY(SPECIAL_INPUT_0));
		Assert.Equal(new[] { 20.0f, 20.0f }, new[] { Touch.GetSpecialTouchPositionDeltaX(SPECIAL_INPUT_0), Touch.GetSpecialTouchPositionDeltaY(SPECIAL_INPUT_0) });
		Assert.Equal(20.0f / 800.0f, Touch.GetNormalizedSpecialTouchPositionDeltaX(SPECIAL_INPUT_0));
		Assert.Equal(20.0f / 600.0f, Touch.GetNormalizedSpecialTouchPositionDeltaY(SPECIAL_INPUT_0));

		// No callback from here on, so the zone stops being updated while the touch moves 100
		// pixels from the centre.
		MoveMouse(300.0f, 300.0f);
		for(int i = 0; i < 6; i++)
			RunFrame(0.1f);
		Assert.True(Touch.IsSpecialTouchInProgress(SPECIAL_INPUT_0));
		Assert.False(Touch.IsSpecialTouchWithinSpecialZone(SPECIAL_INPUT_0, nZone));

		// Six frames without updates keep the special touch alive; two more end it.
		RunFrame(0.1f);
		RunFrame(0.1f);
		Assert.False(Touch.IsSpecialTouchInProgress(SPECIAL_INPUT_0));
	}

	[Fact]
	public void Job6_RectZoneCatchesOnlyTouchesInsideIt()
	{
		int nZone = Touch.GetSpecialZoneHandle(SPECIAL_INPUT_0);
		// Centred at pixel 400,300.
		System.Action hKeepZone = () => Touch.UpdateSpecialZoneRect(nZone, 0.5f, 0.5f, 100.0f, 20.0f);
		RunFrame(0.1f, hKeepZone);

		// This point is expected to be outside the rect and so an ordinary touch.
		MoveMouse(400.0f, 330.0f);
		Input.SetMouseButton(0, true);
		RunFrame(0.1f, hKeepZone);
		Assert.True(Touch.IsTouchInProgress());

		Input.SetMouseButton(0, false);
		RunFrame(0.1f, hKeepZone);
		// The button is released for one frame first so this press starts a new touch, which the
		// test expects inside the rect.
		MoveMouse(490.0f, 310.0f);
		Input.SetMouseButton(0, true);
		RunFrame(0.1f, hKeepZone);
		Assert.True(Touch.IsSpecialTouchInProgress(SPECIAL_INPUT_0));
		Assert.True(Touch.IsSpecialTouchWithinSpecialZone(SPECIAL_INPUT_0, nZone));
	}

	[Fact]
	public void Job6_OutOfRangeZoneIndicesAreIgnoredAndHandlesStopAt64()
	{
		int nZone = Touch.GetSpecialZoneHandle(SPECIAL_INPUT_0);
		System.Action hKeepZones = () =>
		{
			Touch.UpdateSpecialZoneRadial(nZone, 0.5f, 0.5f, 50.0f);
			// Index 64 and index -1 are expected to be ignored without affecting the valid zone.
			Touch.UpdateSpecialZoneRadial(64, 0.5f, 0.5f, 50.0f);
			Touch.UpdateSpecialZoneRect(-1, 0.5f, 0.5f, 50.0f, 50.0f);
		};
		RunFrame(0.1f, hKeepZones);

		MoveMouse(400.0f, 300.0f);
		Input.SetMouseButton(0, true);
		RunFrame(0.1f, hKeepZones);
		Assert.True(Touch.IsSpecialTouchInProgress(SPECIAL_INPUT_0));
		Assert.False(Touch.IsSpecialTouchWithinSpecialZone(SPECIAL_INPUT_0, 64));
		Assert.False(Touch.IsSpecialTouchWithinSpecialZone(SPECIAL_INPUT_0, -1));

		// The first handle was taken above; 63 more follow, then -1 once all 64 are used.
		for(int i = 1; i < 64; i++)
			Assert.Equal(i, Touch.GetSpecialZoneHandle(SPECIAL_INPUT_0));
		Assert.Equal(-1, Touch.GetSpecialZoneHandle(SPECIAL_INPUT_0));
	}

	//-------------------------------------------------------------
	//-- JOB 7: EVERY TOUCH WITHIN A RADIUS
	//-------------------------------------------------------------
	[Fact]
	public void Job7_EveryTouchWithinRadiusLeavesOutSpecialTouches()
	{
		MoveMouse(410.0f, 300.0f);
		Input.SetMouseButton(0, true);
		RunFrame(0.1f);
		// The touch is 10 pixels from pixel 400,300: inside 20, outside 5.
		Assert.True(Touch.IsEveryTouchWithinRadius(0.5f, 0.5f, 20.0f));
		Assert.False(Touch.IsEveryTouchWithinRadius(0.5f, 0.5f, 5.0f));

		Input.SetMouseButton(0, false);
		RunFrame(0.1f);
		int nZone = Touch.GetSpecialZoneHandle(SPECIAL_INPUT_0);
		// Declared once between frames, outside the callback, so it is in place for the next
		// frame's press.
		Touch.UpdateSpecialZoneRadial(nZone, 0.5f, 0.5f, 50.0f);
		Input.SetMouseButton(0, true);
		RunFrame(0.1f);
		Assert.True(Touch.IsSpecialTouchInProgress(SPECIAL_INPUT_0));
		// The same off-centre touch now belongs to the zone and so is left out of the radius
		// check.
		Assert.True(Touch.IsEveryTouchWithinRadius(0.5f, 0.5f, 5.0f));
	}

	//-------------------------------------------------------------
	//-- JOB 8: DEVICE MOTION
	//-------------------------------------------------------------
	[Fact]
	public void Job8_UpsideDownNeedsATiltThenEndsWhenTurnedBack()
	{
		// Tilting straight to -1 on x without first being at +1 is expected not to count.
		Input.acceleration = new Vector3(-1.0f, 0.0f, 0.0f);
		RunFrame(0.1f);
		Assert.False(Touch.IsUpsideDownInProgress());

		Input.acceleration = new Vector3(1.0f, 0.0f, 0.0f);
		RunFrame(0.1f);
		Input.acceleration = new Vector3(-1.0f, 0.0f, 0.0f);
		RunFrame(0.1f);
		// Two frames at -1 after the +1 frame are run before the state is expected.
		RunFrame(0.1f);
		Assert.True(Touch.IsUpsideDownInProgress());

		// Zero acceleration ends the state on the next frame.
		Input.acceleration = new Vector3(0.0f, 0.0f, 0.0f);
		RunFrame(0.1f);
		Assert.False(Touch.IsUpsideDownInProgress());
	}

	[Fact]
	public void Job8_ShakeIsAJoltOfTheDeviceOrTheKeyReleasedInThisFrame()
	{
		Input.SetKey(KeyCode.Space, true);
		RunFrame(0.1f);
		// Holding the key is not a shake; the shake is reported on the release frame and gone the
		// frame after.
		Assert.False(Touch.IsShakeInProgress());

		Input.SetKey(KeyCode.Space, false);
		RunFrame(0.1f);
		Assert.True(Touch.IsShakeInProgress());

		RunFrame(0.1f);
		Assert.False(Touch.IsShakeInProgress());

		Input.acceleration = new Vector3(2.5f, 0.0f, 0.0f);
		// A 2.5 jolt on x within one 1/60 s frame is expected to count as a shake.
		RunFrame(1.0f / 60.0f);
		Assert.True(Touch.IsShakeInProgress());
	}
}
