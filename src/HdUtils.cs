/*
 * The game's general helpers: enum conversions, currency text and exchange, file and hash helpers,
 * JSON files, texture atlas building and render-texture blurring.
 * stringToEnum accepts an enum member's name in any case; a bad or empty string gives false and
 * the enum's default. Soft currency converts to hard at kSoftCurrencyPerHardCurrency, rounded up.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class HdUtils
{
	private const int kSoftCurrencyPerHardCurrency = 100;

	// Enums.

	public static bool stringToEnum<T>(string text, out T value) where T : struct
	{
		value = default(T);
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
		T parsed;
		if (!Enum.TryParse<T>(text.Trim(), true, out parsed) || !Enum.IsDefined(typeof(T), parsed))
		{
			return false;
		}
		value = parsed;
		return true;
	}

	public static T stringToEnum<T>(string text) where T : struct
	{
		T value;
		stringToEnum<T>(text, out value);
		return value;
	}

	public static bool intToEnum<T>(int index, out T value) where T : struct, IConvertible
	{
		value = (T)Enum.ToObject(typeof(T), index);
		return Enum.IsDefined(typeof(T), value);
	}

	public static int enumToInt<T>(T value) where T : struct, IConvertible
	{
		return value.ToInt32(CultureInfo.InvariantCulture);
	}

	public static int enumCount<T>() where T : struct, IConvertible
	{
		return Enum.GetValues(typeof(T)).Length;
	}

	// Values out of a parsed JSON object (numbers may arrive as any numeric type or as JSON
	// elements); false when the key is missing or its value does not convert.
	public static bool GetObjectDictValue<T>(Dictionary<string, object> data, string key, out T value)
	{
		value = default(T);
		object raw;
		if (data == null || key == null || !data.TryGetValue(key, out raw) || raw == null)
		{
			return false;
		}
		if (raw is T)
		{
			value = (T)raw;
			return true;
		}
		try
		{
			if (raw is JsonElement)
			{
				value = JsonSerializer.Deserialize<T>(((JsonElement)raw).GetRawText());
				return true;
			}
			value = (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	// Currency.

	public static string GetStringForCostAmount(int amount)
	{
		return amount.ToString("N0", CultureInfo.InvariantCulture);
	}

	public static int ConvertSCToHC(int softCurrency)
	{
		if (softCurrency <= 0)
		{
			return 0;
		}
		return (softCurrency + kSoftCurrencyPerHardCurrency - 1) / kSoftCurrencyPerHardCurrency;
	}

	// Opens the web site that the "team_hercules" setting names.
	public static void GoToTeamHercPage()
	{
		SettingsString site = Main.Instance.Settings.GetString("team_hercules");
		if (site == null || string.IsNullOrEmpty(site.Value))
		{
			HdDebug.Log("Team web site is not set.");
			return;
		}
		string url = site.Value.Trim();
		if (url.IndexOf("://", StringComparison.Ordinal) < 0)
		{
			url = "http://" + url;
		}
		Application.OpenURL(url);
	}

	// Strings.

	public static bool Contains(string source, string value, StringComparison comparison)
	{
		if (source == null || value == null)
		{
			return false;
		}
		return source.IndexOf(value, comparison) >= 0;
	}

	public static T Reduce<T>(Func<T, T, T> func, params T[] values)
	{
		if (values == null || values.Length == 0)
		{
			return default(T);
		}
		T result = values[0];
		for (int i = 1; i < values.Length; ++i)
		{
			result = func(result, values[i]);
		}
		return result;
	}

	// FNV-1a over the string's characters.
	public static uint GetHash(string text)
	{
		uint hash = 2166136261;
		if (text != null)
		{
			foreach (char c in text)
			{
				hash ^= c;
				hash *= 16777619;
			}
		}
		return hash;
	}

	public static bool CompareSha1Hash(string a, string b)
	{
		if (a == null || b == null)
		{
			return false;
		}
		return string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
	}

	// Files.

	public static T DeserializeJsonFile<T>(string path)
	{
		if (!File.Exists(path))
		{
			HdDebug.Log(string.Format("JSON file {0} not found.", path));
			return default(T);
		}
		try
		{
			return JsonSerializer.Deserialize<T>(File.ReadAllText(path));
		}
		catch (JsonException exc)
		{
			HdDebug.Error(string.Format("JSON file {0} could not be read: {1}", path, exc.Message));
			return default(T);
		}
	}

	public static void DeleteFileIfExists(string path)
	{
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}

	public static void CopyFile(string source, string destination)
	{
		File.Copy(source, destination, true);
	}

	// A file of the persistent data folder, or null when it is not there.
	public static byte[] loadFile(string fileName)
	{
		string path = OutputFile.getAppRoot() + fileName;
		if (!File.Exists(path))
		{
			return null;
		}
		return File.ReadAllBytes(path);
	}

	public static void calcuateAndPrintOutMemory(string label)
	{
		float memoryMb = HdNativeUtils.CurrentUsedMemory() * (1.0f / (1024.0f * 1024.0f));
		HdDebug.Log(string.Format("Memory{0}: {1:0.0} mb", label, memoryMb));
	}

	// Maths.

	public static Vector3 SmoothStep(Vector3 from, Vector3 to, float t)
	{
		t = Mathf.Clamp01(t);
		float s = t * t * (3.0f - 2.0f * t);
		return from + (to - from) * s;
	}

	// Textures.

	// An uncompressed copy of the texture, resampled to width x height.
	public static Texture2D ChangeCompressFormatToRGBA32(Texture2D texture, int width, int height)
	{
		if (texture == null)
		{
			return null;
		}
		Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, false);
		Color[] pixels = new Color[width * height];
		for (int y = 0; y < height; ++y)
		{
			for (int x = 0; x < width; ++x)
			{
				pixels[y * width + x] = texture.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height);
			}
		}
		result.SetPixels(pixels);
		result.Apply();
		return result;
	}

	// Copies the part into the atlas at rect; an atlas too small for rect is replaced by a larger
	// one holding the old pixels.
	public static void UpdateAtlas(ref Texture2D atlas, Texture2D part, Rect rect)
	{
		if (atlas == null || part == null)
		{
			return;
		}
		int x = (int)rect.x;
		int y = (int)rect.y;
		int width = (int)rect.width;
		int height = (int)rect.height;
		if (x + width > atlas.width || y + height > atlas.height)
		{
			Texture2D larger = new Texture2D(Math.Max(atlas.width, x + width), Math.Max(atlas.height, y + height), TextureFormat.RGBA32, false);
			larger.SetPixels(0, 0, atlas.width, atlas.height, atlas.GetPixels());
			atlas = larger;
		}
		Texture2D sized = (part.width == width && part.height == height) ? part : ChangeCompressFormatToRGBA32(part, width, height);
		atlas.SetPixels(x, y, width, height, sized.GetPixels());
		atlas.Apply();
	}

	// Blurs src into dst (a texture downscale times smaller than src) with the material's pass,
	// bouncing between dst and a temporary texture for each iteration.
	public static void PingPongRenderTextures(Material material, int pass, RenderTexture source, int downscale, RenderTexture destination, int iterations)
	{
		Graphics.Blit(source, destination, material, pass);
		if (iterations <= 0)
		{
			return;
		}
		int width = Math.Max(1, source.width / Math.Max(1, downscale));
		int height = Math.Max(1, source.height / Math.Max(1, downscale));
		RenderTexture temporary = RenderTexture.GetTemporary(width, height);
		for (int i = 0; i < iterations; ++i)
		{
			Graphics.Blit(destination, temporary, material, pass);
			Graphics.Blit(temporary, destination, material, pass);
		}
		RenderTexture.ReleaseTemporary(temporary);
	}
}
