// Stand-in for Unity's UnityEngine.AudioClip and AudioType (engine not available here).
using System;
using System.Text;

namespace UnityEngine
{
	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

	// No sound is decoded; a clip knows its length, read from a WAV header when the bytes have one.
	public sealed class AudioClip : Object
	{
		internal AudioClip() { }

		public float length { get; private set; }

		internal static AudioClip FromBytes(string name, byte[] bytes)
		{
			return new AudioClip { name = name, length = WavLength(bytes) };
		}

		// RIFF/WAVE: the data chunk's size divided by the fmt chunk's byte rate; 0 when not a WAV.
		private static float WavLength(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE") return 0;
			int byteRate = 0;
			for (int pos = 12; pos + 8 <= bytes.Length;)
			{
				string id = Encoding.ASCII.GetString(bytes, pos, 4);
				long size = BitConverter.ToUInt32(bytes, pos + 4);
				if (id == "fmt " && pos + 16 <= bytes.Length) byteRate = BitConverter.ToInt32(bytes, pos + 16);
				if (id == "data") return byteRate > 0 ? Math.Min(size, bytes.Length - pos - 8) / (float)byteRate : 0;
				pos += 8 + (int)Math.Min(size + (size & 1), int.MaxValue - pos - 8);
			}
			return 0;
		}
	}
}
