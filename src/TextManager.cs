/*
 * Lazily created localisation table that maps text keys to strings loaded from
 * Resources/Languages. GetInstance loads English first and then the device language. A missing
 * device file therefore leaves English in place, while a found one replaces it entirely.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

public class TextManager
{
	
	public static string[] languages =
	{
		"English",
		"French",
		"Dutch",
		"Portuguese_Portugal",
		"Portuguese"
	};
	
	private static TextManager instance = null;
	private static Hashtable textTable = null;
	
	public static TextManager GetInstance()
	{
		if(instance == null)
		{
			instance = new TextManager();
			textTable = new Hashtable();

            // load the default language
            instance.LoadLanguage("English");

            // load system language, if any
            string systemLanguage = Application.systemLanguage.ToString();

            Debug.Log("Attempting to load system language: " + Application.systemLanguage.ToString());

            // portuguese is both portugal and brazillian, so we need to see if we're across the pond
            if (systemLanguage.Equals("Portuguese"))
            {
                AndroidJavaClass clsLocale = new AndroidJavaClass("java/util/Locale");
                AndroidJavaObject objLocale = clsLocale.CallStatic<AndroidJavaObject>("getDefault");
                string currentLocale = objLocale.Call<string>("toString");

                if (currentLocale.Equals("pt_PT"))
                {
                    systemLanguage = "Portuguese_Portugal";
                }
            }

            instance.LoadLanguage(systemLanguage);
		}
		
		return instance;
	}
	
	public bool LoadLanguage(string filename)
	{
		string path = "Languages/" + filename;
		TextAsset textAsset = (TextAsset)Resources.Load(path, typeof(TextAsset));

		if(textAsset == null)
		{
			Debug.Log(path + " file not found.");
			return false;
		}

		// The tables are cleared only after the asset is found, so a failed load keeps the
		// previous language.
		textTable.Clear();
		_texts.Clear();

		string textString = Encoding.UTF8.GetString(textAsset.bytes);
		System.IO.StringReader reader = new System.IO.StringReader(textString);

		// The file alternates key and value lines, and reading stops at the first incomplete pair,
		// which drops a trailing unmatched key. Values are unescaped, so \n sequences become
		// newlines, and Hashtable.Add throws if a key repeats.
		while(true)
		{
			string key = reader.ReadLine();
			string val = reader.ReadLine();
			if(key != null && val != null)
			{
				val = Regex.Unescape(val);
				textTable.Add(key, val);
				_texts.Add(val);
			}
			else
			{
				break;
			}
		}
		reader.Close();

		_language = filename;

		return true;
	}

	public string language
	{
		get { return _language; }
	}

    public List<string> texts
    {
        get { return _texts; }
    }

    /// <summary>
    /// A missing key is logged and returns the literal marker instead of null, so callers always
    /// get a string.
    /// </summary>
    public string GetText(string key)
    {
        if (textTable.ContainsKey(key))
        {
            return (string)textTable[key];
        }

		Debug.Log ("UNKNOWN_TEXT_KEY: "+key);
        return "UNKNOWN_TEXT_KEY";
    }

	private TextManager()
	{

	}

	private string _language;

    private List<string> _texts = new List<string>();
}
