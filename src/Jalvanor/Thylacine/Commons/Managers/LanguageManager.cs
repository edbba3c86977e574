/*
 * Holds localised strings for many locales and looks keys up in the current one. The strings come
 * from JSON text assets in the Resources folder Localisation, each giving a locale code and a
 * localisation object of key/value pairs. These are merged into one dictionary per lower-case
 * locale. Setting DefaultLocale picks the current locale, falling back to its language part, then
 * saves it to PlayerPrefs and fires OnChange. Every key requested is recorded, so
 * WriteMissingLocalesToFile can export all keys against all locales.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Jalvanor.Thylacine.Commons.Util;

namespace Jalvanor.Thylacine.Commons.Managers
{
	public class LanguageManager {

	    static LanguageManager _singleton;
		
		/// <summary>
		/// The outer key is the lower-case locale code, and the inner dictionary maps each key to
		/// its text. Files for the same locale merge into one inner dictionary.
		/// </summary>
		Dictionary<string, Dictionary<string, string>> _localeDictionary = new Dictionary<string, Dictionary<string, string>>();
		/// <summary>
		/// The current locale, in lower case. DefaultLocale stores only loaded codes, so the
		/// starting value en_gb remains when neither it nor en was loaded.
		/// </summary>
		public string _defaultLocale = "en_gb";
		public delegate void LocaleChangeAction();
		public static event LocaleChangeAction OnChange;
		
		static string _saveString = "LanguageManagerSavedLanguage";
		
		/// <summary>
		/// Every non-empty key passed to GetValue, in the order first requested; only
		/// WriteMissingLocalesToFile reads it.
		/// </summary>
		List<string> _allRequiredKeys = new List<string>();
		
		private LanguageManager(){}

	    public static LanguageManager Singleton{
			get{
		        // The first access loads every locale, then sets en_gb as the locale, then tries
		        // the saved choice, or the device locale when none is saved (an empty value gives
		        // it), which replaces it only if it or its language part was loaded. The choice is
		        // read before setting en_gb saves over it.
		        if (_singleton == null)
				{	
			        _singleton = new LanguageManager();
					string savedLocale = PlayerPrefs.GetString( _saveString, string.Empty );
					_singleton.ReloadLocales();
					_singleton.DefaultLocale = _singleton._defaultLocale;
					_singleton.DefaultLocale = savedLocale;
				}
				return _singleton;
			}
		}
		
#region locale
		public string DeviceLocale{
			get{
				string output = _defaultLocale;
				// Uses Android's java.util.Locale, so it only runs on Android; its toString gives
				// a form such as "en_GB". Elsewhere the current locale is returned.
				if (Application.platform == RuntimePlatform.Android)
				{
					AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale");
					AndroidJavaObject localeObject = localeClass.CallStatic<AndroidJavaObject>("getDefault");
					output = localeObject.Call<string>("toString");
				}
				return output;
			}
		}
		
		public string DeviceLanguage{
			get{
				return GetLanguageFromLocale( DeviceLocale );
			}
		}
		
		public string DeviceCountry{
			get{
				return GetCountryFromLocale( DeviceLocale );
			}
		}
#endregion

		public void ReloadLocales(){
			// Files merge into what is already loaded, so reloading adds or replaces keys but
			// never removes keys that are gone from the files.
			TextAsset[] localeFiles = Resources.LoadAll<TextAsset>("Localisation");
			foreach( TextAsset files in localeFiles ){
				LoadLocale( files , false);
			}
			
			if( OnChange != null )
				OnChange();
		}
		
		public void LoadLocale( TextAsset ta, bool setAsCurrent = false ){
			LoadLocale( ta.text, setAsCurrent );
		}

		/// <summary>
		/// Example: locale "EN_GB" with localisation {title: "Hi"} stores title under "en_gb". A
		/// key already present with a different value is replaced with a warning, and an equal
		/// value is left as it is.
		/// </summary>
		public void LoadLocale( string text, bool setAsCurrent = false ){
			JSONObject json = new JSONObject( text );
			string l = json.GetField("locale").str.ToLower();	
			try {
				if(!_localeDictionary.ContainsKey(l)){
					_localeDictionary.Add( l, new Dictionary<string, string>() );	
				}
				
				foreach(string attr in json.GetField( "localisation" ).keys){
					if( _localeDictionary[l].ContainsKey( attr ) ){
						if( !_localeDictionary[l][attr].Equals( json.GetField( "localisation" ).GetField(attr).str ) ){
							Debug.LogWarning("Already have key '" + attr + "' for locale '" + l + "', replacing current value with new value.");							
							_localeDictionary[l][attr] = json.GetField( "localisation" ).GetField(attr).str;
						}
					}
					else{
						_localeDictionary[l].Add( attr, json.GetField( "localisation" ).GetField(attr).str ); 
					}
				}
			}
			catch (System.Exception ex) {
				Debug.LogError("Trying to add new locale, but locale '" + l + "' already exists in another file.");
				Debug.LogException(ex);
			}
			// Goes through DefaultLocale, so it saves the choice and fires OnChange just like a
			// manual choice.
			if(setAsCurrent)
				DefaultLocale = l;
		}
		
		public string GetValue( string key ){
			return GetValue( _defaultLocale, key );
		}
		
		/// <summary>
		/// The stored text is used as a composite format string. Example: "Score: {0}" with args
		/// {"12"} gives "Score: 12". A placeholder index beyond the args throws FormatException.
		/// </summary>
		public string GetValue( string key, string[] args ){
			string output = GetValue( _defaultLocale, key );
			StringBuilder sb = new StringBuilder();
			
			sb.AppendFormat( output, args );
			
			return sb.ToString();
		}
		
		/// <summary>
		/// When the locale or the key is missing, the key itself is returned with escapes replaced,
		/// so untranslated text shows its key. A null or empty key gives an empty string and is not
		/// recorded.
		/// </summary>
		public string GetValue( string locale, string key ){
			if( key == string.Empty || key == null ) return string.Empty;
			AddRequiredKey( key );
			locale = locale.ToLower();
			if( _localeDictionary.ContainsKey( locale ) ){
				if( _localeDictionary[locale].ContainsKey( key ) )
					return ReplaceSpecialCharacters( _localeDictionary[locale][key] );

				return ReplaceSpecialCharacters(key);
			}
			
			return ReplaceSpecialCharacters(key);
		}
		
		public bool ContainsValue( string key ){
			return ContainsValue( _defaultLocale, key );
		}
		
		public bool ContainsValue( string locale, string key ){
			if( GeneralUtil.IsNotNullOrEmpty(key) ){
				locale = locale.ToLower();
				if( _localeDictionary.ContainsKey( locale ) && _localeDictionary[locale].ContainsKey( key ) ){
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Turns escape sequences written as two characters, such as a backslash followed by n,
		/// into the real characters, so that pair becomes a newline.
		/// </summary>
		public string ReplaceSpecialCharacters( string s )
		{
			var replaceMap = new Dictionary<string, string> {
				{"\\\\","\\"},
				{"\\b", "\b"},
				{"\\f", "\f"},
				{"\\n", "\n"},
				{"\\r", "\r"},
				{"\\t", "\t"},
				{"\\v", "\v"},
				{"\\'", "'"},
				{"\\\"","\""}
			};
			
			foreach (var pair in replaceMap)
			{
				s = s.Replace(pair.Key, pair.Value);
			}
			
			return s;
		}
		
		/// <summary>
		/// Returns a new list, so callers can change it without touching the loaded locales.
		/// </summary>
		public List<string> Locales{
			get{
				List<string> output = new List<string>();
				foreach(string k in _localeDictionary.Keys)
					output.Add( k );
				return output;
			}
		}
		
		/// <summary>
		/// The locale must match its stored lower-case form, since it is not lower-cased here. An
		/// unknown locale throws KeyNotFoundException.
		/// </summary>
		public List<string> GetKeys( string locale ){
			List<string> output = new List<string>();
			foreach(string k in _localeDictionary[locale].Keys)
				output.Add( k );
			return output;
		}
		
		public string DefaultLocale{
			get{ return _defaultLocale; }
			// Example: with "en" and "de" loaded, setting "en_US" becomes "en_us", finds no entry,
			// and falls back to "en". Setting "fr_FR" changes nothing and fires no event. An empty
			// value goes through the same checks using the device locale.
			set{
				string s = value.ToLower();
				if( GeneralUtil.IsNullOrEmpty( s )){
					s = DeviceLocale.ToLower();
				}
				if( !_localeDictionary.ContainsKey( s ) ){
					if( _localeDictionary.ContainsKey( s.Split('_')[0] ) ){
						s = s.Split('_')[0];
					}
					else{
						return;
					}
				}
				
				_defaultLocale = s;
				// The choice is saved to PlayerPrefs, and the first access to Singleton reads it back.
				PlayerPrefs.SetString( _saveString, _defaultLocale);
				PlayerPrefs.Save();
				
				if( OnChange != null )
					OnChange();
			}
		}
		
		public string Language{
			get{
				return GetLanguageFromLocale( _defaultLocale );	
			}
		}
		
		public string Country{
			get{
				return GetCountryFromLocale( _defaultLocale );	
			}
		}
		
		/// <summary>
		/// Example: "en_gb" gives "en", and a code with no underscore, such as "en", gives itself.
		/// </summary>
		public string GetLanguageFromLocale( string locale ){
			return locale.Split('_').First();
		}
		
		/// <summary>
		/// Example: "en_gb" gives "gb"; for "en" the whole code comes back as the country as well.
		/// </summary>
		public string GetCountryFromLocale( string locale ){
			return locale.Split('_').Last();
		}
		
		private void AddRequiredKey( string key ){
			if( !_allRequiredKeys.Contains( key ) )
				_allRequiredKeys.Add( key );	
		}
		
		/// <summary>
		/// Rewrites missing_locales.txt under persistentDataPath as semicolon-separated rows. A
		/// header row lists every locale, then one row per requested key gives its text in each
		/// locale, left blank where missing. Failures are only logged.
		/// </summary>
		public void WriteMissingLocalesToFile(){
			try
			{
				Debug.Log( "Trying to save file to "+Application.persistentDataPath+"/missing_locales.txt");
				FileInfo fi = new FileInfo( Application.persistentDataPath+"/missing_locales.txt" );
				if(fi.Exists)
				{
					fi.Delete();
				}
			    StreamWriter sw = fi.CreateText();
				
				string head = "#type;meta;Key;";
				foreach ( string locale in _localeDictionary.Keys){
					head = head + locale + ";";
				}
				sw.WriteLine( head );
				
				foreach( string key in _allRequiredKeys ){
					string l ="string;;"+ key +";";
					foreach( string locale in _localeDictionary.Keys ){
						if( _localeDictionary[ locale ].ContainsKey( key ) ){
							l = l + _localeDictionary[ locale ][ key ] + ";";
						}
						else{
							l = l + ";";
						}
					}
					sw.WriteLine( l );	
				}
				
			    sw.Close();
				
			}
			catch(System.Exception e)
			{
				Debug.Log( "Failed to save : "+ e );
			}
		}
	}
	
	/// <summary>
	/// Collects a key together with the distinct locales and levels it is linked to; both Add
	/// methods ignore duplicates.
	/// </summary>
	public class LocaleObject{
	
		public string _key;
		public List<string> _locales = new List<string>();
		public List<string> _levels = new List<string>();
		
		public LocaleObject( string k ){
			_key = k;
		}
		
		public void AddLocale( string loc ){
			if( !_locales.Contains( loc ) )
				_locales.Add( loc );
		}
		
		public void AddLevel( string lvl ){
			if( !_levels.Contains( lvl ) )
				_levels.Add( lvl );
		}
	}
}
