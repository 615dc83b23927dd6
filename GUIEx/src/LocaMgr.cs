using System;
using System.Globalization;
using System.Text;
using GarvoMex;
using UnityEngine;

/// <summary>
/// The game's texts: a GarvoMex table read on first use from the TextAsset
/// "loca/texts_&lt;locale&gt;" in Resources, for the system language or else English. A key the
/// table lacks reads as the key itself. Numbers and dates follow the table's locale.
/// </summary>
public static class LocaMgr
{
	private const string TablePath = "loca/texts_";
	private const string DefaultLocale = "en";

	private static ILocaManager table;
	private static CultureInfo culture;

	/// <summary>
	/// The table's language code, e.g. "en".
	/// </summary>
	public static string CurrentLocale
	{
		get { return Table.CurrentLocale; }
	}

	public static string GetLocaText(string key)
	{
		if (string.IsNullOrEmpty(key))
			return string.Empty;

		return Table[key] ?? key;
	}

	/// <summary>
	/// The text of the key built from keyFormat and args, e.g. ("Vehicle.{0}", "Crane").
	/// </summary>
	public static string GetLocaText(string keyFormat, params object[] args)
	{
		if (string.IsNullOrEmpty(keyFormat))
			return string.Empty;

		return GetLocaText(string.Format(keyFormat, args));
	}

	/// <summary>
	/// The text of the key with args filled in.
	/// </summary>
	public static string Format(string key, params object[] args)
	{
		string text = GetLocaText(key);
		return string.Format(Culture, text, args);
	}

	public static string GetShortDate(DateTime date)
	{
		return date.ToString("d", Culture);
	}

	private static ILocaManager Table
	{
		get
		{
			if (null == table)
				Load();
			return table;
		}
	}

	private static CultureInfo Culture
	{
		get
		{
			if (null == table)
				Load();
			return culture;
		}
	}

	private static void Load()
	{
		ILocaManager manager = ILocaManager.Instance();
		string[] locales = { CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, DefaultLocale };
		bool loaded = false;

		foreach (string locale in locales)
		{
			TextAsset asset = Resources.Load(TablePath + locale) as TextAsset;

			if (null != asset && manager.LoadFromText(Encoding.UTF8.GetBytes(asset.text)))
			{
				loaded = true;
				break;
			}
		}

		if (!loaded)
			Debug.LogWarning("No loca table found under Resources/" + TablePath + "*");

		culture = CultureInfo.InvariantCulture;
		try
		{
			if (!string.IsNullOrEmpty(manager.CurrentLocale))
				culture = CultureInfo.GetCultureInfo(manager.CurrentLocale);
		}
		catch (CultureNotFoundException)
		{
			// Without culture data (invariant globalization) numbers and dates stay invariant.
		}

		table = manager;
	}
}
