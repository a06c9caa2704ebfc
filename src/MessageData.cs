using UnityEngine;
using System;

public class MessageData : MonoBehaviour
{
	public JSONObject postObj;
	public long id;
	public string sender_name;
	public string sender_alias;
	public DateTime timeStamp;

	public string message
	{
		get
		{
			if( postObj == null )
				postObj = new JSONObject();
			
			if( postObj.HasField( "text" ) )
			{
				string text = postObj.GetField("text").ToString();
				// Strips the surrounding quotes from the JSON text; a value without quotes would
				// lose real characters.
				text = text.Substring(1,text.Length-2);
				return Decode( text );
			}

			return string.Empty;
		}

		set
		{
			if( postObj == null )
				postObj = new JSONObject();
			
			if( postObj.HasField( "text" ) )
			{
				postObj.SetField("text",Encode( value ));
			}
			else
			{
				postObj.AddField("text",Encode( value ));
			}
		}
	}

	/// <summary>
	/// Slashes and quotes in message text become braces, so real braces are decoded into slashes
	/// and quotes and do not survive a round trip.
	/// </summary>
	string Encode( string toEncode ) // code slashes as '{' and " as '}' for easy readability within the DB since it doesn't parse objects
	{
		toEncode = toEncode.Replace( '/', '{' );
		toEncode = toEncode.Replace( '"', '}' );

		return toEncode;
	}

	string Decode( string toDecode ) // change all '{' back to '/' and '}' back to '"'
	{
		toDecode = toDecode.Replace( '{', '/' );
		toDecode = toDecode.Replace( '}', '"' );

		return toDecode;
	}
}
