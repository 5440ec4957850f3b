/*
 * Wraps the I2 Localization manager so callers can look up terms, change language, subscribe to
 * localise events and read language and region info from one static class. Terms are read under
 * the "AOTE/" prefix. Two helpers wrap runs of characters in rich-text tags, one around characters
 * outside a set and one around characters inside it.
 */
using UnityEngine;
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

public static class LocaliseUtil
{
	private static string noCharacters;

	private static string latinCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ`1234567890-=[];'#\\,./¬!\"£$%^&*()_+{}:@~<>?| ";

	private const string pathPrefix = "AOTE/";


    /// <summary>
    /// An empty key returns an empty string without querying the manager. Any other key gets
    /// pathPrefix in front, so "Menu/Start" is looked up as "AOTE/Menu/Start".
    /// </summary>
    public static string GetTerm(string _locKey, bool _isInternalTerm = false)
    {
        if (_locKey == string.Empty)
        {
            return string.Empty;
        }

		string path = pathPrefix + _locKey;
		bool ignoreCase = true;
		int maxLineLength = 0;
		bool allowlocalizeTags = true;
    	bool overrideLanguage = false;
		string newLanguageCode = null;
		int allowCategoryMistmatch = -1;
		bool isInternalTerm = _isInternalTerm;
		string localizedTerm = LocalizationManager.GetTermTranslation(path, ignoreCase, maxLineLength, allowlocalizeTags, overrideLanguage, newLanguageCode, null, allowCategoryMistmatch, null, isInternalTerm);
		return localizedTerm;
    }


    public static void AddOnLocaliseEvent(LocalizationManager.OnLocalizeCallback _callback)
    {
        LocalizationManager.OnLocalizeEvent += _callback;
    }

    public static void RemoveOnLocaliseEvent(LocalizationManager.OnLocalizeCallback _callback)
    {
        LocalizationManager.OnLocalizeEvent -= _callback;
    }

    public static void SetLanguage(string _language)
    {
		LocalizationManager.CurrentLanguage = _language;
    }

    public static void SetLanguageFromCode(string _code)
    {
        SetLanguage(GetLanguageFromCode(_code));
    }


    public static string GetLanguageFromCode(string _code)
    {
		return LocalizationManager.GetLanguageFromCode(_code, true);
    }

    public static void CustomLocalization(ref string _translation, bool _isInternalTerm = false)
    {
        // Only Korean text that is not an internal term is wrapped in a 0.3em voffset tag. In
        // every other case the reference is left untouched.
        if (LocalizationManager.CurrentLanguageCode == "ko" && !_isInternalTerm)
        {
            _translation = "<voffset=0.3em>" + _translation + "</voffset>";
        }
    }

	/// <summary>
	/// Wraps each run of characters not in _ignoreCharacters with _pre and _post, and leaves
	/// ignored characters outside the tags. For "ab cd" with ignore " ", pre "&lt;b&gt;" and post
	/// "&lt;/b&gt;", the result is "&lt;b&gt;ab&lt;/b&gt; &lt;b&gt;cd&lt;/b&gt;". A null ignore set
	/// wraps the whole text once.
	/// </summary>
	public static string ApplyRichText(string _text, string _pre, string _post, ref string _ignoreCharacters)
	{
		StringBuilder sb = new StringBuilder();
		bool isValid = false;
		for (int i = 0; i < _text.Length; i++)
		{
			if (_ignoreCharacters != null && _ignoreCharacters.Contains(_text[i].ToString()))
			{
				if (isValid)
				{
					isValid = false;
					sb.Append(_post);
				}
			}
			else if (!isValid)
			{
				isValid = true;
                sb.Append(_pre);
			}
			
			sb.Append(_text[i]);
		}
		if (isValid)
		{
			sb.Append(_post);
		}
		return sb.ToString();
	}
	/// <summary>
	/// Works the other way round from ApplyRichText: runs of characters found in _characters get
	/// the size tag. So "A12B" with size 80 and characters "12" becomes
	/// "A&lt;size=80%&gt;12&lt;/size&gt;B". _characters must not be null.
	/// </summary>
	public static string ForceFontSize(string _text, int _fontSize, string _characters)
	{
		string startTag = "<size=" + _fontSize + "%>";
		string endTag = "</size>";
		StringBuilder sb = new StringBuilder();
		bool isValid = false;
		for (int i = 0; i < _text.Length; i++)
		{
			if (_characters.Contains(_text[i].ToString()))
			{
				if (!isValid)
				{
					isValid = true;
					sb.Append(startTag);
				}
			}
			else if (isValid)
			{
				isValid = false;
				sb.Append(endTag);
			}
			sb.Append(_text[i]);
		}
		if (isValid)
		{
			sb.Append(endTag);
		}
		return sb.ToString();
	}


    #region Language INFO
    public static List<string> SupportedLanguages
    {
        get
        {
			return LocalizationManager.GetAllLanguages(true);
        }
    }

    public static List<string> SupportedLanguageCodes
    {
        get
        {
			return LocalizationManager.GetAllLanguagesCode(true, true);
        }
    }

    public static string CurrentRegion
    {
        get
        {
			return LocalizationManager.CurrentRegion;
        }
    }

    public static string CurrentRegionCode
    {
        get
        {
			return LocalizationManager.CurrentRegionCode;
        }
    }
	#endregion
}
