/*
 * Stores a Unity AudioClip for ES2 as a count byte, followed by the name, the sample count,
 * channels, frequency and the sample array. Read loops over that count and takes the field for
 * each index in write order. The clip is built only at index 4, so a count below 5 returns null,
 * and a count above 5 returns at index 5.
 */
using System.ComponentModel;
using UnityEngine;

[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class ES2_AudioClip : ES2Type
{
	public ES2_AudioClip() : base(typeof(AudioClip)) { key = 25; }

	public override void Write(object data, ES2Writer writer)
	{
		AudioClip clip = (AudioClip)data;
		writer.writer.Write((byte)5);
		// The buffer holds samples per channel times channels, e.g. 44100 samples in stereo needs
		// 88200 floats.
		float[] samples = new float[clip.samples*clip.channels];
		clip.GetData(samples, 0);
		writer.writer.Write(clip.name);
		writer.writer.Write(clip.samples);
		writer.writer.Write(clip.channels);
		writer.writer.Write(clip.frequency);
		writer.Write(samples);
	}

	public override object Read(ES2Reader reader)
	{
		AudioClip clip = null;
		string name = string.Empty;
		int samples = 0, channels = 0, frequency = 0;
		int i, count = reader.reader.ReadByte();
		for (i = 0; i < count; i++)
		{
			switch (i)
			{
				case 0x00:
					name = reader.reader.ReadString();
					break;
				case 0x01:
					samples = reader.reader.ReadInt32();
					break;
				case 0x2:
					channels = reader.reader.ReadInt32();
					break;
				case 0x3:
					frequency = reader.reader.ReadInt32();
					break;
				case 0x4:
					// Created non-streaming from the values read at indexes 0–3; the sample array
					// is then copied in from offset 0.
					clip = AudioClip.Create(name, samples, channels, frequency, false);
					clip.SetData(reader.ReadArray<float>(new ES2_float()), 0);
					break;
				default:
					return clip;
			}
		}

		return clip;
	}
}
