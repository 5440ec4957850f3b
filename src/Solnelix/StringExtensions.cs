/*
 * String helpers for display text: alpha in rich-text color tags, %Component.member% placeholders
 * filled from a GameObject, spacing and capitals for identifiers, English articles and lists, and
 * whitespace trimming. ParseFields reads component values through GetMemberValue and keeps
 * resolved component types by short name in a static dictionary. ParseIndefiniteArticles runs its
 * replacements through ForEachIndexOf. UnityPrettify chains InsertSpacesBeforeCapitals and
 * CapitalizeFirstLetters. RichTextTag holds the parts that GetRichText takes from a leading tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Solnelix.Reflection;

namespace Solnelix
{
	public static class StringExtensions
	{
		/// <summary>
		/// Placeholders are written between two '%' characters.
		/// </summary>
		static private char[] parseSplitter = new char[]{ '%' };
		
        /// <summary>
        /// Maps a short component type name to the Type found for it, and is shared by every
        /// ParseFields call.
        /// </summary>
        static Dictionary<string, Type> parsedTypes;

        /// <summary>
        /// Removes the inclusive range _start.._end. For example, "abcdef".Outer(1, 3) gives "aef".
        /// </summary>
        public static string Outer( this string _current, int _start, int _end )
        {
            return _current.Substring( 0, _start ) + _current.Substring( _end + 1 );
        }

        /// <summary>
        /// Replaces only the first occurrence, so "a-b-c".ReplaceFirst("-", "+") gives "a+b-c". A
        /// null or empty _text gives an empty string, and a null _new counts as empty.
        /// </summary>
        public static string ReplaceFirst( this string _text, string _old, string _new )
        {
            if( string.IsNullOrEmpty( _text ) )
            {
                return string.Empty;
            }
            if( string.IsNullOrEmpty( _old ) )
            {
                return _text;
            }

            if( string.IsNullOrEmpty( _new ) )
            {
                _new = string.Empty;
            }
            int Place = _text.IndexOf(_old);
            return Place >= 0 ? _text.Remove(Place, _old.Length).Insert(Place, _new) : _text;
        }

        /// <summary>
        /// Sets the alpha of every hex color in &lt;color=#...&gt; tags. Named colors such as
        /// &lt;color=red&gt; are left as they are. HexConverter converts the hex text to a Color
        /// and back.
        /// </summary>
        public static string SetRichTextAlpha( this string _text, float _alpha )
		{
			if( string.IsNullOrEmpty( _text ) )
			{
				return string.Empty;
			}
			string text = _text;
			int index = 0;
			string start = "<color=";
            // end points just past "<color=" and becomes the next search start, so each tag is
            // visited once.
            for( int end = 0; text.IndexOf( start, index ) != -1; index = end )
			{
				end = text.IndexOf( start, index ) + start.Length;
				int colorStringStart = text.IndexOf( ">", end );
				// The color value is everything up to the tag's '>', with spaces removed.
				string colorString = text.Substring( end, colorStringStart - end).Replace( " ", string.Empty );
				if( colorString[ 0 ] == '#' )
				{
					colorString = colorString.Substring( 1 );
					Color color = HexConverter.HexToColor( colorString );
					color.a = _alpha;
					string colorHex = HexConverter.ColorToHex( color );
					// ReplaceFirst runs only on the text after this tag's '=', so identical hex
					// values in earlier tags are left alone.
					text = text.Substring( 0, end ) + text.Substring( end ).ReplaceFirst( "#" + colorString, "#" + colorHex );
				}
			}

			return text;
		}
		
		/// <summary>
		/// Replaces each %Type.member% token with that member's value on _target's component of
		/// that type. "HP: %Health.current%" becomes "HP: 5" when Health resolves to a component
		/// type and its current is 5. A null _target gives an empty string, and input with no '%'
		/// is returned unchanged.
		/// </summary>
		public static string ParseFields( this string _input, GameObject _target, string[] _additionalNamespaces = null )
		{
            if( parsedTypes == null )
            {
                parsedTypes = new Dictionary<string, Type>();
            }
            if( _target != null )
			{
				string[] fields = _input.Split( parseSplitter );
				
				if( fields.Length <= 1 || _input.Length == 0 )
				{
                    return _input;
				}
                

                Type memberType;

                string varaibleString = string.Empty;
				string output = string.Empty;
				// Splitting on '%' puts token text at odd indices. "HP: %Health.current%" splits
				// into "HP: ", "Health.current" and "", so only index 1 is checked.
				for( int i = 1; i < fields.Length; i+= 2 )
				{
					varaibleString = fields[ i ];
                    // Tokens that contain a space, or are not exactly Type.member, stay as plain
                    // text.
                    if( !varaibleString.Contains( " " ) )
                    {
                        string[] components = varaibleString.Split( new char[] { '.' } );

                        if( components.Length == 2 )
                        {
                            if( parsedTypes.ContainsKey( components[ 0 ] ) )
                            {
                                memberType = parsedTypes[ components[ 0 ] ];
                            }
                            else
                            {
                                // Type.GetType with a bare name looks only in the calling assembly
                                // and mscorlib, so it retries with each prefix in
                                // _additionalNamespaces. Only types found through a prefix are
                                // added to parsedTypes.
                                memberType = System.Type.GetType( components[ 0 ] );

                                if( memberType == null && _additionalNamespaces != null )
                                {
                                    for( int namespaceIndex = 0; namespaceIndex < _additionalNamespaces.Length; ++namespaceIndex )
                                    {
                                        memberType = System.Type.GetType( _additionalNamespaces[ namespaceIndex ] + "." + components[ 0 ] );

                                        if( memberType != null )
                                        {
                                            parsedTypes.AddIfNew( components[ 0 ], memberType, true );
                                            break;
                                        }
                                    }
                                }
                            }

                            // Only Component subclasses are used. The component is fetched by its
                            // type name and the member is read by reflection. A null value leaves
                            // the token text in place.
                            if( memberType != null && memberType.IsSubclassOf( typeof( Component ) ) )
                            {
                                Component component = _target.GetComponent( components[ 0 ] );
                                if( component != null )
                                {
                                    object value = component.GetMemberValue( components[ 1 ] );
                                    if( value != null )
                                    {
                                        fields[ i ] = value.ToString();
                                    }
                                }
                            }
                        }
                    }
                }

				// Joining the pieces drops every '%', so an unresolved token shows as bare text,
				// for example "HP: Health.current".
				foreach( string split in fields )
				{
					output += split;
				}
				return output;
			}
			return string.Empty;
		}

		public static string InsertSpacesBeforeCapitals( this string _input )
		{
			char[] capitals = new char[]{ 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };
			// Input made only of capitals, or empty input, is returned unchanged, so "HP" stays
			// "HP".
			if( _input.Split( capitals, StringSplitOptions.RemoveEmptyEntries ).Length == 0 )
			{
				return _input;
			}
			
			// Puts a space before every capital and removes one at the very start. "maxHealth"
			// becomes "max Health", and "HPBar" becomes "H P Bar".
			foreach( char c in capitals )
			{
				_input = _input.Replace( c.ToString(), " " + c.ToString() );
				if( _input.Length > 0 && _input[ 0 ] == ' ' )
				{
					_input = _input.Substring( 1, _input.Length - 1 );
				}
			}

			return _input;
		}
      public static string ShrinkSpaces( this string _input )
		{
			// One Replace pass only halves a run of spaces, so it loops. Five spaces become three,
			// then two, then one.
			while( _input.IndexOf( "  ") >= 0 )
			{
				_input = _input.Replace( "  ", " " );
			}
			
			return _input;
		}
      public static string CapitalizeFirstLetters( this string _input )
		{
			// Uppercases only the first character of the whole string, not of each word. Empty
			// input is returned as is.
			if( _input.Length > 0 )
			{
				_input = _input.Substring( 0, 1 ).ToUpper() + _input.Substring( 1, _input.Length - 1 );
			}

			return _input;
		}

		/// <summary>
		/// Calls _onFind at each match of _search. If the callback returns a changed string, the
		/// search restarts at index 0 of the new text; otherwise it continues one past the match.
		/// At every match the callback must eventually return its input unchanged, or the loop
		/// never ends.
		/// </summary>
		public static string ForEachIndexOf( this string _input, string _search, Func<string, int, string > _onFind )
		{
            for( int i = 0; i >= 0 && i < _input.Length ; ++i )
			{
				i = _input.IndexOf( _search, i );
				if( i < 0 )
				{
					break;
				}
				string result = _onFind( _input, i );
				if( result != _input )
				{
					_input = result;
					i = 0;
				}
			}
			return _input;
		}

		public static string ParseIndefiniteArticles( this string _input )
		{
			string[] vowelTests = new string[]
			{
				"a a", "a e", "a i", "a o", "a u", "a A", "a E", "a I", "a O", "a U",
				"A a", "A e", "A i", "A o", "A u", "A A", "A E", "A I", "A O", "A U",
				
			};
			for( int currTest = 0; currTest < vowelTests.Length; ++currTest )
			{	
				_input = _input.ForEachIndexOf( vowelTests[ currTest ], (_current, _index)=>
				{
				// A match counts only at the start of the text or after a space, '.', '?' or
				// newline. "banana orange" holds "a o" after an 'n' and is left alone, while "a
				// orange" becomes "an orange".
				if( _index > 0 && _current.Length >= 2 && !( _current[ _index - 1 ] == ' ' || _current[ _index - 1 ] == '.' || _current[ _index - 1 ] == '?' || _current[ _index - 1 ] == '\n' ) )
				{
					return _current;
				}
				string head = _current.Substring( 0, _index );
				// The casing of the article and of the following vowel is kept, so "A Apple"
				// becomes "An Apple".
				string articleVowelTest = vowelTests[ currTest ].Replace( "a ", "an " ).Replace( "A ", "An " );
				string tail = _current.Substring( _index + vowelTests[ currTest ].Length );
				
				return ( head + articleVowelTest + tail );
			} );
			}
			return _input;
		}
		
		/// <summary>
		/// Joins items with ", " and puts the conjunction before the last one. ["sword", "shield",
		/// "bow"] gives "sword, shield, or bow", and ["sword", "bow"] gives "sword, or bow".
		/// </summary>
		public static string FormatList( this List<string> _list, Dictionary<string,string> _indefinites = null, Dictionary<string,string> _definites = null, string _conjuction = "or" )
		{
			string output = string.Empty;
			
			for( int i = 0; i < _list.Count; ++i )
			{
				string listItem = _list[ i ];
				string prequalifier = string.Empty;
				if( _indefinites != null && _indefinites.ContainsKey( listItem ) )
				{
					// Articles from _indefinites are added only to the first and last items, and
					// empty ones are skipped. Prefixes from _definites are added to every item.
					prequalifier += _indefinites[ listItem ] != string.Empty && ( i == 0 || i == _list.Count - 1 )? _indefinites[ listItem ] + " " : string.Empty;
				}
				if( _definites != null && _definites.ContainsKey( listItem ) )
				{
					prequalifier += _definites[ listItem ] + " ";
				}
				output += prequalifier + listItem;
				
				if( _list.Count > 1 )
				{
					if( i < _list.Count - 1 )
					{
						output += ", ";
					}
					if( i == _list.Count - 2 && _conjuction != string.Empty )
					{
						output += _conjuction + " ";
					}
				}
			}
			return output;
		}

		public static string UnityPrettify( this string _input )
		{
			// For example, "maxHealth" becomes "Max Health".
			return _input.InsertSpacesBeforeCapitals().CapitalizeFirstLetters();
		}

        /// <summary>
        /// Lowercases the text and skips leading spaces before testing. Text starting with "hour"
        /// or with a vowel gets "An "; everything else gets "A ".
        /// </summary>
        public static string An_Or_A( this string _s )
        {
            string s2 = _s.ToLower();
            for( int k = 0; k < s2.Length; k++ )
            {
                if( s2[ k ] != ' ' )
                {
                    s2 = s2.Substring( k );
                    break;
                }
            }
            string[] syllables = new string[]
            {
                "hour"
            };

            for( int j = 0; j < syllables.Length; j++ )
            {
                if( s2.StartsWith( syllables[ j ] ) )
                {
                    return "An ";
                }
            }
            return !StartsWithVowel( _s ) ? "A " : "An ";
        }
        public static bool StartsWithVowel( this string _s )
        {
            string s2 = _s.ToLower();
            for( int i = 0; i < s2.Length; i++ )
            {
                if( s2[ i ] != ' ' )
                {
                    s2 = s2.Substring( i );
                    break;
                }
            }
            string[] vowels = new string[]
            {
                "a",
                "e",
                "i",
                "o",
                "u"
            };

            for( int i = 0; i < vowels.Length; i++ )
            {
                if( s2.StartsWith( vowels[ i ] ) )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Only the space character counts, so a tab or newline gives false. An empty string gives
        /// true.
        /// </summary>
        public static bool ConsistsOfWhiteSpace( this string _s )
        {
            foreach( char c in _s )
            {
                if( c != ' ' )
                {
                    return false;
                }
            }
            return true;
        }

        public static string CleanOuter( this string _str )
        {
            return _str.CleanStart().CleanEnd();
        }
        /// <summary>
        /// i stops at the first character that is not a newline, space, tab or carriage return. The
        /// text is cut from there only when i is at least 1.
        /// </summary>
        public static string CleanStart( this string _str )
        {
            int i = -1;
            for( int j = 0; j < _str.Length; j++ )
            {
                i = j;
                if( _str[ j ] != '\n' && _str[ j ] != ' ' && _str[ j ] != '\t' && _str[ j ] != '\r' )
                {
                    break;
                }
            }

            if( i >= 1 && i < _str.Length && _str.Length != 0 )
            {
                _str = _str.Substring( i );
                return _str;
            }
            else
            {
                return _str;
            }
        }
        /// <summary>
        /// Scans back to the last non-whitespace character, and i + 1 is the length kept. For
        /// example, "ab  " keeps 2 characters and gives "ab".
        /// </summary>
        public static string CleanEnd( this string _str )
        {
            int i = -1;
            for( int j = _str.Length - 1; j >= 0; j-- )
            {
                i = j;
                if( _str[ j ] != '\n' && _str[ j ] != ' ' && _str[ j ] != '\t' && _str[ j ] != '\r' )
                {
                    break;
                }
            }

            i++;
            if( i >= 1 && i < _str.Length && _str.Length != 0 )
            {
                _str = _str.Substring( 0, i );
            }

            return _str;
        }
        /// <summary>
        /// For example, "Hi".SetColor("red") gives "&lt;color=red&gt;Hi&lt;/color&gt;".
        /// </summary>
        public static string SetColor( this string _str, string _color )
        {
            return "<color=" + _color + ">" + _str + "</color>";
        }

        /// <summary>
        /// Uses the first occurrence of each character, so _b must come after the first _a. "(ab)"
        /// gives "ab", while "()" or text missing either character gives an empty string.
        /// </summary>
        public static string GetBetween( this string _str, char _a, char _b )
        {
            int start = _str.IndexOf( _a );
            int end = _str.IndexOf( _b );
            if( start >= 0 && end >= 0 && end > start )
            {
                start += 1;
                end -= 1;
                if( start >= 0 && end >= 0 && end >= start )
                {
                    return _str.Substring( start, end - start + 1 );
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Parses the tag at the start of the string. "&lt;color=#FF0000&gt;Hi" gives full
        /// "&lt;color=#FF0000&gt;", key "color" and value "#FF0000". "&lt;b&gt;x" gives key "b"
        /// with an empty value. Returns null when the string doesn't start with '&lt;', has no
        /// '&gt;', or the tag is empty.
        /// </summary>
        public static RichTextTag GetRichText( this string _str )
        {
            if( !_str.StartsWith("<" ) )
            {
                return null;
            }
            if( _str.IndexOf( ">" ) < 0 )
            { 
                return null;
            }
            string between = _str.GetBetween( '<', '>' );
            if( between == string.Empty )
            {
                return null;
            }
            RichTextTag tag = new RichTextTag();
            tag.full = "<" +between + ">";

            if( between.IndexOf( '=' ) >= 0 )
            {
                tag.key = tag.full.GetBetween( '<', '=' );
                tag.value = tag.full.GetBetween( '=', '>' );
            }
            else
            {
                tag.key = between;
            }
         
            return tag;
        }

        /// <summary>
        /// True when every character of _str appears in _blankCharacters; for example, "- -" with
        /// the set " -" gives true. An empty _str gives true.
        /// </summary>
        public static bool IsBlank( this string _str, string _blankCharacters )
        {
            for( int stringChar = 0; stringChar < _str.Length; ++stringChar )
            {
                if( _blankCharacters.IndexOf( _str[ stringChar ] ) < 0 )
                {
                    return false;
                }
            }
            
            return true;
        }
	}

    public class RichTextTag
    {
        public string full = string.Empty;
        public string key = string.Empty;
        public string value = string.Empty;
        /// <summary>
        /// The number of characters the whole tag takes up.
        /// </summary>
        public int length { get { return full.Length;} }
    }
}
