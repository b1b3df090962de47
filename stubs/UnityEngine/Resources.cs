//-------------------------------------------------------------
//-- Stand-in for Unity's engine (UnityEngine): Unity cannot run
//-- here. Reads the Resources folders that the build copies
//-- beside the program: <path>.prefab (Unity's text prefab) as a
//-- GameObject, <path>.wav as an AudioClip.
//-------------------------------------------------------------
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string sPath, Type hType)
		{
			string sFile = Path.Combine(AppContext.BaseDirectory, "Resources", sPath);

			if( hType == typeof(GameObject) && File.Exists(sFile + ".prefab") )
				return LoadPrefab(sFile + ".prefab");

			if( hType == typeof(AudioClip) && File.Exists(sFile + ".wav") )
				return LoadWav(sFile + ".wav");

			return null;
		}

		//-------------------------------------------------------------
		//-- the stand-in keeps no loaded asset: nothing to free
		//-------------------------------------------------------------
		public static void UnloadAsset(Object hAsset)
		{
		}

		//-------------------------------------------------------------
		//-- each section "--- !u!<class> &<id>" is followed by its class
		//-- name; each component section becomes that component
		//-------------------------------------------------------------
		private static GameObject LoadPrefab(string sFile)
		{
			GameObject hPrefab = new GameObject(string.Empty, false);
			string sSection = string.Empty;

			foreach(string sLine in File.ReadAllLines(sFile))
			{
				if( sLine.StartsWith("--- ") )
				{
					sSection = null;
				}
				else if( sSection == null )
				{
					sSection = sLine.Trim().TrimEnd(':');
					Type hComponentType = Type.GetType("UnityEngine." + sSection);

					if( hComponentType != null && hComponentType != typeof(Transform) && typeof(Component).IsAssignableFrom(hComponentType) )
						hPrefab.AddComponent(hComponentType);
				}
				else if( sSection == "GameObject" && sLine.Trim().StartsWith("m_Name:") )
				{
					hPrefab.name = sLine.Trim().Substring("m_Name:".Length).Trim();
				}
			}

			return hPrefab;
		}

		//-------------------------------------------------------------
		//-- RIFF chunks: "fmt " gives the rate and the frame size,
		//-- "data" the number of sample frames
		//-------------------------------------------------------------
		private static AudioClip LoadWav(string sFile)
		{
			byte[] pData = File.ReadAllBytes(sFile);
			AudioClip hClip = new AudioClip();
			int nBlockAlign = 1;

			for(int nOffset = 12; nOffset + 8 <= pData.Length; )
			{
				string sChunk = Encoding.ASCII.GetString(pData, nOffset, 4);
				int nSize = BitConverter.ToInt32(pData, nOffset + 4);

				if( sChunk == "fmt " )
				{
					hClip.frequency = BitConverter.ToInt32(pData, nOffset + 12);
					nBlockAlign = BitConverter.ToInt16(pData, nOffset + 20);
				}
				else if( sChunk == "data" )
				{
					hClip.samples = nSize / nBlockAlign;
				}

				nOffset += 8 + nSize + (nSize & 1);
			}

			hClip.name = Path.GetFileNameWithoutExtension(sFile);
			return hClip;
		}
	}
}
