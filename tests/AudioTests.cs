/*
 * Drives the audio handler reached through m_hUtils against the stub engine. Each test registers
 * sounds, categories or user instances on the clip blank, advances time with RunFrame, and checks
 * the handler's answers together with the AudioSource fields on the objects under
 * maincamera/audio. Playback positions follow the stub AudioSource, which adds (int)(seconds ×
 * clip frequency) samples per frame to each playing source, then stops it or wraps it at the clip
 * end, so 0.1 s moves 2205 samples and 0.2 s moves 4410. The first sound played uses managed0, and
 * the first user instance uses user0.
 */
using UnityEngine;
using Xunit;

//-------------------------------------------------------------
//-- jobs 1 and 9 to 12; the clip sound/blank is 0.5 s of
//-- silence at 22050 Hz (11025 samples)
//-------------------------------------------------------------
public class AudioTests : SGTestScene
{
	private SGGameUtils.SGAudioHandler Audio
	{
		get { return m_hUtils.AudioHandler; }
	}

	//-------------------------------------------------------------
	//-- JOB 1: START AND FRAMES
	//-------------------------------------------------------------
	[Fact]
	public void Job1_ScriptInitMakesTheHandlersAnd96AudioObjects()
	{
		Assert.NotNull(m_hUtils.InputHandler);
		Assert.NotNull(m_hUtils.AudioHandler);
		Assert.NotNull(m_hUtils.GameObjectHandler);

		// Counts the direct children of maincamera/audio: 64 user objects (user0 to user63) plus
		// 32 managed ones (managed0 to managed31) make 96, and the two lookups check the last of
		// each.
		int nChildren = 0;
		foreach(Transform hChild in GameObject.Find("maincamera/audio").transform)
			nChildren++;

		Assert.Equal(96, nChildren);
		Assert.NotNull(GetAudioSource("user63"));
		Assert.NotNull(GetAudioSource("managed31"));
	}

	//-------------------------------------------------------------
	//-- JOB 9: CATEGORIES
	//-------------------------------------------------------------
	[Fact]
	public void Job9_CategoryVolumeIsClampedAndScalesItsSounds()
	{
		// Sound 1 in category 10 plays looping at its own volume of 0.5, so the category scaling
		// can be read off the source.
		Assert.True(Audio.AddAudioCategory(10));
		Assert.True(Audio.AddAudio(1, 10, "blank"));
		Assert.True(Audio.PlayAudio(1, true));
		Audio.SetAudioVolume(1, 0.5f);

		// A category volume above 1 is stored as 1.
		Audio.SetAudioCategoryVolume(10, 2.0f);
		Assert.Equal(1.0f, Audio.GetAudioCategoryVolume(10));

		// The source gets the sound volume times the category volume: 0.5 × 0.5 = 0.25, checked to
		// four decimal places.
		Audio.SetAudioCategoryVolume(10, 0.5f);
		Assert.Equal(0.25f, GetAudioSource("managed0").volume, 4);
	}

	[Fact]
	public void Job9_CategoriesRefuseADuplicateAndAFifth()
	{
		// Four categories fit. Id 1 a second time is refused as a duplicate, and a fifth distinct
		// id is refused because all four slots are taken.
		Assert.True(Audio.AddAudioCategory(1));
		Assert.False(Audio.AddAudioCategory(1));
		Assert.True(Audio.AddAudioCategory(2));
		Assert.True(Audio.AddAudioCategory(3));
		Assert.True(Audio.AddAudioCategory(4));
		Assert.False(Audio.AddAudioCategory(5));
	}

	[Fact]
	public void Job9_PausedCategoryResumesWhereItPaused()
	{
		// A managed sound and a user instance share the clip in category 7, so pausing the
		// category must hold both; one 0.1 s frame puts each at 2205 samples.
		Audio.AddAudioCategory(7);
		Audio.AddAudio(1, 7, "blank");
		int nUser = Audio.CreateEmptyUserAudioInstance();
		Audio.SetUserAudioInstanceResource(nUser, 1);
		Audio.PlayAudio(1, false);
		Audio.PlayUserAudioInstance(nUser, false);
		RunFrame(0.1f);

		// Two paused frames must not move either position; a paused sound reports not playing, and
		// the user instance reports paused.
		Audio.PauseAudioCategory(7);
		RunFrame(0.1f);
		RunFrame(0.1f);
		Assert.False(Audio.IsAudioPlaying(1));
		Assert.True(Audio.IsUserAudioInstancePaused(nUser));

		// After resuming, one 0.1 s frame adds 2205 to the held 2205, giving 4410 for both; a
		// restart from 0 would give 2205 instead.
		Audio.ResumePauseAudioCategory(7);
		RunFrame(0.1f);
		Assert.True(Audio.IsAudioPlaying(1));
		Assert.True(Audio.IsUserAudioInstancePlaying(nUser));
		Assert.Equal(4410, Audio.GetUserAudioInstanceCurrentTimeInPCM(nUser));
		Assert.Equal(4410, GetAudioSource("managed0").timeSamples);
	}

	//-------------------------------------------------------------
	//-- JOB 10: REGISTRATION
	//-------------------------------------------------------------
	[Fact]
	public void Job10_AddAudioRefusesAMissingClipADuplicateIdAndPast96()
	{
		// There is no Resources/missing.wav, so the stub Resources.Load gives null and
		// registration fails; id 1 then succeeds once, and its repeat is refused.
		Assert.False(Audio.AddAudio(1, "missing"));
		Assert.True(Audio.AddAudio(1, "blank"));
		Assert.False(Audio.AddAudio(1, "blank"));

		// The third argument true registers without loading; ids 2 to 96 fill all 96 places, so id
		// 97 is refused.
		for(int i = 2; i <= 96; i++)
			Assert.True(Audio.AddAudio(i, "blank", true));

		Assert.False(Audio.AddAudio(97, "blank", true));
	}

	[Fact]
	public void Job10_ManualLoadThenUnload()
	{
		// Registered with true, the clip is not loaded, so play fails until LoadAudio runs.
		Assert.True(Audio.AddAudio(1, "blank", true));
		Assert.False(Audio.PlayAudio(1, false));

		Audio.LoadAudio(1);
		Assert.True(Audio.PlayAudio(1, false));

		// Unloading stops the sound, clears the clip on managed0 and makes play fail again.
		Audio.UnloadAudio(1);
		Assert.False(Audio.IsAudioPlaying(1));
		Assert.Null(GetAudioSource("managed0").clip);
		Assert.False(Audio.PlayAudio(1, false));
	}

	//-------------------------------------------------------------
	//-- JOB 11: MANAGED SOUNDS
	//-------------------------------------------------------------
	[Fact]
	public void Job11_SoundEndsAfterItsClipAndFreesItsInstance()
	{
		// Two 0.2 s frames reach 8820 of 11025 samples, so the sound still plays. The third
		// reaches 13230, past the end, so the stub stops the source and the handler frees
		// managed0, leaving its clip null.
		Audio.AddAudio(1, "blank");
		Assert.True(Audio.PlayAudio(1, false));
		RunFrame(0.2f);
		RunFrame(0.2f);
		Assert.True(Audio.IsAudioPlaying(1));

		RunFrame(0.2f);
		Assert.False(Audio.IsAudioPlaying(1));
		Assert.Null(GetAudioSource("managed0").clip);

		// A second PlayAudio comes after 4410 samples, then 0.35 s adds (int)(0.35f × 22050) =
		// 7717. Carried on, 4410 + 7717 = 12127 would pass the end, so "still playing" means the
		// second call started the sound from the beginning.
		Audio.PlayAudio(1, false);
		RunFrame(0.2f);
		Audio.PlayAudio(1, false);
		RunFrame(0.35f);
		Assert.True(Audio.IsAudioPlaying(1));
		Assert.True(Audio.StopAudio(1, false));
	}

	[Fact]
	public void Job11_LoopingSoundPlaysOnAndWraps()
	{
		Audio.AddAudio(1, "blank");
		// Looping adds 6615 per 0.3 s frame. The second frame reaches 13230 and wraps to 13230 mod
		// 11025 = 2205; the third then gives 8820, written as 3 × 6615 − 11025.
		Audio.PlayAudio(1, true);
		RunFrame(0.3f);
		RunFrame(0.3f);
		RunFrame(0.3f);

		Assert.True(Audio.IsAudioPlaying(1));
		Assert.Equal(3 * 6615 - 11025, GetAudioSource("managed0").timeSamples);
	}

	[Fact]
	public void Job11_VolumePitchAndPanningReachTheSource()
	{
		Audio.AddAudio(1, "blank");
		// Before the sound plays there is no source to set, so the setter fails.
		Assert.False(Audio.SetAudioVolume(1, 0.5f));

		Audio.PlayAudio(1, false);
		// Volume 2 is clamped to 1 and pan −3 to −1, while pitch 1.5 reaches the source unchanged.
		Assert.True(Audio.SetAudioVolume(1, 2.0f));
		Assert.True(Audio.SetAudioPitch(1, 1.5f));
		Assert.True(Audio.SetAudioPanning(1, -3.0f));

		AudioSource hSource = GetAudioSource("managed0");
		Assert.Equal(1.0f, hSource.volume);
		Assert.Equal(1.5f, hSource.pitch);
		Assert.Equal(-1.0f, hSource.pan);
	}

	[Fact]
	public void Job11_PausedSoundStopsOnlyWithTheOverride()
	{
		Audio.AddAudio(1, "blank");
		Audio.AddAudio(2, "blank");
		// Sound 2 is paused, so StopAll(false) stops only sound 1 and leaves 2 held. Stopping 2
		// needs the override true, and once 2 is stopped a second stop fails.
		Audio.PlayAudio(1, true);
		Audio.PlayAudio(2, true);
		Assert.True(Audio.PauseAudio(2));
		Assert.False(Audio.IsAudioPlaying(2));

		Audio.StopAll(false);
		Assert.False(Audio.IsAudioPlaying(1));
		Assert.False(Audio.StopAudio(2, false));
		Assert.True(Audio.StopAudio(2, true));
		Assert.False(Audio.StopAudio(2, true));
	}

	//-------------------------------------------------------------
	//-- JOB 12: USER AUDIO INSTANCES
	//-------------------------------------------------------------
	[Fact]
	public void Job12_UserInstancePlaysAndStopsAtItsClipEnd()
	{
		// The clip is 11025 samples at 22050 Hz, so its length is 11025 / 22050 = 0.5 s.
		Audio.AddAudio(1, "blank");
		int nUser = Audio.CreateEmptyUserAudioInstance();
		Assert.True(Audio.SetUserAudioInstanceResource(nUser, 1));
		Assert.Equal(11025, Audio.GetUserAudioInstanceLengthInPCM(nUser));
		Assert.Equal(0.5f, Audio.GetUserAudioInstanceLength(nUser), 4);

		Assert.True(Audio.PlayUserAudioInstance(nUser, false));
		// Two 0.2 s frames give 8820; seeking back to 2205 and running one more frame gives 6615,
		// still short of the end.
		RunFrame(0.2f);
		RunFrame(0.2f);
		Assert.True(Audio.IsUserAudioInstancePlaying(nUser));
		Assert.Equal(8820, Audio.GetUserAudioInstanceCurrentTimeInPCM(nUser));
		Assert.True(Audio.SetUserAudioInstanceCurrentTimeInPCM(nUser, 2205));
		RunFrame(0.2f);
		Assert.True(Audio.IsUserAudioInstancePlaying(nUser));

		// 6615 + 4410 = 11025 reaches the end exactly, and the stub stops at >=, so the instance
		// stops.
		RunFrame(0.2f);
		Assert.False(Audio.IsUserAudioInstancePlaying(nUser));

		// Play starts again from 0 because the stub's Stop reset timeSamples. After 4410 samples,
		// a seek to 10000 plus one more 4410 gives 14410, past the end.
		Assert.True(Audio.PlayUserAudioInstance(nUser, false));
		RunFrame(0.2f);
		Assert.True(Audio.SetUserAudioInstanceCurrentTimeInPCM(nUser, 10000));
		RunFrame(0.2f);
		Assert.False(Audio.IsUserAudioInstancePlaying(nUser));
	}

	[Fact]
	public void Job12_PauseResumesWhereItPausedAndSeekNeedsPlaying()
	{
		Audio.AddAudio(1, "blank");
		int nUser = Audio.CreateEmptyUserAudioInstance();
		Audio.SetUserAudioInstanceResource(nUser, 1);
		// Looping play, then 0.1 s gives 2205 before the pause.
		Audio.PlayUserAudioInstance(nUser, true);
		RunFrame(0.1f);

		Assert.True(Audio.PauseUserAudioInstance(nUser));
		RunFrame(0.1f);
		Assert.True(Audio.IsUserAudioInstancePaused(nUser));
		// While the instance is paused, both seeking and a stop without the override fail.
		Assert.False(Audio.SetUserAudioInstanceCurrentTimeInPCM(nUser, 5000));
		Assert.False(Audio.StopUserAudioInstance(nUser, false));

		// Play on a paused instance resumes it, so one frame gives 2205 + 2205 = 4410; seeking
		// works again once it plays.
		Audio.PlayUserAudioInstance(nUser, true);
		RunFrame(0.1f);
		Assert.Equal(4410, Audio.GetUserAudioInstanceCurrentTimeInPCM(nUser));
		Assert.True(Audio.SetUserAudioInstanceCurrentTimeInPCM(nUser, 5000));
		Assert.Equal(5000, Audio.GetUserAudioInstanceCurrentTimeInPCM(nUser));

		// After a reset the instance can no longer play.
		Assert.True(Audio.ResetUserAudioInstance(nUser));
		Assert.False(Audio.PlayUserAudioInstance(nUser, false));
	}

	[Fact]
	public void Job12_SettingsReachTheSourceAndFiltersMustBeAddedFirst()
	{
		Audio.AddAudio(1, "blank");
		int nUser = Audio.CreateEmptyUserAudioInstance();
		// Without a resource there is no source, so setting the volume fails. Once the resource is
		// set, pan 5 is clamped to 1 on user0.
		Assert.False(Audio.SetUserAudioInstanceVolume(nUser, 0.5f));
		Audio.SetUserAudioInstanceResource(nUser, 1);

		Assert.True(Audio.SetUserAudioInstanceVolume(nUser, 0.5f));
		Assert.True(Audio.SetUserAudioInstancePitch(nUser, 2.0f));
		Assert.True(Audio.SetUserAudioInstancePanning(nUser, 5.0f));
		Assert.Equal(0.5f, Audio.GetUserAudioInstanceVolume(nUser));
		Assert.Equal(2.0f, Audio.GetUserAudioInstancePitch(nUser));
		Assert.Equal(1.0f, GetAudioSource("user0").pan);

		// Filter setters fail until their filter has been added, and a second low-pass filter is
		// refused.
		Assert.False(Audio.SetUserAudioInstanceLowPassCutoffFrequency(nUser, 1000.0f));
		Assert.False(Audio.SetUserAudioInstanceEchoWetMix(nUser, 0.5f));
		Assert.True(Audio.AddLowPassFilterToUserAudioInstance(nUser));
		Assert.False(Audio.AddLowPassFilterToUserAudioInstance(nUser));
		Assert.True(Audio.AddEchoFilterToUserAudioInstance(nUser));

		Assert.True(Audio.SetUserAudioInstanceLowPassCutoffFrequency(nUser, 1000.0f));
		Assert.True(Audio.SetUserAudioInstanceLowPassResonance(nUser, 2.0f));
		// The echo call sets delay, decay, dry mix and wet mix; the later wet-mix call replaces
		// 0.6 with 0.4, as the last assert shows.
		Assert.True(Audio.SetUserAudioInstanceEchoParams(nUser, 100.0f, 0.3f, 0.8f, 0.6f));
		Assert.True(Audio.SetUserAudioInstanceEchoWetMix(nUser, 0.4f));

		GameObject hUser = GameObject.Find("maincamera/audio/user0");
		AudioLowPassFilter hLowPass = (AudioLowPassFilter)hUser.GetComponent(typeof(AudioLowPassFilter));
		AudioEchoFilter hEcho = (AudioEchoFilter)hUser.GetComponent(typeof(AudioEchoFilter));
		Assert.Equal(new[] { 1000.0f, 2.0f }, new[] { hLowPass.cutoffFrequency, hLowPass.lowpassResonaceQ });
		Assert.Equal(new[] { 100.0f, 0.3f, 0.8f, 0.4f }, new[] { hEcho.delay, hEcho.decayRatio, hEcho.dryMix, hEcho.wetMix });
	}

	[Fact]
	public void Job12_At64UserInstancesTheNextIsRefused()
	{
		// Indices come out 0 to 63 in order, one per user object, and the 65th call gets −1.
		for(int i = 0; i < 64; i++)
			Assert.Equal(i, Audio.CreateEmptyUserAudioInstance());

		Assert.Equal(-1, Audio.CreateEmptyUserAudioInstance());
	}
}
