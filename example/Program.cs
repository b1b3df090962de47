//-------------------------------------------------------------
//-- Example: does Unity's part with the stand-in (the scene,
//-- the SGGameUtils component, the frame loop) and a game
//-- script's calls: a sound plays while the mouse drags.
//-------------------------------------------------------------
using UnityEngine;

public static class Program
{
	private const int	SOUND_CLICK		= 1;
	private const float	FRAME_TIME		= 0.1f;

	public static int Main()
	{
		//-- the scene
		Screen.width = 800;
		Screen.height = 600;
		GameObject hCamera = new GameObject("maincamera");
		// The audio object is made a child of maincamera before ScriptInit runs, so the scene is
		// complete when the script starts.
		new GameObject("audio").transform.parent = hCamera.transform;

		SGGameUtils hUtils = (SGGameUtils)new GameObject("game").AddComponent(typeof(SGGameUtils));
		hUtils.ScriptInit();

		//-- the game's script
		hUtils.AudioHandler.AddAudio(SOUND_CLICK, "click");
		hUtils.AudioHandler.PlayAudio(SOUND_CLICK, false);
		System.Console.WriteLine("playing sound/click, dragging the mouse from (100, 300) to the right");

		Input.mousePosition = new Vector3(100.0f, 300.0f, 0.0f);
		// Button 0 is held from before the first frame and never released, so every frame is part
		// of one drag.
		Input.SetMouseButton(0, true);

		// The loop ends only when IsAudioPlaying reports false for the click; nFrame just numbers
		// the output.
		for(int nFrame = 1; hUtils.AudioHandler.IsAudioPlaying(SOUND_CLICK) == true; nFrame++)
		{
			Time.NextFrame(FRAME_TIME);
			hUtils.OnEarlyUpdate(FRAME_TIME);

			SGGameUtils.SGInputHandler hInput = hUtils.InputHandler;
			string sTouch = "touch (" + hInput.GetTouchPositionX() + ", " + hInput.GetTouchPositionY() + ")"
							+ " swipe " + hInput.GetHorizontalSwipeDeltaNormalized().ToString("0.000");

			hUtils.OnUpdate(FRAME_TIME);
			System.Console.WriteLine("frame " + nFrame + ": " + sTouch + " sound playing: " + hUtils.AudioHandler.IsAudioPlaying(SOUND_CLICK));

			// Each frame moves the mouse 50 pixels right, so frame n sees x = 100 + 50(n - 1):
			// 100, then 150, up to 800, the screen width, at frame 15.
			Input.mousePosition = new Vector3(Input.mousePosition.x + 50.0f, 300.0f, 0.0f);
		}

		System.Console.WriteLine("the sound has ended");
		return 0;
	}
}
